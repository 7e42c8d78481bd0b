using UnityEngine;

/// <summary>
/// Speech bubble shown in the world above an NPC or a caged runner. The owner places it and
/// switches it on and off; lineIx records which chat line it shows (-1 when free).
/// </summary>
public class WorldChatBubble : MonoBehaviour
{
	public SpriteText bubbleText;

	[HideInInspector]
	public int lineIx = -1;

	public void Display(string text)
	{
		bubbleText.Text = text;
	}
}
