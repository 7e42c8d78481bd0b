// Stand-in for the Unity engine's audio, physics and particle types (UnityEngine), written for this project:
// AudioSource keeps its play state (a non-looping sound stops at the end of its clip; clips without a file
// have length 0); colliders are boxes (BoxCollider center/size, any other collider the unit box of its
// object) that send the trigger messages when they overlap a trigger; physics queries hit nothing;
// ParticleSystem keeps its state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }

		internal static AudioClip Blank(string name)
		{
			AudioClip c = new AudioClip();
			c.name = name ?? "";
			return c;
		}
	}

	public sealed class AudioSource : Behaviour, IEngineTick
	{
		// Set from a prefab: the clip starts on the first frame.
		internal bool playOnAwake = true;
		[NonSerialized] bool awakePlayed;
		[NonSerialized] bool playing;

		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public float minDistance { get; set; } = 1f;
		public float time { get; set; }
		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			time = 0f;
			playing = clip != null;
		}

		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		public void Stop()
		{
			playing = false;
			time = 0f;
		}

		void IEngineTick.Tick(float deltaTime)
		{
			if (!awakePlayed)
			{
				awakePlayed = true;
				if (playOnAwake && clip != null && !playing) Play();
			}
			if (!playing) return;
			time += deltaTime * Mathf.Abs(pitch);
			float length = clip == null ? 0f : clip.length;
			if (time >= length)
			{
				if (loop && length > 0f) time = Mathf.Repeat(time, length);
				else Stop();
			}
		}
	}

	public sealed class AudioListener : Behaviour { }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Collider2D : Behaviour { }

	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	public struct RaycastHit
	{
		public float distance { get; internal set; }
	}

	// Raycasts miss. Each frame after FixedUpdate, every pair of enabled colliders on two active objects, one
	// of them a trigger, whose world boxes overlap gets OnTriggerEnter (first frame), OnTriggerStay (later
	// frames) and OnTriggerExit (when they part), sent to both objects' scripts with the other collider. A
	// collider that is disabled, deactivated or destroyed leaves its pairs without a message.
	public static class Physics
	{
		static Dictionary<(int, int), (Collider, Collider)> touching = new Dictionary<(int, int), (Collider, Collider)>();

		internal static void SimulateTriggers()
		{
			var colliders = new List<Collider>();
			foreach (Object o in EngineLoop.FindLiveObjects(typeof(Collider)))
				if (((Collider)o).enabled) colliders.Add((Collider)o);
			var now = new Dictionary<(int, int), (Collider, Collider)>();
			var boxes = new Bounds[colliders.Count];
			for (int i = 0; i < colliders.Count; i++) boxes[i] = WorldBox(colliders[i]);
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if ((a.isTrigger || b.isTrigger) && !ReferenceEquals(a.gameObject, b.gameObject) && Overlap(boxes[i], boxes[j]))
						now[(a.GetHashCode(), b.GetHashCode())] = (a, b);
				}
			var before = touching;
			touching = now;
			var live = new HashSet<int>();
			foreach (Collider c in colliders) live.Add(c.GetHashCode());
			foreach (var pair in before)
				if (!now.ContainsKey(pair.Key) && live.Contains(pair.Key.Item1) && live.Contains(pair.Key.Item2))
					Send(pair.Value, "OnTriggerExit");
			foreach (var pair in now)
				Send(pair.Value, before.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter");
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y
				&& a.min.z <= b.max.z && b.min.z <= a.max.z;
		}

		static void Send((Collider a, Collider b) pair, string message)
		{
			if (!pair.a.destroyed && !pair.b.destroyed) EngineLoop.DeliverMessage(pair.a.gameObject, message, pair.b);
			if (!pair.a.destroyed && !pair.b.destroyed) EngineLoop.DeliverMessage(pair.b.gameObject, message, pair.a);
		}

		static Bounds WorldBox(Collider c)
		{
			var box = c as BoxCollider;
			Vector3 center = box != null ? box.center : Vector3.zero, size = box != null ? box.size : Vector3.one;
			Bounds world = new Bounds(c.transform.TransformPoint(center), Vector3.zero);
			for (int k = 0; k < 8; k++)
				world.Encapsulate(c.transform.TransformPoint(center + Vector3.Scale(size * 0.5f,
					new Vector3((k & 1) == 0 ? -1 : 1, (k & 2) == 0 ? -1 : 1, (k & 4) == 0 ? -1 : 1))));
			return world;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point) { return null; }
	}

	// Layer names: Unity's built-in layers, then each other name the code asks for gets the next free user
	// layer (8..31), standing in for the project's layer settings.
	public struct LayerMask
	{
		static readonly string[] names = new string[32];
		static int nextUser = 8;

		static LayerMask()
		{
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < 32; i++)
				if (names[i] == layerName) return i;
			if (nextUser > 31) return -1;
			names[nextUser] = layerName;
			return nextUser++;
		}
	}

	public sealed class ParticleSystem : Component
	{
		[NonSerialized] bool playing;

		public bool enableEmission { get; set; } = true;

		public void Play() { playing = true; }
	}
}
