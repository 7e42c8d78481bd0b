// Stand-in for EZ GUI's UIScrollList (global namespace), written for this project: a list that keeps its items
// (IUIListObject) under a "Mover" child, places them one after the other with their spacing, and keeps the
// scroll position (0 = start of the list, 1 = end) as bookkeeping: the mover is shifted by the position times
// the length the content overhangs the viewable area. ScrollToItem with a time scrolls over the frame loop in
// real time; drags (DRAG pointer events, inputDelta in the list's local units) move the list. Nothing is drawn
// or clipped.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour, IUIObject
{
	public enum ORIENTATION
	{
		HORIZONTAL,
		VERTICAL
	}

	public enum DIRECTION
	{
		TOP_BOTTOM,
		BOTTOM_TOP
	}

	public enum ALIGNMENT
	{
		LEFT,
		CENTERED,
		RIGHT
	}

	protected delegate float ItemAlignmentDel(IUIListObject item);

	public Vector2 viewableArea;
	public float itemSpacing;
	public bool spacingAtEnds = true;
	public float extraEndSpacing;
	public ORIENTATION orientation = ORIENTATION.VERTICAL;
	public DIRECTION direction = DIRECTION.TOP_BOTTOM;
	public ALIGNMENT alignment = ALIGNMENT.CENTERED;
	public bool touchScroll = true;
	// How items already in the list move when one is added or removed.
	public float positionEaseDuration = 0.5f;
	public float positionEaseDelay;
	public EZAnimation.EASING_TYPE positionEasing = EZAnimation.EASING_TYPE.Linear;
	public UISlider slider;
	// 0 = start of the list, 1 = end.
	public float scrollPos;

	[SerializeField]
	protected bool m_controlIsEnabled = true;

	[SerializeField]
	protected GameObject mover;

	protected List<IUIListObject> items = new List<IUIListObject>();
	protected List<IUIListObject> newItems = new List<IUIListObject>();
	protected List<EZAnimation> itemEasers = new List<EZAnimation>();
	protected float contentExtents;
	protected Vector2 viewableAreaActual;
	protected float itemSpacingActual;
	protected float extraEndSpacingActual;
	protected bool doItemEasing;
	protected float scrollDelta;
	protected float scrollMax;
	protected float amtOfPlay;
	protected bool listMoved;
	protected bool noTouch = true;
	protected bool isScrolling;
	protected bool autoScrolling;
	protected EZInputDelegate inputDelegate;

	float autoStartPos;
	float autoDelta;
	float autoStartTime;
	float autoDuration;
	EZAnimation.Interpolator autoInterpolator;

	protected virtual void Awake()
	{
		UpdateActuals();
		if (mover != null && items.Count == 0)
		{
			// A copy of a list: its items came along under the mover.
			foreach (Transform child in mover.transform)
			{
				IUIListObject item = child.GetComponent(typeof(IUIListObject)) as IUIListObject;
				if (item != null)
					items.Add(item);
			}
			for (int i = 0; i < items.Count; i++)
				items[i].Index = i;
		}
		MakeMover();
		if (collider == null)
		{
			BoxCollider bc = gameObject.AddComponent<BoxCollider>();
			bc.size = new Vector3(viewableArea.x, viewableArea.y, 0.001f);
		}
	}

	protected virtual void Update()
	{
		if (autoScrolling)
		{
			float elapsed = Time.realtimeSinceStartup - autoStartTime;
			if (elapsed >= autoDuration)
			{
				autoScrolling = false;
				ScrollListTo_Internal(autoStartPos + autoDelta);
			}
			else
			{
				ScrollListTo_Internal(autoInterpolator(elapsed, autoStartPos, autoDelta, autoDuration));
			}
		}
		else if (noTouch && (scrollPos < 0f || scrollPos > 1f))
		{
			// Let go past an end: back to that end.
			ScrollListTo_Internal(Mathf.Clamp01(scrollPos));
		}
	}

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public int Count
	{
		get { return items.Count; }
	}

	public float ScrollPosition
	{
		get { return scrollPos; }
		set { ScrollListTo(value); }
	}

	public bool IsAutoScrolling()
	{
		return autoScrolling;
	}

	// ---- items ----

	public IUIListObject GetItem(int index)
	{
		if (index < 0 || index >= items.Count)
			return null;
		return items[index];
	}

	public void AddItem(GameObject itemGO)
	{
		InsertItem(ListObjectOf(itemGO), items.Count);
	}

	public void AddItem(IUIListObject item)
	{
		InsertItem(item, items.Count);
	}

	public void InsertItem(IUIListObject item, int position)
	{
		if (item == null)
			return;
		MakeMover();
		items.Remove(item);
		position = Mathf.Clamp(position, 0, items.Count);
		item.transform.SetParent(mover.transform, false);
		items.Insert(position, item);
		newItems.Add(item);
		doItemEasing = positionEaseDuration > 0f || positionEaseDelay > 0f;
		PositionItems();
		doItemEasing = false;
		newItems.Clear();
	}

	// Makes a copy of prefab and adds it at the end.
	public IUIListObject CreateItem(GameObject prefab)
	{
		if (prefab == null)
			return null;
		GameObject go = (GameObject)Instantiate(prefab);
		IUIListObject item = ListObjectOf(go);
		if (item == null)
		{
			Destroy(go);
			return null;
		}
		AddItem(item);
		return item;
	}

	// Empties the list (destroying the items' objects when asked; otherwise they stay where they are, for
	// their owner to reuse) and goes back to the start.
	public void ClearList(bool destroy)
	{
		if (destroy)
		{
			foreach (IUIListObject item in items)
			{
				if (item != null && item.gameObject != null)
					Destroy(item.gameObject);
			}
		}
		items.Clear();
		newItems.Clear();
		autoScrolling = false;
		scrollPos = 0f;
		PositionItems();
	}

	public void RepositionItems()
	{
		PositionItems();
	}

	// Nothing is drawn, so there is nothing to clip; the items keep their places.
	public void ReClipItems()
	{
	}

	IUIListObject ListObjectOf(GameObject go)
	{
		if (go == null)
			return null;
		IUIListObject item = go.GetComponent(typeof(IUIListObject)) as IUIListObject;
		if (item == null)
			Debug.LogWarning("UIScrollList \"" + name + "\": \"" + go.name + "\" has no list item component and was not added.");
		return item;
	}

	// ---- placing ----

	// The child that carries the items and moves when the list scrolls.
	void MakeMover()
	{
		if (mover != null)
			return;
		mover = new GameObject("Mover");
		mover.layer = gameObject.layer;
		mover.transform.SetParent(transform, false);
	}

	void UpdateActuals()
	{
		viewableAreaActual = viewableArea;
		itemSpacingActual = itemSpacing;
		extraEndSpacingActual = extraEndSpacing;
	}

	float ViewLength
	{
		get { return orientation == ORIENTATION.HORIZONTAL ? viewableAreaActual.x : viewableAreaActual.y; }
	}

	protected void PositionItems()
	{
		UpdateActuals();
		if (orientation == ORIENTATION.HORIZONTAL)
			PositionHorizontally(true);
		else
			PositionVertically(true);
		float full = contentExtents + (spacingAtEnds ? itemSpacingActual : 0f) + extraEndSpacingActual * 2f;
		amtOfPlay = Mathf.Max(0f, full - ViewLength);
		scrollMax = amtOfPlay > 0f ? (ViewLength * 0.5f) / amtOfPlay : 0f;
		ScrollListTo_Internal(Mathf.Clamp01(scrollPos));
	}

	// Stacks the items from the top (or bottom), each its height plus the spacing from the last.
	protected virtual void PositionVertically(bool updateExtents)
	{
		contentExtents = 0f;
		ItemAlignmentDel getAlign = Aligner();
		bool down = direction == DIRECTION.TOP_BOTTOM;
		float offset = (down ? 0.5f : -0.5f) * viewableAreaActual.y;
		float lead = (spacingAtEnds ? itemSpacingActual : 0f) + extraEndSpacingActual;
		offset += down ? -lead : lead;
		for (int i = 0; i < items.Count; i++)
		{
			IUIListObject item = items[i];
			if (updateExtents)
			{
				item.FindOuterEdges();
				item.UpdateCollider();
			}
			float y = down ? offset - item.TopLeftEdge.y : offset - item.BottomRightEdge.y;
			item.transform.localPosition = new Vector3(getAlign(item), y, 0f);
			float step = item.TopLeftEdge.y - item.BottomRightEdge.y + itemSpacingActual;
			contentExtents += step;
			offset += down ? -step : step;
			item.Index = i;
		}
		if (!spacingAtEnds && items.Count > 0)
			contentExtents -= itemSpacingActual;
	}

	// Lines the items up from the left (or right), each its width plus the spacing from the last.
	protected virtual void PositionHorizontally(bool updateExtents)
	{
		contentExtents = 0f;
		bool right = direction == DIRECTION.TOP_BOTTOM;
		float offset = (right ? -0.5f : 0.5f) * viewableAreaActual.x;
		float lead = (spacingAtEnds ? itemSpacingActual : 0f) + extraEndSpacingActual;
		offset += right ? lead : -lead;
		for (int i = 0; i < items.Count; i++)
		{
			IUIListObject item = items[i];
			if (updateExtents)
			{
				item.FindOuterEdges();
				item.UpdateCollider();
			}
			float x = right ? offset - item.TopLeftEdge.x : offset - item.BottomRightEdge.x;
			float y = -(item.TopLeftEdge.y + item.BottomRightEdge.y) * 0.5f;
			item.transform.localPosition = new Vector3(x, y, 0f);
			float step = item.BottomRightEdge.x - item.TopLeftEdge.x + itemSpacingActual;
			contentExtents += step;
			offset += right ? step : -step;
			item.Index = i;
		}
		if (!spacingAtEnds && items.Count > 0)
			contentExtents -= itemSpacingActual;
	}

	ItemAlignmentDel Aligner()
	{
		switch (alignment)
		{
			case ALIGNMENT.LEFT:
				return GetXAlignLeft;
			case ALIGNMENT.RIGHT:
				return GetXAlignRight;
			default:
				return GetXCentered;
		}
	}

	protected float GetXCentered(IUIListObject item)
	{
		return -(item.TopLeftEdge.x + item.BottomRightEdge.x) * 0.5f;
	}

	protected float GetXAlignLeft(IUIListObject item)
	{
		return viewableAreaActual.x * -0.5f - item.TopLeftEdge.x;
	}

	protected float GetXAlignRight(IUIListObject item)
	{
		return viewableAreaActual.x * 0.5f - item.BottomRightEdge.x;
	}

	protected void OnPosEasingDone(EZAnimation anim)
	{
		itemEasers.Remove(anim);
	}

	// ---- scrolling ----

	public void ScrollListTo(float pos)
	{
		autoScrolling = false;
		ScrollListTo_Internal(Mathf.Clamp01(pos));
	}

	// Sets the position (past the ends while dragging) and shifts the mover to match.
	protected void ScrollListTo_Internal(float pos)
	{
		if (float.IsNaN(pos) || float.IsInfinity(pos))
			return;
		scrollPos = pos;
		if (mover == null)
			return;
		Vector3 p = mover.transform.localPosition;
		bool forward = direction == DIRECTION.TOP_BOTTOM;
		if (orientation == ORIENTATION.HORIZONTAL)
			p.x = (forward ? -pos : pos) * amtOfPlay;
		else
			p.y = (forward ? pos : -pos) * amtOfPlay;
		mover.transform.localPosition = p;
	}

	public void ScrollToItem(int index, float scrollTime)
	{
		ScrollToItem(GetItem(index), scrollTime, EZAnimation.EASING_TYPE.Linear);
	}

	public void ScrollToItem(int index, float scrollTime, EZAnimation.EASING_TYPE easing)
	{
		ScrollToItem(GetItem(index), scrollTime, easing);
	}

	public void ScrollToItem(IUIListObject item, float scrollTime)
	{
		ScrollToItem(item, scrollTime, EZAnimation.EASING_TYPE.Linear);
	}

	// Scrolls so the item comes to the start of the viewable area (as far as the list goes).
	public void ScrollToItem(IUIListObject item, float scrollTime, EZAnimation.EASING_TYPE easing)
	{
		if (item == null || !items.Contains(item))
			return;
		float target = ItemScrollPos(item);
		if (scrollTime <= 0f)
		{
			ScrollListTo(target);
			return;
		}
		autoStartPos = scrollPos;
		autoDelta = target - scrollPos;
		autoStartTime = Time.realtimeSinceStartup;
		autoDuration = scrollTime;
		autoInterpolator = EZAnimation.GetInterpolator(easing);
		autoScrolling = true;
	}

	float ItemScrollPos(IUIListObject item)
	{
		if (amtOfPlay <= 0f)
			return 0f;
		float lead = (spacingAtEnds ? itemSpacingActual : 0f) + extraEndSpacingActual;
		Vector3 p = item.transform.localPosition;
		float offset;
		bool forward = direction == DIRECTION.TOP_BOTTOM;
		if (orientation == ORIENTATION.HORIZONTAL)
			offset = forward ? (p.x + item.TopLeftEdge.x) - (viewableAreaActual.x * -0.5f + lead) : (viewableAreaActual.x * 0.5f - lead) - (p.x + item.BottomRightEdge.x);
		else
			offset = forward ? (viewableAreaActual.y * 0.5f - lead) - (p.y + item.TopLeftEdge.y) : (p.y + item.BottomRightEdge.y) - (viewableAreaActual.y * -0.5f + lead);
		return Mathf.Clamp01(offset / amtOfPlay);
	}

	// ---- input ----

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		inputDelegate -= del;
	}

	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!m_controlIsEnabled)
			return;
		if (inputDelegate != null)
			inputDelegate(ref ptr);
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.PRESS:
				noTouch = false;
				listMoved = false;
				if (touchScroll)
					autoScrolling = false;
				break;
			case POINTER_INFO.INPUT_EVENT.DRAG:
				noTouch = false;
				ListDragged(ptr);
				break;
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				noTouch = true;
				isScrolling = false;
				break;
		}
	}

	// A touch on the list: PRESS, then TAP on release.
	public virtual void SimulateTap()
	{
		if (this == null || !m_controlIsEnabled || !gameObject.activeInHierarchy || UIManager.InputBlocked)
			return;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.targetObj = this;
		ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
		ptr.active = true;
		OnInput(ref ptr);
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		ptr.active = false;
		ptr.isTap = true;
		OnInput(ref ptr);
	}

	// A drag moves the list by the pointer's movement (inputDelta, in the list's local units); past either
	// end the movement is damped.
	public virtual void ListDragged(POINTER_INFO ptr)
	{
		if (!touchScroll || !controlIsEnabled)
			return;
		autoScrolling = false;
		if (Mathf.Approximately(ptr.inputDelta.sqrMagnitude, 0f) || amtOfPlay <= 0f)
		{
			scrollDelta = 0f;
			return;
		}
		listMoved = true;
		if (orientation == ORIENTATION.HORIZONTAL)
			scrollDelta = -ptr.inputDelta.x / amtOfPlay;
		else
			scrollDelta = ptr.inputDelta.y / amtOfPlay;
		float tmpScrollPos = scrollPos + scrollDelta;
		if (tmpScrollPos > 1f)
			scrollDelta *= Mathf.Clamp01(1f - ((tmpScrollPos - 1f) / scrollMax));
		else if (tmpScrollPos < 0f)
			scrollDelta *= Mathf.Clamp01(1f + (tmpScrollPos / scrollMax));
		if (direction == DIRECTION.BOTTOM_TOP)
			scrollDelta = -scrollDelta;
		ScrollListTo_Internal(scrollPos + scrollDelta);
		noTouch = false;
		isScrolling = true;
	}
}
