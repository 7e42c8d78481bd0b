/*
 * Drives a NavMesh-based third-person player from on-screen joystick input, read relative to the
 * main camera, and sets its movement, facing and animation each frame. Start computes walk, run
 * and sprint speeds and stamina rates from player stats unless a save is being loaded. It then
 * waits for the game UI to take its joystick and places the NavMeshAgent on the NavMesh. Each
 * Update either plays a scripted force-move or, when both control flags allow, calls
 * UpdateSmoothedMovementDirectionTop to shape the input into a smoothed speed, direction and
 * character state. It then moves the agent and picks an animation from the measured speed. A UI
 * tap toggles sprint, and the computed stats are saved and loaded through ES2 under fixed keys.
 */
using UnityEngine;
using System.Collections;

public class PlayerController3rdPersonAnnexed : PlayerController3rdPerson
{
	/// <summary>
	/// Start copies this into the agent's updateRotation, so the agent moves the transform but
	/// never turns it; Update sets rotation from _frontDirection instead.
	/// </summary>
	private const bool _navAgentUpdatesRotation = false;

	/// <summary>
	/// The _min speed constants are paired with a stat of 0 in Start's Remap calls, and the _max
	/// constants with a stat of 40.
	/// </summary>
	private const float _minWalkSpeed = 3.0f;
	private const float _minRunSpeed = 4.5f;
	private const float _minSprintSpeed = 5.75f;
    
	private const float _maxWalkSpeed = 4.5f;
	private const float _maxRunSpeed = 5.75f;
	private const float _maxSprintSpeed = 6.75f;

    /// <summary>
    /// Start passes these reversed, with the max rate paired with stamina 0 and the min with 40.
    /// _maxStaminaDrainRate is also the fraction of walk speed below which the walk timer restarts.
    /// </summary>
    private const float _minStaminaDrainRate = 0.075f;
    private const float _maxStaminaDrainRate = 0.300f;

    private const float _minStaminaRefillRate = 0.0375f;
    private const float _maxStaminaRefillRate = 0.150f;

    //--------

    private const float _walkMaxAnimationSpeed = 2.25f;
    private const float _runMaxAnimationSpeed = 2.25f;
    /// <summary>
    /// Peak playback speed of the run clip, reached when measured velocity equals _sprintSpeed.
    /// </summary>
    private const float _sprintMaxAnimationSpeed = 2.0f;
    private const float _idleAnimationSpeed = 0.5f;

    //--------

    public AnimationClip _idleAnimation;
	public AnimationClip _walkAnimation;
	public AnimationClip _runAnimation;
    /// <summary>
    /// Update writes its emission every frame, on only while sprinting with control enabled, so
    /// this reference must be assigned before Update runs.
    /// </summary>
    public ParticleSystem dashingParticleSystem;

    // The current move direction in x-z
    private Vector3 _moveDirection = Vector3.zero;
	// The direction about which the character is facing
	private Vector3 _frontDirection = Vector3.zero;

	private Animation _animation;
    private NavMeshAgent _navAgent;
    private Joystick _joystick;
    private CharacterState _characterState;

    //------------

    private bool _controlEnabled = true;
    /// <summary>
    /// Second movement gate checked by CanMove; it is the only control flag that is saved and
    /// loaded.
    /// </summary>
    private bool _controlEnabledLDCF = true;
      
    private float _staminaDrainRate;
    private float _staminaRefillRate;
    private float _walkSpeed;
    private float _runSpeed;
    private float _sprintSpeed;

    /// <summary>
    /// Smoothed speed in units per second, eased toward the target by
    /// UpdateSmoothedMovementDirectionTop and multiplied by deltaTime in Update to give the
    /// distance for NavMeshAgent.Move.
    /// </summary>
    private float _moveSpeed;
    /// <summary>
    /// Last time the smoothed speed was below the restart threshold; once trotAfterSeconds have
    /// passed since then, a non-sprinting player goes from Walking to Trotting.
    /// </summary>
    private float _walkTimeStart;
    /// <summary>
    /// Time.time of the last move notification, so at most one is sent per second.
    /// </summary>
    private float _lastUpdateDistributeEventForMove;
    /// <summary>
    /// Position after the previous Update, from which the real speed that drives animation is
    /// measured.
    /// </summary>
    private Vector3 _lastPos;
    private bool _isMoving;
    private float _hInputPrev;

    // Smooth rotation
    public float speedSmoothing = 10.0f;
	/// <summary>
	/// Degrees per second that the move and facing directions may turn toward the input, converted
	/// to radians for Vector3.RotateTowards.
	/// </summary>
	public float rotateSpeed = 100.0f;
	public float trotAfterSeconds = 0.5f;

    //------------

    private static PlayerController3rdPersonAnnexed _sharedInstance;

    //------------

    public override AnimationClip idleAnimation { get { return _idleAnimation; } set { _idleAnimation = value; } }
    public override AnimationClip walkAnimation { get { return _walkAnimation; } set { _walkAnimation = value; } }
    public override AnimationClip runAnimation { get { return _runAnimation; } set { _runAnimation = value; } }

    public override bool controlEnabled { get { return _controlEnabled; } set { _controlEnabled = value; } }
    public override bool controlEnabledLDCF { get { return _controlEnabledLDCF; } set { _controlEnabledLDCF = value; } }

	public override float playerSprintPower { get { return Stage.instance.playerAgent.sprintPower; } }
	[HideInInspector]
	public override float staminaMaxTime { get { return 0; } }
	public override float staminaDrainRate { get { return _staminaDrainRate; } }
    public override float staminaRefillRate { get { return _staminaRefillRate; } }
    public override float walkSpeed { get { return _walkSpeed; } }
    public override float runSpeed { get { return _runSpeed; } }
    public override float sprintSpeed { get { return _sprintSpeed; } }

	//------------

	private static PlayerController3rdPersonAnnexed Instance { get { return _sharedInstance; } }
    
    //------------

    public override void OnUIButtonHolding(Agent sender)
    {
    }

    /// <summary>
    /// Toggles the agent between run and sprint, does nothing while the energy drink effect is
    /// active, and plays the dash sound only when entering sprint.
    /// </summary>
    public override void OnUIButtonTap(Agent sender)
    {
        if (sender.hasEnergyDrinkEffect == true)
            return;

        if (sender.isSprinting == true)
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
    /// Restores the stats that Start skips computing when loading from a save. Sprint speed uses
    /// the key "dashSpeed", as SaveGameData writes it, and a save without "controlEnableLDCF"
    /// leaves the current flag.
    /// </summary>
    public override void LoadGameData(ES2Reader es2reader)
    {
        _staminaDrainRate = es2reader.Read<float>("staminaDrainRate");
        _staminaRefillRate = es2reader.Read<float>("staminaRefillRate");
        _walkSpeed = es2reader.Read<float>("walkSpeed");
        _runSpeed = es2reader.Read<float>("runSpeed");
        _sprintSpeed = es2reader.Read<float>("dashSpeed");
        if (es2reader.HasKey("controlEnableLDCF") == true)
            controlEnabledLDCF = es2reader.Read<bool>("controlEnableLDCF");
    }

    public override void SaveGameData(ES2Writer es2writer)
    {
        es2writer.Write(_staminaDrainRate, "staminaDrainRate");
        es2writer.Write(_staminaRefillRate, "staminaRefillRate");
        es2writer.Write(_walkSpeed, "walkSpeed");
        es2writer.Write(_runSpeed, "runSpeed");
        es2writer.Write(_sprintSpeed, "dashSpeed");
        es2writer.Write(controlEnabledLDCF, "controlEnableLDCF");
    }

    /// <summary>
    /// The energy drink effect counts as sprinting, so it selects sprint speed, the Running state
    /// and the particles without any tap.
    /// </summary>
    public override bool GetIsSprinting()
    {
        return (Stage.instance.playerAgent.isSprinting || Stage.instance.playerAgent.hasEnergyDrinkEffect);
    }

    //--------

    public bool CanMove()
    {
        // When this is false, Update returns right after setting particle emission, so speed,
        // direction and animation stay as they were.
        return (controlEnabled == true && controlEnabledLDCF == true);
    }

    //------------

    IEnumerator Start()
    {
        // Stats come from PlayerData only on a fresh start; both speed and stamina are passed with
        // a 0 to 40 source range.
        if (Stage.instance.isLoadingFromSave == false)
        {
            _staminaDrainRate = ExtensionMethods.Remap((float)PlayerData.instance.stamina, 0, 40, _maxStaminaDrainRate, _minStaminaDrainRate);
            _staminaRefillRate = ExtensionMethods.Remap((float)PlayerData.instance.stamina, 0, 40, _minStaminaRefillRate, _maxStaminaRefillRate);
            _walkSpeed = ExtensionMethods.Remap((float)PlayerData.instance.speed, 0, 40, _minWalkSpeed, _maxWalkSpeed);
            _runSpeed = ExtensionMethods.Remap((float)PlayerData.instance.speed, 0, 40, _minRunSpeed, _maxRunSpeed);
            _sprintSpeed = ExtensionMethods.Remap((float)PlayerData.instance.speed, 0, 40, _minSprintSpeed, _maxSprintSpeed);
        }

        // Unity runs an IEnumerator Start as a coroutine, so this waits a frame at a time for
        // GameUI. Until then _joystick is null, and the input code treats that as zero input.
        while (GameUI.instance == null)
            yield return null;

        _joystick = GameUI.instance.joystick;
        _joystick.changeColorOverInput = true;

        _navAgent.updatePosition = true;
        _navAgent.updateRotation = _navAgentUpdatesRotation;

        var sourcePostion = transform.position;

        NavMeshHit closestHit;
        // Searches up to 50 units for the nearest NavMesh point on all areas (mask -1); if none is
        // found, the agent is neither warped nor enabled here.
        if (NavMesh.SamplePosition(sourcePostion, out closestHit, 50f, -1))
        {
            _navAgent.Warp(closestHit.position);
            _navAgent.enabled = true;
        }

        // Flattens the transform's forward onto x-z so that movement and facing start out
        // horizontal.
        var forward = transform.TransformDirection(Vector3.forward);
        forward.y = 0f;
        forward = forward.normalized;
        _moveDirection = _frontDirection = forward;
    }

    void Awake()
    {
        // Gives both directions a non-zero value before Start runs; Start later replaces them with
        // the flattened forward.
        _frontDirection = _moveDirection = transform.TransformDirection(Vector3.forward);

        _navAgent = GetComponent<NavMeshAgent>();

        // Whichever instance runs Awake last becomes the shared instance.
        _sharedInstance = this;

        _animation = GetComponent(typeof(Animation)) as Animation;
        // A missing Animation is only logged; every animation step in Update checks _animation
        // first.
        if (!_animation)
            Debug.Log("The player character doesn't have an animation component.");
    }

    /// <summary>
    /// Called from Update on each frame with control enabled; turns joystick input into _isMoving,
    /// _moveDirection, _frontDirection, _moveSpeed and _characterState.
    /// </summary>
    void UpdateSmoothedMovementDirectionTop()
    {
        // Two or more taps on the joystick zero both axes below, so the player stands still while
        // tapping.
        bool clickToRun = GameUI.instance == null ? false : GameUI.instance.joystick.tapCount >= 2;

        var isBackView = Stage.instance.playerCameraGroup.IsBackView;
        var camTransform = Stage.instance.playerCameraGroup.mainCamera.transform;

        // In back view the camera's backward direction is taken as front. The y part is dropped
        // and the vector renormalised so that a tilted camera does not shorten it.
        var frontDir = camTransform.TransformDirection(isBackView ? Vector3.back : Vector3.forward);
        frontDir.y = 0;

        frontDir = frontDir.normalized;
        // Front turned 90 degrees clockwise seen from above: a front of (0,0,1) gives a right of
        // (1,0,0).
        var rightDir = new Vector3(frontDir.z, 0, -frontDir.x);
        
        var vInput = _joystick == null ? 0f : _joystick.positionNoClip.y;
        var hInput = _joystick == null ? 0f : _joystick.positionNoClip.x;

        if (clickToRun == true)
        {
            vInput = 0f;
            hInput = 0f;
        }

        var v = vInput;
        var h = hInput;
        
        // Vertical curve: a dead zone below 0.4, a quadratic ease up to ±0.5 at 1, a hold at ±0.5
        // up to 2.5, and ±1 beyond. Example: 0.7 gives ((0.7-0.4)/0.6)^2 × 0.5 = 0.125, and -1.5
        // gives -0.5.
        v = (Mathf.Abs(v) >= 0f && Mathf.Abs(v) < 0.4f) ? 0f :
            (Mathf.Abs(v) >= 0.4f && Mathf.Abs(v) < 1.0f) ? Mathf.Pow(((Mathf.Abs(v) - 0.4f) / 0.6f), 2) * ((v > 0) ? 0.5f : -0.5f) :
            (Mathf.Abs(v) >= 1.0f && Mathf.Abs(v) < 2.5f) ? ((v > 0) ? 0.5f : -0.5f) :
            (Mathf.Abs(v) > 2.5f) ? ((Mathf.Sign(v) > 0) ? 1f : -1f) :
            v;

        // Horizontal curve: a dead zone below 0.25, then a linear ramp from 0 to ±1 at 2.5; larger
        // values pass through unchanged. Example: 1.375 gives (1.375-0.25)/2.25 = 0.5.
        h = (Mathf.Abs(h) < 0.25f) ? 0f :
            (Mathf.Abs(h) >= 0.25f && Mathf.Abs(h) < 2.5f) ? ((h > 0) ? 1.0f : -1.0f) * ((Mathf.Abs(h) - 0.25f) / (2.25f)) :
            h;

        _isMoving = (Mathf.Abs(h) > 0f) || (Mathf.Abs(v) > 0f);
        // While moving, sends a dash or walk notification at most once per second, depending on
        // sprint state.
        if (_isMoving == true && 1f < Time.time - _lastUpdateDistributeEventForMove)
        {
            _lastUpdateDistributeEventForMove = Time.time;
            if (GetIsSprinting() == true)
            {
                EntityEventListener.DistributeEvent(RFMNotifications.OnPlayerMoveDash, string.Empty);
            }
            else
            {
                EntityEventListener.DistributeEvent(RFMNotifications.OnPlayerMoveWalk, string.Empty);
            }
        }
        
        // Target direction relative to the camera
        var targetDirection = h * rightDir + v * frontDir;
        var targetDirectionRotation = targetDirection;

        if (targetDirection != Vector3.zero)
        {
            // Below 90% of walk speed the direction snaps to the input; above it, it turns at most
            // rotateSpeed × deltaTime, about 1.67 degrees per frame at 100 degrees per second and
            // 60 fps, so a fast player curves instead of pivoting.
            if (_moveSpeed < _walkSpeed * 0.9f)
            {
                _moveDirection = targetDirection.normalized;
            }
            else
            {
                _moveDirection = Vector3.RotateTowards(_moveDirection, targetDirection, rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000f);
                _moveDirection = _moveDirection.normalized;
            }
        }

        // Facing follows the input only while moving, so on release the character keeps its last
        // facing.
        if (_isMoving == true)
        {
            _frontDirection = Vector3.RotateTowards(_frontDirection, targetDirectionRotation, rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000f);
            _frontDirection = _frontDirection.normalized;
        }

        // Smooth the speed based on the current target direction
        var curSmooth = speedSmoothing * Time.deltaTime;
        // Capped at 1 so that input over 1 cannot push speed above the chosen level: h = 3 with v
        // = 0 still targets exactly that speed.
        var targetSpeed = Mathf.Min(targetDirection.magnitude, 1f);
        _characterState = CharacterState.Idle;

        // Sprint takes precedence, then trotting once trotAfterSeconds have passed since the walk
        // timer, otherwise walking; the Idle set above is always overwritten.
        if (GetIsSprinting() == true)
        {
            targetSpeed *= _sprintSpeed;
            _characterState = CharacterState.Running;
        }
        else if (Time.time - trotAfterSeconds > _walkTimeStart)
        {
            targetSpeed *= _runSpeed;
            _characterState = CharacterState.Trotting;
        }
        else
        {
            targetSpeed *= _walkSpeed;
            _characterState = CharacterState.Walking;
        }

        // Mathf.Lerp clamps t at 1. With speedSmoothing 10 at 60 fps, about a sixth of the gap
        // closes each frame, and a frame of 0.1 s or longer jumps straight to the target.
        _moveSpeed = Mathf.Lerp(_moveSpeed, targetSpeed, curSmooth);

        // The threshold is walk speed × 0.3. With _walkSpeed 4.5, the timer restarts while speed
        // is under 1.35, so trotting starts only after 0.5 s above that.
        if (_moveSpeed < _walkSpeed * _maxStaminaDrainRate)
            _walkTimeStart = Time.time;

        _hInputPrev = hInput;
    }

    void Update()
    {
        // Set before any early return so that the particles stop as soon as control is disabled.
        dashingParticleSystem.enableEmission = (GetIsSprinting() == true && CanMove() == true);

        // A non-zero ForceMoveTimeStart runs a scripted move that sets the transform directly and
        // bypasses both input and the NavMeshAgent until it ends.
        if (ForceMoveTimeStart != 0f)
        {
            // The start position is captured once, on the first frame of the move.
            if (ForceMoveInited == false)
            {
                ForceMoveInited = true;
                ForceMovePosStart = transform.position;
            }

            // Linear interpolation over ForceMoveDuration while facing the travel direction. A
            // zero duration gives infinity or NaN here, both fail progress <= 1, so the move
            // finishes at once.
            var progress = (Time.time - ForceMoveTimeStart) / ForceMoveDuration;
            if (progress <= 1f)
            {
                var jumpToPos = ((ForceMovePosEnd - ForceMovePosStart) * progress) + ForceMovePosStart;
                transform.position = jumpToPos;
                transform.rotation = Quaternion.LookRotation(ForceMovePosEnd - ForceMovePosStart);

                if (_animation)
                {
                    _animation[walkAnimation.name].speed = _sprintMaxAnimationSpeed;
                    _animation.CrossFade(runAnimation.name);
                }
            }
            else
            {
                // On completion, optionally faces back toward the start, snaps to the end and goes
                // idle. It then clears both flags so that the next force-move captures a fresh
                // start.
                if (ForceMoveTurnAroundToLast == true)
                {
                    var lookDirection = ForceMovePosStart - ForceMovePosEnd;
                    transform.rotation = Quaternion.LookRotation(lookDirection);
                }

                transform.position = ForceMovePosEnd;
                if (_animation)
                {
                    _animation[idleAnimation.name].speed = _idleAnimationSpeed;
                    _animation.CrossFade(idleAnimation.name);
                }

                ForceMoveTimeStart = 0;
                ForceMoveInited = false;
            }

            return;
        }

        if (CanMove() == false)
            return;

        UpdateSmoothedMovementDirectionTop();

        // Until the agent has been placed, placement with a 50-unit search is requested each frame
        // and the move is skipped, though input state was already updated above.
        if (Stage.instance.playerAgent.wasPlacedOnNavMesh == false)
        {
            Stage.instance.playerAgent.PlaceAgentOnNavMesh(true, 50f);
            return;
        }

        // Distance for this frame: a _moveSpeed of 4.5 with a deltaTime of 0.02 gives 0.09 units.
        float timeMoving = Time.deltaTime * _moveSpeed;
        if (timeMoving > 0)
        {
            _navAgent.Move(_moveDirection.normalized * timeMoving);
        }
        // Speed is measured from actual displacement, so a blocked agent animates slower. A zero
        // deltaTime with no displacement gives 0/0 = NaN, which is reset to 0.
        var vel = Vector3.Magnitude(transform.position - _lastPos) / Time.deltaTime;
        _lastPos = transform.position;
        if (float.IsNaN(vel)) vel = 0;

        if (_animation)
        {
            // Below 0.1 units per second the character idles whatever the state. Otherwise clip
            // speed is the maximum × clamp01(vel / state speed); walking at 2.25 with _walkSpeed
            // 4.5 gives 0.5 × 2.25 = 1.125. Trotting uses the walk clip measured against
            // _runSpeed.
            if (vel <= 0.1f)
            {
                _animation[idleAnimation.name].speed = _idleAnimationSpeed;
                _animation.CrossFade(idleAnimation.name);
            }
            else if (_characterState == CharacterState.Running)
            {
                _animation[runAnimation.name].speed = _sprintMaxAnimationSpeed * Mathf.Clamp01(ExtensionMethods.Remap(vel, 0f, _sprintSpeed, 0f, 1f));
                _animation.CrossFade(runAnimation.name);
            }
            else if (_characterState == CharacterState.Trotting)
            {
                _animation[walkAnimation.name].speed = _walkMaxAnimationSpeed * Mathf.Clamp01(ExtensionMethods.Remap(vel, 0f, _runSpeed, 0f, 1f));
                _animation.CrossFade(walkAnimation.name);
            }
            else if (_characterState == CharacterState.Walking)
            {
                _animation[walkAnimation.name].speed = _walkMaxAnimationSpeed * Mathf.Clamp01(ExtensionMethods.Remap(vel, 0f, _walkSpeed, 0f, 1f));
                _animation.CrossFade(walkAnimation.name);
            }
        }

        // Rotation is applied only on frames that moved, so a stopped character keeps its
        // orientation.
        if (timeMoving > 0)
        {
            transform.rotation = Quaternion.LookRotation(_frontDirection);
        }
    }

    //--------

    public float GetSpeed()
    {
        return _moveSpeed;
    }

    public Vector3 GetDirection()
    {
        return _moveDirection;
    }

    public bool IsMoving()
    {
        return _isMoving;
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset; it tags the object
    /// "Player".
    /// </summary>
    public void Reset()
    {
        gameObject.tag = "Player";
    }

    //--------

    enum CharacterState
    {
        Idle = 0,
        Walking = 1,
        Trotting = 2,
        Running = 3,
        Jumping = 4,
    }
}
