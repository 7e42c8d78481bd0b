// Stand-in for the Unity engine's legacy Animation, AnimationState, AnimationClip, AnimationCurve and the
// Animator (UnityEngine), written for this project: the play state the scripts set and read back. A playing
// state's time advances each frame; a non-looping state stops at the end of its clip. Nothing is posed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public float frameRate { get; set; } = 30f;
		public WrapMode wrapMode { get; set; } = WrapMode.Default;
		public bool legacy { get; set; } = true;

		internal static AnimationClip Blank(string name)
		{
			AnimationClip c = new AnimationClip();
			c.name = name ?? "";
			return c;
		}
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1,
		BasedOnClipBounds = 2,
		BasedOnUserBounds = 3
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public sealed class AnimationState
	{
		internal Animation owner;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			this.owner = owner;
			this.clip = clip;
			this.name = name;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public float length { get { return clip == null ? 0f : clip.length; } }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public sealed class Animation : Behaviour, IEnumerable, IEngineTick
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		// The clips the component holds (set from a prefab); each gets a state on first use.
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		[NonSerialized] bool statesBuilt;

		List<AnimationState> States
		{
			get
			{
				if (!statesBuilt)
				{
					statesBuilt = true;
					foreach (AnimationClip c in m_Animations ?? new AnimationClip[0])
						if (c != null && Find(c.name) == null) states.Add(new AnimationState(this, c, c.name));
					if (clip != null && Find(clip.name) == null) states.Add(new AnimationState(this, clip, clip.name));
				}
				return states;
			}
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in states)
				if (s.name == name) return s;
			return null;
		}

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; } = WrapMode.Default;
		public AnimationCullingType cullingType { get; set; } = AnimationCullingType.AlwaysAnimate;
		public bool animatePhysics { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in States)
					if (s.name == name) return s;
				return null;
			}
		}

		internal override void CopyEngineState(Component source, Dictionary<Object, Object> map)
		{
			Animation src = (Animation)source;
			clip = src.clip;
			playAutomatically = src.playAutomatically;
			wrapMode = src.wrapMode;
			cullingType = src.cullingType;
			animatePhysics = src.animatePhysics;
			m_Animations = src.m_Animations;
			statesBuilt = true;
			states.Clear();
			foreach (AnimationState s in src.States)
			{
				AnimationState c = new AnimationState(this, s.clip, s.name);
				c.enabled = s.enabled;
				c.weight = s.weight;
				c.speed = s.speed;
				c.time = s.time;
				c.layer = s.layer;
				c.wrapMode = s.wrapMode;
				c.blendMode = s.blendMode;
				states.Add(c);
			}
		}

		public int GetClipCount() { return States.Count; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			RemoveClip(newName);
			States.Add(new AnimationState(this, clip, newName));
		}

		public void RemoveClip(string clipName) { States.RemoveAll(s => s.name == clipName); }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States)
					if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		AnimationState DefaultState()
		{
			if (clip == null) return null;
			AnimationState s = this[clip.name];
			if (s == null)
			{
				s = new AnimationState(this, clip, clip.name);
				States.Add(s);
			}
			return s;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }

		public bool Play(PlayMode mode)
		{
			AnimationState s = DefaultState();
			if (s == null) return false;
			return Play(s.name, mode);
		}

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState o in States)
			{
				if (o == s) continue;
				if (mode == PlayMode.StopAll || o.layer == s.layer) Stop(o);
			}
			if (!s.enabled) s.time = 0f;
			s.enabled = true;
			s.weight = 1f;
			return true;
		}

		public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

		public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
		public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState s = this[animation];
			if (s == null) return;
			s.enabled = true;
			s.weight = targetWeight;
		}

		public void Stop()
		{
			foreach (AnimationState s in States) Stop(s);
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) Stop(s);
		}

		static void Stop(AnimationState s)
		{
			s.enabled = false;
			s.weight = 0f;
			s.time = 0f;
		}

		public void Rewind()
		{
			foreach (AnimationState s in States) s.time = 0f;
		}

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.time = 0f;
		}

		// Applies the current state to the object: nothing to pose here.
		public void Sample() { }

		public IEnumerator GetEnumerator() { return new List<AnimationState>(States).GetEnumerator(); }

		[NonSerialized] bool autoPlayed;

		void IEngineTick.Tick(float deltaTime)
		{
			if (!enabled) return;
			if (!autoPlayed)
			{
				// The default clip starts on the first frame, if playAutomatically.
				autoPlayed = true;
				if (playAutomatically && clip != null && !isPlaying) Play();
				return;
			}
			foreach (AnimationState s in States.ToArray())
			{
				if (!s.enabled) continue;
				s.time += deltaTime * s.speed;
				WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) continue;
				if ((s.speed >= 0f && s.time >= s.length) || (s.speed < 0f && s.time <= 0f)) Stop(s);
			}
		}
	}

	public struct Keyframe
	{
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}

		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	// Keys joined by cubic Hermite segments; clamped before the first and after the last key.
	[Serializable]
	public sealed class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

		public int length { get { return keys.Length; } }

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			Keyframe last = keys[keys.Length - 1];
			if (time >= last.time) return last.value;
			for (int i = 0; i < keys.Length - 1; i++)
			{
				Keyframe a = keys[i], b = keys[i + 1];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt;
				float t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
					+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
			}
			return last.value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}

	// Mecanim animator: parameters, triggers and the state asked to play, kept as values.
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> ints = new Dictionary<int, int>();
		readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		readonly HashSet<int> triggers = new HashSet<int>();

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public Vector3 deltaPosition { get { return Vector3.zero; } }
		public Quaternion deltaRotation { get { return Quaternion.identity; } }
		public Quaternion rootRotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}
		public Vector3 rootPosition
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		// The state last asked to play on each layer.
		public string currentStateName { get; private set; }
		public int currentStateHash { get; private set; }

		// A stable hash of the name (CRC-32 of its UTF-8 bytes).
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { floats[id] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value, float dampTime, float deltaTime) { SetFloat(id, value); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }

		public void SetInteger(string name, int value) { ints[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { ints[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { int v; return ints.TryGetValue(id, out v) ? v : 0; }

		public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { bools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }

		public void SetTrigger(string name) { triggers.Add(StringToHash(name)); }
		public void SetTrigger(int id) { triggers.Add(id); }
		public void ResetTrigger(string name) { triggers.Remove(StringToHash(name)); }
		public void ResetTrigger(int id) { triggers.Remove(id); }
		public bool IsTriggerSet(string name) { return triggers.Contains(StringToHash(name)); }

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			currentStateName = stateName;
			currentStateHash = StringToHash(stateName);
		}

		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			currentStateName = null;
			currentStateHash = stateNameHash;
		}

		// Back to the default state with the parameters cleared.
		public void Rebind()
		{
			floats.Clear();
			ints.Clear();
			bools.Clear();
			triggers.Clear();
			currentStateName = null;
			currentStateHash = 0;
		}
	}
}
