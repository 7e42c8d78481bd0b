// Stand-in for the iTween tweening library (the iTween component and iTween.EaseType, global namespace), written
// for this project. Each tween call adds an iTween component to the object it animates; the component runs over
// the frame loop and removes itself when done (so GetComponent<iTween>() tells whether a tween still runs).
// - Arguments come as a Hashtable (Hash builds one from name, value pairs); names are read case-insensitively:
//   position, path, movetopath, orienttopath, scale, amount, color, time (seconds, default 1), delay (default 0),
//   islocal, easetype (default easeOutExpo), ignoretimescale (real time instead of game time), onstart /
//   onstarttarget / onstartparams, oncomplete / oncompletetarget / oncompleteparams.
// - After `delay` the tween reads its start values, sends onstart, and moves towards its end value over `time`;
//   at the end the exact end value is set, the component is removed and oncomplete is sent (SendMessage of the
//   method name, with oncompleteparams when given, to oncompletetarget or else to the tweened object). With no
//   delay and a time of 0 the end value is set at once and oncomplete follows on the next frame.
// - MoveTo: position, or along path (points in order; from the current position first unless movetopath is
//   false; orienttopath turns the object along its way). ScaleTo: scale. ScaleBy: scale times amount.
//   RotateAdd: adds amount (euler degrees). PunchScale / PunchPosition: shake by amount and settle back where
//   they started. ColorTo: material colour of the object's renderers and its children's. Positions and
//   rotations are local when islocal is true; scales are always local.
// - Stop removes the running tweens of an object without sending oncomplete. PutOnPath places a transform at a
//   fraction (0..1) of the length of a path through the given transforms.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInExpo,
		easeOutExpo,
		easeOutQuart,
		easeOutBounce
	}

	enum Kind { MoveTo, MoveAlongPath, ScaleTo, ScaleBy, RotateAdd, PunchScale, PunchPosition, ColorTo }

	Kind kind;
	Hashtable args;
	float time;
	float delay;
	float elapsed;
	bool ignoreTimeScale;
	bool isLocal;
	EaseType easeType;
	bool started;
	bool done;

	Vector3 from;
	Vector3 to;
	Vector3[] points;
	Renderer[] renderers;
	Color[] fromColors;
	Color toColor;

	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
			throw new ArgumentException("iTween.Hash needs name, value pairs; got " + args.Length + " arguments");
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
	public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleBy); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateAdd); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchScale); }
	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchPosition); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ColorTo); }

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.done = true;
			Destroy(tween);
		}
	}

	public static void PutOnPath(Transform target, Transform[] path, float percent)
	{
		Vector3[] positions = new Vector3[path.Length];
		for (int i = 0; i < path.Length; i++)
			positions[i] = path[i].position;
		target.position = PointOnPath(positions, percent);
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		Hashtable named = new Hashtable(args.Count);
		foreach (DictionaryEntry entry in args)
		{
			string name = entry.Key as string;
			named[name != null ? name.ToLowerInvariant() : entry.Key] = entry.Value;
		}
		if (kind == Kind.MoveTo && named.ContainsKey("path"))
			kind = Kind.MoveAlongPath;

		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = named;
		tween.time = Number(named, "time", 1f);
		tween.delay = Number(named, "delay", 0f);
		tween.ignoreTimeScale = Flag(named, "ignoretimescale", false);
		tween.isLocal = Flag(named, "islocal", false);
		tween.easeType = Ease(named);
		if (tween.delay <= 0f && tween.time <= 0f)
		{
			tween.Begin();
			tween.Apply(1f);
		}
	}

	void Update()
	{
		if (done)
			return;
		elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (elapsed < delay)
			return;
		if (!started)
			Begin();
		float t = time <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / time);
		Apply(t);
		if (t >= 1f)
			Complete();
	}

	// Reads the start values when the tween begins (after its delay) and works out the end values.
	void Begin()
	{
		started = true;
		switch (kind)
		{
			case Kind.MoveTo:
				from = isLocal ? transform.localPosition : transform.position;
				to = (Vector3)args["position"];
				break;
			case Kind.MoveAlongPath:
				Vector3[] path = (Vector3[])args["path"];
				if (Flag(args, "movetopath", true))
				{
					points = new Vector3[path.Length + 1];
					points[0] = isLocal ? transform.localPosition : transform.position;
					path.CopyTo(points, 1);
				}
				else
					points = path;
				break;
			case Kind.ScaleTo:
				from = transform.localScale;
				to = (Vector3)args["scale"];
				break;
			case Kind.ScaleBy:
				from = transform.localScale;
				to = Vector3.Scale(from, (Vector3)args["amount"]);
				break;
			case Kind.RotateAdd:
				from = isLocal ? transform.localEulerAngles : transform.eulerAngles;
				to = from + (Vector3)args["amount"];
				break;
			case Kind.PunchScale:
				from = transform.localScale;
				to = (Vector3)args["amount"];
				break;
			case Kind.PunchPosition:
				from = isLocal ? transform.localPosition : transform.position;
				to = (Vector3)args["amount"];
				break;
			case Kind.ColorTo:
				renderers = GetComponentsInChildren<Renderer>();
				fromColors = new Color[renderers.Length];
				for (int i = 0; i < renderers.Length; i++)
					fromColors[i] = renderers[i].material.color;
				toColor = (Color)args["color"];
				break;
		}
		Send("onstart", "onstarttarget", "onstartparams");
	}

	// Sets the animated value for the fraction t (0..1) of the tween's time.
	void Apply(float t)
	{
		float e = t >= 1f ? 1f : Eased(easeType, t);
		switch (kind)
		{
			case Kind.MoveTo:
				SetPosition(Vector3.LerpUnclamped(from, to, e));
				break;
			case Kind.MoveAlongPath:
				Vector3 point = PointOnPath(points, e);
				if (Flag(args, "orienttopath", false))
				{
					Vector3 ahead = PointOnPath(points, Mathf.Min(1f, e + 0.01f)) - point;
					if (ahead.sqrMagnitude > 0f)
					{
						Quaternion look = Quaternion.LookRotation(ahead);
						if (isLocal) transform.localRotation = look; else transform.rotation = look;
					}
				}
				SetPosition(point);
				break;
			case Kind.ScaleTo:
			case Kind.ScaleBy:
				transform.localScale = Vector3.LerpUnclamped(from, to, e);
				break;
			case Kind.RotateAdd:
				Quaternion rotation = Quaternion.Euler(Vector3.LerpUnclamped(from, to, e));
				if (isLocal) transform.localRotation = rotation; else transform.rotation = rotation;
				break;
			case Kind.PunchScale:
				transform.localScale = from + to * Punch(t);
				break;
			case Kind.PunchPosition:
				SetPosition(from + to * Punch(t));
				break;
			case Kind.ColorTo:
				for (int i = 0; i < renderers.Length; i++)
					if (renderers[i] != null)
						renderers[i].material.color = Color.Lerp(fromColors[i], toColor, e);
				break;
		}
	}

	void Complete()
	{
		done = true;
		Destroy(this);
		Send("oncomplete", "oncompletetarget", "oncompleteparams");
	}

	void SetPosition(Vector3 position)
	{
		if (isLocal) transform.localPosition = position; else transform.position = position;
	}

	void Send(string methodKey, string targetKey, string paramsKey)
	{
		string method = args[methodKey] as string;
		if (string.IsNullOrEmpty(method))
			return;
		GameObject receiver = args.ContainsKey(targetKey) ? args[targetKey] as GameObject : gameObject;
		if (receiver == null)
			return;
		object parameter = args[paramsKey];
		if (parameter != null)
			receiver.SendMessage(method, parameter, SendMessageOptions.DontRequireReceiver);
		else
			receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	static float Number(Hashtable args, string name, float fallback)
	{
		return args.ContainsKey(name) ? Convert.ToSingle(args[name]) : fallback;
	}

	static bool Flag(Hashtable args, string name, bool fallback)
	{
		return args.ContainsKey(name) ? Convert.ToBoolean(args[name]) : fallback;
	}

	static EaseType Ease(Hashtable args)
	{
		object value = args["easetype"];
		if (value is EaseType)
			return (EaseType)value;
		EaseType parsed;
		if (value is string && Enum.TryParse((string)value, out parsed))
			return parsed;
		return EaseType.easeOutExpo;
	}

	static float Eased(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.easeInExpo:
				return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo:
				return 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeOutQuart:
				float u = 1f - t;
				return 1f - u * u * u * u;
			case EaseType.easeOutBounce:
				if (t < 1f / 2.75f)
					return 7.5625f * t * t;
				if (t < 2f / 2.75f)
				{
					t -= 1.5f / 2.75f;
					return 7.5625f * t * t + 0.75f;
				}
				if (t < 2.5f / 2.75f)
				{
					t -= 2.25f / 2.75f;
					return 7.5625f * t * t + 0.9375f;
				}
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			default:
				return t;
		}
	}

	// A shake that swings twice either way and dies out, back to 0 at t = 1.
	static float Punch(float t)
	{
		if (t >= 1f)
			return 0f;
		return Mathf.Sin(t * Mathf.PI * 4f) * (1f - t);
	}

	// The point at fraction t of the way along the lines through the points, measured by length.
	static Vector3 PointOnPath(Vector3[] points, float t)
	{
		if (points.Length == 1)
			return points[0];
		float total = 0f;
		for (int i = 1; i < points.Length; i++)
			total += Vector3.Distance(points[i - 1], points[i]);
		if (total <= 0f)
			return points[points.Length - 1];
		float left = Mathf.Clamp01(t) * total;
		for (int i = 1; i < points.Length; i++)
		{
			float length = Vector3.Distance(points[i - 1], points[i]);
			if (left <= length && length > 0f)
				return Vector3.Lerp(points[i - 1], points[i], left / length);
			left -= length;
		}
		return points[points.Length - 1];
	}
}
