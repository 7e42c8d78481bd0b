/*
 * Drives the player character from joystick or keyboard input, moving it through a NavMeshAgent
 * relative to the main camera and choosing walk, trot or sprint speeds and animations. Start
 * derives the speed and stamina stats from PlayerData unless a save is loading, waits for GameUI
 * to supply the joystick, then warps the agent onto the nearest navmesh point. Each Update either
 * plays a scripted straight-line forced move or, when both control flags allow it, smooths input
 * into moveDirection and moveSpeed, moves the agent and picks an animation from the distance
 * actually covered. Sprinting state comes from the stage's player agent, and the UI tap handler
 * toggles it.
 */
using UnityEngine;
using System.Collections;

public class PlayerController3rdPersonSeparated : PlayerController3rdPerson
{
	/// <summary>
	/// Both flags must be true for CanMove; only the LDCF flag is saved and loaded.
	/// </summary>
	private bool _controlEnabled = true;
	private bool _controlEnabledLDCF = true;
	private const bool navAgentUpdatesRotation = false;

	/// <summary>
	/// Bounds for stats mapped at Start from PlayerData values in the range 0 to 40; the walk
	/// maximum equals the run minimum and the run maximum equals the sprint minimum, so the speed
	/// bands touch but do not overlap.
	/// </summary>
	private const float minWalkSpeed = 3f;
	private const float minRunSpeed = 4.5f;
	private const float minSprintSpeed = 5.75f;

	private const float maxWalkSpeed = 4.5f;
	private const float maxRunSpeed = 5.75f;
	private const float maxSprintSpeed = 6.75f;

	private const float minStaminaDrainRate = 0.075f;
	private const float maxStaminaDrainRate = 0.3f;
	private const float minStaminaRefillRate = 0.0375f;
	private const float maxStaminaRefillRate = 0.15f;

	/// <summary>
	/// Caps on animation playback speed, reached when measured speed hits the configured speed for
	/// that state.
	/// </summary>
	private const float walkMaxAnimationSpeed = 2.25f;
	private const float runMaxAnimationSpeed = 2.25f;
	private const float sprintMaxAnimationSpeed = 2.00f;
	private const float idleAnimationSpeed = 0.5f;

	public AnimationClip _idleAnimation;
	public AnimationClip _walkAnimation;
	public AnimationClip _runAnimation;
	public ParticleSystem dashingParticleSystem;

	public override AnimationClip idleAnimation { get { return _idleAnimation; } set { _idleAnimation = value; } }
	public override AnimationClip walkAnimation { get { return _walkAnimation; } set { _walkAnimation = value; } }
	public override AnimationClip runAnimation { get { return _runAnimation; } set { _runAnimation = value; } }

	public override bool controlEnabled { get { return _controlEnabled; } set { _controlEnabled = value; } }
	public override bool controlEnabledLDCF { get { return _controlEnabledLDCF; } set { _controlEnabledLDCF = value; } }
	/// <summary>
	/// Sprint power and the sprinting flag live on the stage's player agent, not on this
	/// controller.
	/// </summary>
	public override float playerSprintPower { get { return Stage.instance.playerAgent.sprintPower; } }
	[HideInInspector] public override float staminaMaxTime { get { return 0f; } }

	public override float staminaDrainRate{ get { return _staminaDrainRate; }}
	public override float staminaRefillRate{ get { return _staminaRefillRate; }}
	public override float walkSpeed{ get { return _walkSpeed; }}
	public override float runSpeed{ get { return _runSpeed; }}
	public override float sprintSpeed{ get { return _sprintSpeed; }}

	public override void OnUIButtonHolding(Agent sender){}

	/// <summary>
	/// Toggles the agent between sprint and run; taps are ignored while the energy drink effect is
	/// active, since GetIsSprinting reports true then anyway. The dash sound plays only when
	/// entering sprint.
	/// </summary>
	public override void OnUIButtonTap(Agent sender)
	{
		if (sender.hasEnergyDrinkEffect)
		{
			return;
		}

		if (sender.isSprinting)
		{
			sender.SetSpeed(Agent.SpeedLevel.run);
		}
		else
		{
			AudioManager.OneShot("HUDDashButton");
			sender.SetSpeed(Agent.SpeedLevel.sprint);
		}
	}

	/// <summary>
	/// Keys must match SaveGameData; the sprint speed is stored under "dashSpeed". When the LDCF
	/// key is absent, the flag keeps its current value, which starts as true.
	/// </summary>
	public override void LoadGameData(ES2Reader es2reader)
	{
		_staminaDrainRate = es2reader.Read<float>("staminaDrainRate");
		_staminaRefillRate = es2reader.Read<float>("staminaRefillRate");
		_walkSpeed = es2reader.Read<float>("walkSpeed");
		_runSpeed = es2reader.Read<float>("runSpeed");
		_sprintSpeed = es2reader.Read<float>("dashSpeed");

		if(es2reader.HasKey("controlEnableLDCF")) controlEnabledLDCF = es2reader.Read<bool>("controlEnableLDCF");
	}

	public override void SaveGameData(ES2Writer es2writer)
	{
		es2writer.Write<float>(_staminaDrainRate, "staminaDrainRate");
		es2writer.Write<float>(_staminaRefillRate, "staminaRefillRate");
		es2writer.Write<float>(_walkSpeed, "walkSpeed");
		es2writer.Write<float>(_runSpeed, "runSpeed");
		es2writer.Write<float>(_sprintSpeed, "dashSpeed");
		es2writer.Write<bool>(controlEnabledLDCF, "controlEnableLDCF");
	}

	public override bool GetIsSprinting ()
	{
		return Stage.instance.playerAgent.isSprinting || Stage.instance.playerAgent.hasEnergyDrinkEffect;
	}

	public bool CanMove ()
	{
		return controlEnabled && controlEnabledLDCF;
	}

	/// <summary>
	/// Joystick input wins; the keyboard axis is read only when the joystick axis is exactly zero,
	/// so the two are never summed.
	/// </summary>
	private float GetInputHorizontal ()
	{
		float inputHorizontal = 0f;
		if(_joystick != null) inputHorizontal = _joystick.position.x;
		if(inputHorizontal == 0) inputHorizontal = Input.GetAxis("Horizontal");
		return inputHorizontal;
	}

	private float GetInputVertical ()
	{
		float inputVertical = 0f;
		if(_joystick != null) inputVertical = _joystick.position.y;
		if(inputVertical == 0) inputVertical = Input.GetAxis("Vertical");
		return inputVertical;
	}

	private enum CharacterState
	{
		Idle = 0,
		Walking = 1,
		Trotting = 2,
		Running = 3,
		Jumping = 4,
	}

	/// <summary>
	/// speedSmoothing is the per-second lerp factor toward the target speed, rotateSpeed is the
	/// turn rate in degrees per second, and trotAfterSeconds is how long movement must go on before
	/// walking becomes trotting.
	/// </summary>
	public float speedSmoothing = 10.0f;
	public float rotateSpeed = 500.0f;
	public float trotAfterSeconds = 0.5f;
	
	private CharacterState _characterState;
	private float _staminaDrainRate;
	private float _staminaRefillRate;
	private float _walkSpeed;
	private float _runSpeed;
	private float _sprintSpeed;

	private float lockCameraTimer = 0.0f;
	private Vector3 moveDirection = Vector3.zero;
	private float moveSpeed = 0.0f;
	private CollisionFlags collisionFlags; 
	
	private bool isMoving = false; 
	/// <summary>
	/// Time at which movement last began or dropped to a slow speed; trotting starts
	/// trotAfterSeconds after it.
	/// </summary>
	private float walkTimeStart = 0.0f;
	/// <summary>
	/// Time of the last movement event, used to limit those events to one per second.
	/// </summary>
	private float lastUpdateDistributeEventForMove = 0f;

	private float curSpeed;
	private Vector3 lastPos;
	
	private Animation _animation;

	private NavMeshAgent _navAgent;
	private Joystick _joystick;
	
	/// <summary>
	/// Set in Awake, so the controller that woke last is the one returned.
	/// </summary>
	private static PlayerController3rdPersonSeparated _sharedInstance;

	private static PlayerController3rdPersonSeparated Instance{ get{ return _sharedInstance; } }

	IEnumerator Start ()
	{
		// When loading a save, LoadGameData supplies these stats instead. The drain rate is
		// remapped from max to min, so higher stamina gives a lower drain, while the refill rate
		// and speeds rise with their stat.
		if(Stage.instance.isLoadingFromSave == false)
		{
			// Initialize stats
			_staminaDrainRate = ((float)PlayerData.instance.stamina).Remap(0f, 40f, maxStaminaDrainRate, minStaminaDrainRate);
			_staminaRefillRate = ((float)PlayerData.instance.stamina).Remap(0f, 40f, minStaminaRefillRate, maxStaminaRefillRate);
			_walkSpeed = ((float)PlayerData.instance.speed).Remap(0f, 40f, minWalkSpeed, maxWalkSpeed);
			_runSpeed = ((float)PlayerData.instance.speed).Remap(0f, 40f, minRunSpeed, maxRunSpeed);
			_sprintSpeed = ((float)PlayerData.instance.speed).Remap(0f, 40f, minSprintSpeed, maxSprintSpeed);
		}

		// Polls once per frame until GameUI exists, because the joystick comes from it.
		while(GameUI.instance == null)
		{
			yield return null;
		}

		_joystick = GameUI.instance.joystick;
		_joystick.changeColorOverInput = false;

		_navAgent.updatePosition = true;
		// Rotation stays with this script, because Update sets it from moveDirection or from the
		// forced-move path.
		_navAgent.updateRotation = navAgentUpdatesRotation;

		Vector3 sourcePostion = transform.position;
		NavMeshHit closestHit;
		// Searches up to 50 units away over all navmesh areas (mask -1); if nothing is found, the
		// agent is neither warped nor enabled here.
		if(NavMesh.SamplePosition(sourcePostion, out closestHit, 50f, -1))
		{
			_navAgent.Warp(closestHit.position);
			_navAgent.enabled = true;
		}
	}

	void Awake ()
	{
		// Gives an initial facing, so the first smoothed turn starts from the object's forward.
		moveDirection = transform.TransformDirection(Vector3.forward);
		
		_navAgent = GetComponent<NavMeshAgent>();
		_sharedInstance = this;
		
		_animation = GetComponent(typeof(Animation)) as Animation;
		if(!_animation)
			Debug.Log("The player character doesn't have an animation component.");
	}

	void UpdateSmoothedMovementDirectionTop ()
	{
		Transform cameraTransform = Stage.instance.playerCameraGroup.mainCamera.transform;
		// forward & right are always ... forward & right!
		// we also make sure they are strictly horizontal vectors (projected onto the ground plane)
		Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
		forward.y = 0f;
		forward = forward.normalized;
		// Right is forward turned 90 degrees about the up axis; for forward (0,0,1) it gives
		// (1,0,0).
		Vector3 right = new Vector3(forward.z, 0f, -forward.x);

		float v = GetInputVertical();
		float h = GetInputHorizontal();

		// Each axis must exceed 0.1 to count as moving; IsMoving uses its own 0.5 threshold on the
		// summed axes.
		isMoving = Mathf.Abs(h) > 0.1 || Mathf.Abs(v) > 0.1;

		// vv 이동 통계작업 2015-03-12 vv //
		if(isMoving == true && lastUpdateDistributeEventForMove < Time.time - 1f)
		{
			lastUpdateDistributeEventForMove = Time.time;
			
			if(GetIsSprinting() == true)
			{
				EntityEventListener.DistributeEvent(RFMNotifications.OnPlayerMoveDash, string.Empty);
			}
			else
			{
				EntityEventListener.DistributeEvent(RFMNotifications.OnPlayerMoveWalk, string.Empty);
			}
		}
		// ^^ 이동 통계작업 2015-03-12 ^^ //

		// Target direction relative to the camera
		Vector3 targetDirection = h * right + v * forward;

		// Grounded controls
		if (targetDirection != Vector3.zero)
		{
			// If we are really slow, just snap to the target direction
			if (moveSpeed < _walkSpeed * 0.9f)
			{
				moveDirection = targetDirection.normalized;
			}
			// Otherwise smoothly turn towards it
			else
			{
				moveDirection = Vector3.RotateTowards(moveDirection, targetDirection, rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000);
				moveDirection = moveDirection.normalized;
			}
		}

		// Smooth the speed based on the current target direction
		float curSmooth = speedSmoothing * Time.deltaTime;
		
		// Choose target speed
		//* We want to support analog input but make sure you cant walk faster diagonally than just forward or sideways
		float targetSpeed = Mathf.Min(targetDirection.magnitude, 1.0f);
		
		_characterState = CharacterState.Idle;
		
		// Sprinting overrides the trot timer; otherwise trotting begins once trotAfterSeconds have
		// passed since walkTimeStart.
		if(
			GetIsSprinting()
			)
		{
			targetSpeed *= _sprintSpeed;
			_characterState = CharacterState.Running;
		}
		else if (Time.time - trotAfterSeconds > walkTimeStart)
		{
			targetSpeed *= _runSpeed;
			_characterState = CharacterState.Trotting;
		}
		else
		{
			targetSpeed *= _walkSpeed;
			_characterState = CharacterState.Walking;
		}

		// Closes a fraction speedSmoothing × deltaTime of the gap each frame; at 10 and 0.02 s
		// that is 20% of the remaining difference.
		moveSpeed = Mathf.Lerp(moveSpeed, targetSpeed, curSmooth);
		
		// Reset walk time start when we slow down
		if (moveSpeed < _walkSpeed * maxStaminaDrainRate)
			walkTimeStart = Time.time;
	}

	void Update ()
	{
		// Dash particles are emitted only while sprinting and while control is allowed.
		dashingParticleSystem.enableEmission = GetIsSprinting() && CanMove();

		// Animate
		if(ForceMoveTimeStart != 0f)
		{
			if(ForceMoveInited == false)
			{
				// The start position is captured on the first frame of the move, not when the move
				// was requested.
				ForceMoveInited = true;
				ForceMovePosStart = transform.position;
			}

			// Progress is linear: with a 2 second duration, 1 second in gives t = 0.5, the
			// midpoint between start and end.
			float t = (Time.time - ForceMoveTimeStart) / ForceMoveDuration;
			if(t <= 1f)
			{
				Vector3 posToUse = (ForceMovePosEnd - ForceMovePosStart) * t + ForceMovePosStart;
				transform.position = posToUse;
				transform.rotation = Quaternion.LookRotation(ForceMovePosEnd - ForceMovePosStart);
				if(_animation)
				{
					_animation[walkAnimation.name].speed = sprintMaxAnimationSpeed;
					_animation.CrossFade(runAnimation.name);
				}
			}
			else
			{
				// When the move finishes, the character snaps to the end point, optionally faces
				// back toward the start and goes idle; the move state is then cleared, so input
				// resumes on the next frame.
				if(ForceMoveTurnAroundToLast)
				{
					Vector3 dir = ForceMovePosStart - ForceMovePosEnd;
					transform.rotation = Quaternion.LookRotation(dir);
				}

				transform.position = ForceMovePosEnd;
				if(_animation)
				{
					_animation[idleAnimation.name].speed = idleAnimationSpeed;
					_animation.CrossFade(idleAnimation.name);
				}
				ForceMoveTimeStart = 0f;
				ForceMoveInited = false;
			}

			return;
		}

		if(CanMove() == false)
			return;

		UpdateSmoothedMovementDirectionTop();

		// Movement waits until the player agent reports that it is on the navmesh; placement is
		// requested and the frame ends.
		if(!Stage.instance.playerAgent.wasPlacedOnNavMesh)
		{
			Stage.instance.playerAgent.PlaceAgentOnNavMesh(true);
			return;
		}

		float scalar = Time.deltaTime * moveSpeed;
		// Moving through the agent keeps the character on the navmesh; nothing moves when the
		// speed is zero.
		if(scalar > 0) _navAgent.Move(moveDirection.normalized * scalar);
		
		// Speed is measured from the actual displacement since the last frame, so blocked movement
		// reads slower than moveSpeed; a zero deltaTime with no motion yields NaN, which is reset
		// to 0.
		curSpeed = Vector3.Magnitude(transform.position - lastPos)/Time.deltaTime;
		lastPos = transform.position;
		
		if(float.IsNaN(curSpeed))
			curSpeed = 0;
		
		// Animate
		if(_animation)
		{
			// At 0.1 or below the idle clip plays; otherwise the clip speed scales with the Remap
			// of measured speed against that state's configured speed, clamped to 0..1.
			if(curSpeed <= 0.1f)
			{
				_animation[idleAnimation.name].speed = idleAnimationSpeed;
				_animation.CrossFade(idleAnimation.name);
			}
			else if(_characterState == CharacterState.Running)
			{
				_animation[runAnimation.name].speed = sprintMaxAnimationSpeed * Mathf.Clamp01(curSpeed.Remap(0f, _sprintSpeed, 0f, 1f));
				_animation.CrossFade(runAnimation.name);
			}
			else if(_characterState == CharacterState.Trotting)
			{
				_animation[walkAnimation.name].speed = walkMaxAnimationSpeed * Mathf.Clamp01(curSpeed.Remap(0f, _runSpeed, 0f, 1f));
				_animation.CrossFade(walkAnimation.name);
			}
			else if(_characterState == CharacterState.Walking)
			{
				_animation[walkAnimation.name].speed = walkMaxAnimationSpeed * Mathf.Clamp01(curSpeed.Remap(0f, _walkSpeed, 0f, 1f));
				_animation.CrossFade(walkAnimation.name);
			}
		}
		
		// Set rotation to the move direction
		if(scalar > 0) transform.rotation = Quaternion.LookRotation(moveDirection);
	}

	public float GetSpeed (){
		return moveSpeed;
	}

	public Vector3 GetDirection (){
		return moveDirection;
	}

	public bool IsMoving (){
		// Unlike the per-axis 0.1 check, this sums the absolute inputs and needs more than 0.5;
		// for example, 0.3 on both axes gives 0.6 and counts as moving.
		return Mathf.Abs(GetInputVertical()) + Mathf.Abs(GetInputHorizontal()) > 0.5f;
	}

	public void Reset (){
		// Only restores the Player tag.
		gameObject.tag = "Player";
	}
}
