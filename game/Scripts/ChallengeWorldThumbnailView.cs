/*
 * Fades the parts of one world thumbnail by its horizontal distance from the centre as the
 * containing list scrolls. Update recomputes the target colours only when the scroll position
 * changes. It then eases five colour trackers toward their targets every frame and applies them to
 * the arrows, preview, labels, locks and border. Setting isWorldLocked also recomputes the
 * targets.
 */
using UnityEngine;

public class ChallengeWorldThumbnailView : MonoBehaviour 
{
	/// <summary>
	/// Eases a colour toward a target. All four channels share one velocity value, and the
	/// 0.005-second smooth time makes the change almost immediate.
	/// </summary>
	class DelayedInterpolationData {
		public Color targetValue;
		public Color currentValue = Color.white;
		
		float curVelocity = 0f;

		public void ProgressToTarget() {
			currentValue.a = Mathf.SmoothDamp( currentValue.a , targetValue.a , ref curVelocity , 0.005f );
			currentValue.r = Mathf.SmoothDamp( currentValue.r , targetValue.r , ref curVelocity , 0.005f );
			currentValue.g = Mathf.SmoothDamp( currentValue.g , targetValue.g , ref curVelocity , 0.005f );
			currentValue.b = Mathf.SmoothDamp( currentValue.b , targetValue.b , ref curVelocity , 0.005f );
		}
	}
	
	public UIScrollList containingScrollList;
	public UIButton 	leftArrow;
	public UIButton 	rightArrow;
	public BTButton		borderSprite;
	
	public PackedSprite lockBlueSprite;
	public PackedSprite lockGoldSprite;
	public PackedSprite previewSprite;
	
	public SpriteText 	label;
	public SpriteText 	label2;
	
	float _lastScrollVal = 0f;

	DelayedInterpolationData previewAndLabel = new DelayedInterpolationData();
	DelayedInterpolationData lockBlue = new DelayedInterpolationData();
	DelayedInterpolationData lockGold = new DelayedInterpolationData();
	DelayedInterpolationData border = new DelayedInterpolationData();
	DelayedInterpolationData arrows = new DelayedInterpolationData();
	
	bool _isWorldLocked = false;
	public bool isWorldLocked {
		get { return _isWorldLocked; }
		set {
			_isWorldLocked = value;

			UpdateColorizationTargets();
		}
	}
	
	// Use this for initialization
	void Start () {
		UpdateColorizationTargets();
	}
	
	void UpdateColorizationTargets() {
		// The factor is |x| / 480, clamped to 0..1. At x = 240 the factor is 0.5 and b is 0.7,
		// giving hidden arrows and gold lock and a blue border. At x = 0 the factor is 0 and b is
		// 1, giving full arrows and a gold border.
		float factor = Mathf.Clamp01(Mathf.Abs(gameObject.transform.position.x / 480));
		float b = (1 - factor*0.6f);
		
		previewAndLabel.targetValue = new Color( 1,1,1,isWorldLocked?0.4f:b );
		lockBlue.targetValue = new Color( 1,1,1,isWorldLocked?1:0 );
		lockGold.targetValue = new Color( 1,1,1,(isWorldLocked?Mathf.Clamp01(1-factor*2):0) );
		
		if(factor<0.4f) {
			border.targetValue = new Color( 1,0.8f,0, b );
		} else {
			border.targetValue = new Color( 0,0.8f,1, b );
		}

		arrows.targetValue = new Color( 1, 1, 1, Mathf.Clamp01(1 - factor*2) );
		if (leftArrow != null)
		{
			Vector3 p = leftArrow.transform.localPosition;
			// Not clamped: z runs from -1 at the centre to +1 at factor 1.
			p.z = -(1-factor*2);
			leftArrow.transform.localPosition = p;
		}
		if (rightArrow != null)
		{
			Vector3 p = rightArrow.transform.localPosition;
			p.z = -(1-factor*2);
			rightArrow.transform.localPosition = p;
		}

	}
	
	void Update() {
		// Comparing with the last seen position limits recalculation to frames where the list
		// actually moved.
		if( _lastScrollVal != containingScrollList.ScrollPosition) {
			_lastScrollVal = containingScrollList.ScrollPosition;
			
			UpdateColorizationTargets();
		}
		
		previewAndLabel.ProgressToTarget();
		lockBlue.ProgressToTarget();
		lockGold.ProgressToTarget();
		border.ProgressToTarget();
		arrows.ProgressToTarget();

		if (leftArrow != null)
		{
			leftArrow.SetColor(arrows.currentValue);
		}
		if(rightArrow != null)
		{
			rightArrow.SetColor(arrows.currentValue);
		}
		
		if(previewSprite!=null) {
			previewSprite.SetColor( previewAndLabel.currentValue );
		}
		
		if(label!=null) {
			label.SetColor( previewAndLabel.currentValue );
		}
		if(label2!=null) {
			label2.SetColor( previewAndLabel.currentValue );
		}
		
		// Unlike the arrows, preview and labels, these sprites are not null-checked, so they must
		// be assigned.
		lockGoldSprite.SetColor( lockGold.currentValue );
		lockBlueSprite.SetColor( lockBlue.currentValue );
		
		borderSprite.SetColor( border.currentValue );
	}

}
