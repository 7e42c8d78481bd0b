/*
 * Makes an orthographic camera show at least minimumWidth units of half-width by raising its size,
 * never lowering it, or else sets its aspect to 1.5.
 */
using UnityEngine;

public class CameraMaintainMinWidth : MonoBehaviour
{
	public bool alterAspectInstead = false;
	public Camera cameraToSwitch;
	public float minimumWidth = 480f;

	public void Recalculate()
	{
		Awake ();
	}

	// Awake is called when the script instance is being loaded.
	void Awake ()
	{
		if (cameraToSwitch == null)
		{
			cameraToSwitch = GetComponent<Camera>();
		}
		
		if (cameraToSwitch == null)
		{
			return;
		}
		
		if (alterAspectInstead == false)
		{
			int h = Screen.height;
			int w = Screen.width;
			float aspect  = (float) h / (float) w; // 16 : 9 * 0.5625
			
			// Example: 1920×1080 gives aspect 0.5625, so a width of 480 needs size 270; since
			// half-width is size × w/h, 270 × 1920/1080 = 480.
			if (minimumWidth * aspect > cameraToSwitch.orthographicSize)
			{
				cameraToSwitch.orthographicSize = minimumWidth * aspect;
			}
		}
		else
		{
			cameraToSwitch.aspect = 1.5f; 
		}
	}
}
