/*
 * Hides its own GameObject as soon as Unity loads it.
 */
using UnityEngine;

public class DebugCam : MonoBehaviour
{
	void Awake ()
	{
		// Deactivating here also deactivates all child objects in the hierarchy.
		gameObject.SetActive(false);
	}
}
