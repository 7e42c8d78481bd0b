using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Small helpers used across the game, most of them as extension methods.
/// </summary>
public static class ExtensionMethods
{
	/// <summary>
	/// Maps value linearly from the range from1..to1 onto from2..to2, without clamping; e.g.
	/// 20 in 0..40 onto 1..3 gives 2.
	/// </summary>
	public static float Remap(this float value, float from1, float to1, float from2, float to2)
	{
		return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
	}

	/// <summary>
	/// Deletes a folder with everything in it; a missing folder is not an error.
	/// </summary>
	public static void DeleteDirectory(string path)
	{
		if (Directory.Exists(path))
		{
			Directory.Delete(path, true);
		}
	}

	/// <summary>
	/// Depth-first search below t for a child named name, in child order. maxDepth 1 checks the
	/// direct children only. Returns null when none is found, logged unless logIfNotFound is false.
	/// </summary>
	public static Transform GetChildTransformOfName(this Transform t, string name, int maxDepth, bool logIfNotFound = true)
	{
		Transform found = FindChildOfName(t, name, maxDepth);
		if (found == null && logIfNotFound)
		{
			Debug.LogWarning("GetChildTransformOfName: no child named '" + name + "' below " + t.name);
		}
		return found;
	}

	private static Transform FindChildOfName(Transform t, string name, int maxDepth)
	{
		if (maxDepth <= 0)
		{
			return null;
		}
		foreach (Transform child in t)
		{
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindChildOfName(child, name, maxDepth - 1);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Detaches every child of t and destroys it: at once by default, or at the end of the frame
	/// when immediate is false. Detaching first means t has no children right after the call.
	/// </summary>
	public static void DetachAndDestroyChildren(this Transform t, bool immediate = true)
	{
		List<Transform> children = new List<Transform>();
		foreach (Transform child in t)
		{
			children.Add(child);
		}
		foreach (Transform child in children)
		{
			child.parent = null;
			if (immediate)
			{
				Object.DestroyImmediate(child.gameObject);
			}
			else
			{
				Object.Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Gives t the local position, rotation and scale of source.
	/// </summary>
	public static void CopyTransformLocally(this Transform t, Transform source)
	{
		t.localPosition = source.localPosition;
		t.localRotation = source.localRotation;
		t.localScale = source.localScale;
	}

	/// <summary>
	/// Sets t's local transform to the identity: no offset, no rotation, scale one.
	/// </summary>
	public static void ResetTransformLocally(this Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	/// <summary>
	/// Coroutine that plays a legacy animation clip to its end and then calls onComplete. Unless
	/// useTimeScale is true the clip advances in real time, so it also plays while Time.timeScale
	/// is 0 (captures, cutscenes).
	/// </summary>
	public static IEnumerator PlayRT(this Animation animation, string clipName, bool useTimeScale = false, System.Action onComplete = null)
	{
		AnimationState state = animation[clipName];
		if (state == null)
		{
			Debug.LogWarning("PlayRT: no animation clip named '" + clipName + "'");
		}
		else
		{
			animation.Play(clipName);
			if (state.length > 0f)
			{
				float progress = 0f;
				float lastTime = Time.realtimeSinceStartup;
				while (progress < 1f)
				{
					float now = Time.realtimeSinceStartup;
					float delta = useTimeScale ? Time.deltaTime : now - lastTime;
					lastTime = now;
					progress = Mathf.Clamp01(progress + delta * Mathf.Abs(state.speed == 0f ? 1f : state.speed) / state.length);
					state.normalizedTime = progress;
					animation.Sample();
					if (progress < 1f)
					{
						yield return null;
					}
				}
			}
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Whether the object itself is set active (its own flag, not its parents').
	/// </summary>
	public static bool GetActive(this GameObject go)
	{
		return go.activeSelf;
	}

	/// <summary>
	/// Makes the list clip its items again on each of the next three frames, so items added or
	/// resized this frame are clipped once their sizes have settled.
	/// </summary>
	public static void ReClipItemsIn3Frames(this UIScrollList list)
	{
		list.StartCoroutine(ReClipItemsOverFrames(list, 3));
	}

	private static IEnumerator ReClipItemsOverFrames(UIScrollList list, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			yield return null;
			if (list == null)
			{
				yield break;
			}
			list.ReClipItems();
		}
	}

	/// <summary>
	/// Colour at t (0..1) along a gradient through all the colours, evenly spaced; e.g. three
	/// colours give the middle one at 0.5.
	/// </summary>
	public static Color Lerp(this Color[] colors, float t)
	{
		if (colors.Length == 1)
		{
			return colors[0];
		}
		float scaled = Mathf.Clamp01(t) * (colors.Length - 1);
		int ix = Mathf.Min((int)scaled, colors.Length - 2);
		return Color.Lerp(colors[ix], colors[ix + 1], scaled - ix);
	}

	/// <summary>
	/// The dictionary's entries as a new list, e.g. to pick one by index.
	/// </summary>
	public static List<KeyValuePair<K, V>> ToDynList<K, V>(this Dictionary<K, V> dict)
	{
		return new List<KeyValuePair<K, V>>(dict);
	}
}
