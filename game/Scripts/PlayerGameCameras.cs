using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the player camera rigs (overhead, shoulder, orbit and the third-person rigs). The rig
/// follows the view mode that its camera controller asks for: with no controller set it follows
/// the player (followThirdPersonController); a cutscene that takes the camera sets itself as the
/// controller and mostly drives the rig by hand. Each change of mode lets the rig put its child
/// cameras straight (UpdateCameraPositions). A camera path moves the rig along a moving transform
/// until a new camera target is set.
/// </summary>
public class PlayerGameCameras : MonoBehaviour
{
	public enum CamViewMode
	{
		followThirdPersonController,
		followPath,
		manualCoroutineBasedControl,
		followThirdPersonPlayer,
		followGameObject,
		followThisTransform,
		smartThirdPersonView,
		firstPersonView
	}

	/// <summary>
	/// Whatever takes over the camera (cutscenes, the player agent) tells the rig how to move.
	/// </summary>
	public interface PlayerGameCameraController
	{
		CamViewMode GetGameCameraViewMode();
	}

	/// <summary>
	/// Stands for "no controller": the rig follows the player.
	/// </summary>
	private sealed class DefaultFollowController : PlayerGameCameraController
	{
		public CamViewMode GetGameCameraViewMode()
		{
			return CamViewMode.followThirdPersonController;
		}
	}

	private static readonly PlayerGameCameraController defaultController = new DefaultFollowController();

	protected CamViewMode viewMode = CamViewMode.followThirdPersonController;
	protected Transform _target;
	protected bool _isBackView;

	private PlayerGameCameraController _cameraController;
	private bool _followingPath;
	private bool _hasZoomReturnPose;
	private Vector3 _zoomReturnPosition;
	private Quaternion _zoomReturnRotation;

	/// <summary>
	/// The controller the rig obeys. Setting null hands the camera back to the player; reading
	/// never gives null, but the default controller that reports the follow mode.
	/// </summary>
	public PlayerGameCameraController cameraController
	{
		get { return _cameraController != null ? _cameraController : defaultController; }
		set
		{
			_cameraController = value;
			ApplyViewMode(cameraController.GetGameCameraViewMode());
		}
	}

	public bool IsBackView
	{
		get { return _isBackView; }
		set { _isBackView = value; }
	}

	/// <summary>
	/// What the rig follows. Setting it also ends a camera path, so the rig goes back to the mode
	/// of its controller.
	/// </summary>
	public Transform cameraTarget
	{
		get { return _target; }
		set
		{
			_target = value;
			if (viewMode == CamViewMode.followPath)
			{
				ApplyViewMode(cameraController.GetGameCameraViewMode());
			}
		}
	}

	public virtual Camera mainCamera
	{
		get { return GetComponentInChildren<Camera>(); }
	}

	/// <summary>
	/// With camerasOnly the rig stays active and only its cameras are switched.
	/// </summary>
	public virtual void SetActive(bool v, bool camerasOnly = true)
	{
		if (camerasOnly)
		{
			foreach (Camera c in gameObject.GetComponentsInChildren<Camera>(true))
			{
				c.enabled = v;
			}
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(v);
		}
	}

	public virtual void LoadGameData(ES2Reader es2reader)
	{
		if (!es2reader.TagExists("PlayerCamerasTransform"))
		{
			Debug.LogError("Saved data not found for PlayerCameras!");
			return;
		}
		es2reader.Read<Transform>("PlayerCamerasTransform", transform);
	}

	public virtual void SaveGameData(ES2Writer es2writer)
	{
		es2writer.Write<Transform>(transform, "PlayerCamerasTransform");
	}

	/// <summary>
	/// Moves the rig over duration seconds of real time (after delay) to htY above and distZ
	/// behind the target, along the rig's current heading, looking at the target plus lookOffset.
	/// The pose before the first zoom is kept for ZoomDefault. With pause the game is paused while
	/// the camera moves.
	/// </summary>
	public virtual void ZoomTo(float delay, float duration, Vector3 lookOffset, float distZ, float htY, bool pause = false, System.Action onComplete = null)
	{
		Transform target = ZoomTarget();
		if (target == null)
		{
			if (onComplete != null)
				onComplete();
			return;
		}

		if (!_hasZoomReturnPose)
		{
			_hasZoomReturnPose = true;
			_zoomReturnPosition = transform.position;
			_zoomReturnRotation = transform.rotation;
		}

		Vector3 heading = transform.forward;
		heading.y = 0f;
		if (heading.sqrMagnitude < 0.0001f)
			heading = Vector3.forward;
		heading.Normalize();

		Vector3 finalPos = target.position - heading * distZ + Vector3.up * htY;
		Quaternion finalRot = Quaternion.LookRotation(target.position + lookOffset - finalPos, Vector3.up);
		CutsceneController.NewCustscene<ZoomToCutsceneController>(onComplete).Do(delay, duration, transform.position, finalPos, transform.rotation, finalRot, pause);
	}

	/// <summary>
	/// Moves the rig back to the pose it had before ZoomTo; without an earlier zoom there is
	/// nothing to undo and onComplete runs at once.
	/// </summary>
	public virtual void ZoomDefault(float delay, float duration, bool pause = false, System.Action onComplete = null)
	{
		if (!_hasZoomReturnPose)
		{
			if (onComplete != null)
				onComplete();
			return;
		}

		_hasZoomReturnPose = false;
		CutsceneController.NewCustscene<ZoomToCutsceneController>(onComplete).Do(delay, duration, transform.position, _zoomReturnPosition, transform.rotation, _zoomReturnRotation, pause);
	}

	/// <summary>
	/// Called on every change of view mode, after viewMode is set.
	/// </summary>
	protected virtual void UpdateCameraPositions()
	{
	}

	/// <summary>
	/// Turns the rig about the vertical axis by the given degrees.
	/// </summary>
	public virtual void Rotate(float angles)
	{
		transform.Rotate(0f, angles, 0f, Space.World);
	}

	/// <summary>
	/// Sets the rig's heading to the given degrees.
	/// </summary>
	public virtual void RotateTo(float angles)
	{
		Vector3 euler = transform.eulerAngles;
		transform.rotation = Quaternion.Euler(euler.x, angles, euler.z);
	}

	/// <summary>
	/// Double tap on the camera stick; rigs that react to it override this.
	/// </summary>
	public virtual void OnDoubleTapCamJoystick()
	{
	}

	/// <summary>
	/// A cutscene that still holds the camera when it ends gives it back to the player.
	/// </summary>
	public void OnControllerFinished(CutsceneController controller)
	{
		if (_cameraController == (PlayerGameCameraController)controller)
		{
			cameraController = null;
		}
	}

	/// <summary>
	/// Makes the rig follow a transform that moves along a camera path (position and rotation),
	/// from now until cameraTarget is set again.
	/// </summary>
	public void SetFollowPathTarget(Transform pathTarget)
	{
		_target = pathTarget;
		ApplyViewMode(CamViewMode.followPath);
		if (pathTarget != null)
		{
			transform.position = pathTarget.position;
			transform.rotation = pathTarget.rotation;
		}
		if (!_followingPath)
		{
			StartCoroutine(FollowPathTarget());
		}
	}

	private IEnumerator FollowPathTarget()
	{
		_followingPath = true;
		while (viewMode == CamViewMode.followPath && _target != null)
		{
			transform.position = _target.position;
			transform.rotation = _target.rotation;
			yield return null;
		}
		_followingPath = false;
	}

	private void ApplyViewMode(CamViewMode newMode)
	{
		if (viewMode == newMode)
			return;
		viewMode = newMode;
		UpdateCameraPositions();
	}

	private Transform ZoomTarget()
	{
		if (_target != null)
			return _target;
		if (Stage.instance != null && Stage.instance.playerAgent != null)
			return Stage.instance.playerAgent.transform;
		return null;
	}

	/// <summary>
	/// Sine and cosine of x (radians) in one call.
	/// </summary>
	public static void FastSinCos(float x, out float s, out float c)
	{
		s = Mathf.Sin(x);
		c = Mathf.Cos(x);
	}
}
