// Stand-in for EZ GUI's EZAnimation and the animations FadeSpriteAlpha, FadeSprite, FadeText and AnimatePosition
// (global namespace), written for this project: Do starts an animation of a sprite's colour or alpha, a label's
// colour or an object's local position. It runs over the frame loop in real time (so it also runs while
// Time.timeScale is 0): after the delay the start delegate runs, the value moves along the interpolator, and at
// the end the end value is set and the completion delegate runs. With no duration and no delay it ends at once,
// inside Do. An animation whose object is destroyed stops without its delegates.
using System.Collections.Generic;
using UnityEngine;

public abstract class EZAnimation
{
	public enum ANIM_MODE
	{
		// From the current value by the given amount.
		By,
		// From the current value to the given one.
		To,
		// From the first given value to the second.
		FromTo
	}

	public enum EASING_TYPE
	{
		Linear
	}

	public delegate float Interpolator(float time, float start, float delta, float duration);

	public delegate void CompletionDelegate(EZAnimation anim);

	public static float linear(float time, float start, float delta, float duration)
	{
		if (duration <= 0f || time >= duration)
			return start + delta;
		return start + delta * (time / duration);
	}

	public static Interpolator GetInterpolator(EASING_TYPE type)
	{
		switch (type)
		{
			default:
				return linear;
		}
	}

	protected ANIM_MODE mode;
	protected Interpolator interpolator;
	protected float duration;
	protected float delay;
	CompletionDelegate startDelegate;
	CompletionDelegate endDelegate;
	float startTime;
	bool started;

	// Whether the animated object is gone.
	protected abstract bool TargetGone { get; }

	// Takes the start and end values (the current value is read here for By and To).
	protected abstract void Begin();

	// Sets the value for the time since the start.
	protected abstract void Apply(float time);

	protected abstract void ApplyEnd();

	protected void Run(ANIM_MODE m, Interpolator interp, float dur, float wait, CompletionDelegate startDel, CompletionDelegate del)
	{
		mode = m;
		interpolator = interp ?? linear;
		duration = Mathf.Max(0f, dur);
		delay = Mathf.Max(0f, wait);
		startDelegate = startDel;
		endDelegate = del;
		startTime = Time.realtimeSinceStartup;
		if (duration <= 0f && delay <= 0f)
		{
			Step(startTime);
			return;
		}
		EZAnimator.Add(this);
	}

	// Moves the animation on to real time now; false once it has ended.
	internal bool Step(float now)
	{
		if (TargetGone)
			return false;
		float t = now - startTime - delay;
		if (t < 0f)
			return true;
		if (!started)
		{
			started = true;
			Begin();
			if (startDelegate != null)
				startDelegate(this);
			if (TargetGone)
				return false;
		}
		if (t < duration)
		{
			Apply(t);
			return true;
		}
		ApplyEnd();
		if (endDelegate != null)
			endDelegate(this);
		return false;
	}

	protected static Color Lerp(Interpolator interp, float time, Color a, Color b, float dur)
	{
		return new Color(interp(time, a.r, b.r - a.r, dur), interp(time, a.g, b.g - a.g, dur), interp(time, a.b, b.b - a.b, dur), interp(time, a.a, b.a - a.a, dur));
	}

	protected static Color Target(ANIM_MODE m, Color current, Color begin, Color dest, out Color from)
	{
		from = m == ANIM_MODE.FromTo ? begin : current;
		if (m == ANIM_MODE.By)
			return new Color(current.r + dest.r, current.g + dest.g, current.b + dest.b, current.a + dest.a);
		return dest;
	}
}

// Runs the animations each frame (one hidden object that survives scene loads).
sealed class EZAnimator : MonoBehaviour
{
	static EZAnimator driver;
	readonly List<EZAnimation> running = new List<EZAnimation>();

	internal static void Add(EZAnimation anim)
	{
		if (driver == null)
		{
			GameObject go = new GameObject("EZAnimator");
			DontDestroyOnLoad(go);
			driver = go.AddComponent<EZAnimator>();
		}
		driver.running.Add(anim);
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		foreach (EZAnimation anim in running.ToArray())
		{
			bool more;
			try
			{
				more = anim.Step(now);
			}
			catch
			{
				running.Remove(anim);
				throw;
			}
			if (!more)
				running.Remove(anim);
		}
	}
}

// Fades a sprite's alpha (only the alpha of the colours given is used).
public class FadeSpriteAlpha : EZAnimation
{
	SpriteRoot sprite;
	Color begin;
	Color dest;
	float from;
	float to;

	public static FadeSpriteAlpha Do(SpriteRoot sprite, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur)
	{
		return Do(sprite, mode, begin, dest, interp, dur, 0f, null, null);
	}

	public static FadeSpriteAlpha Do(SpriteRoot sprite, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		return Do(sprite, mode, dest, dest, interp, dur, delay, startDel, del);
	}

	public static FadeSpriteAlpha Do(SpriteRoot sprite, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		FadeSpriteAlpha anim = new FadeSpriteAlpha();
		anim.sprite = sprite;
		anim.begin = begin;
		anim.dest = dest;
		anim.Run(mode, interp, dur, delay, startDel, del);
		return anim;
	}

	protected override bool TargetGone
	{
		get { return sprite == null; }
	}

	protected override void Begin()
	{
		from = mode == ANIM_MODE.FromTo ? begin.a : sprite.color.a;
		to = mode == ANIM_MODE.By ? sprite.color.a + dest.a : dest.a;
	}

	protected override void Apply(float time)
	{
		SetAlpha(interpolator(time, from, to - from, duration));
	}

	protected override void ApplyEnd()
	{
		SetAlpha(to);
	}

	void SetAlpha(float a)
	{
		Color c = sprite.color;
		c.a = a;
		sprite.SetColor(c);
	}
}

// Fades a sprite's colour.
public class FadeSprite : EZAnimation
{
	SpriteRoot sprite;
	Color begin;
	Color dest;
	Color from;
	Color to;

	public static FadeSprite Do(SpriteRoot sprite, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		return Do(sprite, mode, dest, dest, interp, dur, delay, startDel, del);
	}

	public static FadeSprite Do(SpriteRoot sprite, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		FadeSprite anim = new FadeSprite();
		anim.sprite = sprite;
		anim.begin = begin;
		anim.dest = dest;
		anim.Run(mode, interp, dur, delay, startDel, del);
		return anim;
	}

	protected override bool TargetGone
	{
		get { return sprite == null; }
	}

	protected override void Begin()
	{
		to = Target(mode, sprite.color, begin, dest, out from);
	}

	protected override void Apply(float time)
	{
		sprite.SetColor(Lerp(interpolator, time, from, to, duration));
	}

	protected override void ApplyEnd()
	{
		sprite.SetColor(to);
	}
}

// Fades a label's colour.
public class FadeText : EZAnimation
{
	SpriteText label;
	Color begin;
	Color dest;
	Color from;
	Color to;

	public static FadeText Do(SpriteText text, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		return Do(text, mode, dest, dest, interp, dur, delay, startDel, del);
	}

	public static FadeText Do(SpriteText text, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		FadeText anim = new FadeText();
		anim.label = text;
		anim.begin = begin;
		anim.dest = dest;
		anim.Run(mode, interp, dur, delay, startDel, del);
		return anim;
	}

	protected override bool TargetGone
	{
		get { return label == null; }
	}

	protected override void Begin()
	{
		to = Target(mode, label.color, begin, dest, out from);
	}

	protected override void Apply(float time)
	{
		label.SetColor(Lerp(interpolator, time, from, to, duration));
	}

	protected override void ApplyEnd()
	{
		label.SetColor(to);
	}
}

// Moves an object's local position.
public class AnimatePosition : EZAnimation
{
	GameObject target;
	Vector3 begin;
	Vector3 dest;
	Vector3 from;
	Vector3 to;

	public static AnimatePosition Do(GameObject obj, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		return Do(obj, mode, dest, dest, interp, dur, delay, startDel, del);
	}

	public static AnimatePosition Do(GameObject obj, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		AnimatePosition anim = new AnimatePosition();
		anim.target = obj;
		anim.begin = begin;
		anim.dest = dest;
		anim.Run(mode, interp, dur, delay, startDel, del);
		return anim;
	}

	protected override bool TargetGone
	{
		get { return target == null; }
	}

	protected override void Begin()
	{
		Vector3 current = target.transform.localPosition;
		from = mode == ANIM_MODE.FromTo ? begin : current;
		to = mode == ANIM_MODE.By ? current + dest : dest;
	}

	protected override void Apply(float time)
	{
		target.transform.localPosition = new Vector3(interpolator(time, from.x, to.x - from.x, duration), interpolator(time, from.y, to.y - from.y, duration), interpolator(time, from.z, to.z - from.z, duration));
	}

	protected override void ApplyEnd()
	{
		target.transform.localPosition = to;
	}
}
