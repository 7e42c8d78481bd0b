using System.Collections;
using UnityEngine;

/// <summary>
/// Runs the EZ GUI sprite (or text) on this object once through a colour gradient: Play goes from
/// the first colour to the last over duration seconds of game time.
/// </summary>
public class EZGUIColorScroller : MonoBehaviour
{
	public Color[] colors = new Color[] { Color.white };
	public float duration = 1f;

	public void Play()
	{
		StopAllCoroutines();
		StartCoroutine(DoScroll());
	}

	private IEnumerator DoScroll()
	{
		SpriteRoot sprite = GetComponent<SpriteRoot>();
		SpriteText text = GetComponent<SpriteText>();
		if (colors == null || colors.Length == 0 || (sprite == null && text == null))
			yield break;

		float elapsed = 0f;
		while (true)
		{
			float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
			Color c = colors.Lerp(t);
			if (sprite != null)
				sprite.SetColor(c);
			if (text != null)
				text.SetColor(c);
			if (t >= 1f)
				yield break;
			yield return null;
			elapsed += Time.deltaTime;
		}
	}
}
