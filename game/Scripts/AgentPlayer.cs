/*
 * Drives the player's agent. It takes walk, run and sprint speeds and stamina rates from the
 * third-person controller, and it switches between third- and first-person control depending on
 * whether it is in a hiding place. When caught, it freezes time and plays a death clip. A
 * coroutine started in Start checks the hunters every 0.33 seconds to set a danger level and the
 * UI danger indicator, and it adds to a timer while no hunter is locked on. Update reads that
 * timer and, once it reaches 90, calls the nearest active hunter to the player's position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AgentPlayer : Agent , PlayerGameCameras.PlayerGameCameraController {
    [SerializeField]
    public AnimationClip deathClip;
    [SerializeField]
    public AnimationClip victoryClip;
    [SerializeField]
    public AnimationClip missionSuccessClip;
    [SerializeField]
    public AnimationClip missionFailureClip;

    [SerializeField]
    public Transform cameraLookAtTarget;
    [SerializeField]
    public PlayerController1stPerson controller1stPerson;
    [SerializeField]
    public PlayerController3rdPerson controller3rdPerson;

    /// <summary>
    /// A hunter that is not locked on raises the danger level to 1 when it comes within this world
    /// distance of the player.
    /// </summary>
    public float inDangerModeMaxDist = 10.0f;

    /// <summary>
    /// Goes up by 0.33 on each proximity check that finds no lock-on while the player is outside a
    /// hiding place, goes back to 0 on a lock-on, and is saved with the game.
    /// </summary>
    private float timeSinceLastLockOn = 0.0f;

    /// <summary>
    /// 0 means no danger, 1 means a hunter is within inDangerModeMaxDist, and 2 means a hunter is
    /// locked on. Only the proximity coroutine sets it.
    /// </summary>
    private int _dangerLevel = 0;
    public override AgentType agentType { get { return AgentType.Player; } }
    public override bool canAcquireObjects { get { return true; } }

    public int dangerLevel { get { return _dangerLevel; } }

    private bool _captured = false;

    /// <summary>
    /// Holds the last value passed to HideMesh, so a repeated call with the same value skips the
    /// base work.
    /// </summary>
    private bool _hidingMesh = false;

    protected override float walkSpeed { get { return controller3rdPerson.walkSpeed; } }
    protected override float runSpeed { get { return controller3rdPerson.runSpeed; } }
    protected override float sprintSpeed { get { return controller3rdPerson.sprintSpeed; } }

    protected override float staminaDrainRate { get { return controller3rdPerson.staminaDrainRate; } }
    protected override float staminaRefillRate { get { return controller3rdPerson.staminaRefillRate; } }
    protected override bool allowMidBarSprint { get { return true; } }

    /// <summary>
    /// Setting this turns off whichever controller matches the current mode. Only the third-person
    /// branch also turns off the nav agent, and it reaches that agent through
    /// Stage.instance.playerAgent, which Start sets to this object.
    /// </summary>
    public override bool IsDead
    {
        get { return _captured; }
        set {
            if(hidingPlace == null) {
                controller3rdPerson.controlEnabled = !value;
                Stage.instance.playerAgent.navAgent.enabled = !value;
            } else {
                controller1stPerson.controlEnabled = !value;
            }
            _captured = value;
        }
    }

    /// <summary>
    /// While ForceMoveTimeStart is nonzero, a coroutine controls the camera. Otherwise the camera
    /// is first person inside a hiding place and third person outside one.
    /// </summary>
    public PlayerGameCameras.CamViewMode GetGameCameraViewMode()
    {
        if(this.controller3rdPerson.ForceMoveTimeStart != 0)
            return PlayerGameCameras.CamViewMode.manualCoroutineBasedControl;

        return hidingPlace == null ?  PlayerGameCameras.CamViewMode.smartThirdPersonView :
                                      PlayerGameCameras.CamViewMode.firstPersonView;
    }

    public override EntityHidingPlace hidingPlace
    {
        get { return base.hidingPlace; }
        set {
            EntityHidingPlace previousPlace = base.hidingPlace;
            base.hidingPlace = value;
            // Clears the context button only if it still points at the place just left. The place
            // left is read before the base setter runs.
            if(value == null && GameUI.instance.IsContextTarget(previousPlace)) {
                GameUI.instance.ConfigureDefaultContextButton();
            }
        }
    }

    public void Finish() {
    }

    /// <summary>
    /// Other code uses Stage.instance.playerAgent, so it has to be set here. Stamina is refilled
    /// only on a new game, so a loaded value is not overwritten.
    /// </summary>
    void Start() {
        characterName = PlayerData.instance.characterName;
        Stage.instance.playerAgent = this;
        StartCoroutine("DoCheckHunterProximityLazily");

        if(!Stage.instance.isLoadingFromSave)
            RefillStamina();
    }

    /// <summary>
    /// Only the direct children are turned on or off. The root object stays active, so Update and
    /// the proximity coroutine keep running while the player is hidden.
    /// </summary>
    protected override void HiddenValueChanged(bool newValue) {
        foreach (Transform child in transform) {
            child.gameObject.SetActive(!newValue);
        }
    }

    /// <summary>
    /// Looks first among objects acquired on the stage. If none matches, it checks the inventory
    /// and creates the item from the "ItemAcquirableObjectPrefabs/" path plus iKey. It returns
    /// false if a weapon is already in hand and force is false, or if the item is found nowhere.
    /// The stage object is destroyed once the item is equipped.
    /// </summary>
    public bool EquipWeaponByIKey(string iKey, bool force = false) {
        if(!force && currentWeaponInHand != null) return false;

        EntityAcquirableObject ao = null;
        foreach(EntityAcquirableObject _ao in Stage.instance.playerAcquiredObjects) {
            if(_ao.iKey == iKey) {
                ao = _ao;
                break;
            }
        }

        if(ao == null) {
            if(PlayerData.instance.equipment.GetAnInstanceInInventoryByType(iKey) != null) {
                ao = Entity.Instantiate("ItemAcquirableObjectPrefabs/" + iKey) as EntityAcquirableObject;
                ao.representsItemInRoar = true;
            } else
                return false;
        }

        if(ao != null) {
            ao.EquipOnAgent(Stage.instance.playerAgent);
            ao.DestroyStageObject();
            return true;
        }

        return false;
    }


    /// <summary>
    /// Adds the inventory count and the count picked up on this stage. For example, 2 in the
    /// inventory plus 1 picked up gives 3.
    /// </summary>
    public int GetNumberOfItemByIKey(string iKey) {
        int num = PlayerData.instance.equipment.GetNumberOfItemByIKey(iKey);
        num += Stage.instance.GetNumberOfAcquiredItemByIKey(iKey);
        return num;
    }


    /// <summary>
    /// The key is the GUID plus "timeSinceLastLockOn", the same key SaveGameDataInternal writes.
    /// HiddenValueChanged runs again after the base load restores hidden, so the children's active
    /// state matches it.
    /// </summary>
    protected override void LoadGameDataInternal(ES2Reader es2reader)
    {
        timeSinceLastLockOn = es2reader.Read<float>(GUID + "timeSinceLastLockOn");
        base.LoadGameDataInternal(es2reader);

        HiddenValueChanged(hidden);
    }

    protected override void SaveGameDataInternal(ES2Writer es2writer)
    {
        base.SaveGameDataInternal(es2writer);
        es2writer.Write<float>(timeSinceLastLockOn,GUID + "timeSinceLastLockOn");
    }
    /// <summary>
    /// A player who is not moving (last squared velocity of 0 or less) gets a fixed stealth of 40.
    /// A moving player gets the stealth value from PlayerData.
    /// </summary>
    public override float GetStealth() {
        return _lastVelocitySqrMagnitude <= 0.0f ? 40.0f : PlayerData.instance.stealth;
    }

    /// <summary>
    /// Always accepts the item and passes it to the stage.
    /// </summary>
    public override bool TryAcquireItem(EntityAcquirableObject item) {
        Stage.instance.OnAcquiredItem(item);
        return true;
    }

    public override void HideMesh(bool val) {
        if(_hidingMesh == val) return;
        _hidingMesh = val;
        base.HideMesh(val);
    }

    /// <summary>
    /// Uses the weapon animation set only when the weapon has gunMeshOnPlayer. A null weapon, or
    /// one without a gun mesh, gets the plain standing, walking and running clips.
    /// </summary>
    public override EntityAcquirableObject currentWeaponInHand {
        get { return _currentWeaponInHand; }
        set {
            _currentWeaponInHand = value;
            if(_currentWeaponInHand == null || !_currentWeaponInHand.gunMeshOnPlayer) {
                controller3rdPerson.idleAnimation = standingClip;
                controller3rdPerson.runAnimation  = runningClip;
                controller3rdPerson.walkAnimation = walkingClip;
            } else {
                controller3rdPerson.idleAnimation = standingWithWeaponClip;
                controller3rdPerson.runAnimation  = runningWithWeaponClip;
                controller3rdPerson.walkAnimation = walkingWithWeaponClip;
            }
        }
    }
    /// <summary>
    /// Does nothing if the player is already captured. IsDead is set while hidingPlace is still
    /// assigned, so the first-person controller is turned off before the player is ejected.
    /// Time.timeScale is set to 0 before the death clip starts. After the clip ends the camera
    /// zooms back to default; if no clip is set, it zooms back at once and a warning is logged.
    /// </summary>
    public override void Catch() {
        if(_captured) return;
        IsDead = true;
        if(hidingPlace != null) {
            hidingPlace.EjectHidingAgentImmediately();
        }
        FacePlayerCameras();

        Stage.instance.OnPlayerCaptured();
        
        Time.timeScale = 0;

        if(Stage.instance.playerCameraGroup != null) {
            Stage.instance.playerCameraGroup.ZoomTo(0f, 0.33f, Vector3.zero, 2.0f, 2.0f);
        }

        if(deathClip != null) {
            StartCoroutine(GetComponent<Animation>().PlayRT(deathClip.name, false, 
                                                     delegate() {
                Stage.instance.playerCameraGroup.ZoomDefault(1f, 0.33f);
            }));
        } else {
            Debug.LogWarning( "Death clip property not set on player agent script" );
            Stage.instance.playerCameraGroup.ZoomDefault(3f, 0.33f);
        }
    }

    public float GetTimeSinceLastHunterLockOn() {
        return timeSinceLastLockOn;
    }

    /// <summary>
    /// Waits until a save has finished loading, then checks once per 0.33 seconds for as long as
    /// this object exists.
    /// </summary>
    IEnumerator DoCheckHunterProximityLazily() {

        while (Stage.instance.isLoadingFromSave) {
            yield return new WaitForEndOfFrame();
        }

        _dangerLevel = 0;

        while(true) {
            if(IsDead || !wasReleasedFromSpawner) {
                _dangerLevel = 0;
                GameUI.instance.SetDangerMode(GameUI.DangerIndicationMode.none, null);
                yield return new WaitForSeconds(0.33f);
            } else {
                bool inDanger = false;
                bool lockedOn = false;

                // In a fully closed hiding place no hunter is checked, so the danger level drops
                // to 0.
                if(hidingPlace != null && hidingPlace.GetPercentOpen() == 0.0f) {
                    // safe, not in danger yet hunters are not forgetting, timer will not be reset
                    inDanger = false;
                } else {
                    // Only hunters that are on, alive and active count. The first hunter found
                    // locked on ends the loop, and a lock-on overrides any danger from nearby
                    // hunters.
                    foreach(AgentHunter hunter in Agent.GetAllAgents(AgentType.Hunter)) {
                        if(hunter.on && !hunter.IsDead && hunter.gameObject.activeSelf) {
                            if(hunter.GetLockedOnTarget() == this) {
                                _dangerLevel = 2;
                                timeSinceLastLockOn = 0.0f;
                                GameUI.instance.SetDangerMode(GameUI.DangerIndicationMode.lockon, hunter);
                                lockedOn = true;
                                break;
                            } else {
                                if(Vector3.Distance(gameObject.transform.position, hunter.transform.position) <= inDangerModeMaxDist) {
                                    inDanger = true;
                                }
                            }
                        }
                    }
                }

                // When a hunter is locked on, the UI and the timer were already set inside the
                // loop.
                if(!lockedOn) {
                    //not locked on by any hunter
                    if(hidingPlace == null) {
                        // The timer does not grow inside a hiding place, even a partly open one.
                        // Outside a hiding place it takes about 273 checks of 0.33 to reach the 90
                        // that Update tests.
                        timeSinceLastLockOn += 0.33f;
                    }
                    if(inDanger) {
                        _dangerLevel = 1;
                        GameUI.instance.SetDangerMode(GameUI.DangerIndicationMode.danger, null);
                    } else {
                        _dangerLevel = 0;
                        GameUI.instance.SetDangerMode(GameUI.DangerIndicationMode.none, null);
                    }
                }
                yield return new WaitForSeconds(0.33f);
            }
        }
    }

    void OnDestroy() {
        StopAllCoroutines();
    }


    /// <summary>
    /// The old speed is read before the base call changes it. Starting a sprint sends OnDash and
    /// marks that the player sprinted, and leaving a sprint sends OnStopDash.
    /// </summary>
    public override void SetSpeed(SpeedLevel speedLevel) {
        SpeedLevel oldSpeedLvl = _speedLvl;
        base.SetSpeed(speedLevel);
        if(speedLevel == SpeedLevel.sprint) {
            Stage.instance.didPlayerSprint = true;
            EntityEventListener.DistributeEvent(RFMNotifications.OnDash, string.Empty);
        } else if(oldSpeedLvl == SpeedLevel.sprint) {
            EntityEventListener.DistributeEvent(RFMNotifications.OnStopDash, string.Empty);
        }
    }

    /// <summary>
    /// Sends OnStopDash only when the player is not sprinting. This matches OnEnergyDrink, which
    /// sends OnDash only in that same case.
    /// </summary>
    protected override void OnEnergyDrinkFinish() {
        if(_speedLvl != SpeedLevel.sprint) {
            EntityEventListener.DistributeEvent(RFMNotifications.OnStopDash, string.Empty);
        }
    }

    public override void OnEnergyDrink(float newStaminaMaxTime) {
        base.OnEnergyDrink(newStaminaMaxTime);
        Stage.instance.didPlayerSprint = true;
        if(_speedLvl != SpeedLevel.sprint) {
            EntityEventListener.DistributeEvent(RFMNotifications.OnDash, string.Empty);
        }
    }

    /// <summary>
    /// Turning it on works like an energy drink with a maximum time of 1. Turning it off sets
    /// _staminaMaxTime directly to the override, which defaults to 0.
    /// </summary>
    public void EffectsUnlimitedEnergy(bool enable, float overrideStaminaMaxTime = 0f) {
        effectsUnlimitedEnergy = enable;
        if(enable) OnEnergyDrink(1f);
        else _staminaMaxTime = overrideStaminaMaxTime;
    }

    /// <summary>
    /// Does nothing while the player is captured.
    /// </summary>
    void Update() {
        if(IsDead) return;
        if(currentWeaponInHand != null) currentWeaponInHand.AgentUpdate(this);
        SprintUpdate();

        // Picks the nearest hunter that is on, alive and released from its spawner. The null check
        // on navHunter makes the first such hunter win over the starting distance of -1.
        if(timeSinceLastLockOn >= 90) {
            float dist = -1f;
            AgentHunter navHunter = null;
            foreach(AgentHunter hunter in Agent.GetAllAgents(AgentType.Hunter)) {
                if(hunter.on && !hunter.IsDead && hunter.wasReleasedFromSpawner) {
                    float thisDist = Vector3.Distance(transform.position, hunter.transform.position);
                    if(navHunter == null || thisDist < dist) {
                        navHunter = hunter;
                        dist = thisDist;
                    }
                }
            }
            if(navHunter != null) {
                timeSinceLastLockOn -= 5.0f; // so we don't instantly run into this function on the next frame
                // Taking 5 off the timer means that, without a lock-on, the next call comes about
                // 15 checks (about 5 seconds) later.
                navHunter.CallToPosition(transform.position, 6f);
            }
        }
    }
}
