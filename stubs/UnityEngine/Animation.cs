// Stand-in for the Unity engine's legacy Animation, AnimationState, AnimationClip, AnimationCurve and the
// Animator (UnityEngine), written for this project: the play state the scripts set and read back (which
// states are playing, their speed and time, the animator's parameters and triggers). Nothing is posed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length { get; internal set; }

		internal static AnimationClip Blank(string name)
		{
			AnimationClip c = new AnimationClip();
			c.name = name ?? "";
			return c;
		}
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1
	}

	public sealed class AnimationState
	{
		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
		}

		internal bool playing;

		public AnimationClip clip { get; private set; }
		public string name { get; private set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float length { get { return clip == null ? 0f : clip.length; } }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		// The clips the component holds (set from a prefab); each gets a state on first use.
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		[NonSerialized] bool statesBuilt;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public AnimationCullingType cullingType { get; set; } = AnimationCullingType.BasedOnRenderers;

		List<AnimationState> States
		{
			get
			{
				if (!statesBuilt)
				{
					statesBuilt = true;
					foreach (AnimationClip c in m_Animations ?? new AnimationClip[0])
						if (c != null && Find(c.name) == null) states.Add(new AnimationState(c, c.name));
				}
				if (clip != null && Find(clip.name) == null) states.Add(new AnimationState(clip, clip.name));
				return states;
			}
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in states)
				if (s.name == name) return s;
			return null;
		}

		public AnimationState this[string name]
		{
			get { return States.Find(s => s.name == name); }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			States.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(clip, newName));
		}

		// Plays the default clip.
		public bool Play()
		{
			if (clip == null) return false;
			return Play(clip.name);
		}

		// The state plays from its start (or goes on if already playing); the others stop.
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState o in states)
				if (o != s) StopState(o);
			if (!s.playing) s.time = 0f;
			s.playing = true;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }

		public void Stop()
		{
			foreach (AnimationState s in States) StopState(s);
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) StopState(s);
		}

		static void StopState(AnimationState s)
		{
			s.playing = false;
			s.time = 0f;
		}

		// Applies the current state to the object: nothing to pose here.
		public void Sample() { }

		public IEnumerator GetEnumerator() { return new List<AnimationState>(States).GetEnumerator(); }

		internal override void CopyEngineState(Component source, Dictionary<Object, Object> map)
		{
			Animation src = (Animation)source;
			clip = src.clip;
			playAutomatically = src.playAutomatically;
			cullingType = src.cullingType;
			m_Animations = src.m_Animations;
			statesBuilt = true;
			states.Clear();
			foreach (AnimationState s in src.States)
			{
				AnimationState c = new AnimationState(s.clip, s.name);
				c.playing = s.playing;
				c.speed = s.speed;
				c.time = s.time;
				states.Add(c);
			}
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
	}

	// Keys (set in a prefab) joined by cubic Hermite segments; clamped before the first and after the last key.
	[Serializable]
	public sealed class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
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
	}

	// Mecanim animator: parameters, triggers and the state asked to play, kept as values. No root motion.
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly HashSet<string> triggers = new HashSet<string>();
		[NonSerialized] string playing;

		public Vector3 deltaPosition { get { return Vector3.zero; } }

		public Quaternion rootRotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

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

		public void SetFloat(int id, float value) { floats[id] = value; }

		public void SetTrigger(string name) { triggers.Add(name); }

		public void ResetTrigger(string name) { triggers.Remove(name); }

		public void Play(string stateName) { playing = stateName; }

		// Back to the default state with the parameters cleared.
		public void Rebind()
		{
			floats.Clear();
			triggers.Clear();
			playing = null;
		}
	}
}
