using UnityEngine;

/// <summary>
/// EZ GUI scroll list changed so vertical drags can only move one way, as a chain pull.
/// </summary>
public class CustomUIScrollList : UIScrollList {
	protected override void PositionVertically (bool updateExtents)
	{
		contentExtents = 0;
		float offset;
		float tmpSpacing;
		
		Vector3 newPos;
		
		// determine which alignment method
		ItemAlignmentDel getAlign;
		switch (alignment) {
		case ALIGNMENT.CENTERED:
			getAlign = GetXCentered;
			break;
			
		case ALIGNMENT.LEFT:
			getAlign = GetXAlignLeft;
			break;
			
		case ALIGNMENT.RIGHT:
			getAlign = GetXAlignRight;
			break;
			
		default:
			getAlign = GetXCentered;
			break;
		}
		
		if (direction == DIRECTION.TOP_BOTTOM) 
		{
			// start off at the top
			// or bottom depending on if
			// edge spacing is enabled
			offset = (viewableAreaActual.y * 0.5f) 
				- (spacingAtEnds ? itemSpacingActual : 0f)
				- extraEndSpacingActual;
				
			for (int i = 0; i < items.Count; ++i) {
				// the easing determines the local position
				if (updateExtents) 
				{
					items[i].FindOuterEdges();
					items[i].UpdateCollider();
				}
				
				newPos = new Vector3(getAlign(items[i]),  
					offset - items[i].TopLeftEdge.y, 0);
			
				// if easing is active, set the animation
				// instead of the actual position 
				if (doItemEasing) 
				{
					// Items that were just added are placed at once; only items already in the
					// list ease to their new spot.
					if (newItems.Contains(items[i])) {
						items[i].transform.localPosition = newPos;
					} else {
						itemEasers.Add(AnimatePosition.Do(
							items[i].gameObject, EZAnimation.ANIM_MODE.To, 
							newPos, EZAnimation.GetInterpolator(positionEasing),
							positionEaseDuration, positionEaseDelay, null, OnPosEasingDone));
					}
				} 
				else 
				{					
					items[i].transform.localPosition = newPos;
				}
				
				// Each item advances the offset by its height plus the spacing. For example, 40
				// high with spacing 5 gives 45.
				tmpSpacing = items[i].TopLeftEdge.y -
								items[i].BottomRightEdge.y + itemSpacingActual;
			
				contentExtents += tmpSpacing;
				
				offset -= tmpSpacing;
					
				items[i].Index = i;
			}
			
			// With no spacing at the ends, the last gap is not counted in the content size.
			if (!spacingAtEnds)
				contentExtents -= itemSpacingActual;
			
		} else {
			// start off at the top
			// or bottom depending on if
			// edge spacing is enabled
			offset = (viewableAreaActual.y * -0.5f) 
				+ (spacingAtEnds ? itemSpacingActual : 0f)
				+ extraEndSpacingActual;
				
			for (int i = 0; i < items.Count; ++i) {
				// the easing determines the local position
				if (updateExtents) 
				{
					items[i].FindOuterEdges();
					items[i].UpdateCollider();
				}
				
				newPos = new Vector3(getAlign(items[i]), 
						offset - items[i].BottomRightEdge.y, 0);
				
				// if easing is active, set the animation
				// instead of the actual position 
				if (doItemEasing) 
				{
					if (newItems.Contains(items[i])) {
						items[i].transform.localPosition = newPos;
					} else {
						itemEasers.Add(AnimatePosition.Do(
							items[i].gameObject, EZAnimation.ANIM_MODE.To, 
							newPos, EZAnimation.GetInterpolator(positionEasing),
							positionEaseDuration, positionEaseDelay, null, OnPosEasingDone));
					}
				} 
				else 
				{
					items[i].transform.localPosition = newPos;
				}
				
				tmpSpacing = items[i].TopLeftEdge.y -
								items[i].BottomRightEdge.y + itemSpacingActual;
			
				contentExtents += tmpSpacing;
				offset += tmpSpacing;
				
				items[i].Index = i;
			}
			
			if (!spacingAtEnds)
				contentExtents -= itemSpacingActual;
		}
	}
	
	public override void ListDragged (POINTER_INFO ptr)
	{
		if (!touchScroll || !controlIsEnabled) 
			return;
	
		autoScrolling = false;
	
		Vector3 start, prev, diff;
		float dist;
	
		// checking for delta of zero because of a 
		// weird iphone bug throwing major NaNs
		// this should be fixed by making sure there is
		// a delta from the touch down point
		if (Mathf.Approximately(ptr.inputDelta.sqrMagnitude, 0)) {
			scrollDelta = 0;
			return;
		}
	
		listMoved = true;
	
		Plane plane = new Plane();
		
		plane.SetNormalAndPosition(mover.transform.forward * -1, mover.transform.position);

		// not worrying about NaNs because input checking
		// has already made sure there is a valid delta
		plane.Raycast(ptr.ray, out dist);
		start = ptr.ray.origin + ptr.ray.direction * dist;

		plane.Raycast(ptr.prevRay, out dist);
		prev = ptr.prevRay.origin + ptr.prevRay.direction * dist;

		// transform these vectors into the local 
		// space of the grid
		start = transform.InverseTransformPoint(start);
		prev = transform.InverseTransformPoint(prev);

		// finally get the difference between the vectors + scale
		// scalar is relative to the viewable area
		diff = start - prev;
		if (orientation == ORIENTATION.HORIZONTAL) {
			scrollDelta = -diff.x / amtOfPlay;
		} else {
			scrollDelta = diff.y / amtOfPlay;
			// Positive vertical deltas are cut to zero, so the list can only be dragged one way.
			if(scrollDelta > 0f){
				scrollDelta = 0f;
			}
		}
		
		// in this calculation, 0 = bottom, 1 = top of list
		// so the delta is dampened when scrolling past those 2 points
		float tmpScrollPos = scrollPos + scrollDelta;
		// Overscroll is damped. For example, with scrollMax 0.5, a position of 1.25 keeps 50% of
		// the delta.
		if (tmpScrollPos > 1.0f) {
			scrollDelta *= Mathf.Clamp01(1f - ((tmpScrollPos-1f)/scrollMax));
		} else if (tmpScrollPos < 0.0f) {
			scrollDelta *= Mathf.Clamp01(1f + (tmpScrollPos/scrollMax));
		}
		
		// Flipped after damping, because the damping maths assumes top-to-bottom.
		if (direction == DIRECTION.BOTTOM_TOP)
			scrollDelta = scrollDelta * -1;
		
		ScrollListTo_Internal(scrollPos + scrollDelta);
	
		noTouch = false;
		isScrolling = true;
	}
}
