/*
 * Drives a NavMesh-based third-person player steered relative to its own facing rather than the
 * camera: horizontal stick input turns the character, and vertical input moves it along its
 * facing. Start computes stats unless loading a save, waits for the UI joystick and places the
 * agent. Each Update, gated by both control flags, calls UpdateSmoothedMovementDirectionTop to
 * shape the input into speed, direction and state. It then moves the agent and picks an animation
 * from the measured speed. Pulling the stick back drives forward only in back view, and a quick
 * downward flick turns the character around.
 */
using UnityEngine;
using System.Collections;

public class PlayerController3rdPersonRearView : PlayerController3rdPerson
{
    /// <summary>
    /// The agent never turns the transform; Update sets rotation from _frontDirection, which here
    /// is also the steering reference.
    /// </summary>
    private const bool _navAgentUpdatesRotation = false;

    private const float _minWalkSpeed = 3.0f;
    private const float _minRunSpeed = 4.5f;
    private const float _minSprintSpeed = 5.75f;

    private const float _maxWalkSpeed = 4.5f;
    private const float _maxRunSpeed = 5.75f;
    private const float _maxSprintSpeed = 6.75f;

    private const float _minStaminaDrainRate = 0.075f;
    private const float _maxStaminaDrainRate = 0.300f;

    private const float _minStaminaRefillRate = 0.0375f;
    private const float _maxStaminaRefillRate = 0.150f;

    //--------

    private const float _walkMaxAnimationSpeed = 2.25f;
    private const float _runMaxAnimationSpeed = 2.25f;
    private const float _sprintMaxAnimationSpeed = 2.0f;
    private const float _idleAnimationSpeed = 0.5f;

    //--------

    public AnimationClip _idleAnimation;
    public AnimationClip _walkAnimation;
    public AnimationClip _runAnimation;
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
    private bool _controlEnabledLDCF = true;

    private float _staminaDrainRate;
    private float _staminaRefillRate;
    private float _walkSpeed;
    private float _runSpeed;
    private float _sprintSpeed;

    private float _moveSpeed;
    private float _walkTimeStart;
    private float _lastUpdateDistributeEventForMove;
    private Vector3 _lastPos;
    private bool _isMoving;
    private float _hInputPrev;
    /// <summary>
    /// Seconds the stick has been held below centre without large sideways input. A value of 0
    /// means the stick is at or above centre, and 999 means the flick has been used or is blocked.
    /// </summary>
    private float _downFlickCount;

    // Smooth rotation
    public float speedSmoothing = 10.0f;
    public float rotateSpeed = 100.0f;
    public float trotAfterSeconds = 0.5f;

    //------------

    private static PlayerController3rdPersonRearView _sharedInstance;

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

    private static PlayerController3rdPersonRearView Instance { get { return _sharedInstance; } }

    //------------

    public override void OnUIButtonHolding(Agent sender)
    {
    }

    /// <summary>
    /// Toggles run and sprint, ignores taps while the energy drink effect is active, and sounds
    /// only when entering sprint.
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
    /// Keys match SaveGameData; the LDCF flag is read only if present.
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

    public override bool GetIsSprinting()
    {
        return (Stage.instance.playerAgent.isSprinting || Stage.instance.playerAgent.hasEnergyDrinkEffect);
    }

    //--------

    public bool CanMove()
    {
        return (controlEnabled == true && controlEnabledLDCF == true);
    }

    //------------

    IEnumerator Start()
    {
        // Stats are recomputed from PlayerData unless LoadGameData supplied them.
        if (Stage.instance.isLoadingFromSave == false)
        {
            _staminaDrainRate = ExtensionMethods.Remap((float)PlayerData.instance.stamina, 0, 40, _maxStaminaDrainRate, _minStaminaDrainRate);
            _staminaRefillRate = ExtensionMethods.Remap((float)PlayerData.instance.stamina, 0, 40, _minStaminaRefillRate, _maxStaminaRefillRate);
            _walkSpeed = ExtensionMethods.Remap((float)PlayerData.instance.speed, 0, 40, _minWalkSpeed, _maxWalkSpeed);
            _runSpeed = ExtensionMethods.Remap((float)PlayerData.instance.speed, 0, 40, _minRunSpeed, _maxRunSpeed);
            _sprintSpeed = ExtensionMethods.Remap((float)PlayerData.instance.speed, 0, 40, _minSprintSpeed, _maxSprintSpeed);
        }

        // Runs as a coroutine; until GameUI exists the joystick stays null and counts as zero
        // input.
        while (GameUI.instance == null)
            yield return null;

        _joystick = GameUI.instance.joystick;
        _joystick.changeColorOverInput = true;

        _navAgent.updatePosition = true;
        _navAgent.updateRotation = _navAgentUpdatesRotation;

        var sourcePostion = transform.position;

        NavMeshHit closestHit;
        // Within 50 units on all areas; with no hit the agent is not warped or enabled here.
        if (NavMesh.SamplePosition(sourcePostion, out closestHit, 50f, -1))
        {
            _navAgent.Warp(closestHit.position);
            _navAgent.enabled = true;
        }

        // The flattened forward replaces Awake's value, so steering starts from a horizontal
        // front.
        var forward = transform.TransformDirection(Vector3.forward);
        forward.y = 0f;
        forward = forward.normalized;
        _moveDirection = _frontDirection = forward;
    }

    void Awake()
    {
        _frontDirection = _moveDirection = transform.TransformDirection(Vector3.forward);

        _navAgent = GetComponent<NavMeshAgent>();

        _sharedInstance = this;

        _animation = GetComponent(typeof(Animation)) as Animation;
        if (!_animation)
            Debug.Log("The player character doesn't have an animation component.");
    }

    /// <summary>
    /// Called from Update on each frame with control enabled; converts the joystick into facing,
    /// move direction, speed, state and the flick turn.
    /// </summary>
    void UpdateSmoothedMovementDirectionTop()
    {
        // Fixed at false, so the target directions below always take the h and v form.
        bool clickToRun = false;

        var isBackView = Stage.instance.playerCameraGroup.IsBackView;

        // Steering uses last frame's facing as front, and its clockwise perpendicular as right.
        var frontDir = _frontDirection;

        var rightDir = new Vector3(frontDir.z, 0, -frontDir.x);

        var vInput = _joystick == null ? 0f : _joystick.positionNoClip.y;
        var hInput = _joystick == null ? 0f : _joystick.positionNoClip.x;

        var v = vInput;
        var h = hInput;

        // A backward pull is negated in back view so that it drives forward; otherwise it becomes
        // 0, leaving the flick as the only use of pulling back.
        if (vInput < 0)
        {
            v = isBackView == true ? -v : 0f;
        }

        // Dead zone below 0.4, quadratic up to ±0.5 at 1, ±0.5 up to 2.5, and ±1 beyond; 0.7 gives
        // 0.125.
        v = (Mathf.Abs(v) >= 0f && Mathf.Abs(v) < 0.4f) ? 0f :
            (Mathf.Abs(v) >= 0.4f && Mathf.Abs(v) < 1.0f) ? Mathf.Pow(((Mathf.Abs(v) - 0.4f) / 0.6f), 2) * ((v > 0) ? 0.5f : -0.5f) :
            (Mathf.Abs(v) >= 1.0f && Mathf.Abs(v) < 2.5f) ? ((v > 0) ? 0.5f : -0.5f) :
            (Mathf.Abs(v) > 2.5f) ? ((Mathf.Sign(v) > 0) ? 1f : -1f) :
            v;

        // Back view halves sideways input, so the steep part of the curve needs twice the
        // deflection.
        if (isBackView == true)
        {
            h = h * 0.5f; 
        }

        // Steering curve: dead zone below 0.25, ±0.005 up to 1, then 0.005 to 0.01 up to 2, a
        // quadratic from 0.1 to 0.6 up to 2.5, and ±1 beyond. Example: 2.25 gives 0.1 + 0.5 × 0.25
        // = 0.225, while a back-view raw 3 halves to 1.5 and gives 0.0075.
        h = (Mathf.Abs(h) < 0.25f) ? 0f :
            (Mathf.Abs(h) >= 0.25f && Mathf.Abs(h) < 1f) ? ((h > 0) ? 0.005f : -0.005f) :
            (Mathf.Abs(h) >= 1f && Mathf.Abs(h) < 2f) ? ((h > 0) ? 0.005f + 0.005f * (Mathf.Abs(h) - 1.0f) / (1.0f) : -1.0f * (0.005f + 0.005f * (Mathf.Abs(h) - 1.0f) / (1.0f))) :
            (Mathf.Abs(h) >= 2f && Mathf.Abs(h) < 2.5f) ? ((h > 0) ? 0.1f + 0.5f * Mathf.Pow(((Mathf.Abs(h) - 2.0f) / 0.5f), 2) : -1.0f * (0.1f + 0.5f * Mathf.Pow(((Mathf.Abs(h) - 2.0f) / 0.5f), 2))) :
            (Mathf.Abs(h) > 2.5f) ? ((Mathf.Sign(h) > 0) ? 1f : -1f) :
            h;

        var hAbs = Mathf.Abs(h);
        _isMoving = (hAbs > 0f) || (Mathf.Abs(v) > 0f);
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

        // Target direction relative to the character's facing
        var targetDirection = clickToRun == false ? h * rightDir + v * frontDir : h * rightDir;
        // The facing target blends right and front by hAbs: h = 0.225 gives 0.225 right + 0.775
        // front, and h = ±1 aims straight sideways.
        var targetDirectionRotation = clickToRun == false ? h * rightDir + (1f - hAbs) * frontDir : frontDir;

        if (targetDirection != Vector3.zero)
        {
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

        // Facing turns every frame; with no horizontal input the target is frontDir itself, so
        // facing is unchanged.
        _frontDirection = Vector3.RotateTowards(_frontDirection, targetDirectionRotation, rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000f);
        _frontDirection = _frontDirection.normalized;

        //--------

        if (-0.5f >= hInput || hInput >= 0.5f)
        {
            // Sideways input of 0.5 or more blocks the flick until the stick returns to centre.
            _downFlickCount = 999f;
        }
        else
        {
            if (vInput >= 0f)
            {
                // Centre or above re-arms the flick timer.
                _downFlickCount = 0f;
            }
            else
            {
                _downFlickCount += Time.deltaTime;
            }
        }

        // A pull to -0.375 or lower within 0.25 s of leaving centre reverses facing at once from
        // this frame's front, and 999 stops a repeat on the same pull. _moveDirection is not
        // flipped here and turns toward the new target on later frames.
        if (0f < _downFlickCount && _downFlickCount <= 0.25f && vInput <= -0.375f)
        {
            _frontDirection = -frontDir;
            _downFlickCount = 999f;
        }

        // Smooth the speed based on the current target direction
        var curSmooth = speedSmoothing * Time.deltaTime;
        // Capped at 1 so that input beyond the curves cannot exceed the chosen speed level.
        var targetSpeed = Mathf.Min(targetDirection.magnitude, 1f);
        _characterState = CharacterState.Idle;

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

        // Eases by speedSmoothing × deltaTime, which Mathf.Lerp clamps at 1: about a sixth of the
        // gap per frame at 60 fps.
        _moveSpeed = Mathf.Lerp(_moveSpeed, targetSpeed, curSmooth);

        // With _walkSpeed 4.5, speeds under 4.5 × 0.3 = 1.35 restart the walk timer and delay
        // trotting.
        if (_moveSpeed < _walkSpeed * _maxStaminaDrainRate)
            _walkTimeStart = Time.time;

        _hInputPrev = hInput;
    }

    void Update()
    {
        // Updated before the control check so that the particles stop as soon as control is
        // disabled.
        dashingParticleSystem.enableEmission = (GetIsSprinting() == true && CanMove() == true);

        if (CanMove() == false)
            return;

        UpdateSmoothedMovementDirectionTop();

        // Placement is retried each frame with a 50-unit search, and the move is skipped until it
        // succeeds.
        if (Stage.instance.playerAgent.wasPlacedOnNavMesh == false)
        {
            Stage.instance.playerAgent.PlaceAgentOnNavMesh(true, 50f);
            return;
        }

        float timeMoving = Time.deltaTime * _moveSpeed;
        if (timeMoving > 0)
        {
            _navAgent.Move(_moveDirection.normalized * timeMoving);
        }
        // Real displacement drives animation; 0/0 when deltaTime is zero gives NaN, which is reset
        // to 0.
        var vel = Vector3.Magnitude(transform.position - _lastPos) / Time.deltaTime;
        _lastPos = transform.position;
        if (float.IsNaN(vel)) vel = 0;

        if (_animation)
        {
            // Idle below 0.1 units per second. Otherwise clip speed is the maximum × clamp01(vel /
            // state speed), for example a run at 3.375 with _sprintSpeed 6.75 gives 2.0 × 0.5 =
            // 1.0.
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

        if (timeMoving > 0)
        {
            // Facing changes made while _moveSpeed is zero, such as a flick from standstill,
            // appear once the speed becomes positive.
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

    public void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset; it tags the object
        // "Player".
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
