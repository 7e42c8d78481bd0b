// Stand-in for SpriteManager 2's sprite classes (SpriteRoot, SpriteBase, AutoSpriteBase, PackedSprite, SimpleSprite,
// ManualSprite) and the animation records TextureAnim / UVAnimation (global namespace), written for this project:
// a sprite holds its size, colour, hidden state, UV window and current animation. Nothing is drawn; hiding a
// sprite switches off its Renderer when it has one.
using System;
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
	public float width;
	public float height;
	public Color color = Color.white;
	public bool hideAtStart;
	[HideInInspector]
	public bool isClone;
	public Camera renderCamera;
	public Vector2 lowerLeftPixel;
	public Vector2 pixelDimensions;

	[SerializeField]
	protected bool m_hidden;

	[SerializeField]
	Rect uvRect = new Rect(0f, 0f, 1f, 1f);

	protected virtual void Awake()
	{
		// A sprite is drawn by a MeshRenderer with the sprite's material, added when the object has none.
		Renderer r = GetComponent<Renderer>() ?? gameObject.AddComponent<MeshRenderer>();
		if (r.sharedMaterial == null)
			r.sharedMaterial = new Material((Shader)null);
		if (hideAtStart)
			Hide(true);
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	public virtual void Hide(bool val)
	{
		m_hidden = val;
		Renderer r = GetComponent<Renderer>();
		if (r != null)
			r.enabled = !val;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	// Size in world units and the pixel area of the texture the sprite shows.
	public void Setup(float w, float h, Vector2 lowerleftPixel, Vector2 pixeldimensions)
	{
		lowerLeftPixel = lowerleftPixel;
		pixelDimensions = pixeldimensions;
		SetSize(w, h);
	}

	public virtual void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	// The part of the texture shown, in UV space (0..1).
	public void SetUVs(Rect uv)
	{
		uvRect = uv;
	}
}

// A sprite with a list of named animations; PlayAnim selects one by index or by name.
public abstract class SpriteBase : SpriteRoot
{
	[SerializeField]
	internal int curAnimIndex;

	// Number of animations, or -1 when the sprite carries no animation list (then any index is taken as given).
	internal virtual int AnimCount { get { return -1; } }

	internal virtual int AnimIndex(string name) { return -1; }

	public virtual void PlayAnim(int index)
	{
		int count = AnimCount;
		if (count >= 0 && (index < 0 || index >= count))
		{
			Debug.LogWarning("Sprite \"" + name + "\" has no animation with index " + index + ".");
			return;
		}
		curAnimIndex = index;
	}

	public virtual void PlayAnim(string animName)
	{
		int index = AnimIndex(animName);
		if (index < 0)
		{
			if (AnimCount > 0)
				Debug.LogWarning("Sprite \"" + name + "\" has no animation named \"" + animName + "\".");
			return;
		}
		curAnimIndex = index;
	}
}

// A sprite whose animations are its States list.
public abstract class AutoSpriteBase : SpriteBase
{
	[SerializeField]
	TextureAnim[] stateList = new TextureAnim[0];

	public virtual TextureAnim[] States
	{
		get { return stateList; }
		set { stateList = value ?? new TextureAnim[0]; }
	}

	public int CurAnimIndex
	{
		get { return curAnimIndex; }
	}

	internal override int AnimCount
	{
		get
		{
			TextureAnim[] s = States;
			return (s == null || s.Length == 0) ? -1 : s.Length;
		}
	}

	internal override int AnimIndex(string animName)
	{
		TextureAnim[] s = States;
		if (s == null)
			return -1;
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] != null && s[i].name == animName)
				return i;
		}
		return -1;
	}

	// The animation of that name, or null when the sprite has none.
	public UVAnimation GetAnim(string animName)
	{
		int index = AnimIndex(animName);
		return index < 0 ? null : new UVAnimation(animName, index);
	}
}

public class PackedSprite : AutoSpriteBase
{
}

public class SimpleSprite : SpriteRoot
{
}

public class ManualSprite : SpriteBase
{
}

// One named animation (state) of a sprite or control.
[Serializable]
public class TextureAnim
{
	public string name;

	public TextureAnim()
	{
		name = "";
	}

	public TextureAnim(string n)
	{
		name = n;
	}
}

// A sprite animation as returned by GetAnim: its name and its place in the sprite's list.
public class UVAnimation
{
	public string name;
	public int index;

	public UVAnimation(string n, int i)
	{
		name = n;
		index = i;
	}
}
