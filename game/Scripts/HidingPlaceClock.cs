/*
 * Draws a countdown ring from two half sprites and a blocker, driven by a hiding place's timer or
 * by a looping test value.
 */
using UnityEngine;

public class HidingPlaceClock : MonoBehaviour {

	public bool test = false;
	
	public PackedSprite rightSide;
	public PackedSprite leftSide;
	public PackedSprite blocker;
	public SpriteText label;
	
	float t = 1f;
	
	public void SetupByHidingSpot(EntityHidingPlace hiding){
		Timer timer = hiding.GetTimeRemainingTimer();
		if(timer != null){
			SetRemainingPercent(timer.percentTimeRemaining);
			label.Text = Mathf.FloorToInt(timer.duration-timer.elapsedTime).ToString();
		} else {
			SetRemainingPercent(1f);
			label.Text = string.Empty;
		}
	}
	
	public void SetRemainingPercent(float f){
		// Below half time left, the right half is hidden and the blocker shown while the left half
		// turns. At half or more, the right half turns and the left is reset.
		if(f < 0.5f){
			blocker.gameObject.SetActive(true);
			rightSide.gameObject.SetActive(false);
			
			leftSide.transform.localRotation = Quaternion.identity;
			leftSide.transform.Rotate(0f,0f,f.Remap(0.5f, 0f, 360f, 180f), Space.Self);
		}
		else{
			blocker.gameObject.SetActive(false);
			rightSide.gameObject.SetActive(true);
			
			leftSide.transform.rotation = Quaternion.identity;
			rightSide.transform.localRotation = Quaternion.identity;
			rightSide.transform.Rotate(0f,0f,f.Remap(0.5f, 1f, 180f, 360f), Space.Self);
		}
	}
	
	void Update(){
		if(test){
			t -= Time.deltaTime;
			if(t < 0f) t = 1f;
			
			SetRemainingPercent(t);
			// Test mode loops t from 1 down to 0 each second and labels it t*45, so a t of 0.5
			// shows 22.
			label.Text = Mathf.FloorToInt((t*45f)).ToString();
		}
	}
}
