// Stand-in for the Unity engine's audio, physics and particle types (UnityEngine), written for this project:
// AudioSource/AudioClip/AudioListener keep their play state (a non-looping sound stops at the end of its
// clip); colliders are plain state and physics queries hit nothing; ParticleSystem keeps its play state.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		public int frequency { get; internal set; } = 44100;

		internal static AudioClip Blank(string name)
		{
			AudioClip c = new AudioClip();
			c.name = name ?? "";
			return c;
		}
	}

	public sealed class AudioSource : Behaviour, IEngineTick
	{
		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float time { get; set; }
		[field: NonSerialized] public bool isPlaying { get; private set; }

		public void Play()
		{
			time = 0f;
			isPlaying = clip != null;
		}

		public void Play(ulong delay) { Play(); }

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		public void Stop()
		{
			isPlaying = false;
			time = 0f;
		}

		public void Pause() { isPlaying = false; }

		[NonSerialized] bool awakePlayed;

		void IEngineTick.Tick(float deltaTime)
		{
			if (!awakePlayed)
			{
				awakePlayed = true;
				if (playOnAwake && clip != null && !isPlaying) Play();
			}
			if (!isPlaying || !enabled) return;
			time += deltaTime * Mathf.Abs(pitch);
			float length = clip == null ? 0f : clip.length;
			if (time >= length)
			{
				if (loop && length > 0f) time = Mathf.Repeat(time, length);
				else Stop();
			}
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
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
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	// No colliders are simulated: every query misses.
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point) { return null; }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask) { return null; }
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

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < 32; i++)
				if (names[i] == layerName) return i;
			if (nextUser > 31) return -1;
			names[nextUser] = layerName;
			return nextUser++;
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
		}
	}

	public sealed class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }
		public bool isStopped { get { return !isPlaying; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			isPlaying = true;
			if (!withChildren) return;
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
				if (ps != this) ps.isPlaying = true;
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			isPlaying = false;
			if (!withChildren) return;
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
				if (ps != this) ps.isPlaying = false;
		}

		public void Clear() { }
		public void Emit(int count) { }
	}
}
