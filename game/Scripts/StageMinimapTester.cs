/*
 * An edit-mode helper that fits its own object to the rectangle between two corner transforms,
 * taking them from the scene's StageManager when they are unset; in play mode it disables itself
 * and its GameObject.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StageMinimapTester : MonoBehaviour 
{
	public Transform miniMapUpperLeft;
	public Transform miniMapLowerRight;	
	
	void Start () 
	{
		if (Application.isPlaying)
		{
			enabled = false; // disable script as well so nothing executes
			gameObject.SetActive(false);
		}
		else if (miniMapUpperLeft == null || miniMapLowerRight == null)
		{ 
			StageManager sm = FindObjectOfType<StageManager>();
			if (sm != null)
			{
				miniMapUpperLeft = sm.miniMapUpperLeft;
				miniMapLowerRight = sm.miniMapLowerRight;
			}
		}
	}
	
		
	void Update () 
	{
		// Until both corners are known, it retries the StageManager lookup every frame and skips
		// the fitting.
		if (miniMapUpperLeft == null || miniMapLowerRight == null)
		{ 
			StageManager sm = FindObjectOfType<StageManager>();
			if (sm != null)
			{
				miniMapUpperLeft = sm.miniMapUpperLeft;
				miniMapLowerRight = sm.miniMapLowerRight;
			}	
			return;
		}
		
		// Example: corners at x 0, z 10 and x 20, z 0 give a centre at x 10, z 5 (y is averaged
		// too) and a scale of 20 by 10, with y scale kept at 1.
		transform.position = (miniMapUpperLeft.transform.position + miniMapLowerRight.transform.position)/2;
		
        var scaleX = Mathf.Abs(miniMapLowerRight.position.x - miniMapUpperLeft.position.x);
        var scaleZ = Mathf.Abs(miniMapLowerRight.position.z - miniMapUpperLeft.position.z);
        
        transform.localScale = new Vector3(scaleX, 1, scaleZ);
		
        
	}
}
