/*
 * Places a chase camera behind and above the player. In controller-follow mode, each Update calls
 * Apply, which damps the rig's yaw toward the player's yaw and its height toward the player's
 * height plus height3p, puts the rig distance3p behind, and aims it with SetUpRotation. Cut runs
 * the same placement with near-instant height damping, and UpdateCameraPositions uses it after
 * clearing the rig's rotation. Child cameras are held at the rig's local origin, and the rig
 * attaches to the player on the first frame one exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerGameCamerasShoulder : PlayerGameCameras {
	/// <summary>
	/// These carry SmoothDamp velocity between frames and must persist so the damping stays
	/// continuous.
	/// </summary>
	float heightVelocity = 0.0f;
	float angleVelocity = 0.0f;
	public UnityEngine.Camera meshCamera;
	public UnityEngine.Camera charactersCamera;
	public UnityEngine.Camera overlaysCamera;
	public UnityEngine.Camera skyboxCamera;
	public UnityEngine.Camera rayCamera;
	private float _timeAtLastFrame = 0f;
	private float _timeAtCurrentFrame = 0f;
	private float _deltaTime = 0f;
	
	private bool attachedToPlayerAgent = false;
	public int raycastLayer = 0;
	
	public float distance3p = 1.7f;
	
	// the height we want the camera to be above the target
	public float height3p = 0.56f;
	
	public float angularSmoothLag3p = 0.3f;
	public float angularMaxSpeed3p = 360f;
	
	public float heightSmoothLag3p = 0.3f;
	
	/// <summary>
	/// The viewport height (0..1) of the reference ray in SetUpRotation; 0.75 is three quarters of
	/// the way up the screen.
	/// </summary>
	public float clampHeadPositionScreenSpace3p = 0.75f;
	
	public float lockCameraTimeout3p = 0.2f;
	
	/// <summary>
	/// Overwritten in Apply before it is read.
	/// </summary>
	private float targetHeight = 100000.0f;

	public override UnityEngine.Camera mainCamera {get {return meshCamera; } }

    public override void SetActive(bool v, bool camerasOnly = true)
    {
        // With camerasOnly the object stays active so Update keeps running; otherwise the whole
        // object and its children are switched.
        if (camerasOnly)
        {
            if (mainCamera)
            {
                mainCamera.enabled = v;
            }
            if (meshCamera)
            {
                meshCamera.enabled = v;
            }
            if (charactersCamera)
            {
                charactersCamera.enabled = v;
            }
            if (overlaysCamera)
            {
                overlaysCamera.enabled = v;
            }
            if (skyboxCamera)
            {
                skyboxCamera.enabled = v;
            }
            if (rayCamera)
            {
                rayCamera.enabled = v;
            }

            // don't deactivate, just disable camera
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(v);
        }
    }


    System.Collections.IEnumerator Start ()
	{
		_timeAtLastFrame = Time.realtimeSinceStartup;
		while (GameUI.instance == null) {
			yield return new WaitForEndOfFrame ();
		}
	}

	protected override void UpdateCameraPositions(){
		// The world pose is captured before the children are zeroed, so in path-following mode the
		// rig takes over where the mesh camera was.
		Vector3 pos = this.meshCamera.transform.position;
		Quaternion rot = this.meshCamera.transform.rotation;

		if (meshCamera) meshCamera.transform.localPosition = Vector3.zero;
		if (overlaysCamera) overlaysCamera.transform.localPosition = Vector3.zero;
		if (charactersCamera) charactersCamera.transform.localPosition = Vector3.zero;
		if (skyboxCamera) skyboxCamera.transform.localPosition = Vector3.zero;
		if (rayCamera) rayCamera.transform.localPosition = Vector3.zero;
		
		if (meshCamera) meshCamera.transform.localRotation = Quaternion.identity;
		if (overlaysCamera) overlaysCamera.transform.localRotation = Quaternion.identity;
		if (charactersCamera) charactersCamera.transform.localRotation = Quaternion.identity;
		if (skyboxCamera) skyboxCamera.transform.localRotation = Quaternion.identity;
		if (rayCamera) rayCamera.transform.localRotation = Quaternion.identity;

		if (viewMode == PlayerGameCameras.CamViewMode.followThirdPersonController) {
			this.transform.rotation = Quaternion.identity;
			// The rotation was just cleared, so the damped yaw inside Apply starts from 0 here.
			Cut(_target, Vector3.zero);
		} else if (viewMode == PlayerGameCameras.CamViewMode.followPath) {
			this.transform.position = pos;
			this.transform.rotation = rot;
		}
	}

	
	// Update is called once per frame
	void Update ()
	{
		_timeAtCurrentFrame = Time.realtimeSinceStartup;
        _deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
        _timeAtLastFrame = _timeAtCurrentFrame;
        
		// Until a player agent exists, the rest of Update is skipped; the first frame one appears,
		// the child camera objects are activated and the player becomes the target.
		if(!attachedToPlayerAgent)
		{
			if(Stage.instance.playerAgent != null)
			{
				attachedToPlayerAgent = true;
				if (meshCamera) meshCamera.gameObject.SetActive(true);
				if (charactersCamera) charactersCamera.gameObject.SetActive(true);
				if (overlaysCamera) overlaysCamera.gameObject.SetActive(true);
				if (skyboxCamera) skyboxCamera.gameObject.SetActive(true);
				if (rayCamera) rayCamera.gameObject.SetActive(true);
                _target = Stage.instance.playerAgent.transform;
            }
			else return;
		}

        if (viewMode == PlayerGameCameras.CamViewMode.manualCoroutineBasedControl) return;
        if (viewMode == PlayerGameCameras.CamViewMode.followThirdPersonPlayer)
        {
            transform.position = _target.position;
            transform.rotation = _target.rotation;
        }
		else if (viewMode == PlayerGameCameras.CamViewMode.followPath) {

		}
		else if(viewMode == PlayerGameCameras.CamViewMode.followThirdPersonController){
			// While the player's navigation agent is disabled, the rig is left where it is.
			if(!Stage.instance.playerAgent.navAgent.enabled)
			{
				return;
			}
			
			Apply (null, Vector3.zero);
		}
	}

	public override void LoadGameData (ES2Reader es2reader)
	{
		// A missing tag logs an error and leaves the transform unchanged.
		if (!es2reader.TagExists ("PlayerCamerasTransform")) {
			Debug.LogError ("Saved data not found for PlayerCameras!");
			return;
		}

		// Uses the same tag that SaveGameData writes.
		es2reader.Read<Transform> ("PlayerCamerasTransform", transform);
	}

	public override void SaveGameData (ES2Writer es2writer)
	{
		es2writer.Write (transform, "PlayerCamerasTransform");
	}


	
	float AngleDistance (float a, float b)
	{
		// The shorter way round, 0..180: 350 against 10 is 20.
		return Mathf.Abs(Mathf.DeltaAngle(a, b));
	}

    void Apply (Transform dummyTarget, Vector3 dummyCenter)
	{
		if (!attachedToPlayerAgent) return;

		// Calculate the current & target rotation angles
		float originalTargetAngle = _target.eulerAngles.y;
		float currentAngle = transform.eulerAngles.y;
		float targetAngle = originalTargetAngle;

		// When the camera is more than 160 degrees from the target's yaw, it aims at the opposite
		// side instead of swinging round behind. The distance wraps, so 350 against 10
		// counts as 20 and does not trigger this.
		if (AngleDistance (currentAngle, targetAngle) > 160)
			targetAngle += 180;
		
		// SmoothDampAngle follows the shortest way round, with speed capped at angularMaxSpeed3p
		// degrees per second.
		currentAngle = Mathf.SmoothDampAngle (currentAngle, targetAngle, ref angleVelocity, angularSmoothLag3p, angularMaxSpeed3p);
		
		targetHeight = _target.transform.position.y + height3p;
		
		// Damp the height
		float currentHeight = transform.position.y;
		// Only the height is damped by heightSmoothLag3p; the x-z placement below is set directly.
		currentHeight = Mathf.SmoothDamp (currentHeight, targetHeight, ref heightVelocity, heightSmoothLag3p);
		
		// Convert the angle into a rotation
		Quaternion currentRotation = Quaternion.Euler (0, currentAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = _target.transform.position;
		// At yaw 0 with distance 1.7, the rig sits 1.7 units along -z from the player.
		transform.position += currentRotation * Vector3.back * distance3p;
		
		// Set the height of the camera
		Vector3 tmppos = transform.position;
		tmppos.y = currentHeight;
		transform.position = tmppos;

		// Both arguments are the player's position, so the camera is aimed at its pivot.
		SetUpRotation(_target.transform.position, _target.transform.position);
	}
	
	void Cut (Transform dummyTarget, Vector3 dummyCenter)
	{
		// The height lag is swapped for 0.001 so SmoothDamp reaches the target height almost at
		// once, then restored; yaw is still damped at the normal rate.
		float oldHeightSmooth = heightSmoothLag3p;
        heightSmoothLag3p = 0.001f;

        Apply (transform, Vector3.zero);

        heightSmoothLag3p = oldHeightSmooth;
	}
	
    void SetUpRotation(Vector3 centerPos, Vector3 headPos)
	{
		Vector3 cameraPos = transform.position;
		Vector3 offsetToCenter = centerPos - cameraPos;
						
		// Rotate the head back to keep the targetCenter in view
		Quaternion yRotation = Quaternion.LookRotation(new Vector3(offsetToCenter.x, 0, offsetToCenter.z));
		// Adds a fixed downward pitch of atan(height3p / distance3p); with 0.56 and 1.7 that is
		// about 18.2 degrees.
		Vector3 relativeOffset = Vector3.forward * distance3p + Vector3.down * height3p;
		transform.rotation = yRotation * Quaternion.LookRotation(relativeOffset);
		
		// Calculate the projected center position and top position in world space
		Ray centerRay = rayCamera.ViewportPointToRay(new Vector3(0.5F, 0.5F, 1));
		Ray topRay = rayCamera.ViewportPointToRay(new Vector3(0.5F, clampHeadPositionScreenSpace3p, 1));

		Vector3 centerRayPos = centerRay.GetPoint(distance3p);
		Vector3 topRayPos = topRay.GetPoint(distance3p);
		
		float centerToTopAngle = Vector3.Angle(centerRay.direction, topRay.direction);
		
		// Degrees of look angle per unit of vertical gap between the two ray points, each taken
		// distance3p along its ray.
		float heightToAngle = centerToTopAngle / (centerRayPos.y - topRayPos.y);
		
		// Converts how far the centre ray point lies above the target into degrees; only the part
		// beyond the centre-to-clamp angle is applied.
		float extraLookAngle = heightToAngle * (centerRayPos.y - centerPos.y);
		if (extraLookAngle < centerToTopAngle)
		{
			extraLookAngle = 0;
		}
		else
		{
			extraLookAngle = extraLookAngle - centerToTopAngle;
			// The rotation is about the rig's local x axis by the negated excess.
			transform.rotation *= Quaternion.Euler(-extraLookAngle, 0, 0);
		}
	}
}
