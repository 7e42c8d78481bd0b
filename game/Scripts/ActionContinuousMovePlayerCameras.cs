using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionContinuousMovePlayerCameras")]
public class ActionContinuousMovePlayerCameras : ActionContinuous
{

    public Transform[] path;
    private GameObject camMover;

    protected override void Start()
    {
        base.Start();
        camMover = new GameObject("ActionContinuousMovePlayerCameras.cs Camera Mover GO");
        camMover.transform.parent = transform;


			// This action's own transform is prepended to the path, so path has one more entry than was set
			// in the inspector.
			Transform[] pathCopy = path;
			path = new Transform[path.Length + 1];
			path[0] = transform;
			pathCopy.CopyTo(path, 1);
		}

    public override void DoEffect()
    {
    	
		// Accumulator is clamped so the camera stops at the path end instead of going past it.
		float t = Mathf.Clamp01(accumulator);

			Stage.instance.playerCameraGroup.SetFollowPathTarget(camMover.transform);
			iTween.PutOnPath(camMover.transform, path, t);
			// Rotation blends between the first and last path entries by the same t as the
			// position.
			camMover.transform.rotation = Quaternion.Lerp(path[0].rotation, path[path.Length - 1].rotation, t);
		}

    public override void ResetEffect()
    {
				
				Stage.instance.playerCameraGroup.cameraTarget = Stage.instance.playerAgent.controller3rdPerson.transform;
				// Put at start of path
				iTween.PutOnPath(camMover.transform, path, 0.0f);
				camMover.transform.rotation = Quaternion.Lerp(path[0].rotation, path[path.Length - 1].rotation, 0.0f);

		}
}
