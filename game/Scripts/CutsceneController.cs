/*
 * Base for scripted cutscenes that take over the player camera. A cutscene is made with
 * NewCustscene and calls Begin to register as camera controller. Begin can also pause time, save
 * the camera pose and block player input. The cutscene then runs its own coroutines and ends with
 * Finish, which undoes each saved change, hands the camera back, invokes onComplete and destroys
 * the cutscene's GameObject. Since time may be paused, the path helpers measure progress in real
 * time; each is a Setup call filling shared fields, followed by starting the matching coroutine.
 */
using UnityEngine;
using System.Collections;

public class CutsceneController : MonoBehaviour, PlayerGameCameras.PlayerGameCameraController {
	public System.Action onComplete;
	
	/// <summary>
	/// Each flag records that its backup ran, so the matching restore in Finish does nothing
	/// otherwise.
	/// </summary>
	protected bool didBackupTimescale = false;
	protected bool didBackupControls = false;
	protected bool didBackupCamera = false;
	
	protected bool controller1_old;
	protected bool controller3_old;
	protected bool agent_old;
	protected Vector3 camPos_old;
	protected Quaternion camRot_old;
	protected float timescale_old;
	
	protected virtual void Begin (bool disableInput, bool backupCamera, bool pauseGame)
	{
		Stage.instance.playerCameraGroup.cameraController = this;
		
		if (pauseGame) {
			BackupTimeScale();
		}
		
		if (backupCamera) {
			BackupCameraTransform();
		}
		
		if (disableInput) {
			DisablePlayerInput();
		}
	}
	
	public virtual void Finish ()
	{
		// Stopping coroutines first keeps a running path step from moving the camera after it has
		// been restored.
		StopAllCoroutines();
		RestoreCameraTransform();
		RestoreTimeScale();
		EnablePlayerInput();
		
		// The camera group is only notified if this cutscene is still its controller.
		if (Stage.instance.playerCameraGroup.cameraController == this) {
			Stage.instance.playerCameraGroup.OnControllerFinished(this);
		}
		
		if (onComplete != null) {
			onComplete();
		}
		
		// The GameObject is destroyed here, so Finish has to be the last call made on the
		// cutscene.
		DestroyImmediate(this.gameObject);
	}
	
	public virtual PlayerGameCameras.CamViewMode GetGameCameraViewMode ()
	{
		return PlayerGameCameras.CamViewMode.manualCoroutineBasedControl;
	}
	
	public static T NewCustscene<T> (System.Action onCompleteAction = null) where T : CutsceneController
	{
		// The new GameObject is named after T and gets a T component attached.
		GameObject obj = new GameObject(typeof(T).ToString(), typeof(T));
		T retVal = obj.GetComponent<T>();
		retVal.onComplete = onCompleteAction;
		return retVal;
	}
	
	
	protected void BackupTimeScale ()
	{
		didBackupTimescale = true;
		timescale_old = Time.timeScale;
		// Scaled time stops here, which is why the path coroutines and waits use real time.
		Time.timeScale = 0f;
	}
	
	protected void RestoreTimeScale ()
	{
		if (didBackupTimescale == false) return;
		Time.timeScale = timescale_old;
	}
	
	protected void BackupCameraTransform ()
	{
		Transform camTransform = Stage.instance.playerCameraGroup.transform;
		camPos_old = camTransform.position;
		camRot_old = camTransform.rotation;
		didBackupCamera = true;
		//I don't want to do anything right now with cameraController overrides, so going this way for now
		//(It's a stupid consideration. Let's be honest.)
	}
	
	protected void RestoreCameraTransform ()
	{
		if (didBackupCamera == false) return;
		Transform camTransform = Stage.instance.playerCameraGroup.transform;
		camTransform.position = camPos_old;
		camTransform.rotation = camRot_old;
	}
	
	protected void DisablePlayerInput ()
	{
		AgentPlayer player = Stage.instance.playerAgent;
		controller1_old = player.controller1stPerson.controlEnabled;
		controller3_old = player.controller3rdPerson.controlEnabled;
		agent_old = player.navAgent.enabled;
		
		player.controller1stPerson.controlEnabled = false;
		player.controller3rdPerson.controlEnabled = false;
		player.navAgent.enabled = false;
		GameUI.instance.blockInputs = true;
		didBackupControls = true;
	}
	
	protected void EnablePlayerInput ()
	{
		// The three saved flags come back as they were, while blockInputs is set to false whatever
		// it was before.
		if (didBackupControls == false) return;
		AgentPlayer player = Stage.instance.playerAgent;
		player.controller1stPerson.controlEnabled = controller1_old;
		player.controller3rdPerson.controlEnabled = controller3_old;
		player.navAgent.enabled = agent_old;
		GameUI.instance.blockInputs = false;
	}
	
	
	protected void SetupFollowTransformPathLinear (Transform pathPt1, Transform pathPt2, Transform obj, float duration)
	{
		_ftppathPt1 = pathPt1;
		_ftppathPt2 = pathPt2;
		_ftpobj = obj;
		_ftpduration = duration;
	}
	
	
	/// <summary>
	/// Shared parameters for the path coroutines. Each coroutine copies them into locals before its
	/// first yield, and StartCoroutine runs it up to that yield at once, so the next Setup call may
	/// change them right after a start.
	/// </summary>
	Vector3 _ftpv1;
	Quaternion _ftpq1;
	
	Vector3 _ftpv2;
	Quaternion _ftpq2;
	
	Transform _ftppathPt1;
	Transform _ftppathPt2;
	Transform _ftpobj;
	
	float _ftpduration;
	
	/// <summary>
	/// Moves obj from the first transform's pose to the second's over duration real-time seconds.
	/// The endpoints are read once at the start, so later movement of the path transforms is not
	/// followed. Example: with duration 2, one second in gives T 0.5 and the halfway position.
	/// </summary>
	protected IEnumerator FollowTransformPathLinear ()
	{
		float T = 0f;
		float startTime = Time.realtimeSinceStartup;
		float duration = _ftpduration;
		Transform obj = _ftpobj;
		float s;
		float c;
		
		Quaternion q1 = _ftppathPt1.rotation;
		Quaternion q2 = _ftppathPt2.rotation;
		Vector3 v1 = _ftppathPt1.position;
		Vector3 v2 = _ftppathPt2.position;
		
		// The loop ends after the frame where T is clamped to 1, so the position finishes exactly
		// on the target.
		while (T < 1f) {
			yield return new WaitForEndOfFrame();
			
			T = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / duration);
			
			obj.position = Vector3.Lerp(v1, v2, T);
			// The angle runs from 1.57 at T 0 to 3.14 at T 1; rotation blends by 1 - s while
			// position follows T directly.
			PlayerGameCameras.FastSinCos(T*1.57f + 1.57f, out s, out c); //1.57 = PI/2
			obj.rotation = Quaternion.Lerp(q1, q2, 1f - s);
		}
	}
	
	protected void SetupFollowVector3PathLinear (Vector3 v1, Quaternion q1, Vector3 v2, Quaternion q2, Transform obj, float duration)
	{
		_ftpv1 = v1;
		_ftpv2 = v2;
		_ftpq1 = q1;
		_ftpq2 = q2;
		_ftpobj = obj;
		_ftpduration = duration;
	}
	
	/// <summary>
	/// Same motion as FollowTransformPathLinear, but between the fixed positions and rotations
	/// given to SetupFollowVector3PathLinear.
	/// </summary>
	protected IEnumerator FollowVector3PathLinear ()
	{
		Vector3 v1 = _ftpv1;
		Quaternion q1 = _ftpq1;
		Vector3 v2 = _ftpv2;
		Quaternion q2 = _ftpq2;
		Transform obj = _ftpobj;
		float duration = _ftpduration;
		
		float T = 0f;
		float startTime = Time.realtimeSinceStartup;
		float s;
		float c;
		
		while (T < 1f) {
			yield return new WaitForEndOfFrame();
			
			T = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / duration);
			
			obj.position = Vector3.Lerp(v1, v2, T);
			PlayerGameCameras.FastSinCos(T*1.57f + 1.57f, out s, out c); //1.57 = PI/2
			obj.rotation = Quaternion.Lerp(q1, q2, 1f - s);
		}
	}
}
