using UnityEngine;

/// <summary>
/// HUD arrow pointing from the player to the active mission step. It turns with the camera, so
/// "up" on screen is the direction the camera faces, and it hides when switched off, without a
/// target, or once the player is within the given distance of the target. The yellow arrow is the
/// one shown while bought arrow time lasts (Stage switches enableArrow for it).
/// </summary>
public class HUDTargetArrow : MonoBehaviour
{
	public GameObject normalArrow;
	public GameObject yellowArrow;

	[HideInInspector]
	public bool enableArrow;
	[HideInInspector]
	public bool usingYellowArrow;

	private Transform fromTransform;
	private Transform targetTransform;
	private Transform cameraTransform;
	private float hideDistance;

	public void SetNewTargets(Transform from, Transform target, Transform cameraView, float dist, bool yellow)
	{
		fromTransform = from;
		targetTransform = target;
		cameraTransform = cameraView;
		hideDistance = dist;
		usingYellowArrow = yellow;
	}

	void Update()
	{
		bool show = enableArrow && fromTransform != null && targetTransform != null && cameraTransform != null
			&& Vector3.Distance(fromTransform.position, targetTransform.position) > hideDistance;

		SetArrowActive(normalArrow, show && !usingYellowArrow);
		SetArrowActive(yellowArrow, show && usingYellowArrow);
		if (!show)
			return;

		// Heading to the target relative to the camera's heading; a target to the right turns
		// the arrow clockwise.
		Vector3 toTarget = targetTransform.position - fromTransform.position;
		float targetYaw = Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg;
		float angle = Mathf.DeltaAngle(cameraTransform.eulerAngles.y, targetYaw);
		transform.localRotation = Quaternion.Euler(0f, 0f, -angle);
	}

	private static void SetArrowActive(GameObject arrow, bool active)
	{
		if (arrow != null && arrow.activeSelf != active)
			arrow.SetActive(active);
	}
}
