/*
 * Fades and tints one world thumbnail by how far it sits horizontally from the center and whether
 * its world is locked. Update recomputes the target colors only when the containing scroll list
 * has moved. It then eases each DelayedInterpolationData toward its target and applies the results
 * to the arrows, preview, labels, lock sprites and border. Setting isWorldLocked recomputes the
 * targets immediately.
 */
using UnityEngine;

public class WorldThumbnailView : MonoBehaviour
{
	bool _isWorldLocked;
	
	public UIScrollList containingScrollList;
	
	public UIButton leftArrow;
	
	public UIButton rightArrow;
	
	public BTButton borderSprite;
	public PackedSprite lockBlueSprite;
	public PackedSprite lockGoldSprite;
	public PackedSprite previewSprite;

	public SpriteText label;
	public SpriteText label2;

	/// <summary>
	/// Each element is eased on its own, so the preview, locks, border and arrows fade
	/// independently.
	/// </summary>
	DelayedInterpolationData 	previewAndLabel = new DelayedInterpolationData(),
								lockBlue = new DelayedInterpolationData(),
								lockGold = new DelayedInterpolationData(),
								border = new DelayedInterpolationData(),
								arrows = new DelayedInterpolationData();
	
	/// <summary>
	/// Smooths each color channel with SmoothDamp at a 0.005 smoothing time. A single velocity is
	/// shared across all four channels.
	/// </summary>
	class DelayedInterpolationData
	{
		public UnityEngine.Color targetValue;

		float curVelocity = 0;
		
		public UnityEngine.Color currentValue = UnityEngine.Color.white;
		
		public void ProgressToTarget()
		{
			currentValue.a = Mathf.SmoothDamp( currentValue.a, targetValue.a, ref curVelocity, 0.005f );
			currentValue.r = Mathf.SmoothDamp( currentValue.r, targetValue.r, ref curVelocity, 0.005f );
			currentValue.g = Mathf.SmoothDamp( currentValue.g, targetValue.g, ref curVelocity, 0.005f );
			currentValue.b = Mathf.SmoothDamp( currentValue.b, targetValue.b, ref curVelocity, 0.005f );
		}
	}
	
	public bool isWorldLocked
	{
		get 
		{
			return _isWorldLocked; 		
		}
		set 
		{ 
			_isWorldLocked = value;
			
			UpdateColorizationTargets();
		}
	}
	
	void Start()
	{
		UpdateColorizationTargets();
	}
	
	void UpdateColorizationTargets()
	{
		// Distance is the absolute x position over 480, clamped to 0..1. At x = 240 it is 0.5,
		// which gives a preview alpha of 0.7, gold lock and arrow alphas of 0, and a blue border
		// because 0.5 is at least 0.4.
		float distance = Mathf.Clamp01( Mathf.Abs( gameObject.transform.position.x / 480f ) );
		
		previewAndLabel.targetValue = new UnityEngine.Color( 1f, 1f, 1f, (isWorldLocked) ? 0.4f : 1f - (distance*0.6f) );
		
		lockBlue.targetValue = new UnityEngine.Color( 1f, 1f, 1f, (isWorldLocked) ? 1 : 0);
		lockGold.targetValue = new UnityEngine.Color( 1f, 1f, 1f, (isWorldLocked) ? Mathf.Clamp01(1f - (distance*2f)) : 0); // Fade out after it is no longer centered
		
		border.targetValue = (distance < 0.4f) ? new UnityEngine.Color(1f, 0.8f, 0f, 1f - (distance*0.6f) ) : new UnityEngine.Color(0f, 0.8f, 1f, 1f - (distance*0.6f) );
		
		arrows.targetValue = new UnityEngine.Color( 1f, 1f, 1f, Mathf.Clamp01(1f - (distance*2f)) ); // Fade out after it is no longer centered

		if (leftArrow != null)
		{
			Vector3 l = leftArrow.transform.localPosition;
			// Arrows on the centered thumbnail move toward the camera; the z value rises to 1 at a
			// distance of 1.
			l.z = -(1f - (distance*2f)); // makes sure no click areas overlap in weird way
			leftArrow.transform.localPosition = l;
		}
		if (rightArrow != null)
		{
			Vector3 r = rightArrow.transform.localPosition;
			r.z = -(1f - (distance*2f)); // makes sure no click areas overlap in weird way
			rightArrow.transform.localPosition = r;
		}
	}
	
	float _lastScrollVal = 0;
	
	void Update()
	{
		// Targets are recomputed only after the scroll position changes; the easing below still
		// runs every frame.
		if (_lastScrollVal != containingScrollList.ScrollPosition)
		{
			_lastScrollVal = containingScrollList.ScrollPosition;
			UpdateColorizationTargets();
		}
		
		previewAndLabel.ProgressToTarget();
		lockBlue.ProgressToTarget();
		lockGold.ProgressToTarget();
		border.ProgressToTarget();
		arrows.ProgressToTarget();
		
		if (leftArrow != null)
			leftArrow.SetColor( arrows.currentValue );
		if (rightArrow != null)
			rightArrow.SetColor( arrows.currentValue );
		previewSprite.SetColor( previewAndLabel.currentValue );		
		if(label != null)
		{
			label.SetColor( previewAndLabel.currentValue );
		}
		if(label2 != null)
		{
			label2.SetColor( previewAndLabel.currentValue );
		}
		lockGoldSprite.SetColor( lockGold.currentValue );
		lockBlueSprite.SetColor( lockBlue.currentValue );
		borderSprite.SetColor( border.currentValue );
	}
}
