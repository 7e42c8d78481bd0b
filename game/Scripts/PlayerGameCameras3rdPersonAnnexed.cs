/*
 * Drives a third-person camera rig around the player agent, mostly by steering a KGFOrbitCam
 * component on the same object. Each frame, Update keeps the orbit camera rooted and aimed at the
 * player's look-at target, and enables it only in third-person view mode. On the first frame a
 * player agent exists, Update also activates the child cameras and records the player as _target.
 * In third-person mode, Apply then turns joystick input and idle time into a yaw, a pitch and a
 * zoom. Yaw and pitch persist in _angy and _angx between frames.
 */
using System.Collections;
using UnityEngine;

public class PlayerGameCameras3rdPersonAnnexed : PlayerGameCameras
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

	private const float ANGY_MAX_SPEED = 0.25f;
	/// <summary>
	/// Seconds of idle joystick before auto-rotation starts, and before it stops halting the turn
	/// 90 degrees off the player's heading.
	/// </summary>
	private const float TIME_ANGY_AUTO_ROT_1 = 2.5f;
	private const float TIME_ANGY_AUTO_ROT_2 = 5.5f;
	private const float JX_ANGY_THLD = 0.25f;
	/// <summary>
	/// Pitch in degrees that the camera eases back to without a double-tap drag, followed by its
	/// clamp range.
	/// </summary>
	private const float ANGX_DEFAULT = 15f;
	private const float ANGX_MIN = -30f;
	private const float ANGX_MAX = 30f;
	/// <summary>
	/// Dead zone for vertical pitch dragging; the part beyond it is scaled by the inverse so full
	/// deflection gives 1.
	/// </summary>
	private const float JY_ANGX_THLD = 0.5f;
	private const float JY_ANGX_THLD_INV = 2f;


	private float _targetHeight = 100000f;

	private float _heightVelocity = 0f;
	private float _angleVelocityX = 0f;
	private float _angleVelocityY = 0f;

	private bool _attachedToPlayerAgent = false;

	private bool _invertY = false;

	private float _angx = 0f;
	private float _angy = 0f;

	private bool _backViewPrev = false;
	/// <summary>
	/// Last zoom sent to the orbit camera; SetTargetZoom is called only when the computed zoom
	/// differs.
	/// </summary>
	private float _zroomPrev = 4f;

	private KGFOrbitCam _orbitCam;


	/// <summary>
	/// Seconds the joystick has stayed exactly centered; any deflection resets it, and a double tap
	/// sets it to 999.
	/// </summary>
	private float _timeAutoRotation = 0f;


    public override Camera mainCamera
    {
        get{ return meshCamera; }
    }

	/// <summary>
	/// With camerasOnly, the camera components and orbit camera are switched but the GameObject
	/// stays active so Update keeps running; otherwise the whole object is switched.
	/// </summary>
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

	IEnumerator Start()
	{
		_invertY = PlayerPrefs.GetInt("CameraTilt",0) == 1;

		_orbitCam = gameObject.GetComponent<KGFOrbitCam>();
		_zroomPrev = _orbitCam.GetCurrentZoom();
		_angx = _orbitCam.GetStartRotationUpDown();

		while(GameUI.instance == null)
			yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// If the tag is absent, an error is logged and the current transform is kept.
	/// </summary>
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
	    // The mesh camera's world pose is captured first because clearing the children's local
	    // offsets below moves it.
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

		// Path mode moves the rig to where the mesh camera was, so the view does not jump once
		// child offsets are cleared.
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

	void Update()
	{
		// While the orbit camera is still rooted at this object, it is pointed at the player; each
		// setter runs only when its value differs.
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

		// Runs once, on the first frame a player agent exists; until then Update stops here.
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

	void Apply (Transform dummyTarget, Vector3 dummyCenter) 
	{
		if(_attachedToPlayerAgent == false)
			return;

		// Calculate the current & target rotation angles

		float jx = 0;
		float jy = 0;

		if(GameUI.instance != null)
		{
			jx = GameUI.instance.joystick.position.x;
			jy = GameUI.instance.joystick.position.y;

			if(jx == 0f && jy == 0f)
			{
				_timeAutoRotation += Time.deltaTime;
			}
			else
			{
				_timeAutoRotation = 0f;
			}
		}

		bool doubleTap = GameUI.instance != null ? GameUI.instance.joystick.tapCount >= 2 : false;

		bool backView = _isBackView;

		//-----------------------------------------------------
		// Horizontal angle

		float angy = _angy;

		// Strong sideways deflection eases the yaw toward the player's heading over about a
		// second.
		if(jx <= -JX_ANGY_THLD || JX_ANGY_THLD <= jx)
		{
			float targetAngleY = _target.eulerAngles.y;

			angy = Mathf.SmoothDampAngle (angy, targetAngleY, ref _angleVelocityY, 1f);
		}
		else if (_timeAutoRotation >= TIME_ANGY_AUTO_ROT_1)
		{
			float targetAngleY = _target.eulerAngles.y;

			// Early idle phase: the target is raised to at least angy so dif is positive. Example:
			// angy 0, heading 120 gives target 30; heading 200 gives 290, reached the short way at
			// -70; both stop 90 degrees off the heading.
			if(_timeAutoRotation < TIME_ANGY_AUTO_ROT_2)
			{
				if(targetAngleY < angy)
					targetAngleY += 360f;

				float dif = Mathf.Repeat(targetAngleY-angy, 360f);

				if(90f < dif && dif <= 270f)
				{
					if(dif > 180f)
						targetAngleY += 90f;
					else
						targetAngleY -= 90f;
				}
			}

			angy = Mathf.SmoothDampAngle (angy, targetAngleY, ref _angleVelocityY, ANGY_MAX_SPEED);
		}

		float angyTemp;
		if(backView)
		{
			angyTemp = angy + 180f;
		}
		else
		{
			angyTemp = angy;
		}

		Quaternion currentRotation = Quaternion.Euler (0, angyTemp, 0);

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
		
		_angy = angy;

		//-----------------------------------------------------
		// Vertical angle

		float angx = _angx;

		if(doubleTap)
		{
			float joyY = jy;

			if(joyY < -JY_ANGX_THLD || JY_ANGX_THLD < joyY)
			{
				// Example: jy 0.75 gives (0.75-0.5)*2 = 0.5, so the pitch changes at 45 degrees
				// per second.
				joyY = (joyY > 0f ? joyY - JY_ANGX_THLD : joyY + JY_ANGX_THLD) * JY_ANGX_THLD_INV;
				EntityEventListener.DistributeEvent(RFMNotifications.OnCameraMoved, string.Empty);
				if(_invertY)
					joyY *= -1f;
				angx += joyY * 90f * Time.deltaTime;
			}
		}
		else
		{
			angx = Mathf.SmoothDampAngle (angx, ANGX_DEFAULT, ref _angleVelocityX, angularSmoothLag3p, angularMaxSpeed3p);
		}

		if(angx < ANGX_MIN)
		{
			angx = ANGX_MIN;
		}
		else if(angx > ANGX_MAX)
		{
			angx = ANGX_MAX;
		}

		if(angx != _angx)
		{
			_angx = angx;
		}

		if(_orbitCam.enabled)
			_orbitCam.SetTargetRotationUpDown(_angx);
		else
			transform.rotation *= Quaternion.Euler(_angx,0,0);

		// Danger level 2 or more adds half the range above 4, sprinting a quarter. Example:
		// maximum 10 with both gives 4 + 0.75*6 = 8.5.
		float zoomAddendum = 0f;
		if(Stage.instance.playerAgent != null)
		{
			bool isSprinting = Stage.instance.playerAgent.controller3rdPerson.GetIsSprinting();
			int dangerLevel = Stage.instance.playerAgent.dangerLevel;

			if(dangerLevel >= 2)
				zoomAddendum += 0.5f;
			if(isSprinting)
				zoomAddendum += 0.25f;
		}

		float z = 4f + zoomAddendum * (_orbitCam.GetMaxZoom()-4f);
		if(z != _zroomPrev)
		{
			_orbitCam.SetTargetZoom(z);
			_zroomPrev = z;
		}

		_backViewPrev = backView;
	}

	/// <summary>
	/// Puts the idle timer past both thresholds, so auto-rotation skips the 90-degree stop.
	/// </summary>
	public override void OnDoubleTapCamJoystick()
	{
		_timeAutoRotation = 999f;
	}

	/// <summary>
	/// Runs Apply once with heightSmoothLag3p set to 0.001, then restores it; the parameters are
	/// ignored.
	/// </summary>
	void Cut (Transform dummyTarget, Vector3  dummyCenter) 
	{
		float tmpHeightSmoothLag = heightSmoothLag3p;
		heightSmoothLag3p = 0.001f;
	
		Apply(transform, Vector3.zero);

		heightSmoothLag3p = tmpHeightSmoothLag;
	}
}
