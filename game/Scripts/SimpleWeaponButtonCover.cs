/*
 * Swings a weapon button cover around its hinge. Toggle flips the open or closed state and stamps
 * a start time. Update then blends the hinge's X rotation over 0.2 seconds, plays the open or
 * close sound, and after opening schedules an automatic close three seconds later. Both timers use
 * -1 to mean idle.
 */
using UnityEngine;

public class SimpleWeaponButtonCover : MonoBehaviour
{
	public Transform hingeTransform;
	public float openRotationX = 120.0f;
	public float closedRotationX = 1.0f;	
	
	private bool isClosed = true;
	private float transitionT = -1.0f;
	private float autoCloseT = -1.0f;
	
	public void Toggle(object sender)
	{
		// Toggling is ignored while the hinge carries an iTween component.
		if (hingeTransform.gameObject.GetComponent<iTween>() != null)
			return;
		
		if (isClosed)
		{
			isClosed = false;
			transitionT = Time.time;
		}
		else
		{
			// Closing by hand cancels any pending auto-close.
			autoCloseT = -1.0f;
			isClosed = true;
			transitionT = Time.time;
		}
	}
	
	void Update()
	{
		if (transitionT != -1.0f)
		{
			// For example, 0.1 s into opening gives t = 0.5, which puts the hinge at 60.5 degrees
			// between 1 and 120.
			float t = Mathf.Clamp01((Time.time - transitionT) / 0.2f);
			
			hingeTransform.localRotation = Quaternion.Euler(Mathf.Lerp(isClosed ? openRotationX : closedRotationX, isClosed ? closedRotationX : openRotationX, t), 0.0f, 0.0f);

			if (t >= 1.0f)
			{
				if (isClosed)
				{
					autoCloseT = -1.0f;
					
					AudioManager.OneShot("CloseWeaponCover");
				}
				else
				{
					AudioManager.OneShot("OpenWeaponCover");
					
					autoCloseT = Time.time + 3.0f;
				}
				
				transitionT = -1.0f;
			}
		}
		else if ( (autoCloseT != -1.0f) && (Time.time >= autoCloseT) )
		{			
			autoCloseT = -1.0f;
			
			if (!isClosed)
			{
				// If the weapon in hand refuses the close, the cover stays open, and because the
				// timer was cleared it is not rescheduled.
				if ( (Stage.instance == null) ||
					(Stage.instance.playerAgent == null) ||
					(Stage.instance.playerAgent.currentWeaponInHand == null) ||
					Stage.instance.playerAgent.currentWeaponInHand.AllowsWeaponCoverToAutoclose() )
				{
					Toggle(null);
				}
			}
		}
	}
}
