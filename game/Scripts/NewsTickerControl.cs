/*
 * Drives a scrolling news ticker on a UIScrollList. Start disables touch and the collider, builds
 * a label from the inspector font settings inside a list item container, and fills the list.
 * RefreshContents swaps in ticker text from NewsDataManager and sets the scroll duration from the
 * text width. Update restarts a linear scroll from the start to item 1 whenever the previous
 * scroll ends, which keeps it looping.
 */
using UnityEngine;

[RequireComponent(typeof(UIScrollList))]
public class NewsTickerControl : NewsReciever
{
	string _tickerString;
	public string initialTickerString;
	public TextAsset font;
	public Material fontMaterial;
	public float scrollTime;
	public float characterSize = 1f;
	public float characterSpacing = 1f;
	public Color color = Color.white;
	public bool removeUnsupportedCharacters = true;
	public bool parseColorTags = true;


	UIScrollList listToScroll;
	SpriteText labelSpriteText;
	SpriteText labelSpriteTextCopy;

	public string tickerString
	{
		get { return _tickerString; }
		// Start must have run first, since this writes both labels and repositions the list.
		set
		{
			_tickerString = value;
			labelSpriteText.Text = _tickerString;
			labelSpriteTextCopy.Text = _tickerString;
			listToScroll.RepositionItems();
		}
	}

	public float tickerStringWidth
	{
		get { return labelSpriteText.GetWidth(_tickerString); }
	}



	// Use this for initialization
	void Start()
	{
		listToScroll = GetComponent<UIScrollList>();
		listToScroll.touchScroll = false;
		listToScroll.collider.enabled = false;

		_tickerString = initialTickerString;

		GameObject labelSpriteTextCopyGO = new GameObject("label", new System.Type[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(SpriteText) }); ;
		labelSpriteTextCopy = labelSpriteTextCopyGO.GetComponent<SpriteText>();
		labelSpriteTextCopy.Text = tickerString;
		labelSpriteTextCopy.characterSize = characterSize;
		labelSpriteTextCopy.characterSpacing = characterSpacing;
		labelSpriteTextCopy.SetFont(font, fontMaterial);
		labelSpriteTextCopy.color = color;
		labelSpriteTextCopy.removeUnsupportedCharacters = removeUnsupportedCharacters;
		labelSpriteTextCopy.parseColorTags = parseColorTags;
		labelSpriteTextCopy.SetAnchor(SpriteText.Anchor_Pos.Middle_Left);

		GameObject labelGO = new GameObject("labelContainer", new System.Type[] { typeof(UIListItemContainer) });
		labelSpriteTextCopy.transform.parent = labelGO.transform;
		labelSpriteTextCopy.transform.localPosition = Vector3.zero;

		listToScroll.ClearList(true);
		labelSpriteText = listToScroll.CreateItem(labelGO).gameObject.GetComponentInChildren<SpriteText>();
		// Places this left-anchored label at the left edge of the viewable area, e.g. -200 for a
		// width of 400. It is set after CreateItem has used labelGO.
		labelSpriteTextCopyGO.transform.localPosition = new Vector3(-1f * (listToScroll.viewableArea.x / 2f), 0f, 0f);
		listToScroll.AddItem(labelGO);

		RefreshContents();
	}

	public override void RefreshContents()
	{
		string tickerString = NewsDataManager.GetNewsTickerString();
		// An empty server string keeps the current text, such as initialTickerString.
		if (string.IsNullOrEmpty(tickerString))
		{
			return;
		}

		this.tickerString = tickerString;
		// Duration scales with width at 100 units per second, e.g. 800 units scroll in 8 seconds.
		scrollTime = tickerStringWidth / 100f;
	}

	void Update()
	{
		if (listToScroll != null)
		{
			if (listToScroll.IsAutoScrolling())
			{
				return;
			}

			listToScroll.ScrollListTo(0f);
			listToScroll.ScrollToItem(1, scrollTime, EZAnimation.EASING_TYPE.Linear);
		}
	}
}
