using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// News ticker of the HUD: strings wait in a queue and scroll one at a time from right to left
/// across the ticker bar. The colour tag (e.g. "[#ffffff]") is put in front of the text, as EZ GUI
/// text reads it. The text label is expected to be anchored on its left edge.
/// </summary>
public class UITicker : MonoBehaviour
{
	public SpriteText tickerText;
	public float scrollSpeed = 60f;
	public float startX = 200f;
	public float endX = -200f;

	private Queue<string> waitingStrings = new Queue<string>();
	private bool scrolling;

	public void AddString(string text, string colorTag)
	{
		if (string.IsNullOrEmpty(text))
			return;
		waitingStrings.Enqueue((colorTag ?? string.Empty) + text);
	}

	/// <summary>
	/// True while a string is scrolling or waiting.
	/// </summary>
	public bool HasActiveStrings()
	{
		return scrolling || waitingStrings.Count > 0;
	}

	void Update()
	{
		if (tickerText == null)
			return;

		Vector3 pos = tickerText.transform.localPosition;
		if (!scrolling)
		{
			if (waitingStrings.Count == 0)
				return;
			tickerText.Text = waitingStrings.Dequeue();
			pos.x = startX;
			tickerText.transform.localPosition = pos;
			scrolling = true;
			return;
		}

		pos.x -= scrollSpeed * Time.deltaTime;
		tickerText.transform.localPosition = pos;

		// Done once the right end of the text has passed the left end of the bar.
		float width = tickerText.UnclippedBottomRight.x - tickerText.UnclippedTopLeft.x;
		if (pos.x + width < endX)
		{
			tickerText.Text = string.Empty;
			scrolling = false;
		}
	}
}
