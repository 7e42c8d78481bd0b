// Stand-in for EZ GUI's SpriteText (global namespace), written for this project: a text label that holds its
// text, colour, character size, spacing, anchor and font, and lays the text out to answer the size questions
// callers ask (display string with line breaks, line count, width, corners). Nothing is drawn. There are no font
// metrics: a character is half the character size wide, or a whole one for wide (CJK, full-width) characters,
// times characterSpacing; lines break at "\n" and, when maxWidth is set, at spaces (or inside a word that is
// longer than a line). Colour tags like "[#ffffff]" take no room and are dropped from PlainText.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos
	{
		Upper_Left,
		Upper_Center,
		Upper_Right,
		Middle_Left,
		Middle_Center,
		Middle_Right,
		Lower_Left,
		Lower_Center,
		Lower_Right
	}

	public enum Alignment_Type
	{
		Left,
		Center,
		Right
	}

	[SerializeField]
	protected string text = "";

	public float characterSize = 1f;
	public float characterSpacing = 1f;
	public float lineSpacing = 1.1f;
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public Alignment_Type alignment = Alignment_Type.Left;
	// Width at which lines wrap; 0 = no wrapping.
	public float maxWidth;
	public bool multiline = true;
	public bool parseColorTags = true;
	public bool removeUnsupportedCharacters = true;
	public Color color = Color.white;
	public TextAsset font;
	[HideInInspector]
	public bool isClone;

	[SerializeField]
	Material fontMaterial;

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}

	// The text without colour tags.
	public string PlainText
	{
		get
		{
			if (!parseColorTags)
				return text;
			StringBuilder sb = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				int tagLength = ColorTagLength(text, i);
				if (tagLength > 0)
				{
					i += tagLength - 1;
					continue;
				}
				sb.Append(text[i]);
			}
			return sb.ToString();
		}
	}

	// The text as laid out: the same characters and tags, with a "\n" wherever a line wraps.
	public string DisplayString
	{
		get { return string.Join("\n", LayOut().ToArray()); }
	}

	public int GetDisplayLineCount()
	{
		return LayOut().Count;
	}

	// Distance from one line to the next.
	public float LineSpan
	{
		get { return characterSize * lineSpacing; }
	}

	// Width of s on one line, in the label's local units.
	public float GetWidth(string s)
	{
		return MeasureLine(s ?? "");
	}

	// Corners of the laid-out text in the label's local space, placed by the anchor. Nothing is clipped, so the
	// clipped and unclipped corners are the same.
	public Vector3 TopLeft
	{
		get { return Corner(true); }
	}

	public Vector3 BottomRight
	{
		get { return Corner(false); }
	}

	public Vector3 UnclippedTopLeft
	{
		get { return Corner(true); }
	}

	public Vector3 UnclippedBottomRight
	{
		get { return Corner(false); }
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	public void SetAnchor(Anchor_Pos a)
	{
		anchor = a;
	}

	public void SetFont(TextAsset newFont, Material newFontMaterial)
	{
		font = newFont;
		fontMaterial = newFontMaterial;
	}

	// The layout is worked out from the current fields whenever a size is asked, and nothing is drawn, so
	// there is no mesh or cached size to rebuild.
	public void UpdateMesh()
	{
	}

	public void CalcSize()
	{
	}

	// ---- layout ----

	// Length of the colour tag "[#rrggbb]" or "[#rrggbbaa]" starting at i, or 0.
	int ColorTagLength(string s, int i)
	{
		if (!parseColorTags || s[i] != '[' || i + 1 >= s.Length || s[i + 1] != '#')
			return 0;
		int digits = 0;
		int j = i + 2;
		while (j < s.Length && IsHexDigit(s[j]))
		{
			digits++;
			j++;
		}
		if (j < s.Length && s[j] == ']' && (digits == 6 || digits == 8))
			return j - i + 1;
		return 0;
	}

	static bool IsHexDigit(char c)
	{
		return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
	}

	static bool IsWide(char c)
	{
		return c >= '\u2E80' && !(c >= '\uFF61' && c <= '\uFFDC');
	}

	float CharWidth(char c)
	{
		return (IsWide(c) ? 1f : 0.5f) * characterSize * characterSpacing;
	}

	float MeasureLine(string s)
	{
		float w = 0f;
		for (int i = 0; i < s.Length; i++)
		{
			int tagLength = ColorTagLength(s, i);
			if (tagLength > 0)
			{
				i += tagLength - 1;
				continue;
			}
			if (s[i] == '\n')
				continue;
			w += CharWidth(s[i]);
		}
		return w;
	}

	List<string> LayOut()
	{
		List<string> lines = new List<string>();
		bool wrap = multiline && maxWidth > 0f;
		StringBuilder line = new StringBuilder();
		float lineWidth = 0f;
		bool lineHasChars = false;
		int lastSpace = -1;
		for (int i = 0; i < text.Length; i++)
		{
			int tagLength = ColorTagLength(text, i);
			if (tagLength > 0)
			{
				line.Append(text, i, tagLength);
				i += tagLength - 1;
				continue;
			}
			char c = text[i];
			if (c == '\n')
			{
				lines.Add(line.ToString());
				line.Length = 0;
				lineWidth = 0f;
				lineHasChars = false;
				lastSpace = -1;
				continue;
			}
			float cw = CharWidth(c);
			if (wrap && lineHasChars && lineWidth + cw > maxWidth)
			{
				if (c == ' ')
				{
					// The space at a wrap point is dropped.
					lines.Add(line.ToString());
					line.Length = 0;
					lineWidth = 0f;
					lineHasChars = false;
					lastSpace = -1;
					continue;
				}
				if (lastSpace >= 0)
				{
					string rest = line.ToString(lastSpace + 1, line.Length - lastSpace - 1);
					lines.Add(line.ToString(0, lastSpace));
					line.Length = 0;
					line.Append(rest);
					lineWidth = MeasureLine(rest);
					lineHasChars = lineWidth > 0f;
				}
				else
				{
					lines.Add(line.ToString());
					line.Length = 0;
					lineWidth = 0f;
					lineHasChars = false;
				}
				lastSpace = -1;
			}
			line.Append(c);
			lineWidth += cw;
			lineHasChars = true;
			if (c == ' ')
				lastSpace = line.Length - 1;
		}
		lines.Add(line.ToString());
		return lines;
	}

	Vector3 Corner(bool topLeft)
	{
		float w = 0f;
		float h = 0f;
		if (text.Length > 0)
		{
			List<string> lines = LayOut();
			foreach (string l in lines)
				w = Mathf.Max(w, MeasureLine(l));
			h = characterSize + (lines.Count - 1) * LineSpan;
		}
		float fx = 0f;
		float fy = 0f;
		switch (anchor)
		{
			case Anchor_Pos.Upper_Center:
			case Anchor_Pos.Middle_Center:
			case Anchor_Pos.Lower_Center:
				fx = 0.5f;
				break;
			case Anchor_Pos.Upper_Right:
			case Anchor_Pos.Middle_Right:
			case Anchor_Pos.Lower_Right:
				fx = 1f;
				break;
		}
		switch (anchor)
		{
			case Anchor_Pos.Middle_Left:
			case Anchor_Pos.Middle_Center:
			case Anchor_Pos.Middle_Right:
				fy = 0.5f;
				break;
			case Anchor_Pos.Lower_Left:
			case Anchor_Pos.Lower_Center:
			case Anchor_Pos.Lower_Right:
				fy = 1f;
				break;
		}
		if (topLeft)
			return new Vector3(-w * fx, h * fy, 0f);
		return new Vector3(w * (1f - fx), -h * (1f - fy), 0f);
	}
}
