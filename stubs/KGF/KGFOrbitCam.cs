// Stand-in for the KGF orbit camera component KGFOrbitCam with its settings types cDataRoot and
// cDataInputDamping (global namespace), written for this project: plain state that the game's camera rigs set and
// read back (root, look-at target, up-vector source, left/right and up/down rotation, zoom). While the component
// is enabled, the current rotation and zoom take their target values each frame (LateUpdate) and the camera (this
// object) is placed around its root (a root other than itself): zoom units away, turned left/right about the
// vertical and tilted up/down, facing the look-at target if one is set and enabled, else the root. Values a scene
// would set in the inspector start at fixed defaults:
// up/down start 20 degrees, up to 10 below and 40 above it; zoom 6, between 2 and 10.
using UnityEngine;

public class KGFOrbitCam : MonoBehaviour
{
	[System.Serializable]
	public class cDataRoot
	{
		public GameObject itsRoot;
	}

	[System.Serializable]
	public class cDataInputDamping
	{
		public bool itsEnableInertia = true;
	}

	public cDataRoot itsRoot = new cDataRoot();
	public cDataInputDamping itsInputDamping = new cDataInputDamping();

	bool lookatEnabled;
	GameObject lookatTarget;
	GameObject upVectorSource;

	float startRotationLeftRight;
	float rotationLeftRight;
	float targetRotationLeftRight;

	float startRotationUpDown = 20f;
	float minRotationUpDown = 10f;
	float maxRotationUpDown = 40f;
	float rotationUpDown = 20f;
	float targetRotationUpDown = 20f;

	float minZoom = 2f;
	float maxZoom = 10f;
	float currentZoom = 6f;
	float targetZoom = 6f;

	void LateUpdate()
	{
		rotationLeftRight = targetRotationLeftRight;
		rotationUpDown = targetRotationUpDown;
		currentZoom = targetZoom;
		GameObject root = itsRoot.itsRoot;
		if (root == null || root == gameObject)
			return;
		Vector3 center = root.transform.position;
		transform.position = center + Quaternion.Euler(rotationUpDown, rotationLeftRight, 0f) * new Vector3(0f, 0f, -currentZoom);
		Vector3 look = (lookatEnabled && lookatTarget != null ? lookatTarget.transform.position : center) - transform.position;
		if (look.sqrMagnitude > 1E-08f)
			transform.rotation = Quaternion.LookRotation(look);
	}

	public void SetRoot(GameObject root) { itsRoot.itsRoot = root; }
	public GameObject GetTarget() { return itsRoot.itsRoot; }

	public void EnableLookat(bool enable) { lookatEnabled = enable; }
	public bool GetLookatEnabled() { return lookatEnabled; }
	public void SetLookatTarget(GameObject target) { lookatTarget = target; }
	public GameObject GetLookatTarget() { return lookatTarget; }

	public void SetUpVectorSource(GameObject source) { upVectorSource = source; }
	public GameObject GetUpVectorSource() { return upVectorSource; }

	public void SetStartRotationLeftRight(float angle) { startRotationLeftRight = angle; }
	public void SetRotationLeftRight(float angle) { rotationLeftRight = angle; }
	public void SetTargetRotationLeftRight(float angle) { targetRotationLeftRight = angle; }
	public float GetTargetRotationLeftRight() { return targetRotationLeftRight; }

	public float GetStartRotationUpDown() { return startRotationUpDown; }
	public float GetMinRotationUpDown() { return minRotationUpDown; }
	public float GetMaxRotationUpDown() { return maxRotationUpDown; }
	public void SetTargetRotationUpDown(float angle) { targetRotationUpDown = angle; }
	public float GetTargetRotationUpDown() { return targetRotationUpDown; }

	public float GetMinZoom() { return minZoom; }
	public float GetMaxZoom() { return maxZoom; }
	public float GetCurrentZoom() { return currentZoom; }
	public void SetTargetZoom(float zoom) { targetZoom = Mathf.Clamp(zoom, minZoom, maxZoom); }

	// Moves the camera to this position at once.
	public void SetCurrentPosition(Vector3 position) { transform.position = position; }
}
