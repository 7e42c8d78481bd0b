/*
 * Places a third-person camera behind the player agent, either through a KGFOrbitCam on the same
 * object or by setting the transform directly. Update keeps the orbit camera rooted at the player
 * and, on the first frame a player agent exists, activates the child cameras and records the
 * player as _target. In third-person mode, Apply eases the yaw and height toward the player each
 * frame. It then sets the position at distance3p behind, pushes the yaw to the orbit camera when
 * enabled, and widens the zoom for danger or sprinting. UpdateCameraPositions resets the child
 * camera offsets and, through Cut, repositions at once.
 */
using System.Collections;
using UnityEngine;

public class PlayerGameCameras3rdPersonRearView : PlayerGameCameras
{
	public Camera meshCamera;
	public Camera charactersCamera;
	public Camera overlaysCamera;
	public Camera skyboxCamera;
	public Camera rayCamera;
	public int raycastLayer;
	public float distance3p = 5.1f;
	public float height3p = 2.8f;
	public float angularSmoothLag3p = 0.01f;
	public float angularMaxSpeed3p = 360f;
	public float heightSmoothLag3p = 0.3f;
	public float clampHeadPositionScreenSpace3p = 0.75f;
	public float lockCameraTimeout3p = 0.2f;

	/// <summary>
	/// Player height plus height3p, recomputed in every Apply.
	/// </summary>
	private float _targetHeight = 100000f;

	private float _heightVelocity = 0f;
	private float _angleVelocityY = 0f;

	private bool _attachedToPlayerAgent = false;

	/// <summary>
	/// Smoothed yaw in degrees, eased toward the player's heading unless back view just toggled.
	/// </summary>
	private float _angy = 0f;

	/// <summary>
	/// Back-view state of the previous Apply, used to detect a toggle.
	/// </summary>
	private bool _backViewPrev = false;
	private float _zroomPrev = 4f;

	private KGFOrbitCam _orbitCam;


    public override Camera mainCamera
    {
        get{ return meshCamera; }
    }

	public override void SetActive(bool v, bool camerasOnly=true)
	{
		if(camerasOnly == true)
		{
			if(mainCamera)
				mainCamera.enabled = v;

			if(meshCamera != null)
				meshCamera.enabled = v;
			if(charactersCamera != null)
				charactersCamera.enabled = v;
			if(overlaysCamera != null)
				overlaysCamera.enabled = v;
			if(skyboxCamera != null)
				skyboxCamera.enabled = v;
			if(rayCamera != null)
				rayCamera.enabled = v;
			if(_orbitCam != null)
				_orbitCam.enabled = v;

			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(v);
		}
	}

	/// <summary>
	/// Takes the orbit camera's current zoom as the starting value, then waits until the game UI
	/// exists.
	/// </summary>
	IEnumerator Start()
	{
		_orbitCam = gameObject.GetComponent<KGFOrbitCam>();
		_zroomPrev = _orbitCam.GetCurrentZoom();
		while(GameUI.instance == null)
			yield return new WaitForEndOfFrame();
	}

	public override void LoadGameData(ES2Reader es2reader)
	{
		if(!es2reader.TagExists("PlayerCamerasTransform"))
		{
			Debug.LogError("Saved data not found for PlayerCameras!");
			return;
		}

		es2reader.Read<Transform>("PlayerCamerasTransform", transform);
	}

	public override void SaveGameData(ES2Writer es2writer)
	{
		es2writer.Write<Transform>(transform, "PlayerCamerasTransform");
	}

    protected override void UpdateCameraPositions()
    {
	    // Captured before the local resets below, which move the mesh camera.
	    Vector3 meshCamWorldPos = meshCamera.transform.position;
	    Quaternion meshCamWorldRot = meshCamera.transform.rotation;

		// Correct camera positions to ignore interpolation
		if(meshCamera != null)
		{
			meshCamera.transform.localPosition = Vector3.zero;
		}

		if(overlaysCamera != null)
		{
			overlaysCamera.transform.localPosition = Vector3.zero;
		}

		if(charactersCamera != null)
		{
			charactersCamera.transform.localPosition = Vector3.zero;
		}

		if(skyboxCamera != null)
		{
			skyboxCamera.transform.localPosition = Vector3.zero;
		}

		if(rayCamera != null)
		{
			rayCamera.transform.localPosition = Vector3.zero;
		}

		if(meshCamera != null)
		{
			meshCamera.transform.localRotation = Quaternion.identity;
		}

		if(overlaysCamera != null)
		{
			overlaysCamera.transform.localRotation = Quaternion.identity;
		}

		if(charactersCamera != null)
		{
			charactersCamera.transform.localRotation = Quaternion.identity;
		}

		if(skyboxCamera != null)
		{
			skyboxCamera.transform.localRotation = Quaternion.identity;
		}

		if(rayCamera != null)
		{
			rayCamera.transform.localRotation = Quaternion.identity;
		}

		// Path mode keeps the view where the mesh camera was instead of jumping to the cleared
		// offsets.
		if(viewMode == CamViewMode.followThirdPersonController)
		{
			transform.rotation = Quaternion.identity;
			Cut(_target, Vector3.zero);
		}
		else if(viewMode == CamViewMode.followPath)
		{
			transform.position = meshCamWorldPos;
			transform.rotation = meshCamWorldRot;
		}
    }

	private void Update()
	{
		// Each orbit camera setter runs only when the value differs from the player's look-at
		// target.
		if(_orbitCam.itsRoot.itsRoot == gameObject)
		{
			if(Stage.instance.playerAgent == null)
				return;

			GameObject playerAgentCenter = Stage.instance.playerAgent.cameraLookAtTarget.gameObject;
			if(!_orbitCam.GetLookatEnabled())
			{
				_orbitCam.EnableLookat(true);
			}

			if(_orbitCam.GetTarget() != playerAgentCenter)
				_orbitCam.SetRoot(playerAgentCenter);
			if(_orbitCam.GetLookatTarget() != playerAgentCenter)
				_orbitCam.SetLookatTarget(playerAgentCenter);
			if(_orbitCam.GetUpVectorSource() != playerAgentCenter)
				_orbitCam.SetUpVectorSource(playerAgentCenter);
		}

		if(viewMode == CamViewMode.followThirdPersonController)
		{
			if(!_orbitCam.enabled)
				_orbitCam.enabled = true;
		}
		else
		{
			if(_orbitCam.enabled)
				_orbitCam.enabled = false;
		}

		// Runs once; until a player agent exists, Update returns here.
		if(_attachedToPlayerAgent == false)
		{
			if(Stage.instance.playerAgent != null)
			{
				_attachedToPlayerAgent = true;

				if(meshCamera)
				{
					meshCamera.gameObject.SetActive(true);
				}
				
				if(charactersCamera)
				{
					charactersCamera.gameObject.SetActive(true);
				}
				
				if(overlaysCamera)
				{
					overlaysCamera.gameObject.SetActive(true);
				}
				
				if(skyboxCamera)
				{
					skyboxCamera.gameObject.SetActive(true);
				}
				
				if(rayCamera)
				{
					rayCamera.gameObject.SetActive(true);
				}

				_target = Stage.instance.playerAgent.transform;
			}
			else
				return;
		}

		if(viewMode == CamViewMode.manualCoroutineBasedControl)
			return;
		else if (viewMode == CamViewMode.followGameObject)
		{
			transform.position = _target.position;
			transform.rotation = _target.rotation;
		}
		else if(viewMode == CamViewMode.followPath)//---------------------------------
		{
		}
		else if (viewMode == CamViewMode.followThirdPersonController)//-----------------------
		{
			if(Stage.instance.playerAgent.navAgent.enabled == false)// Is dying
				return;

			Apply (null, Vector3.zero);
		}
	}

	private void Apply (Transform dummyTarget, Vector3 dummyCenter)
	{
		if(_attachedToPlayerAgent == false)
			return;

		// Calculate the current & target rotation angles
		bool backView = _isBackView;

		// A toggle snaps the yaw to the heading instead of easing from the old side; otherwise it
		// eases over 0.25 seconds.
		if(backView != _backViewPrev)
		{
			_angy = _target.eulerAngles.y;
		}
		else
		{
			_angy = Mathf.SmoothDampAngle (_angy, _target.eulerAngles.y, ref _angleVelocityY, 0.25f);
		}

		float angyTemp;
		// Back view uses the player's heading plus 180 directly, without smoothing.
		if(backView)
		{
			angyTemp = _target.eulerAngles.y + 180f;
		}
		else
		{
			angyTemp = _angy;
		}

		Quaternion currentRotation = Quaternion.Euler (0, angyTemp, 0);

		//---------------------------------------------

		// Calculate the new position

		float currentHeight = transform.position.y;

		_targetHeight = _target.transform.position.y + (height3p);

		// Back view snaps to the target height; otherwise heightSmoothLag3p sets the easing time,
		// which Cut shrinks to 0.001.
		if(backView)
		{
			currentHeight = _targetHeight;
		}
		else
		{
			currentHeight = Mathf.SmoothDamp(currentHeight, _targetHeight, ref _heightVelocity, heightSmoothLag3p);
		}

		// Calculate the new position

		Vector3 currentPosition = _target.transform.position;

		// Example: heading 0 and distance3p 5.1 put the camera 5.1 units along negative z from the
		// player.
		currentPosition += currentRotation * Vector3.back * distance3p;

		currentPosition.y = currentHeight;
		
		//---------------------------------------------

		transform.position = currentPosition;

		// If no orbit camera
		if(_orbitCam.enabled)
		{
			// Inertia is off and both target and current rotation are set, so the orbit camera
			// takes the yaw at once.
			_orbitCam.itsInputDamping.itsEnableInertia = false;
			_orbitCam.SetTargetRotationLeftRight(angyTemp);
			_orbitCam.SetRotationLeftRight(angyTemp);
		}
		else
		{
			transform.rotation = currentRotation;
		}

		float zoomAddendum = 0f;
		if(Stage.instance.playerAgent != null)
		{
			bool isSprinting = Stage.instance.playerAgent.controller3rdPerson.GetIsSprinting();
			int dangerLevel = Stage.instance.playerAgent.dangerLevel;

			if(dangerLevel >= 2)
				zoomAddendum += 0.5f;
			if(isSprinting)
				zoomAddendum += 0.5f;
		}

		// Danger level 2 or more and sprinting each add half the range. Example: zoom limits 2 and
		// 10 with sprinting only give 2 + 0.5*8 = 6; both give 10.
		float z = _orbitCam.GetMinZoom() + zoomAddendum * (_orbitCam.GetMaxZoom() - _orbitCam.GetMinZoom());
		if(z != _zroomPrev)
		{
			_orbitCam.SetTargetZoom(z);
			_zroomPrev = z;
		}

		_backViewPrev = backView;
	}

	/// <summary>
	/// Runs Apply once with near-zero height smoothing, then restores heightSmoothLag3p; the
	/// parameters are ignored.
	/// </summary>
	private void Cut (Transform dummyTarget, Vector3  dummyCenter) 
	{
		float tmpHeightSmoothLag = heightSmoothLag3p;
		heightSmoothLag3p = 0.001f;
	
		Apply(transform, Vector3.zero);

		heightSmoothLag3p = tmpHeightSmoothLag;
	}
}
