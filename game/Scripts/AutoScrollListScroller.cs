/*
 * Loops a scroll list: whenever it is not already auto-scrolling, it jumps back to the start and
 * scrolls linearly to indexOfRepeatItems over scrollTime.
 */
using UnityEngine;

public class AutoScrollListScroller : MonoBehaviour {
	
	public UIScrollList listToScroll;
	public int indexOfRepeatItems = 0;
	public float scrollTime;
	
	// Update is called once per frame
	void Update () {
		if(listToScroll != null)
		{
			if(listToScroll.IsAutoScrolling()) return;
			
			listToScroll.ScrollListTo(0f);
			listToScroll.ScrollToItem(indexOfRepeatItems, scrollTime, EZAnimation.EASING_TYPE.Linear);
		}
	}
}
