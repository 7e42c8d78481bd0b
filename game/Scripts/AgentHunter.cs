/*
 * Drives a hunter agent that patrols a search graph, chases and catches runners and the player,
 * and reacts to freezes, nets and override calls. Update counts down the freeze and net timers and
 * keeps the agent on the nav mesh. It then ticks the behaviour tree built in Start, and after that
 * steers root-motion locomotion, head turning, arm's-length catches and an escalating unstick
 * routine. The Tick handlers, the detection methods and the override calls work together through
 * shared fields such as lockedOnRunner, overrideBehavior and activeSearchPtIx. Patrol choices use
 * a static visit-weight table shared by every hunter instance, and save and load persist lock-on,
 * freeze, net and override state under keys prefixed with the GUID.
 */
using System;
using System.Linq;
using Behave.Runtime;
using UnityEngine;
using Random = UnityEngine.Random;

public class AgentHunter : Agent, IAgent, IInfluenceMapPropagator
{
    private const bool showDecisions = false;
    protected Tree tree;

    public float visitWeightDecayRate = 100f;
    public float visitWeightRecoveryRate = 50f;
    private bool frozen;
    private float frozenTimeRemaining;
    private bool netted;
    private float nettedTimeRemaining;
    /// <summary>
    /// Static, so every hunter reads and writes the same table, indexed like searchGraph.points.
    /// The first Start that finds it null creates it with every visitWeight at 100, and
    /// ResetSharedSearchPointData clears it so the next Start rebuilds it.
    /// </summary>
    private static SearchPointDataSet[] searchPointData;
    private float searchPointVisitCountAvg;
    /// <summary>
    /// -1 means there is no current search point. activeSearchPoint then returns null, and
    /// TickGetNextSearchPointAction starts again from the closest graph point.
    /// </summary>
    private int activeSearchPtIx = -1;
    public GameObject exclamationPoint;
    public GameObject questionMark;
    public GameObject freezeGunIce;
    public GameObject netGunNet;
    public GameObject findHunterArrow;

    /// <summary>
    /// Set by HitBySmokeBomb, FireCrackerEffect, CallToPosition and ForceCatchPlayer. While it is
    /// not none, TickNoHighPriorityDestinationDecorator fails, and the three fields below hold the
    /// target and its timeout.
    /// </summary>
    private OverrideBehaviorType overrideBehavior;
    /// <summary>
    /// Absolute Time.time at which the override expires, or -1 for no timeout.
    /// TickContinueToHighPriorityLocationAction only treats it as a timeout when it is positive.
    /// </summary>
    private float overrideActiveSearchPtEndTime;
    private Vector3 overrideActiveSearchPtLocation;
    private Transform overrideActiveSearchPtTransform;

    private Agent lockedOnRunner;
    /// <summary>
    /// Tracks a lock on a runner that has dropped out of nav-mesh line of sight.
    /// lockLosingStartTime marks when sight was lost, and one second later the runner's position
    /// and rotation are copied once into the last-known fields.
    /// </summary>
    private bool lockLosing;
    private float lockLosingStartTime;
    private bool lockLosingTookLastKnownInfo;
    private Vector3 lockLosingLastKnownLocation;
    private Vector3 lockLosingLastKnownRotation;

    protected Animator animator;
    protected Locomotion locomotion;

    [NonSerialized] private GraphPoint_InfluenceMap influenceMapPos;
    [NonSerialized] private GraphPoint_InfluenceMap lastInfluenceMapPos;

    private int m_HeadDirectionId;
    private float headDir;
    private float headDirStart;
    private float headDirTarget;
    private float headDirT;
    private float headDirSpeed = 0.7f;

    /// <summary>
    /// Unstick state for Update. stuckPos is the last position where the agent was seen moving,
    /// stuckTimer adds up time spent within about 0.32 m of it, and lastUnstickTry counts
    /// escalation steps starting from -1.
    /// </summary>
    private float stuckTimer;
    private Vector3 stuckPos;
    private int lastUnstickTry = -1;

    /// <summary>
    /// Used by TickRunOutOfSpawnBoxAction: the first call sets the sprint and the end time, and
    /// later calls only compare against that time.
    /// </summary>
    private bool runOutInitiated;
    private float runOutOfSpawnBoxEndTime;
    private float supriseEndTime;
    private float confusedEndTime;
    private float scanAreaEndTime;
    private float lastScanAreaTime;
    /// <summary>
    /// Until this time the hunter runs between search points and skips area scans. It is set five
    /// seconds ahead when two or more counted hunters are within 10 m at a point pick.
    /// </summary>
    private float shouldRunForNormalPatrolTimeMax;

    /// <summary>
    /// The last heard position, the agent that made the sound, the time after which the sound chase
    /// fails, and how many consecutive ticks that same agent was heard.
    /// </summary>
    private Vector3 lockedOnAudioSource;
    private Agent audioSourceLast;
    private float audioChaseTimeout;
    private int audioSourceHeardTimes;

    /// <summary>
    /// -1 means no pending delay. Any other value is a Time.time before which Update does nothing;
    /// SetBehaviorDelay sets it, and so does loading a save (three seconds ahead).
    /// </summary>
    private float loadingFromSaveStartHuntingTime = -1f;

    public override Agent.AgentType agentType
    {
        get { return Agent.AgentType.Hunter; }
    }

    public float TimeToRevival
    {
        // Longer of the two countdowns. Both are reduced only in Update while the hunter is on.
        get { return Mathf.Max(frozenTimeRemaining, nettedTimeRemaining); }
    }

    public override bool IsDead
    {
        // A frozen or netted hunter counts as dead, so the influence and crowding loops over
        // hunters skip it.
        get { return frozen || netted; }
    }

    public bool IsFrozen
    {
        get { return frozen; }
    }

    public bool IsNetted
    {
        get { return netted; }
    }

    public static void ResetSharedSearchPointData()
    {
        searchPointData = null;
    }

    /// <summary>
    /// Fixed speeds for the hunter. TickContinueToNextSearchPointAction compares navAgent.speed
    /// against walkSpeed, and Update compares it against runSpeed to decide head behaviour.
    /// </summary>
    protected override float walkSpeed
    {
        get { return 3.5f; }
    }

    protected override float runSpeed
    {
        get { return 4.5f; }
    }

    protected override float sprintSpeed
    {
        get { return 5.75f; }
    }

    private GraphPoint activeSearchPoint
    {
        get
        {
            // Indexes searchGraph.points directly, so activeSearchPtIx must be either -1 or a
            // valid index into that array.
            return activeSearchPtIx == -1 ? null : searchGraph.points[activeSearchPtIx];
        }
    }

    public Agent GetLockedOnTarget()
    {
        return lockedOnRunner;
    }

    public void SetBehaviorDelay(float duration)
    {
        // Stores an absolute time. Update returns early until Time.time passes it, then sets the
        // field back to -1.
        loadingFromSaveStartHuntingTime = Time.time + duration;
    }

    private Transform lockedOnRunnerTransform
    {
        get
        {
            // A runner inside a hiding place is tracked by the hiding place's entry transform
            // instead of its own, so distance checks and navigation aim at the entry.
            // lockedOnRunner must be non-null when this is read.
            if (lockedOnRunner.hidingPlace != null)
            {
                return lockedOnRunner.hidingPlace.entryTransform;
            }
            return lockedOnRunner.transform;
        }
    }

    protected void SetupAgentLocomotion()
    {
        // Feeds the animator-driven locomotion from the nav agent. It passes zero once the path is
        // done or speed is 0; otherwise it passes the desired speed and the steering angle
        // relative to the hunter's facing.
        if (AgentDone() || navAgent.speed == 0)
        {
            locomotion.Do(0, 0);
        }
        else
        {
            float speed = navAgent.desiredVelocity.magnitude;
            // Rotating the desired direction into local space makes x sideways and z forward, so
            // Atan2(x, z) gives the heading in degrees, positive to the right. For example, a
            // target straight ahead gives (0, 0, 1) and an angle of 0.
            Vector3 velocity = Quaternion.Inverse(transform.rotation)*navAgent.desiredVelocity.normalized;

            float angle = Mathf.Atan2(velocity.x, velocity.z)*180.0f/3.14159f;

            // Within 20 degrees of straight ahead, the full configured agent speed replaces the
            // desired-velocity magnitude, so small heading corrections do not slow the hunter.
            if (angle > -20f && angle < 20f)
            {
                speed = navAgent.speed;
            }

            locomotion.Do(speed, angle);
        }
    }

    private void OnAnimatorMove()
    {
        // When the game is paused or nearly paused, deltaTime is close to zero and the division
        // below would give a huge velocity, so root motion is ignored.
        if (Time.timeScale <= 0.01f)
        {
            return;
        }
        // Root motion drives movement: the animator's per-frame displacement becomes the nav
        // agent's velocity, and the animator's rotation replaces the transform's. This is why
        // Start turns off navAgent.updateRotation.
        navAgent.velocity = animator.deltaPosition/Time.deltaTime;
        transform.rotation = animator.rootRotation;
    }

    protected bool AgentDone()
    {
        // True only once a path has been computed and the remaining distance is within the
        // stopping distance; a pending path never counts as done.
        return !navAgent.pathPending && AgentStopping();
    }

    protected bool AgentStopping()
    {
        return navAgent.remainingDistance <= navAgent.stoppingDistance;
    }

    public void Unfreeze()
    {
        // Only zeroes the countdown; the next Update tick while on clears the frozen flag and
        // hides the ice.
        frozenTimeRemaining = 0f;
    }

    public void Freeze()
    {
        // Freezing replaces any net: the net flag and net visual are cleared, and behaviour is
        // reset without switching the hunter off. The ice stays until Update counts the 60 seconds
        // down.
        frozenTimeRemaining = 60f;
        frozen = true;
        netted = false;
        ResetBehavior(false, false);
        freezeGunIce.gameObject.SetActive(true);
        netGunNet.gameObject.SetActive(false);
    }

    public void Unnet()
    {
        nettedTimeRemaining = 0f;
    }

    public void Net()
    {
        // Netting lasts 120 seconds. The net visual appears one second later through Invoke, and
        // Update also re-enables it each tick while it is inactive.
        nettedTimeRemaining = 120f;
        netted = true;
        frozen = false;
        ResetBehavior(false, false);
        Invoke("NetActivate", 1f);
        freezeGunIce.gameObject.SetActive(false);
    }

    private void NetActivate()
    {
        netGunNet.gameObject.SetActive(true);
    }

    public GraphPoint_InfluenceMap currentDestination
    {
        // Null when there is no active search point or when that point is not a
        // GraphPoint_InfluenceMap.
        get { return activeSearchPoint as GraphPoint_InfluenceMap; }
    }

    public GraphPoint_InfluenceMap lastInfluenceMapPosition
    {
        get { return lastInfluenceMapPos; }
    }

    public GraphPoint_InfluenceMap influenceMapPosition
    {
        get
        {
            // Reading this property has a side effect: it recomputes the closest graph point. Only
            // when that point differs from the cached one does it move the old value into
            // lastInfluenceMapPos, so lastInfluenceMapPosition holds the previous distinct point.
            GraphPoint_InfluenceMap lastInfluenceMapPosition = influenceMapPos;
            influenceMapPos = searchGraph.points[searchGraph.GetClosestPointTo(transform.position)] as GraphPoint_InfluenceMap;
            if (lastInfluenceMapPosition != influenceMapPos)
            {
                lastInfluenceMapPos = lastInfluenceMapPosition;
            }
            return influenceMapPos;
        }
    }

    public float influenceMapValue
    {
        get
        {
            // A hunter that has not been released yet, or is frozen or netted, contributes a fixed
            // -0.2.
            if (!wasReleasedFromSpawner || frozen || netted)
            {
                return -0.2f;
            }
            float newInfluenceValue = 0;
            // Adds a penalty for each hunter returned that is on, active, alive and within 10 m.
            // Distance 0 maps to -0.4 and 10 m maps to 0, so crowded hunters give a more negative
            // value.
            foreach (AgentHunter otherHunter in Agent.GetAllAgents(Agent.AgentType.Hunter))
            {
                if (otherHunter.on && otherHunter.gameObject.activeSelf && !otherHunter.IsDead)
                {
                    float distToOtherHunter = Vector3.Distance(otherHunter.transform.position, transform.position);
                    if (distToOtherHunter <= 10f)
                    {
                        newInfluenceValue += distToOtherHunter.Remap(0f, 10f, -0.4f, 0f);
                    }
                }
            }
            return newInfluenceValue;
        }
    }

    private void HeadTurnUpdate()
    {
        // When the head reaches its target, a new random target is chosen at once, so the head
        // keeps sweeping for as long as this runs every frame.
        if (Mathf.Approximately(headDir, headDirTarget))
        {
            OnHeadTurnComplete();
            return;
        }
        // headDirT grows by headDirSpeed per second, so a full turn takes about 1.43 s at 0.7 and
        // about 2.27 s at 0.44. SmoothStep clamps t at 1, which lets the head settle exactly on
        // the target.
        headDirT += headDirSpeed*Time.deltaTime;
        headDir = Mathf.SmoothStep(headDirStart, headDirTarget, headDirT);
    }

    private void OnHeadTurnComplete()
    {
        // Half the time the head recenters. Otherwise it turns to a random magnitude between 0.66
        // and 1, to either side with equal chance, for example 0.8 or -0.8.
        if (Random.value < 0.50f)
        {
            TurnHeadTo(0);
        }
        else
        {
            float headTurnMag = Random.Range(0.66f, 1.00f);
            if (Random.value < 0.5f)
            {
                TurnHeadTo(headTurnMag);
            }
            else
            {
                TurnHeadTo(-headTurnMag);
            }
        }
    }

    protected override void OnValueChanged(bool newValue)
    {
        base.OnValueChanged(newValue);
    }

    private void TurnHeadTo(float newHeadAngle)
    {
        // Restarts the interpolation from the current angle, so calling this mid-turn continues
        // smoothly from wherever the head is.
        headDirT = 0;
        headDirStart = headDir;
        headDirTarget = newHeadAngle;
    }

    public void HideMissionFindHuntersArrow()
    {
        findHunterArrow.gameObject.SetActive(false);
    }

    public void ShowMissionFindHuntersArrow()
    {
        findHunterArrow.gameObject.SetActive(true);
    }

    public void RemoveTarget()
    {
        lockedOnRunner = null;
    }

    /// <summary>
    /// Stops navigation, locomotion and the tree only when the hunter has been released and is
    /// active. It then always recenters the head, drops the lock-on and override, and hides the
    /// alert icons. Freeze and net state are cleared only when resetFreezeOrNet is true.
    /// </summary>
    public void ResetBehavior(bool resetFreezeOrNet = false, bool turnHunterOff = true)
    {
        if (turnHunterOff)
        {
            on = false;
        }
        if (wasReleasedFromSpawner && gameObject.activeSelf)
        {
            try
            {
                // Any exception from stopping the nav agent is swallowed so the rest of the reset
                // still runs.
                navAgent.Stop();
            }
            catch
            {
            }
            if (locomotion != null)
            {
                locomotion.Stop();
            }
            if (tree != null)
            {
                tree.Reset();
            }
        }
        TurnHeadTo(0);
        // Clearing this makes Update call PlaceAgentOnNavMesh again before the next tree tick.
        _wasPlacedOnNavMesh = false;
        if (lockedOnRunner != null)
        {
            lockedOnRunner = null;
        }
        overrideBehavior = OverrideBehaviorType.none;
        if (exclamationPoint != null)
        {
            exclamationPoint.SetActive(false);
        }
        if (questionMark != null)
        {
            questionMark.SetActive(false);
        }

        if (resetFreezeOrNet)
        {
            frozen = false;
            netted = false;

            if (freezeGunIce != null)
            {
                freezeGunIce.SetActive(false);
            }
            if (netGunNet != null)
            {
                netGunNet.SetActive(false);
            }
        }
    }

    private void Start()
    {
        Stage.instance.influenceMap.RegisterPropagator(this);
        // Rotation comes from the animator in OnAnimatorMove, so the nav agent must not rotate the
        // transform itself.
        navAgent.updateRotation = false;
        PlaceAgentOnNavMesh(true, 50f);
        animator = GetComponent<Animator>();
        locomotion = new Locomotion(animator);
        m_HeadDirectionId = Animator.StringToHash("HeadDirection");

        // Patrol starts from the graph point closest to the spawn position.
        activeSearchPtIx = searchGraph.GetClosestPointTo(transform.position);
        // Only the first hunter to start builds the shared table, sized from its own search graph;
        // later hunters reuse it. Every point begins at the full weight of 100, which the pickers
        // treat as not recently visited.
        if (searchPointData == null)
        {
            searchPointData = new SearchPointDataSet[searchGraph.points.Length];
            for (int i = 0; i < searchPointData.Length; i++)
            {
                searchPointData[i].visitWeight = 100f;
            }
        }
        // Built last in Start, after the animator and locomotion exist. Update ticks it only while
        // the hunter is on and not delayed, frozen or netted.
        tree = BLHunter.InstantiateTree(BLHunter.TreeType.HuntingSet_HuntRunner_new, this);
    }

    protected override void LoadGameDataInternal(ES2Reader es2reader)
    {
        base.LoadGameDataInternal(es2reader);
        string lockedOnRunnerGUID = es2reader.Read<string>(GUID + "LockedOnRunner");
        if (!String.IsNullOrEmpty(lockedOnRunnerGUID))
        {
            // An empty GUID means no lock was saved, and the field is then left as it was.
            lockedOnRunner = (Agent) Entity.EntityWithGUID(lockedOnRunnerGUID);
        }
        frozen = es2reader.Read<bool>(GUID + "frozen");
        frozenTimeRemaining = es2reader.Read<float>(GUID + "frozenTimeRemaining");
        netted = es2reader.Read<bool>(GUID + "netted");
        nettedTimeRemaining = es2reader.Read<float>(GUID + "nettedTimeRemaining");
        // The arrow flag is read only when its key exists, so a save without that key leaves the
        // arrow unchanged.
        if (ES2PlayerPrefsReaderExt.HasKey(es2reader, GUID + "findHunterArrowActive"))
        {
            findHunterArrow.SetActive(es2reader.Read<bool>(GUID + "findHunterArrowActive"));
        }

        // The enum is stored as its integer value, so the order of OverrideBehaviorType members is
        // part of the save data.
        int overrideBehaviorInt = es2reader.Read<int>(GUID + "overrideBehavior");
        overrideBehavior = (OverrideBehaviorType) overrideBehaviorInt;
        // The timing, location and transform keys exist only when a non-none override was saved,
        // matching the conditional write in SaveGameDataInternal.
        if (overrideBehavior != OverrideBehaviorType.none)
        {
            overrideActiveSearchPtEndTime = es2reader.Read<float>(GUID + "overrideActiveSearchPtEndTime");
            overrideActiveSearchPtLocation = es2reader.Read<Vector3>(GUID + "overrideActiveSearchPtLocation");
            string transformGUID = es2reader.Read<string>(GUID + "overrideActiveSearchPtTransform");
            if (!String.IsNullOrEmpty(transformGUID))
            {
                Entity transformEntity = Entity.EntityWithGUID(transformGUID);
                overrideActiveSearchPtTransform = transformEntity == null ? null : transformEntity.transform;
            }
            // A transform-based override cannot continue without its target, so it falls back to
            // none when the entity was not found.
            if (overrideBehavior == OverrideBehaviorType.dashToTransform ||
                overrideBehavior == OverrideBehaviorType.moveToTransform)
            {
                if (overrideActiveSearchPtTransform == null)
                {
                    overrideBehavior = OverrideBehaviorType.none;
                }
            }
        }

        // Holds all behaviour for three seconds after loading; Update returns early until then.
        loadingFromSaveStartHuntingTime = Time.time + 3f;
    }

    protected override void SaveGameDataInternal(ES2Writer es2writer)
    {
        base.SaveGameDataInternal(es2writer);
        // An empty string stands for no lock-on, and LoadGameDataInternal skips empty GUIDs.
        es2writer.Write(lockedOnRunner == null ? string.Empty : lockedOnRunner.GUID, GUID + "LockedOnRunner");

        es2writer.Write(frozen, GUID + "frozen");
        es2writer.Write(frozenTimeRemaining, GUID + "frozenTimeRemaining");
        es2writer.Write(netted, GUID + "netted");
        es2writer.Write(nettedTimeRemaining, GUID + "nettedTimeRemaining");
        es2writer.Write(findHunterArrow.gameObject.activeSelf, GUID + "findHunterArrowActive");

        es2writer.Write<int>((int) overrideBehavior, GUID + "overrideBehavior");
        if (overrideBehavior != OverrideBehaviorType.none)
        {
            es2writer.Write(overrideActiveSearchPtEndTime, GUID + "overrideActiveSearchPtEndTime");
            es2writer.Write(overrideActiveSearchPtLocation, GUID + "overrideActiveSearchPtLocation");
            // A transform without an Entity component has no GUID, so an empty string is written
            // and the load drops any transform-based override.
            if (overrideActiveSearchPtTransform != null)
            {
                Entity entity = overrideActiveSearchPtTransform.GetComponent<Entity>();
                if (entity != null)
                {
                    es2writer.Write(entity.GUID, GUID + "overrideActiveSearchPtTransform");
                }
                else
                {
                    es2writer.Write(string.Empty, GUID + "overrideActiveSearchPtTransform");
                }
            }
            else
            {
                es2writer.Write(string.Empty, GUID + "overrideActiveSearchPtTransform");
            }
        }
    }

    public void ActivateBehavior()
    {
        on = true;
    }

    void Update()
    {
        // Below a 0.1 time scale the whole update is skipped, timer countdowns included, so
        // freezes and nets do not run down during a pause.
        if (Time.timeScale < 0.1f)
        {
            return;
        }

        // While the delay is pending nothing runs. Once Time.time passes it, the marker returns to
        // -1 and this frame continues.
        if (loadingFromSaveStartHuntingTime != -1f)
        {
            if (Time.time > loadingFromSaveStartHuntingTime)
            {
                loadingFromSaveStartHuntingTime = -1f;
            }
            else
            {
                return;
            }
        }

        if (on && loadingFromSaveStartHuntingTime == -1f)
        {
            // A frozen hunter only counts down and keeps the ice visible, skipping the tree and
            // movement. The frame in which the timer runs out also returns, so behaviour resumes
            // on the next frame.
            if (frozen)
            {
                frozenTimeRemaining -= Time.deltaTime;
                if (frozenTimeRemaining <= 0f)
                {
                    freezeGunIce.gameObject.SetActive(false);
                    frozenTimeRemaining = 0f;
                    frozen = false;
                }
                else if (freezeGunIce != null && !freezeGunIce.activeSelf)
                {
                    freezeGunIce.SetActive(true);
                }
                return;
            }
            // Same pattern as the freeze branch, with the 120-second net timer and the net visual.
            if (netted)
            {
                nettedTimeRemaining -= Time.deltaTime;
                if (nettedTimeRemaining <= 0f)
                {
                    netGunNet.gameObject.SetActive(false);
                    nettedTimeRemaining = 0f;
                    netted = false;
                }
                else if (netGunNet != null && !netGunNet.activeSelf)
                {
                    netGunNet.SetActive(true);
                }
                return;
            }

            // The tree ticks only once the agent is on the nav mesh; a failed placement is retried
            // every frame.
            if (!wasPlacedOnNavMesh)
            {
                PlaceAgentOnNavMesh(true, 50f);
                if (!wasPlacedOnNavMesh)
                {
                    return;
                }
            }
            tree.Tick();
        }
        // Movement, head and catch logic run after the tree each frame, using whatever destination
        // and speed the tree's actions just set.
        if (on && loadingFromSaveStartHuntingTime == -1f)
        {
            SprintUpdate();
            // While the exclamation point is visible, locomotion is not updated, so the hunter
            // stays in the stop set by TickStartSupriseAnimationAction.
            if (!exclamationPoint.activeSelf)
            {
                SetupAgentLocomotion();
            }
            HeadTurnUpdate();
            // Standing still uses the faster head sweep. At run speed or above, the head is held
            // forward by restarting a turn to 0 every frame. Walking uses the slower sweep.
            if (navAgent.velocity.sqrMagnitude < 0.1f)
            {
                headDirSpeed = 0.7f;
            }
            else if (navAgent.speed >= runSpeed)
            {
                TurnHeadTo(0);
            }
            else
            {
                headDirSpeed = 0.44f;
            }

            CatchRunnersAtArmsDistance();

            if (loadingFromSaveStartHuntingTime != -1f)
            {
                return; //Dont mess up the positioning logic since CatchRunnersAtArmsDistance could have caused a state flip
            }

            animator.SetFloat(m_HeadDirectionId, headDir);

            // Escalates one step per second spent within about 0.32 m (the square root of 0.1) of
            // stuckPos. The steps are: radius 0, then no obstacle avoidance, then a 0.8-second
            // walk toward the player, then a behaviour reset that restarts the sequence.
            if (Vector3.SqrMagnitude(transform.position - stuckPos) < 0.1f)
            {
                stuckTimer += Time.deltaTime;
                if (stuckTimer > 1f)
                {
                    stuckTimer = 0;
                    lastUnstickTry++;
                    if (lastUnstickTry == 0)
                    {
                        navAgent.radius = 0;
                    }
                    if (lastUnstickTry == 1)
                    {
                        navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
                    }
                    if (lastUnstickTry == 2)
                    {
                        // The Vector3 overload targets where the player stands at this moment
                        // rather than following the player's transform.
                        CallToPosition(Stage.instance.playerAgent.transform.position, 0.8f, false);
                    }
                    if (lastUnstickTry == 3)
                    {
                        ResetBehavior(false, false);
                        lastUnstickTry = -1;
                    }
                }
            }
            else
            {
                // Once the hunter moves again, the radius and avoidance changed above are
                // restored, the escalation restarts from -1, and the new position becomes the
                // reference point.
                if (navAgent.radius <= 0)
                {
                    navAgent.radius = 0.25f;
                }
                if (navAgent.obstacleAvoidanceType != ObstacleAvoidanceType.LowQualityObstacleAvoidance)
                {
                    navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
                }
                lastUnstickTry = -1;
                stuckPos = transform.position;
            }
        }
    }

    /// <summary>
    /// Catches any player or runner within 0.725 m, independently of the tree, so contact counts
    /// even while the hunter is patrolling. A hidden agent counts only when GetPercentOpen on its
    /// hiding place is above 1, and distance is then measured from the entry transform.
    /// </summary>
    private void CatchRunnersAtArmsDistance()
    {
        foreach (Agent runnerAgent in Agent.GetAllAgents())
        {
            Transform trackingTransform = runnerAgent.transform;
            if (runnerAgent.hidingPlace != null)
            {
                if (runnerAgent.hidingPlace.GetPercentOpen() <= 1f)
                {
                    continue;
                }
                trackingTransform = runnerAgent.hidingPlace.entryTransform;
            }
            if (Vector3.Distance(trackingTransform.position, transform.position) <= 0.725f)
            {
                //caught
                if (runnerAgent.IsDead || !runnerAgent.gameObject.activeSelf)
                {
                    continue;
                }

                if (runnerAgent.agentType != Agent.AgentType.Player && runnerAgent.agentType != Agent.AgentType.Runner)
                {
                    continue;
                }
                // During smoke-bomb confusion only the player can be caught; other runners are
                // passed over until confusedEndTime.
                if (Time.time < confusedEndTime && runnerAgent.agentType != Agent.AgentType.Player)
                {
                    continue;
                }

                runnerAgent.Catch();
            }
        }
    }

    /// <summary>
    /// Picks among the active point's traversable, enabled, hunter-allowed neighbours by weighted
    /// random choice on each edge's edgeImportanceWeight. With filtering on, it also skips
    /// neighbours whose influence is at or below -0.4 or whose visit weight is under 100. Returns
    /// -1 when no neighbour qualifies.
    /// </summary>
    private int PickNextPointNormally(bool useFilteringData)
    {
        // Sized for every edge, but only the first possibleChoicesCount entries are filled.
        int[] cachedPossibleChoices = new int[activeSearchPoint.edges.Length];
        var possibleChoicesCount = 0;
        float weightSum = 0;
        for (int i = 0; i < activeSearchPoint.edges.Length; i++)
        {
            var edge = activeSearchPoint.edges[i] as GraphEdge_InfluenceMap;
            if (!CanTraverse(edge))
            {
                continue;
            }
            var possibleDestPoint = activeSearchPoint.edges[i].destination as GraphPoint_InfluenceMap;
            if (possibleDestPoint.on == false ||
                possibleDestPoint.huntersCanMoveHere == false ||
                (useFilteringData && possibleDestPoint.influence <= -0.4f))
            {
                continue;
            }
            int possibleDestPointIx = searchGraph.GetIxOfPoint(possibleDestPoint);
            if (searchPointData[possibleDestPointIx].visitWeight < 100f && useFilteringData)
            {
                continue; //dont go back to places we recently visited
            }

            // The edge's importance becomes the destination's weight for this draw; the value is
            // overwritten on every call.
            searchPointData[possibleDestPointIx].calculatedValueWeight = (activeSearchPoint.edges[i] as GraphEdge_InfluenceMap).edgeImportanceWeight;
              
            cachedPossibleChoices[possibleChoicesCount] = possibleDestPointIx;
            weightSum += searchPointData[possibleDestPointIx].calculatedValueWeight;
            possibleChoicesCount++;
        }
        if (cachedPossibleChoices.Length > 0)
        {
            //randomly chose one of the patrol points
            var nextPointVal = Random.Range(0f, weightSum);
            weightSum = 0;
            for (var i = 0; i < possibleChoicesCount; i++)
            {
                var ix = cachedPossibleChoices[i];
                weightSum += searchPointData[ix].calculatedValueWeight;
                if (nextPointVal <= weightSum)
                {
                    return ix;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Breadth-first search outward from the active point. The first acceptable point with full
    /// visit weight ends the search; otherwise the least recently visited acceptable point seen so
    /// far is kept. The result is the first step from the start toward that point, not the point
    /// itself.
    /// </summary>
    private int PickGoodPointBredthFirst()
    {
        BeginGraphSearch();
        open.Add(NewSearchLink(activeSearchPoint, null, 0));
        SearchLink possibleChoice = null;
        SearchLink start = (SearchLink) open[0];

        var startTime = Time.realtimeSinceStartup;
        // A 66 ms real-time budget bounds the cost of each call. When it runs out, the best
        // candidate found so far is used.
        while (open.Count > 0 && Time.realtimeSinceStartup - startTime < 0.066f)
        {
            // Removing from the front of open makes it a first-in, first-out queue, which is what
            // makes the search breadth-first.
            var link = (SearchLink)open[0];
            var pt = link.data;
            open.RemoveAt(0);
            if (closed.Add(link) == -1)
            {
                break;
            }
            if (CanVisit(pt) && pt.huntersCanMoveHere)
            {
                if (searchPointData[link.dataIx].visitWeight >= 100f)
                {
                    possibleChoice = link;
                    break;
                }
                else if (possibleChoice == null || searchPointData[possibleChoice.dataIx].visitWeight > searchPointData[link.dataIx].visitWeight)
                {
                    possibleChoice = link;
                }
            }
            for (int i = 0; i < pt.edges.Length; i++)
            {
                GraphPoint_InfluenceMap newPt = (GraphPoint_InfluenceMap) pt.edges[i].destination;
                // Points already queued or already expanded are skipped, so each point is expanded
                // at most once.
                if (OpenContains(newPt) || ClosedContains(newPt))
                {
                    continue;
                }
                open.Add(NewSearchLink(newPt, link, 0));
            }
        }

        if (possibleChoice == null)
        {
            return -1;
        }
        // Walks parent links back to the link whose parent is the start, which yields the
        // neighbour of the active point. If the candidate is the start itself, its parent is null
        // and the start's own index is returned.
        for (; possibleChoice.parent != start; possibleChoice = possibleChoice.parent)
        {
            if (possibleChoice.parent == null)
            {
                break;
            }
        }
        // If no candidate was found, -1 was returned above, so the caller falls back to its
        // unfiltered pick.
        return possibleChoice.dataIx;
    }

    /// <summary>
    /// Fixed results: the first choice here and Success in Tick, while Reset does nothing.
    /// </summary>
    public int SelectTopPriority(Tree sender, params int[] i)
    {
        return 0;
    }

    public BehaveResult Tick(Tree sender)
    {
        return BehaveResult.Success;
    }

    public void Reset(Tree sender)
    {
    }

    /// <summary>
    /// On the first call, sets the hunter sprinting toward a point 2 m ahead of its facing. It
    /// reports Running for 0.25 s after that, then Success.
    /// </summary>
    public BehaveResult TickRunOutOfSpawnBoxAction(Tree sender)
    {
        if (!runOutInitiated)
        {
            SetSpeed(SpeedLevel.sprint);
            navAgent.SetDestination(transform.position + (transform.forward * 2f));
            runOutOfSpawnBoxEndTime = Time.time + 0.25f;
            runOutInitiated = true;
        }

        if (Time.time < runOutOfSpawnBoxEndTime)
        {
            return BehaveResult.Running;
        }
        return BehaveResult.Success;
    }

    /// <summary>
    /// Stops motion, shows the exclamation point and opens a 2-second surprise window, then
    /// succeeds at once. TickContinueSupriseAnimationAction waits out the window, then switches to
    /// sprint and hides the icon.
    /// </summary>
    public BehaveResult TickStartSupriseAnimationAction(Tree sender)
    {
        try
        {
            navAgent.Stop();
        }
        catch
        {
        }
        locomotion.Stop();

        TurnHeadTo(0);

        exclamationPoint.SetActive(true);
        exclamationPoint.animation.Play();
        supriseEndTime = Time.time + 2f;
        return BehaveResult.Success;
    }

    public BehaveResult TickContinueSupriseAnimationAction(Tree sender)
    {
        if (Time.time < supriseEndTime)
        {
            return BehaveResult.Running;
        }
        SetSpeed(SpeedLevel.sprint);
        exclamationPoint.SetActive(false);
        return BehaveResult.Success;
    }

    /// <summary>
    /// Confusion ends at the override's end time, so HitBySmokeBomb must have set that time first.
    /// With an end time of -1, confusion ends at the next check.
    /// </summary>
    public BehaveResult TickStartConfusedAnimationAction(Tree sender)
    {
        try
        {
            navAgent.Stop();
        }
        catch
        {
        }
        locomotion.Stop();

        TurnHeadTo(0);

        exclamationPoint.SetActive(false);
        questionMark.SetActive(true);
        questionMark.animation.Play();
        confusedEndTime = overrideActiveSearchPtEndTime;
        return BehaveResult.Success;
    }

    /// <summary>
    /// While confused, each time the current path completes, the hunter walks to a random spot
    /// within 1.5 m on each axis of the smoke location, for example an offset of (0.9, 0, -1.2).
    /// When the time is up it clears the override.
    /// </summary>
    public BehaveResult TickContinueConfusedAnimationAction(Tree sender)
    {
        if (Time.time < confusedEndTime)
        {
            SetSpeed(SpeedLevel.walk);
            if (navAgent.pathStatus == NavMeshPathStatus.PathComplete)
            {
                navAgent.destination = overrideActiveSearchPtLocation + new Vector3(Random.value*3 - 1.5f, 0, Random.value*3 - 1.5f);
            }
            return BehaveResult.Running;
        }
        SetSpeed(SpeedLevel.walk);
        questionMark.SetActive(false);
        overrideBehavior = OverrideBehaviorType.none;
        return BehaveResult.Success;
    }

    /// <summary>
    /// Skips the scan during the forced-run window, on a 25 percent chance, or within 5 s of the
    /// previous scan. A skip sets scanAreaEndTime to 0 so the continue action succeeds immediately;
    /// otherwise the hunter stops for 0.7 to 1.7 seconds.
    /// </summary>
    public BehaveResult TickStartScanAreaAction(Tree sender)
    {
        if (Time.time < shouldRunForNormalPatrolTimeMax)
        {
            scanAreaEndTime = 0;
            return BehaveResult.Success;
        }

        if (Random.value < 0.25f || Time.time - lastScanAreaTime < 5f)
        {
            scanAreaEndTime = 0;
            return BehaveResult.Success;
        }
        lastScanAreaTime = Time.time;
        navAgent.speed = 0f;
        try
        {
            navAgent.Stop();
        }
        catch
        {
        }
        scanAreaEndTime = Time.time + 0.7f  + Random.value;
        return BehaveResult.Success;
    }

    /// <summary>
    /// Running until scanAreaEndTime passes; an end time of 0 makes it succeed on the first call.
    /// </summary>
    public BehaveResult TickContinueScanAreaAction(Tree sender)
    {
        if (Time.time < scanAreaEndTime)
        {
            return BehaveResult.Running;
        }
        return BehaveResult.Success;
    }

    /// <summary>
    /// Recovers the shared visit weights, then chooses the next patrol point. It tries a filtered
    /// weighted neighbour first, then the breadth-first fallback, then an unfiltered neighbour, and
    /// finally sends the nav agent there.
    /// </summary>
    public BehaveResult TickGetNextSearchPointAction(Tree sender)
    {
        if (searchGraph.points == null || searchGraph.points.Length <= 0)
        {
            return BehaveResult.Failure;
        }

        // Counts hunters that are on, active and alive, and how many of them are within 10 m; the
        // first count divides the weight recovery below.
        float totalPlayingHunters = 0f;
        int huntersTooClose = 0;

        foreach (AgentHunter otherHunter in Agent.GetAllAgents(Agent.AgentType.Hunter))
        {
            if (otherHunter.on && otherHunter.gameObject.activeSelf && !otherHunter.IsDead)
            {
                totalPlayingHunters += 1;
                float distToOtherHunter = Vector3.Distance(otherHunter.transform.position, transform.position);
                if (distToOtherHunter <= 10f)
                {
                    huntersTooClose += 1;
                }
            }
        }

        // The table is shared, so if each of N hunters picks once per round, the weights recover
        // by 6 per round in total. For example, with 3 hunters each pick adds 2, and a point reset
        // to 0 reaches the cap of 100 again after 50 picks.
        for (int i = 0; i < searchPointData.Length; i++)
        {
            searchPointData[i].visitWeight += 6f/totalPlayingHunters;
                
            if (searchPointData[i].visitWeight > 100f)
            {
                searchPointData[i].visitWeight = 100f;
            }
        }

        // With no active point, for instance after a chase or an override set the index to -1, the
        // closest graph point is used instead of a neighbour.
        if (activeSearchPoint == null)
        {
            activeSearchPtIx = searchGraph.GetIxOfPoint(influenceMapPosition);
        }
        else
        {
            var normalNextPt = PickNextPointNormally(true);
            if (normalNextPt == -1)
            {
                var breadthFirstPt = PickGoodPointBredthFirst();
                if (breadthFirstPt == -1)
                {
                    activeSearchPtIx = PickNextPointNormally(false);
                }
                else
                {
                    activeSearchPtIx = breadthFirstPt;
                }
            }
            else
            {
                activeSearchPtIx = normalNextPt;
            }
        }
        // A weight of zero marks the chosen point as just visited, so filtered picks avoid it
        // until it has recovered to 100.
        searchPointData[activeSearchPtIx].visitWeight = 0;
        navAgent.SetDestination(activeSearchPoint.transformedPosition);

        // Two or more counted hunters nearby make this hunter run, and skip area scans, for the
        // next 5 seconds.
        if (huntersTooClose >= 2)
        {
            shouldRunForNormalPatrolTimeMax = Time.time + 5f;
        }

        return BehaveResult.Success;
    }

    public BehaveResult TickContinueToNextSearchPointAction(Tree sender)
    {
        // Inside the forced-run window the hunter runs; otherwise it is raised to walk only if it
        // is slower than walking, so faster speeds set elsewhere are kept.
        if (Time.time < shouldRunForNormalPatrolTimeMax)
        {
            SetSpeed(SpeedLevel.run);
        }
        else if (navAgent.speed < walkSpeed)
        {
            SetSpeed(SpeedLevel.walk);
        }

        if (navAgent.pathPending)
        {
            // When the pending path is stale and invalid and the agent has no desired movement,
            // the agent is placed on the nav mesh again and the action fails.
            if (navAgent.isPathStale && navAgent.pathStatus == NavMeshPathStatus.PathInvalid && navAgent.desiredVelocity == Vector3.zero)
            {
                PlaceAgentOnNavMesh(false, 50f);
                return BehaveResult.Failure;
            }
            else
            {
                return BehaveResult.Running;
            }
        }

        Vector3 nextPosition = activeSearchPoint.transformedPosition;
        Vector2 nextPosition2D = new Vector2(nextPosition.x, nextPosition.z);
        Vector2 currentPosition2D = new Vector2(transform.position.x, transform.position.z);
        // Arrival is measured within 4 m horizontally, ignoring height. An incomplete path or no
        // path also ends the leg as if the hunter had arrived, so an unreachable point is not
        // retried.
        if (Vector2.Distance(nextPosition2D, currentPosition2D) < 4f || 
            navAgent.pathStatus != NavMeshPathStatus.PathComplete ||
            !navAgent.hasPath)
        {
            searchPointData[activeSearchPtIx].visitCount += 1;
            return BehaveResult.Success;
        }
        else
        {
            // Sets the destination again only when it has changed, which avoids a new path request
            // on every tick.
            if (navAgent.destination != nextPosition)
            {
                navAgent.SetDestination(nextPosition);
            }
        }
        return BehaveResult.Running;
    }

    /// <summary>
    /// Stops current motion and heads for the override target, preferring the transform's live
    /// position when a transform is set.
    /// </summary>
    public BehaveResult TickStartGoingToHighPriorityLocationAction(Tree sender)
    {
        try
        {
            navAgent.Stop();
        }
        catch
        {
        }
        locomotion.Stop();

        TurnHeadTo(0);

        Vector3 nextPosition = overrideActiveSearchPtTransform == null ? overrideActiveSearchPtLocation : overrideActiveSearchPtTransform.position;
        if (navAgent.destination != nextPosition)
        {
            navAgent.SetDestination(nextPosition);
        }

        return BehaveResult.Success;
    }

    public BehaveResult TickContinueToHighPriorityLocationAction(Tree sender)
    {
        if (navAgent.pathPending)
        {
            if (navAgent.isPathStale && navAgent.pathStatus == NavMeshPathStatus.PathInvalid && navAgent.desiredVelocity == Vector3.zero)
            {
                PlaceAgentOnNavMesh(false, 50f);
                return BehaveResult.Failure;
            }
            else
            {
                return BehaveResult.Running;
            }
        }
        else if (navAgent.pathStatus == NavMeshPathStatus.PathInvalid)
        {
            // A failed path abandons the override so normal behaviour can resume.
            overrideBehavior = OverrideBehaviorType.none;
            return BehaveResult.Failure;
        }

        // Only a positive end time acts as a timeout; -1 means the override lasts until arrival or
        // failure.
        if (overrideActiveSearchPtEndTime > 0f && Time.time >= overrideActiveSearchPtEndTime)
        {
            overrideBehavior = OverrideBehaviorType.none;
            return BehaveResult.Success;
        }
        // Dash overrides sprint, while move overrides keep the current speed.
        if (overrideBehavior == OverrideBehaviorType.dashToPoint ||
            overrideBehavior == OverrideBehaviorType.dashToTransform)
        {
            SetSpeed(SpeedLevel.sprint);
        }

        Vector3 nextPosition = overrideActiveSearchPtTransform == null ? overrideActiveSearchPtLocation : overrideActiveSearchPtTransform.position;
        Vector2 nextPosition2D = new Vector2(nextPosition.x, nextPosition.z);
        Vector2 currentPosition2D = new Vector2(transform.position.x, transform.position.z);
        // Arrival is within stoppingDistance plus 1 m horizontally. The target is re-read every
        // tick, so a moving transform target is followed.
        if (Vector2.Distance(nextPosition2D, currentPosition2D) < navAgent.stoppingDistance + 1f)
        {
            SetSpeed(SpeedLevel.walk);
            overrideBehavior = OverrideBehaviorType.none;
            return BehaveResult.Success;
        }
        else
        {
            if (navAgent.destination != nextPosition)
            {
                navAgent.SetDestination(nextPosition);
            }
            return BehaveResult.Running;
        }
    }

    /// <summary>
    /// Follows sounds. Each new detection refreshes a 10-second timeout and retargets the sound's
    /// current position at walking speed. When nothing is heard, the hunter continues to the last
    /// heard position and succeeds within stoppingDistance plus 1 m. It fails on an invalid path or
    /// once the timeout has passed.
    /// </summary>
    public BehaveResult TickContinueToClosestSoundAction(Tree sender)
    {
        if (navAgent.pathPending)
        {
            if (navAgent.isPathStale && navAgent.pathStatus == NavMeshPathStatus.PathInvalid && navAgent.desiredVelocity == Vector3.zero)
            {
                PlaceAgentOnNavMesh(false, 50f);
                return BehaveResult.Failure;
            }
            else
            {
                return BehaveResult.Running;
            }
        }
        else if (navAgent.pathStatus == NavMeshPathStatus.PathInvalid || Time.time > audioChaseTimeout)
        {
            return BehaveResult.Failure;
        }

        var agent = DetectClosestAudibleTarget();
        if (agent != null)
        {
            // Counts consecutive detections of the same agent; hearing a different agent restarts
            // the count at 0.
            if (agent == audioSourceLast)
            {
                audioSourceHeardTimes++;
            }
            else
            {
                audioSourceHeardTimes = 0;
            }
            audioSourceLast = agent;
            audioChaseTimeout = Time.time + 10f;

            SetSpeed(SpeedLevel.walk);

            lockedOnAudioSource = agent.transform.position;
            if (navAgent.destination != lockedOnAudioSource)
            {
                navAgent.SetDestination(lockedOnAudioSource);
            }
            return BehaveResult.Running;
        }

        // After more than 10 consecutive detections of one agent, the final approach to its last
        // heard position is made at a sprint.
        if (audioSourceHeardTimes > 10)
        {
            SetSpeed(SpeedLevel.sprint);
        }

        Vector2 nextPosition2D = new Vector2(lockedOnAudioSource.x, lockedOnAudioSource.z);
        Vector2 currentPosition2D = new Vector2(transform.position.x, transform.position.z);

        if (Vector2.Distance(nextPosition2D, currentPosition2D) < navAgent.stoppingDistance + 1f)
        {
            SetSpeed(SpeedLevel.walk);
            return BehaveResult.Success;
        }
        return BehaveResult.Running;
    }
    
    /// <summary>
    /// A newly seen runner replaces the lock and clears the patrol point. When no runner is
    /// visible, lockedOnRunner must already be non-null, because it is read directly below.
    /// </summary>
    public BehaveResult TickChaseRunnersAction(Tree sender)
    {
        Agent detectedRunner = DetectClosestVisibleTarget();
        if (detectedRunner != null)
        {
            activeSearchPtIx = -1;
            lockedOnRunner = detectedRunner;
            lockLosing = false;
        }
        if (lockedOnRunner.IsDead)
        {
            if (overrideBehavior == OverrideBehaviorType.forceCatchPlayer)
            {
                overrideBehavior = OverrideBehaviorType.none;
            }
            SetSpeed(SpeedLevel.walk);
            lockedOnRunner = null;
            return BehaveResult.Success;
        }

        // If the runner shuts itself into a hiding place, the lock is dropped and the hunter
        // confuses itself for one second at its own position.
        if (lockedOnRunner.hidingPlace != null && lockedOnRunner.hidingPlace.GetPercentOpen() <= 1f)
        {
            if (overrideBehavior == OverrideBehaviorType.forceCatchPlayer)
            {
                overrideBehavior = OverrideBehaviorType.none;
            }
            lockedOnRunner = null;
            HitBySmokeBomb(transform.position, 1f);
            return BehaveResult.Failure;
        }

        // Uses the same 0.725 m reach as CatchRunnersAtArmsDistance, measured to the tracked
        // transform.
        if (Vector3.Distance(transform.position, lockedOnRunnerTransform.position) <= 0.725f)
        {
            if (overrideBehavior == OverrideBehaviorType.forceCatchPlayer)
            {
                overrideBehavior = OverrideBehaviorType.none;
            }
            SetSpeed(SpeedLevel.walk);
            lockedOnRunner.Catch();
            lockedOnRunner = null;
            return BehaveResult.Success;
        }

        if (navAgent.pathPending)
        {
            if (navAgent.isPathStale && navAgent.pathStatus == NavMeshPathStatus.PathInvalid && navAgent.desiredVelocity == Vector3.zero)
            {
                PlaceAgentOnNavMesh(false, 50f);
                return BehaveResult.Failure;
            }
        }
        NavMeshHit hit;
        // NavMeshAgent.Raycast returns true when the nav mesh between here and the target is
        // blocked. A false result means a clear line, so the hunter sprints straight at the target
        // and resets the lock-loss state.
        if (!navAgent.Raycast(lockedOnRunnerTransform.position, out hit))
        {
            SetSpeed(SpeedLevel.sprint);
            navAgent.SetDestination(lockedOnRunnerTransform.position);
            lockLosing = false;
            lockLosingTookLastKnownInfo = false;
        }
        else
        {
            // When sight is first lost, the hunter keeps heading to the runner's current position.
            // One second later it takes the runner's position and rotation once and heads there
            // instead.
            if (!lockLosing)
            {
                lockLosing = true;
                lockLosingStartTime = Time.time;
                lockLosingTookLastKnownInfo = false;
                navAgent.SetDestination(lockedOnRunnerTransform.position);
            }
            else if (Time.time >= lockLosingStartTime + 1f && !lockLosingTookLastKnownInfo)
            {
                //take last known infor
                lockLosingLastKnownLocation = lockedOnRunnerTransform.position;
                lockLosingLastKnownRotation = lockedOnRunnerTransform.rotation.eulerAngles;
                lockLosingTookLastKnownInfo = true;
            }
            if (lockLosingTookLastKnownInfo)
            {
                navAgent.SetDestination(lockLosingLastKnownLocation);
                Vector2 currentPoint2D = new Vector2(transform.position.x, transform.position.z);
                Vector2 lockedLossPoint2D = new Vector2(lockLosingLastKnownLocation.x, lockLosingLastKnownLocation.z);
                // Within 0.25 m of the last known point, the hunter adopts the runner's last
                // facing, drops the lock, and succeeds at run speed.
                if (Vector3.Distance(currentPoint2D, lockedLossPoint2D) < 0.25f)
                {
                    transform.rotation = Quaternion.Euler(lockLosingLastKnownRotation);
                    lockedOnRunner = null;
                    SetSpeed(SpeedLevel.run);
                    return BehaveResult.Success;
                }
            }
        }
        return BehaveResult.Running;
    }

    /// <summary>
    /// Running while there is no target. It fails as soon as a lock exists or a visible target is
    /// found, and in the second case it also stores that target as the lock.
    /// </summary>
    public BehaveResult TickNoLockOnOrVisibleTargetsDecorator(Tree sender)
    {
        if (lockedOnRunner != null)
        {
            return BehaveResult.Failure;
        }
        lockedOnRunner = DetectClosestVisibleTarget();
        if (lockedOnRunner != null)
        {
            return BehaveResult.Failure;
        }
        return BehaveResult.Running;
    }

    /// <summary>
    /// Running only while no override is active.
    /// </summary>
    public BehaveResult TickNoHighPriorityDestinationDecorator(Tree sender)
    {
        if (overrideBehavior != OverrideBehaviorType.none)
        {
            return BehaveResult.Failure;
        }
        else
        {
            return BehaveResult.Running;
        }
    }

    /// <summary>
    /// Fails only during a smoke-bomb override; other overrides leave it running.
    /// </summary>
    public BehaveResult TickIsNotConfusedDecorator(Tree sender)
    {
        if (overrideBehavior == OverrideBehaviorType.smokeBomb)
        {
            return BehaveResult.Failure;
        }

        return BehaveResult.Running;
    }

    /// <summary>
    /// When something is heard, stores its position, sets a 2-second chase timeout, resets the
    /// repeat counter, sets the destination and fails. Otherwise it returns Running.
    /// </summary>
    public BehaveResult TickNoAudibleRunnersDecorator(Tree sender)
    {
        Agent audibleRunner = DetectClosestAudibleTarget();
        if (audibleRunner == null)
        {
            return BehaveResult.Running;
        }
        lockedOnAudioSource = audibleRunner.transform.position;
        audioChaseTimeout = Time.time + 2f;
        audioSourceLast = audibleRunner;
        audioSourceHeardTimes = 0;
        navAgent.SetDestination(audibleRunner.transform.position);
        return BehaveResult.Failure;
    }

    /// <summary>
    /// Considers only living, active players and runners that are moving (squared speed of at least
    /// 0.1) and not in a hiding place with GetPercentOpen at or below 1. When several qualify, the
    /// last one in GetAllAgents order is returned.
    /// </summary>
    private Agent DetectClosestAudibleTarget()
    {
        if (overrideBehavior == OverrideBehaviorType.forceCatchPlayer)
        {
            return Stage.instance.playerAgent;
        }
        Agent detectedRunner = null;
        float closestRunnerDist = 9999f;

        foreach (var runnerAgent in Agent.GetAllAgents())
        {
            if (runnerAgent.IsDead || !(runnerAgent.gameObject.activeSelf))
            {
                continue;
            }
            if (runnerAgent.agentType != Agent.AgentType.Player && runnerAgent.agentType != Agent.AgentType.Runner)
            {
                continue;
            }
            if (runnerAgent.hidingPlace != null && runnerAgent.hidingPlace.GetPercentOpen() <= 1f)
            {
                continue;
            }
            float dist = Vector3.Distance(runnerAgent.transform.position, transform.position);
            
            if (dist < viewFrustumCamera.farClipPlane)
            {
                if (runnerAgent.GetVelocitySqrMagnitude() < 0.1f)
                {
                    continue;
                }
                // The hearing radius is remapped from stealth: stealth 0 maps to the camera's far
                // clip distance and 40 maps to 1.5 m, so stealthier agents have to be closer to be
                // heard.
                var isSignificantSound = dist < runnerAgent.GetStealth().Remap(0, 40f, viewFrustumCamera.farClipPlane, 1.5f);
                if ( isSignificantSound)
                {
                    detectedRunner = runnerAgent;
                    closestRunnerDist = dist;
                }
            }
        }
        return detectedRunner;
    }

    /// <summary>
    /// Returns the nearest living player or runner that is within the view camera's far clip
    /// distance, inside its frustum, and not blocked on the nav mesh. The frustum test is skipped
    /// within 2 m, so a target right beside the hunter is seen even behind it.
    /// </summary>
    private Agent DetectClosestVisibleTarget()
    {
        if (overrideBehavior == OverrideBehaviorType.forceCatchPlayer)
        {
            return Stage.instance.playerAgent;
        }
        Agent detectedRunner = null;
        float closestRunnerDist = 9999f;

        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(viewFrustumCamera);
        foreach (Agent runnerAgent in Agent.GetAllAgents())
        {
            if (runnerAgent.IsDead || !runnerAgent.gameObject.activeSelf)
            {
                continue;
            }
            if (runnerAgent.agentType != Agent.AgentType.Player && runnerAgent.agentType != Agent.AgentType.Runner)
            {
                continue;
            }
            Transform trackingTransform = runnerAgent.transform;
            if (runnerAgent.hidingPlace != null)
            {
                if (runnerAgent.hidingPlace.GetPercentOpen() <= 1f)
                {
                    continue;
                }
                trackingTransform = runnerAgent.hidingPlace.entryTransform;
            }
            float dist = Vector3.Distance(trackingTransform.position, transform.position);
            if (dist < viewFrustumCamera.farClipPlane && dist < closestRunnerDist)
            {
                if (dist > 2f)
                {
                    // Tests a 0.5 by 1 by 0.5 m box around the target against the frustum planes,
                    // so a target that is only partly in view still counts.
                    if (!GeometryUtility.TestPlanesAABB(planes, new Bounds(trackingTransform.position, new Vector3(0.5f, 1f, 0.5f))))
                    {
                        continue;
                    }
                }

                NavMeshHit hit;
                if (navAgent.Raycast(trackingTransform.position, out hit))
                {
                    continue;
                }
                detectedRunner = runnerAgent;
                closestRunnerDist = dist;
            }
        }
        return detectedRunner;
    }

    /// <summary>
    /// A second smoke bomb while already confused is ignored, so it neither extends nor restarts
    /// the timer. A negative maxTime stores -1, meaning no timeout.
    /// </summary>
    public void HitBySmokeBomb(Vector3 bombPos, float maxTime)
    {
        if (overrideBehavior == OverrideBehaviorType.smokeBomb)
        {
            return;
        }
        activeSearchPtIx = -1;
        overrideActiveSearchPtEndTime = maxTime < 0 ? -1 : Time.time + maxTime;
        overrideBehavior = OverrideBehaviorType.smokeBomb;
        overrideActiveSearchPtLocation = bombPos;
        overrideActiveSearchPtTransform = null;
    }
    /// <summary>
    /// Uses the dashToPoint override, so the hunter sprints to the firecracker's position.
    /// </summary>
    public void FireCrackerEffect(Vector3 firecrackerPosition, float maxTime = -1)
    {
        activeSearchPtIx = -1;
        overrideActiveSearchPtEndTime = maxTime < 0 ? -1 : Time.time + maxTime;
        overrideBehavior = OverrideBehaviorType.dashToPoint;
        overrideActiveSearchPtLocation = firecrackerPosition;
        overrideActiveSearchPtTransform = null;
    }
    /// <summary>
    /// The parameter named transform hides the component's own transform inside this method, so the
    /// stored target is the caller's transform.
    /// </summary>
    public void CallToPosition(Transform transform, float maxTime = -1, bool shouldDash = true)
    {
        activeSearchPtIx = -1;
        overrideActiveSearchPtEndTime = maxTime < 0 ? -1 : Time.time + maxTime;
        overrideBehavior = shouldDash ? OverrideBehaviorType.dashToTransform : OverrideBehaviorType.moveToTransform;
        overrideActiveSearchPtLocation = Vector3.zero;
        overrideActiveSearchPtTransform = transform;
    }
    /// <summary>
    /// A point target with no transform; shouldDash chooses between sprinting and keeping the
    /// current speed.
    /// </summary>
    public void CallToPosition(Vector3 pos, float maxTime = -1, bool shouldDash = true)
    {
        activeSearchPtIx = -1;
        overrideActiveSearchPtEndTime = maxTime < 0 ? -1 : Time.time + maxTime;
        overrideBehavior = shouldDash ? OverrideBehaviorType.dashToPoint : OverrideBehaviorType.moveToPoint;
        overrideActiveSearchPtLocation = pos;
        overrideActiveSearchPtTransform = null;
    }

    /// <summary>
    /// Locks onto the player with no timeout, and while this override is set both detection methods
    /// return the player directly. TickChaseRunnersAction clears it on a catch, when the player is
    /// dead, or when the player is shut inside a hiding place.
    /// </summary>
    public void ForceCatchPlayer()
    {
        OnEnergyDrink(60f);
        lockedOnRunner = Stage.instance.playerAgent;
        activeSearchPtIx = -1;
        overrideActiveSearchPtEndTime = -1f;
        overrideBehavior = OverrideBehaviorType.forceCatchPlayer;
        overrideActiveSearchPtLocation = Vector3.zero;
        overrideActiveSearchPtTransform = Stage.instance.playerAgent.transform;
    }

    /// <summary>
    /// Values are saved as integers, so the member order is part of the save format.
    /// </summary>
    private enum OverrideBehaviorType
    {
        none = 0,
        moveToPoint,
        moveToTransform,
        dashToPoint,
        dashToTransform,
        smokeBomb,
        fireCracker,
        forceCatchPlayer
    }

    /// <summary>
    /// Held in an array, so writing searchPointData[i].field updates the stored element in place;
    /// copying an element into a local variable and changing that copy would not.
    /// </summary>
    private struct SearchPointDataSet
    {
        public int visitCount;
        public float visitWeight;
        public float calculatedValueWeight;
    }
}
