/*
 * Moves this object inside a hiding place. ActivateHidingPlace hands control from the third-person
 * controller to this one, disables the nav agent and sets the shut and open marks. Update then
 * turns vertical input into a 0..1 opening that places the object between those marks and sets the
 * door, while horizontal input turns it. DeactivateHidingPlace moves the player agent to the entry
 * point and restores third-person control.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Game/Controllers/Character/Player 1st person")]
public class PlayerController1stPerson : MonoBehaviour {
	private Joystick joystick;

	public bool controlEnabled;
	
	public Transform minTransform;
	public Transform maxTransform;
	
	private float _pos = 0f;
	private float _rot = 0f;
	
	private static PlayerController1stPerson _sharedInstance;
	
	public PlayerController1stPerson() {
	}

	public bool CanMove() {
		if (!controlEnabled) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Joystick input takes priority, and the keyboard axis is read only when the joystick gives
	/// exactly 0. Horizontal joystick input is halved, while vertical input is not.
	/// </summary>
	float GetInputHorizontal() {
		float horizontal = 0;
		if (joystick != null) {
			horizontal = joystick.position.x * 0.5f;
		}
		if (horizontal == 0)  {
			horizontal = Input.GetAxis("Horizontal");
		}
		return horizontal;
	}

	float GetInputVertical() {
		float vertical = 0;
		if (joystick != null) {
			vertical = joystick.position.y;
		}
		if (vertical == 0) {
			vertical = Input.GetAxis("Vertical");
		}
		return vertical;
	}

	private static PlayerController1stPerson Instance {
		get { return _sharedInstance; }
	}
	
	/// <summary>
	/// Waits one frame at a time until GameUI exists, then takes its joystick; until then, input
	/// comes only from the axes.
	/// </summary>
	System.Collections.IEnumerator Start() {
		while (GameUI.instance == null) {
			yield return null;
		}
		joystick = GameUI.instance.joystick;
	}

	void Awake() {
		// The most recently awakened controller becomes the shared instance.
		_sharedInstance = this;
	}

	EntityHidingPlace _hidingPlace;
	EntityWarpSpot _warpSpot;
	void Update() {
		if (!controlEnabled) {
			return;
		}
		if (_hidingPlace == null) {
			return;
		}
		float vertical = GetInputVertical();
		float horizontal = GetInputHorizontal();
		
		// The opening changes at half the input per second, so holding full vertical input takes 2
		// seconds to go from shut (0) to open (1). Full horizontal input turns the object 360
		// degrees per second.
		_pos = Mathf.Clamp01(_pos + vertical*Time.deltaTime/2f);
		_rot += horizontal * Time.deltaTime * 360f;
		
		transform.position = Vector3.Lerp(minTransform.position, maxTransform.position, _pos);
		transform.rotation = Quaternion.Euler(new Vector3(0, _rot, 0));
		_hidingPlace.SetDoorOpenPercent(_pos);
	}
	
	
	
	public void DeactivateHidingPlace(EntityHidingPlace hidingPlace) {
		if (hidingPlace == null) {
			return;
		}
		Stage.instance.playerAgent.transform.position = hidingPlace.entryTransform.position;
		Stage.instance.playerAgent.transform.rotation = hidingPlace.entryTransform.rotation;
		if (GameUI.instance.IsContextTarget(hidingPlace) == true) {
			GameUI.instance.ConfigureDefaultContextButton();
		}
		Stage.instance.playerAgent.controller3rdPerson.controlEnabled = true;
		Stage.instance.playerAgent.controller1stPerson.controlEnabled = false;
		Stage.instance.playerAgent.navAgent.enabled = true;
	}
	
	public void ActivateHidingPlace(EntityHidingPlace hidingPlace) {
		Stage.instance.playerAgent.controller3rdPerson.controlEnabled = false;
		Stage.instance.playerAgent.controller1stPerson.controlEnabled = true;
		Stage.instance.playerAgent.navAgent.enabled = false;
		transform.position = hidingPlace.hidingCameraFullShut.position;
		transform.LookAt(hidingPlace.hidingCameraInitialTarget);
		_hidingPlace = hidingPlace;
		_pos = 0;
		if (_hidingPlace != null) {
			minTransform = _hidingPlace.hidingCameraFullShut;
			maxTransform =  _hidingPlace.hidingCameraFullOpen;
		}
		else {
			minTransform = maxTransform = null;
		}
		// Yaw starts from the look-at direction, so Update continues from there instead of
		// snapping.
		_rot = transform.rotation.eulerAngles.y;
	}
	
	void Reset() {
		gameObject.tag = "Player";
	}
}
