/*
 * Drives an orbit-style follow camera for the player. A rig object carries a KGFOrbitCam component
 * and several child cameras, and those cameras are kept at the rig's local origin. Start reads the
 * tilt preference and the pitch limits. Each Update binds the orbit component to the player's
 * look-at target, enables it only in controller-follow mode, and feeds it yaw, pitch and zoom from
 * the camera joystick, with zoom derived from pitch and widened by sprint and danger state.
 * LateUpdate hides the player when the rig comes very close to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerGameCamerasOrbitCam : PlayerGameCameras
{
	public override UnityEngine.Camera mainCamera {get {return meshCamera; } }
	public UnityEngine.Camera rayCamera;
	public UnityEngine.Camera meshCamera;
	public UnityEngine.Camera charactersCamera;
	public UnityEngine.Camera overlaysCamera;
	public UnityEngine.Camera skyboxCamera;
	private float _timeAtLastFrame = 0f;
	private float _timeAtCurrentFrame = 0f;
	private float _deltaTime = 0f;
	/// <summary>
	/// Stays false until Update first finds a player agent; until then Update returns before any
	/// camera motion.
	/// </summary>
	private bool attachedToPlayerAgent = false;
	public bool invertY = false;

    /// <summary>
    /// These bound the zoom at the two pitch limits, each multiplied by the sprint and danger
    /// offset computed in Update.
    /// </summary>
    public float minZoom = 4f;
    public float maxZoom = 12f;

    private KGFOrbitCam orbitCam;
    private float minRot;
    private float maxRot;
    /// <summary>
    /// These remember the state used for the last zoom update, so a change in either recomputes
    /// zoom even without vertical stick input.
    /// </summary>
    private bool lastDashing;
    private int lastDanger;


    public override void SetActive(bool v, bool camerasOnly = true)
    {
        // With camerasOnly the object stays active, so Update and LateUpdate keep running while
        // every assigned camera and the orbit component are switched; otherwise the whole object
        // and its children are switched.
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
            if (orbitCam)
            {
                orbitCam.enabled = v;
            }
			
			// don't deactivate, just disable camera
			gameObject.SetActive (true);
        }
        else
        {
            gameObject.SetActive (v);
        }
    }

	public override void LoadGameData (ES2Reader es2reader)
	{
		// A missing tag logs an error and leaves the transform as it was.
		if (!es2reader.TagExists ("PlayerCamerasTransform")) {
			Debug.LogError ("Saved data not found for PlayerCameras!");
			return;
		}
		
		// Reads into the existing transform under the same tag that SaveGameData writes.
		es2reader.Read<Transform> ("PlayerCamerasTransform", transform);
	}
	
	public override void SaveGameData (ES2Writer es2writer)
	{
		es2writer.Write (transform, "PlayerCamerasTransform");
	}

	// Use this for initialization
	System.Collections.IEnumerator Start ()
	{
		// Input counts as inverted only when the stored value is exactly 1; the default of 0 keeps
		// normal vertical input.
		invertY = (PlayerPrefs.GetInt ("CameraTilt", 0) == 1);

        orbitCam = gameObject.GetComponent<KGFOrbitCam>();
		// The component's min and max are offsets around its start pitch: start 20, min 10 and max
		// 30 give an allowed range of 10 to 50.
		minRot = orbitCam.GetStartRotationUpDown() - orbitCam.GetMinRotationUpDown();
		maxRot = orbitCam.GetStartRotationUpDown() + orbitCam.GetMaxRotationUpDown();


        _timeAtLastFrame = Time.realtimeSinceStartup;

		while (GameUI.instance == null) {
			yield return new WaitForEndOfFrame ();
		}
	}

	protected override void UpdateCameraPositions(){
		// The mesh camera's world pose is captured before its local offset is reset, so in
		// path-following mode the rig takes over exactly where that camera was.
		Vector3 pos = this.meshCamera.transform.position;
		Quaternion rot = this.meshCamera.transform.rotation;

		// Zeroing each child camera's local position and rotation makes them all coincide with the
		// rig, so moving the rig moves every layer together.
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
		} else if (viewMode == PlayerGameCameras.CamViewMode.followPath) {
			this.transform.position = pos;
			this.transform.rotation = rot;
		}
	}

    public override void Rotate(float angles)
    {
        // Looks the component up on each call instead of using the cached field; if none is found
        // the call does nothing.
        KGFOrbitCam cam = gameObject.GetComponent<KGFOrbitCam>();
        if (cam != null)
            cam.SetTargetRotationLeftRight(cam.GetTargetRotationLeftRight() + angles);
    }
	
	public override void RotateTo(float angles)
	{
		if ( orbitCam != null )
			orbitCam.SetTargetRotationLeftRight(angles);
	}
   
	// Update is called once per frame
	void Update ()
	{
		// While the orbit component's root still points at this rig, it is rebound to the player's
		// look-at target; with no player yet, the frame ends here.
		if( orbitCam.itsRoot.itsRoot == gameObject )
		{
			if ( Stage.instance.playerAgent == null )
			{
				return;
			}
			orbitCam.SetRoot(Stage.instance.playerAgent.cameraLookAtTarget.gameObject);
			orbitCam.SetLookatTarget(Stage.instance.playerAgent.cameraLookAtTarget.gameObject);
			orbitCam.SetUpVectorSource(Stage.instance.playerAgent.cameraLookAtTarget.gameObject);
		}

		// The orbit component runs only in controller-follow mode, so other modes can move the rig
		// directly.
		if (viewMode == PlayerGameCameras.CamViewMode.followThirdPersonController)
		{
			orbitCam.enabled = true;
		}
		else
		{
			orbitCam.enabled = false;
		}

        _timeAtCurrentFrame = Time.realtimeSinceStartup;
        _deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
        _timeAtLastFrame = _timeAtCurrentFrame;
        
		// On the first frame a player agent exists, the child camera objects are activated and the
		// player becomes the follow target.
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

            if ( GameUI.instance != null )
            {				
				Vector2 joyPos = GameUI.instance.camJoystick.position;
				// The moved event fires only when both axes exceed 0.001 in magnitude, so a purely
				// horizontal or purely vertical push does not raise it.
				if (Mathf.Abs( joyPos.x ) >= 0.001f && Mathf.Abs( joyPos.y ) >= 0.001f)
					EntityEventListener.DistributeEvent(RFMNotifications.OnCameraMoved, string.Empty);

				// The offset scales the zoom range: 1 normally, 2 at danger level 2, 1.4 while
				// sprinting, and 2.4 with both.
				float offset = 1f;
				int danger = 0;
				bool dashing = false;
				if( Stage.instance.playerAgent != null )
				{
					dashing = Stage.instance.playerAgent.controller3rdPerson.GetIsSprinting();
					danger = Stage.instance.playerAgent.dangerLevel;
					if( danger == 2 )
						offset += 1f;
					if( dashing )
						offset += 0.4f;
				}

				// Only the dominant stick axis is kept, so (0.5, 0.2) becomes (0.5, 0); equal
				// magnitudes keep both axes.
				if ( Mathf.Abs( joyPos.x ) > Mathf.Abs( joyPos.y ) )
					joyPos.y = 0f;
				if ( Mathf.Abs( joyPos.y ) > Mathf.Abs( joyPos.x ) )
					joyPos.x = 0f;

				if( invertY )
					joyPos.y *= -1f;
				
                if (joyPos.x != 0f)
                {
					orbitCam.itsInputDamping.itsEnableInertia = false;
					// Full horizontal deflection turns the target yaw by 360 degrees per second,
					// and inertia stays off while the stick steers.
					orbitCam.SetTargetRotationLeftRight( orbitCam.GetTargetRotationLeftRight() + joyPos.x * 360f * Time.deltaTime );
				}
					
                // Also runs when sprint or danger changed since the last update, so the zoom range
                // follows those states without stick input.
                if (joyPos.y != 0f || dashing != lastDashing || danger != lastDanger)
                {
					// Pitch moves at up to 180 degrees per second and is clamped to the range
					// computed in Start.
					orbitCam.SetTargetRotationUpDown( Mathf.Clamp(orbitCam.GetTargetRotationUpDown() + joyPos.y * 180f * Time.deltaTime, minRot, maxRot ) );
					// The clamped pitch becomes a 0..1 fraction of that range, remapped onto
					// offset*minZoom..offset*maxZoom; with offset 2.4 and the defaults the ends
					// are 9.6 and 28.8.
					float zoom = ( orbitCam.GetTargetRotationUpDown() - minRot ) / ( maxRot - minRot );
					orbitCam.SetTargetZoom( ExtensionMethods.Remap( zoom, 0f, 1f, offset*minZoom, offset*maxZoom ) );
					lastDashing = dashing;
					lastDanger = danger;
				}
            }
		}
	}

    public override void OnDoubleTapCamJoystick()
    {
		// Counts the whole turns already in the target yaw so the reset stays in the same turn: a
		// target of 750 gives 2, and a player yaw of 90 becomes 810.
		int multiplier = Mathf.FloorToInt( orbitCam.GetTargetRotationLeftRight() / 360f );

        orbitCam.itsInputDamping.itsEnableInertia = true;
        orbitCam.SetTargetRotationLeftRight(Stage.instance.playerAgent.transform.rotation.eulerAngles.y + 360*multiplier);
    }

	void LateUpdate()
	{
		if ( viewMode == PlayerGameCameras.CamViewMode.followThirdPersonController && Stage.instance.playerAgent != null )
		{
			// This is a squared distance, so the threshold of 3 means about 1.73 units; nearer
			// than that the player is hidden, farther it is shown again.
			float distToPlayer = Vector3.SqrMagnitude( gameObject.transform.position - Stage.instance.playerAgent.gameObject.transform.position );
			if( distToPlayer < 3f )
			{
				Stage.instance.playerAgent.hidden = true;
			}
			else
			{
				Stage.instance.playerAgent.hidden = false;
			}
		}
	}
}
