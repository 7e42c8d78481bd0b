/*
 * Runs a fixed behaviour tree for one hunter agent. Tick enters the root at Tick0, and the
 * numbered private TickN/ResetN pairs form a hierarchy of sequences, decorators and leaf actions,
 * each leaf or decorator calling sender.TickAgent with an id. TickAgent and ResetAgent map those
 * ids to delegate forwards installed through SetInitForward, SetTickForward, SetResetForward or
 * ReflectForwards, and fall back to the sender's ActiveAgent when no forward is set. Progress
 * across frames lives in the idx, init and rst fields, so a node that returned Running resumes at
 * the same child on the next Tick, and the ResetN methods walk down the tree to restore that
 * state. A Reset that arrives while a tick is in progress is deferred until Tick finishes, and
 * every node checks Debugging for a breakpoint before doing any work.
 */
using Behave.Runtime;
using Behave.Debugger;
using System;

/// <summary>
/// Overrides the dispatch members of Tree (TickAgent, ResetAgent and the three Set*Forward
/// methods), which the nodes below reach through sender rather than this, so a sender tree's
/// forwards are the ones used.
/// </summary>
public class BTHunterT1 : Tree
{
  /// <summary>
  /// Set true once the constructor has registered with Debugging; SetActiveComponent sends debugger
  /// updates only when it is true.
  /// </summary>
  private bool m_DidRegisterDebug;
  /// <summary>
  /// Backing store for Plugged. A node honours a breakpoint only while the sender's Plugged is true
  /// and clears it when it pauses, so no further breakpoint pauses anything until Plugged is set
  /// back to true.
  /// </summary>
  private bool m_Plugged;
  /// <summary>
  /// Init, tick and reset forwards for action id 9; each following triple has the same layout for
  /// its own id, as the Set*Forward switches show. In TickAgent a null init forward is skipped and
  /// a null tick forward falls back to sender.ActiveAgent.Tick; in ResetAgent a null reset forward
  /// falls back to sender.ActiveAgent.Reset.
  /// </summary>
  private TickForward AIFChaseRunners;
  private TickForward ATFChaseRunners;
  private ResetForward ARFChaseRunners;
  private TickForward AIFContinueConfusedAnimation;
  private TickForward ATFContinueConfusedAnimation;
  private ResetForward ARFContinueConfusedAnimation;
  private TickForward AIFContinueScanArea;
  private TickForward ATFContinueScanArea;
  private ResetForward ARFContinueScanArea;
  private TickForward AIFContinueSupriseAnimation;
  private TickForward ATFContinueSupriseAnimation;
  private ResetForward ARFContinueSupriseAnimation;
  private TickForward AIFContinueToClosestSound;
  private TickForward ATFContinueToClosestSound;
  private ResetForward ARFContinueToClosestSound;
  private TickForward AIFContinueToHighPriorityLocation;
  private TickForward ATFContinueToHighPriorityLocation;
  private ResetForward ARFContinueToHighPriorityLocation;
  private TickForward AIFContinueToNextSearchPoint;
  private TickForward ATFContinueToNextSearchPoint;
  private ResetForward ARFContinueToNextSearchPoint;
  private TickForward AIFGetNextSearchPoint;
  private TickForward ATFGetNextSearchPoint;
  private ResetForward ARFGetNextSearchPoint;
  private TickForward AIFRunOutOfSpawnBox;
  private TickForward ATFRunOutOfSpawnBox;
  private ResetForward ARFRunOutOfSpawnBox;
  private TickForward AIFStartConfusedAnimation;
  private TickForward ATFStartConfusedAnimation;
  private ResetForward ARFStartConfusedAnimation;
  private TickForward AIFStartGoingToHighPriorityLocation;
  private TickForward ATFStartGoingToHighPriorityLocation;
  private ResetForward ARFStartGoingToHighPriorityLocation;
  private TickForward AIFStartScanArea;
  private TickForward ATFStartScanArea;
  private ResetForward ARFStartScanArea;
  private TickForward AIFStartSupriseAnimation;
  private TickForward ATFStartSupriseAnimation;
  private ResetForward ARFStartSupriseAnimation;
  /// <summary>
  /// The D-prefixed triples serve ids 27, 29, 30 and 31, which the decorator nodes Tick2, Tick4,
  /// Tick6 and Tick8 dispatch; they are looked up and called exactly like the action forwards
  /// above.
  /// </summary>
  private TickForward DIFIsNotConfused;
  private TickForward DTFIsNotConfused;
  private ResetForward DRFIsNotConfused;
  private TickForward DIFNoAudibleRunners;
  private TickForward DTFNoAudibleRunners;
  private ResetForward DRFNoAudibleRunners;
  private TickForward DIFNoHighPriorityDestination;
  private TickForward DTFNoHighPriorityDestination;
  private ResetForward DRFNoHighPriorityDestination;
  private TickForward DIFNoLockOnOrVisibleTargets;
  private TickForward DTFNoLockOnOrVisibleTargets;
  private ResetForward DRFNoLockOnOrVisibleTargets;

  /// <summary>
  /// Per-node frame state: idxN is the child a sequence node resumes at; initN is the init flag
  /// passed on the node's next TickAgent call; rstN records that the node has run since its last
  /// reset, so ResetN can skip subtrees that were never entered.
  /// </summary>
  private int idx0;
  private bool rst0 = false;
  /// <summary>
  /// init flags start true, so the first TickAgent call for each leaf or decorator runs its init
  /// forward before its tick forward.
  /// </summary>
  private bool init1 = true;
  private bool rst1 = false;
  private bool init2 = true;
  private bool rst2 = false;
  private int idx3;
  private bool rst3 = false;
  private bool init4 = true;
  private bool rst4 = false;
  private int idx5;
  private bool rst5 = false;
  private bool init6 = true;
  private bool rst6 = false;
  private int idx7;
  private bool rst7 = false;
  private bool init8 = true;
  private bool rst8 = false;
  private int idx9;
  private bool rst9 = false;
  private bool init10 = true;
  private bool rst10 = false;
  private bool init11 = true;
  private bool rst11 = false;
  private bool init12 = true;
  private bool rst12 = false;
  private bool init13 = true;
  private bool rst13 = false;
  private bool init14 = true;
  private bool rst14 = false;
  private bool init15 = true;
  private bool rst15 = false;
  private bool init16 = true;
  private bool rst16 = false;
  private int idx17;
  private bool rst17 = false;
  private bool init18 = true;
  private bool rst18 = false;
  private bool init19 = true;
  private bool rst19 = false;
  private bool init20 = true;
  private bool rst20 = false;
  private bool init21 = true;
  private bool rst21 = false;
  private bool init22 = true;
  private bool rst22 = false;

  /// <summary>
  /// Sets the base bookkeeping to the same values Reset restores, registers with the debugger,
  /// calls Init, and binds forwards from the agent by reflection only when reflectAgent is true.
  /// </summary>
  internal BTHunterT1(IAgent agent, ICollection collection, bool reflectAgent)
    : base()
  {
    m_Plugged = true;
    Core.Init();
    ActiveCollection = collection;
    ActiveContext = 6;
    // These starting values are the same ones Reset writes back after a full reset; 24 and 32 are
    // not ids that TickAgent handles.
    ActiveID = LastTicked = LastTickedAction = 24;
    LastTickedDecorator = 32;
    ActiveComponent = -1;
    TickActive = TickInit = false;
    // m_DidRegisterDebug is set only after this call, so SetActiveComponent never sends
    // Debugging.Update for a tree that was not registered.
    Debugging.Register((Tree) this, agent);
    m_DidRegisterDebug = true;
    this.Init(agent);
    // With reflectAgent false, forwards must be installed through the Set*Forward methods or
    // ReflectForwards; until then every id falls back to the agent's own Tick and Reset.
    if (!reflectAgent)
      return;
    this.ReflectForwards((object) agent);
  }

  /// <summary>
  /// Convenience overload that always reflects forwards from the agent.
  /// </summary>
  internal BTHunterT1(IAgent agent, ICollection collection)
    : this(agent, collection, true)
  {
  }

  /// <summary>
  /// The debug override in TickAgent casts action ids to this enum to get the name it looks up.
  /// </summary>
  public override System.Type LibraryActions
  {
    get
    {
      return typeof (BLHunter.ActionType);
    }
  }

  /// <summary>
  /// Fixed tree name; ToString returns the same string.
  /// </summary>
  public override string Name
  {
    get
    {
      return "HuntingSet/HuntRunner_new";
    }
  }

  public override string ToString()
  {
    return this.Name;
  }

  /// <summary>
  /// Unregisters from the debugger when the tree is collected, pairing the Register call in the
  /// constructor.
  /// </summary>
  ~BTHunterT1()
  {
    Debugging.Unregister((Tree) this);
  }

  /// <summary>
  /// The serialized tree data is produced by BLHunter from this instance, not built here.
  /// </summary>
  public override byte[] AssetData
  {
    get
    {
      return BLHunter.TreeAssetData(1, (Tree) this);
    }
  }

  public override bool Plugged
  {
    get
    {
      return this.m_Plugged;
    }
    set
    {
      this.m_Plugged = value;
    }
  }

  /// <summary>
  /// Called on entry to every node so the tree records which node is executing. It clears
  /// ActiveReferenceTree each time and notifies the debugger only if registration happened.
  /// </summary>
  private void SetActiveComponent(int id)
  {
    this.ActiveComponent = id;
    this.ActiveReferenceTree = (Tree) null;
    if (!this.m_DidRegisterDebug)
      return;
    Debugging.Update((Tree) this);
  }

  /// <summary>
  /// Per-frame entry point. Agent and data are bound only for the duration of the root call and
  /// cleared afterwards, so no reference to them outlasts the tick. TickActive brackets the call,
  /// so a Reset made from inside an action is only recorded and is carried out here after the root
  /// returns; the root's result is still returned unchanged.
  /// </summary>
  public override BehaveResult Tick(IAgent agent, Tree sender, object data)
  {
    this.TickActive = true;
    this.ActiveAgent = agent;
    this.ActiveData = data;
    // Stamp of the tick start, read from Resources.Time before any node runs.
    this.LastTickTime = Resources.Time;
    BehaveResult behaveResult = this.Tick0(sender);
    this.ActiveData = (object) null;
    this.ActiveAgent = (IAgent) null;
    this.TickActive = false;
    // Runs the deferred reset. TickActive is already false at this point, so Reset takes its real
    // branch instead of deferring again.
    if (this.ResetRequest)
      this.Reset(agent, sender, data);
    return behaveResult;
  }

  /// <summary>
  /// Resets the whole tree through Reset0 and restores the bookkeeping values the constructor set.
  /// When called during a tick it only raises ResetRequest, so the idx and init fields are not
  /// cleared under a traversal that is still using them; Tick performs the reset once the root call
  /// ends.
  /// </summary>
  public override void Reset(IAgent agent, Tree sender, object data)
  {
    if (this.TickActive)
    {
      this.ResetRequest = true;
    }
    else
    {
      // The request is cleared first, so a reset carried out on Tick's behalf does not repeat on
      // the next tick.
      this.ResetRequest = false;
      this.ActiveAgent = agent;
      this.ActiveData = data;
      this.Reset0(sender);
      this.ActiveData = (object) null;
      this.ActiveAgent = (IAgent) null;
      // Same values the constructor assigns, so a reset tree reports the same bookkeeping as a
      // fresh one.
      this.LastTickedAction = 24;
      this.LastTickedDecorator = 32;
      this.ActiveContext = 6;
    }
  }

  /// <summary>
  /// Dispatches one leaf or decorator id. When init is true the init forward runs first, and a
  /// Failure from it ends the call without ticking; otherwise the tick forward, or the sender's
  /// ActiveAgent when none is set, produces the result. Example: id 17 with init true and no init
  /// forward keeps behaveResult at Success, so it goes straight to ATFGetNextSearchPoint or to
  /// sender.ActiveAgent.Tick.
  /// </summary>
  public override BehaveResult TickAgent(int id, bool init, Tree sender, string stringParameter, float floatParameter)
  {
    // Starting at Success is what lets a missing init forward pass through to the tick step.
    BehaveResult behaveResult = BehaveResult.Success;
    this.ActiveID = id;
    this.TickInit = init;
    this.ActiveStringParameter = stringParameter;
    this.ActiveFloatParameter = floatParameter;
    // Ids without a case, including the gaps in the numbering, log an error and return Failure.
    switch (id)
    {
      case 9:
        if (init)
        {
          if (this.AIFChaseRunners != null)
            behaveResult = this.AIFChaseRunners(sender);
          // An init forward that fails skips the tick forward, and the Failure becomes the call's
          // result.
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        // The tick forward replaces the agent's own Tick; the two are never both called for one
        // id.
        behaveResult = this.ATFChaseRunners == null ? sender.ActiveAgent.Tick(sender) : this.ATFChaseRunners(sender);
        break;
      case 10:
        if (init)
        {
          if (this.AIFContinueConfusedAnimation != null)
            behaveResult = this.AIFContinueConfusedAnimation(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.ATFContinueConfusedAnimation == null ? sender.ActiveAgent.Tick(sender) : this.ATFContinueConfusedAnimation(sender);
        break;
      case 12:
        if (init)
        {
          if (this.AIFContinueScanArea != null)
            behaveResult = this.AIFContinueScanArea(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.ATFContinueScanArea == null ? sender.ActiveAgent.Tick(sender) : this.ATFContinueScanArea(sender);
        break;
      case 13:
        if (init)
        {
          if (this.AIFContinueSupriseAnimation != null)
            behaveResult = this.AIFContinueSupriseAnimation(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.ATFContinueSupriseAnimation == null ? sender.ActiveAgent.Tick(sender) : this.ATFContinueSupriseAnimation(sender);
        break;
      case 14:
        if (init)
        {
          if (this.AIFContinueToClosestSound != null)
            behaveResult = this.AIFContinueToClosestSound(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.ATFContinueToClosestSound == null ? sender.ActiveAgent.Tick(sender) : this.ATFContinueToClosestSound(sender);
        break;
      case 15:
        if (init)
        {
          if (this.AIFContinueToHighPriorityLocation != null)
            behaveResult = this.AIFContinueToHighPriorityLocation(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.ATFContinueToHighPriorityLocation == null ? sender.ActiveAgent.Tick(sender) : this.ATFContinueToHighPriorityLocation(sender);
        break;
      case 16:
        if (init)
        {
          if (this.AIFContinueToNextSearchPoint != null)
            behaveResult = this.AIFContinueToNextSearchPoint(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.ATFContinueToNextSearchPoint == null ? sender.ActiveAgent.Tick(sender) : this.ATFContinueToNextSearchPoint(sender);
        break;
      case 17:
        if (init)
        {
          if (this.AIFGetNextSearchPoint != null)
            behaveResult = this.AIFGetNextSearchPoint(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.ATFGetNextSearchPoint == null ? sender.ActiveAgent.Tick(sender) : this.ATFGetNextSearchPoint(sender);
        break;
      case 18:
        if (init)
        {
          if (this.AIFRunOutOfSpawnBox != null)
            behaveResult = this.AIFRunOutOfSpawnBox(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.ATFRunOutOfSpawnBox == null ? sender.ActiveAgent.Tick(sender) : this.ATFRunOutOfSpawnBox(sender);
        break;
      case 19:
        if (init)
        {
          if (this.AIFStartConfusedAnimation != null)
            behaveResult = this.AIFStartConfusedAnimation(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.ATFStartConfusedAnimation == null ? sender.ActiveAgent.Tick(sender) : this.ATFStartConfusedAnimation(sender);
        break;
      case 20:
        if (init)
        {
          if (this.AIFStartGoingToHighPriorityLocation != null)
            behaveResult = this.AIFStartGoingToHighPriorityLocation(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.ATFStartGoingToHighPriorityLocation == null ? sender.ActiveAgent.Tick(sender) : this.ATFStartGoingToHighPriorityLocation(sender);
        break;
      case 22:
        if (init)
        {
          if (this.AIFStartScanArea != null)
            behaveResult = this.AIFStartScanArea(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.ATFStartScanArea == null ? sender.ActiveAgent.Tick(sender) : this.ATFStartScanArea(sender);
        break;
      case 23:
        if (init)
        {
          if (this.AIFStartSupriseAnimation != null)
            behaveResult = this.AIFStartSupriseAnimation(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.ATFStartSupriseAnimation == null ? sender.ActiveAgent.Tick(sender) : this.ATFStartSupriseAnimation(sender);
        break;
      // Decorator ids use the same init-then-tick pattern as the action ids above.
      case 27:
        if (init)
        {
          if (this.DIFIsNotConfused != null)
            behaveResult = this.DIFIsNotConfused(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.DTFIsNotConfused == null ? sender.ActiveAgent.Tick(sender) : this.DTFIsNotConfused(sender);
        break;
      case 29:
        if (init)
        {
          if (this.DIFNoAudibleRunners != null)
            behaveResult = this.DIFNoAudibleRunners(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.DTFNoAudibleRunners == null ? sender.ActiveAgent.Tick(sender) : this.DTFNoAudibleRunners(sender);
        break;
      case 30:
        if (init)
        {
          if (this.DIFNoHighPriorityDestination != null)
            behaveResult = this.DIFNoHighPriorityDestination(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.DTFNoHighPriorityDestination == null ? sender.ActiveAgent.Tick(sender) : this.DTFNoHighPriorityDestination(sender);
        break;
      case 31:
        if (init)
        {
          if (this.DIFNoLockOnOrVisibleTargets != null)
            behaveResult = this.DIFNoLockOnOrVisibleTargets(sender);
          if (behaveResult == BehaveResult.Failure)
            break;
        }
        behaveResult = this.DTFNoLockOnOrVisibleTargets == null ? sender.ActiveAgent.Tick(sender) : this.DTFNoLockOnOrVisibleTargets(sender);
        break;
      default:
        Resources.LogError("Tree evaluation error: Invalid ID: " + (object) id);
        behaveResult = BehaveResult.Failure;
        break;
    }
    // The active id and parameters are cleared after dispatch, so code outside this call does not
    // see this call's values.
    this.ActiveID = -1;
    this.ActiveStringParameter = string.Empty;
    this.ActiveFloatParameter = 0.0f;
    // For ids BLHunter.IsAction accepts, the debugger can replace the computed result with a
    // forced one, looked up by the enum name of the id. The forwards above have still run, so
    // their side effects happen even when the result is overridden.
    if (BLHunter.IsAction(id))
    {
      string actionStatusName = ((BLHunter.ActionType) id).ToString();
      if (Debugging.HasOverride(sender, actionStatusName))
        behaveResult = Debugging.GetOverride(sender, actionStatusName);
    }
    return behaveResult;
  }

  /// <summary>
  /// Mirrors TickAgent for resets: a set reset forward replaces the agent's Reset instead of
  /// running alongside it. An id without a case only goes through the ActiveID and parameter
  /// bookkeeping; unlike TickAgent, nothing is logged.
  /// </summary>
  public override void ResetAgent(int id, Tree sender, string stringParameter, float floatParameter)
  {
    this.ActiveID = id;
    this.ActiveStringParameter = stringParameter;
    this.ActiveFloatParameter = floatParameter;
    switch (id)
    {
      case 9:
        if (this.ARFChaseRunners != null)
        {
          this.ARFChaseRunners(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 10:
        if (this.ARFContinueConfusedAnimation != null)
        {
          this.ARFContinueConfusedAnimation(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 12:
        if (this.ARFContinueScanArea != null)
        {
          this.ARFContinueScanArea(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 13:
        if (this.ARFContinueSupriseAnimation != null)
        {
          this.ARFContinueSupriseAnimation(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 14:
        if (this.ARFContinueToClosestSound != null)
        {
          this.ARFContinueToClosestSound(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 15:
        if (this.ARFContinueToHighPriorityLocation != null)
        {
          this.ARFContinueToHighPriorityLocation(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 16:
        if (this.ARFContinueToNextSearchPoint != null)
        {
          this.ARFContinueToNextSearchPoint(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 17:
        if (this.ARFGetNextSearchPoint != null)
        {
          this.ARFGetNextSearchPoint(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 18:
        if (this.ARFRunOutOfSpawnBox != null)
        {
          this.ARFRunOutOfSpawnBox(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 19:
        if (this.ARFStartConfusedAnimation != null)
        {
          this.ARFStartConfusedAnimation(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 20:
        if (this.ARFStartGoingToHighPriorityLocation != null)
        {
          this.ARFStartGoingToHighPriorityLocation(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 22:
        if (this.ARFStartScanArea != null)
        {
          this.ARFStartScanArea(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 23:
        if (this.ARFStartSupriseAnimation != null)
        {
          this.ARFStartSupriseAnimation(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 27:
        if (this.DRFIsNotConfused != null)
        {
          this.DRFIsNotConfused(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 29:
        if (this.DRFNoAudibleRunners != null)
        {
          this.DRFNoAudibleRunners(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 30:
        if (this.DRFNoHighPriorityDestination != null)
        {
          this.DRFNoHighPriorityDestination(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
      case 31:
        if (this.DRFNoLockOnOrVisibleTargets != null)
        {
          this.DRFNoLockOnOrVisibleTargets(sender);
          break;
        }
        sender.ActiveAgent.Reset(sender);
        break;
    }
    // Cleared after the reset, as in TickAgent.
    this.ActiveID = -1;
    this.ActiveStringParameter = string.Empty;
    this.ActiveFloatParameter = 0.0f;
  }

  /// <summary>
  /// Installs the init forward for an id, or removes it when forward is null. Returns false for ids
  /// that have no slot, so a caller can tell an unknown id from a successful assignment.
  /// </summary>
  public override bool SetInitForward(int id, TickForward forward)
  {
    switch (id)
    {
      case 9:
        this.AIFChaseRunners = forward;
        return true;
      case 10:
        this.AIFContinueConfusedAnimation = forward;
        return true;
      case 12:
        this.AIFContinueScanArea = forward;
        return true;
      case 13:
        this.AIFContinueSupriseAnimation = forward;
        return true;
      case 14:
        this.AIFContinueToClosestSound = forward;
        return true;
      case 15:
        this.AIFContinueToHighPriorityLocation = forward;
        return true;
      case 16:
        this.AIFContinueToNextSearchPoint = forward;
        return true;
      case 17:
        this.AIFGetNextSearchPoint = forward;
        return true;
      case 18:
        this.AIFRunOutOfSpawnBox = forward;
        return true;
      case 19:
        this.AIFStartConfusedAnimation = forward;
        return true;
      case 20:
        this.AIFStartGoingToHighPriorityLocation = forward;
        return true;
      case 22:
        this.AIFStartScanArea = forward;
        return true;
      case 23:
        this.AIFStartSupriseAnimation = forward;
        return true;
      case 27:
        this.DIFIsNotConfused = forward;
        return true;
      case 29:
        this.DIFNoAudibleRunners = forward;
        return true;
      case 30:
        this.DIFNoHighPriorityDestination = forward;
        return true;
      case 31:
        this.DIFNoLockOnOrVisibleTargets = forward;
        return true;
      default:
        return false;
    }
  }

  /// <summary>
  /// Same id table as SetInitForward, but for the forward that replaces the agent's Tick.
  /// </summary>
  public override bool SetTickForward(int id, TickForward forward)
  {
    switch (id)
    {
      case 9:
        this.ATFChaseRunners = forward;
        return true;
      case 10:
        this.ATFContinueConfusedAnimation = forward;
        return true;
      case 12:
        this.ATFContinueScanArea = forward;
        return true;
      case 13:
        this.ATFContinueSupriseAnimation = forward;
        return true;
      case 14:
        this.ATFContinueToClosestSound = forward;
        return true;
      case 15:
        this.ATFContinueToHighPriorityLocation = forward;
        return true;
      case 16:
        this.ATFContinueToNextSearchPoint = forward;
        return true;
      case 17:
        this.ATFGetNextSearchPoint = forward;
        return true;
      case 18:
        this.ATFRunOutOfSpawnBox = forward;
        return true;
      case 19:
        this.ATFStartConfusedAnimation = forward;
        return true;
      case 20:
        this.ATFStartGoingToHighPriorityLocation = forward;
        return true;
      case 22:
        this.ATFStartScanArea = forward;
        return true;
      case 23:
        this.ATFStartSupriseAnimation = forward;
        return true;
      case 27:
        this.DTFIsNotConfused = forward;
        return true;
      case 29:
        this.DTFNoAudibleRunners = forward;
        return true;
      case 30:
        this.DTFNoHighPriorityDestination = forward;
        return true;
      case 31:
        this.DTFNoLockOnOrVisibleTargets = forward;
        return true;
      default:
        return false;
    }
  }

  /// <summary>
  /// Same id table again, for the forward that replaces the agent's Reset.
  /// </summary>
  public override bool SetResetForward(int id, ResetForward forward)
  {
    switch (id)
    {
      case 9:
        this.ARFChaseRunners = forward;
        return true;
      case 10:
        this.ARFContinueConfusedAnimation = forward;
        return true;
      case 12:
        this.ARFContinueScanArea = forward;
        return true;
      case 13:
        this.ARFContinueSupriseAnimation = forward;
        return true;
      case 14:
        this.ARFContinueToClosestSound = forward;
        return true;
      case 15:
        this.ARFContinueToHighPriorityLocation = forward;
        return true;
      case 16:
        this.ARFContinueToNextSearchPoint = forward;
        return true;
      case 17:
        this.ARFGetNextSearchPoint = forward;
        return true;
      case 18:
        this.ARFRunOutOfSpawnBox = forward;
        return true;
      case 19:
        this.ARFStartConfusedAnimation = forward;
        return true;
      case 20:
        this.ARFStartGoingToHighPriorityLocation = forward;
        return true;
      case 22:
        this.ARFStartScanArea = forward;
        return true;
      case 23:
        this.ARFStartSupriseAnimation = forward;
        return true;
      case 27:
        this.DRFIsNotConfused = forward;
        return true;
      case 29:
        this.DRFNoAudibleRunners = forward;
        return true;
      case 30:
        this.DRFNoHighPriorityDestination = forward;
        return true;
      case 31:
        this.DRFNoLockOnOrVisibleTargets = forward;
        return true;
      default:
        return false;
    }
  }

  /// <summary>
  /// Binds forwards for every id this tree uses by passing each id and a name to the base overload.
  /// The seventeen ids match the cases of the Set*Forward switches exactly. A null target returns
  /// at once and leaves the existing forwards untouched.
  /// </summary>
  public override void ReflectForwards(object target)
  {
    if (target == null)
      return;
    this.ReflectForwards(target, 9, "ChaseRunnersAction");
    this.ReflectForwards(target, 10, "ContinueConfusedAnimationAction");
    this.ReflectForwards(target, 12, "ContinueScanAreaAction");
    this.ReflectForwards(target, 13, "ContinueSupriseAnimationAction");
    this.ReflectForwards(target, 14, "ContinueToClosestSoundAction");
    this.ReflectForwards(target, 15, "ContinueToHighPriorityLocationAction");
    this.ReflectForwards(target, 16, "ContinueToNextSearchPointAction");
    this.ReflectForwards(target, 17, "GetNextSearchPointAction");
    this.ReflectForwards(target, 18, "RunOutOfSpawnBoxAction");
    this.ReflectForwards(target, 19, "StartConfusedAnimationAction");
    this.ReflectForwards(target, 20, "StartGoingToHighPriorityLocationAction");
    this.ReflectForwards(target, 22, "StartScanAreaAction");
    this.ReflectForwards(target, 23, "StartSupriseAnimationAction");
    this.ReflectForwards(target, 27, "IsNotConfusedDecorator");
    this.ReflectForwards(target, 29, "NoAudibleRunnersDecorator");
    this.ReflectForwards(target, 30, "NoHighPriorityDestinationDecorator");
    this.ReflectForwards(target, 31, "NoLockOnOrVisibleTargetsDecorator");
  }

  /// <summary>
  /// Root sequence over Tick1, Tick2, Tick21 and Tick22, resuming at idx0 across frames. A failing
  /// child resets the whole sequence and fails it, and a Running child keeps idx0, so the same
  /// child is ticked again next frame. After Tick2 or Tick21 succeeds, the next child starts in the
  /// same frame through recursion; after Tick1 succeeds, the sequence returns Running and moves on
  /// only on the next tick.
  /// </summary>
  private BehaveResult Tick0(Tree sender)
  {
    // rst0 is raised before the breakpoint check, so a tree paused here still counts as entered
    // for Reset0.
    this.rst0 = true;
    this.SetActiveComponent(0);
    // Debugger pause: the node reports Running without ticking any child and clears
    // sender.Plugged. idx0 is untouched, so the next tick resumes at the same child.
    if (Debugging.ShouldBreak((Tree) this, 0) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult;
    switch (this.idx0)
    {
      case 0:
        behaveResult = this.Tick1(sender);
        break;
      case 1:
        behaveResult = this.Tick2(sender);
        break;
      case 2:
        behaveResult = this.Tick21(sender);
        break;
      case 3:
        behaveResult = this.Tick22(sender);
        break;
      // An index past the last child is treated as a finished sequence: state is rewound and
      // Success returned.
      default:
        this.Reset0(sender);
        return BehaveResult.Success;
    }
    switch (behaveResult)
    {
      case BehaveResult.Success:
        int num;
        // Example: with idx0 at 0, Tick1 succeeds, idx0 becomes 1, neither idx0 - 1 test matches,
        // and Running is returned. Next frame Tick2 succeeds, idx0 becomes 2, idx0 - 1 is 1, and
        // Tick0 recurses straight into Tick21. If that succeeds, idx0 - 1 is 2 and Tick22 runs;
        // Tick22 succeeding takes idx0 to 4, which resets the sequence and returns Success.
        this.idx0 = num = this.idx0 + 1;
        if (num >= 4)
        {
          this.Reset0(sender);
          return BehaveResult.Success;
        }
        if (this.idx0 - 1 == 1)
          return this.Tick0(sender);
        if (this.idx0 - 1 == 2)
          return this.Tick0(sender);
        return BehaveResult.Running;
      case BehaveResult.Failure:
        // Failure rewinds the whole root, so the next tick starts again from Tick1.
        this.Reset0(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets the root and every child subtree. Each ResetN checks its own rst flag, so subtrees that
  /// never ran return at once and their agents get no ResetAgent call. rst0 is cleared last, so a
  /// repeated Reset0 does nothing.
  /// </summary>
  private void Reset0(Tree sender)
  {
    if (!this.rst0)
      return;
    this.idx0 = 0;
    this.Reset1(sender);
    this.Reset2(sender);
    this.Reset21(sender);
    this.Reset22(sender);
    this.rst0 = false;
  }

  /// <summary>
  /// Leaf for action 18, which the dispatch tables tie to the RunOutOfSpawnBox forwards. init1 is
  /// false only while the action reports Running, so a finished action starts with init true on its
  /// next run; on Success or Failure, Reset1 also sends ResetAgent(18).
  /// </summary>
  private BehaveResult Tick1(Tree sender)
  {
    this.rst1 = true;
    this.SetActiveComponent(1);
    if (Debugging.ShouldBreak((Tree) this, 1) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(18, this.init1, sender, string.Empty, 0.0f);
    // Recorded on sender, the tree whose TickAgent handled the call.
    sender.LastTickedAction = 18;
    // Example: Running then Success. The first call passes init true, init1 becomes false so the
    // second call passes false, and the Success path's Reset1 puts init1 back to true.
    this.init1 = behaveResult != BehaveResult.Running;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        this.Reset1(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure:
        this.Reset1(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Restores init1 and resets the agent side of action 18, but only if Tick1 has run since the
  /// last reset.
  /// </summary>
  private void Reset1(Tree sender)
  {
    if (!this.rst1)
      return;
    this.init1 = true;
    sender.ResetAgent(18, sender, string.Empty, 0.0f);
    this.rst1 = false;
  }

  /// <summary>
  /// Decorator 27 (the IsNotConfused forwards) guarding the Tick3 subtree. Decorator Success passes
  /// the child's result through. Decorator Failure skips the child and reports Success, so Tick0
  /// goes on to Tick21 and Tick22 in the same frame. Decorator Running ticks the child and reports
  /// Running whatever the child returns.
  /// </summary>
  private BehaveResult Tick2(Tree sender)
  {
    this.rst2 = true;
    this.SetActiveComponent(2);
    if (Debugging.ShouldBreak((Tree) this, 2) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(27, this.init2, sender, string.Empty, 0.0f);
    // Decorators record their id in LastTickedDecorator, leaving LastTickedAction to the leaves.
    sender.LastTickedDecorator = 27;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        switch (this.Tick3(sender))
        {
          case BehaveResult.Success:
            this.Reset2(sender);
            return BehaveResult.Success;
          case BehaveResult.Failure:
            this.Reset2(sender);
            return BehaveResult.Failure;
          default:
            // init2 goes false on every Running return, so the decorator's init forward runs again
            // only after Reset2.
            this.init2 = false;
            return BehaveResult.Running;
        }
      case BehaveResult.Failure:
        this.Reset2(sender);
        // Failure of the decorator is turned into Success for the parent sequence, after resetting
        // the decorator and its subtree.
        return BehaveResult.Success;
      default:
        // Example: decorator Running and Tick3 Success. Reset3 rewinds idx3 to 0, init2 is set
        // false and Running is returned, so the next frame starts Tick3 again from Tick4. Only the
        // child is reset here, not the decorator's own agent.
        switch (this.Tick3(sender))
        {
          case BehaveResult.Success:
          case BehaveResult.Failure:
            this.Reset3(sender);
            break;
        }
        this.init2 = false;
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets the decorator's agent side before its subtree; both steps are skipped if Tick2 has not
  /// run since the last reset.
  /// </summary>
  private void Reset2(Tree sender)
  {
    if (!this.rst2)
      return;
    this.init2 = true;
    sender.ResetAgent(27, sender, string.Empty, 0.0f);
    this.Reset3(sender);
    this.rst2 = false;
  }

  /// <summary>
  /// Sequence of Tick4 then Tick17. When Tick4 succeeds, the recursive call starts Tick17 in the
  /// same frame; when Tick17 succeeds, the sequence completes. A failure in either child rewinds it
  /// to Tick4.
  /// </summary>
  private BehaveResult Tick3(Tree sender)
  {
    this.rst3 = true;
    this.SetActiveComponent(3);
    if (Debugging.ShouldBreak((Tree) this, 3) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult;
    switch (this.idx3)
    {
      case 0:
        behaveResult = this.Tick4(sender);
        break;
      case 1:
        behaveResult = this.Tick17(sender);
        break;
      default:
        this.Reset3(sender);
        return BehaveResult.Success;
    }
    switch (behaveResult)
    {
      case BehaveResult.Success:
        int num;
        this.idx3 = num = this.idx3 + 1;
        if (num >= 2)
        {
          this.Reset3(sender);
          return BehaveResult.Success;
        }
        // Recursion happens only after the first child, since idx3 is 1 at this point only when
        // Tick4 just succeeded.
        if (this.idx3 - 1 == 0)
          return this.Tick3(sender);
        return BehaveResult.Running;
      case BehaveResult.Failure:
        this.Reset3(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Rewinds idx3 and resets both children, each guarded by its own rst flag.
  /// </summary>
  private void Reset3(Tree sender)
  {
    if (!this.rst3)
      return;
    this.idx3 = 0;
    this.Reset4(sender);
    this.Reset17(sender);
    this.rst3 = false;
  }

  /// <summary>
  /// Decorator 31 (the NoLockOnOrVisibleTargets forwards) guarding Tick5, with the same three-way
  /// handling as Tick2. Its Failure reports Success, so Tick3 moves on to Tick17 in the same frame.
  /// </summary>
  private BehaveResult Tick4(Tree sender)
  {
    this.rst4 = true;
    this.SetActiveComponent(4);
    if (Debugging.ShouldBreak((Tree) this, 4) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(31, this.init4, sender, string.Empty, 0.0f);
    sender.LastTickedDecorator = 31;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        switch (this.Tick5(sender))
        {
          case BehaveResult.Success:
            this.Reset4(sender);
            return BehaveResult.Success;
          case BehaveResult.Failure:
            this.Reset4(sender);
            return BehaveResult.Failure;
          default:
            this.init4 = false;
            return BehaveResult.Running;
        }
      case BehaveResult.Failure:
        this.Reset4(sender);
        return BehaveResult.Success;
      default:
        // While the decorator runs, Tick5 is restarted through Reset5 each time it finishes, and
        // this node keeps reporting Running.
        switch (this.Tick5(sender))
        {
          case BehaveResult.Success:
          case BehaveResult.Failure:
            this.Reset5(sender);
            break;
        }
        this.init4 = false;
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets decorator 31 and then the Tick5 subtree, only if Tick4 has run.
  /// </summary>
  private void Reset4(Tree sender)
  {
    if (!this.rst4)
      return;
    this.init4 = true;
    sender.ResetAgent(31, sender, string.Empty, 0.0f);
    this.Reset5(sender);
    this.rst4 = false;
  }

  /// <summary>
  /// Sequence of Tick6, Tick15 and Tick16; a failure in any child rewinds idx5 and fails the
  /// sequence.
  /// </summary>
  private BehaveResult Tick5(Tree sender)
  {
    this.rst5 = true;
    this.SetActiveComponent(5);
    if (Debugging.ShouldBreak((Tree) this, 5) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult;
    switch (this.idx5)
    {
      case 0:
        behaveResult = this.Tick6(sender);
        break;
      case 1:
        behaveResult = this.Tick15(sender);
        break;
      case 2:
        behaveResult = this.Tick16(sender);
        break;
      default:
        this.Reset5(sender);
        return BehaveResult.Success;
    }
    switch (behaveResult)
    {
      case BehaveResult.Success:
        int num;
        this.idx5 = num = this.idx5 + 1;
        if (num >= 3)
        {
          this.Reset5(sender);
          return BehaveResult.Success;
        }
        // Both tests recurse, so after Tick6 succeeds Tick15 runs in the same frame, and if Tick15
        // also succeeds Tick16 does too. Example: Tick6 Success then Tick15 Running leaves idx5 at
        // 1 and returns Running, so the next frame resumes at Tick15.
        if (this.idx5 - 1 == 0)
          return this.Tick5(sender);
        if (this.idx5 - 1 == 1)
          return this.Tick5(sender);
        return BehaveResult.Running;
      case BehaveResult.Failure:
        this.Reset5(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Rewinds idx5 and resets all three children.
  /// </summary>
  private void Reset5(Tree sender)
  {
    if (!this.rst5)
      return;
    this.idx5 = 0;
    this.Reset6(sender);
    this.Reset15(sender);
    this.Reset16(sender);
    this.rst5 = false;
  }

  /// <summary>
  /// Decorator 30 (the NoHighPriorityDestination forwards) guarding Tick7. Its Failure reports
  /// Success, so Tick5 moves on to Tick15 and possibly Tick16 in the same frame; its Running
  /// repeats Tick7 as in Tick2.
  /// </summary>
  private BehaveResult Tick6(Tree sender)
  {
    this.rst6 = true;
    this.SetActiveComponent(6);
    if (Debugging.ShouldBreak((Tree) this, 6) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(30, this.init6, sender, string.Empty, 0.0f);
    sender.LastTickedDecorator = 30;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        switch (this.Tick7(sender))
        {
          case BehaveResult.Success:
            this.Reset6(sender);
            return BehaveResult.Success;
          case BehaveResult.Failure:
            this.Reset6(sender);
            return BehaveResult.Failure;
          default:
            this.init6 = false;
            return BehaveResult.Running;
        }
      case BehaveResult.Failure:
        this.Reset6(sender);
        return BehaveResult.Success;
      default:
        switch (this.Tick7(sender))
        {
          case BehaveResult.Success:
          case BehaveResult.Failure:
            this.Reset7(sender);
            break;
        }
        this.init6 = false;
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets decorator 30 and then the Tick7 subtree, only if Tick6 has run.
  /// </summary>
  private void Reset6(Tree sender)
  {
    if (!this.rst6)
      return;
    this.init6 = true;
    sender.ResetAgent(30, sender, string.Empty, 0.0f);
    this.Reset7(sender);
    this.rst6 = false;
  }

  /// <summary>
  /// Sequence of Tick8 then Tick14. Tick8 succeeding, including through its decorator failing,
  /// starts Tick14 in the same frame through the recursive call.
  /// </summary>
  private BehaveResult Tick7(Tree sender)
  {
    this.rst7 = true;
    this.SetActiveComponent(7);
    if (Debugging.ShouldBreak((Tree) this, 7) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult;
    switch (this.idx7)
    {
      case 0:
        behaveResult = this.Tick8(sender);
        break;
      case 1:
        behaveResult = this.Tick14(sender);
        break;
      default:
        this.Reset7(sender);
        return BehaveResult.Success;
    }
    switch (behaveResult)
    {
      case BehaveResult.Success:
        int num;
        this.idx7 = num = this.idx7 + 1;
        if (num >= 2)
        {
          this.Reset7(sender);
          return BehaveResult.Success;
        }
        if (this.idx7 - 1 == 0)
          return this.Tick7(sender);
        return BehaveResult.Running;
      case BehaveResult.Failure:
        this.Reset7(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Rewinds idx7 and resets both children.
  /// </summary>
  private void Reset7(Tree sender)
  {
    if (!this.rst7)
      return;
    this.idx7 = 0;
    this.Reset8(sender);
    this.Reset14(sender);
    this.rst7 = false;
  }

  /// <summary>
  /// Decorator 29 (the NoAudibleRunners forwards) guarding Tick9. Its Failure reports Success, so
  /// Tick7 goes straight to Tick14; while it reports Running, Tick9 restarts each time it finishes.
  /// </summary>
  private BehaveResult Tick8(Tree sender)
  {
    this.rst8 = true;
    this.SetActiveComponent(8);
    if (Debugging.ShouldBreak((Tree) this, 8) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(29, this.init8, sender, string.Empty, 0.0f);
    sender.LastTickedDecorator = 29;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        switch (this.Tick9(sender))
        {
          case BehaveResult.Success:
            this.Reset8(sender);
            return BehaveResult.Success;
          case BehaveResult.Failure:
            this.Reset8(sender);
            return BehaveResult.Failure;
          default:
            this.init8 = false;
            return BehaveResult.Running;
        }
      case BehaveResult.Failure:
        this.Reset8(sender);
        return BehaveResult.Success;
      default:
        switch (this.Tick9(sender))
        {
          case BehaveResult.Success:
          case BehaveResult.Failure:
            this.Reset9(sender);
            break;
        }
        this.init8 = false;
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets decorator 29 and then the Tick9 subtree, only if Tick8 has run.
  /// </summary>
  private void Reset8(Tree sender)
  {
    if (!this.rst8)
      return;
    this.init8 = true;
    sender.ResetAgent(29, sender, string.Empty, 0.0f);
    this.Reset9(sender);
    this.rst8 = false;
  }

  /// <summary>
  /// Four-step sequence of actions 17, 16, 22 and 12. Unlike the other sequences it does not
  /// recurse on Success, so each completed step returns Running and the next step starts on the
  /// next tick; finishing all four takes at least four ticks of the tree.
  /// </summary>
  private BehaveResult Tick9(Tree sender)
  {
    this.rst9 = true;
    this.SetActiveComponent(9);
    if (Debugging.ShouldBreak((Tree) this, 9) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult;
    switch (this.idx9)
    {
      case 0:
        behaveResult = this.Tick10(sender);
        break;
      case 1:
        behaveResult = this.Tick11(sender);
        break;
      case 2:
        behaveResult = this.Tick12(sender);
        break;
      case 3:
        behaveResult = this.Tick13(sender);
        break;
      default:
        this.Reset9(sender);
        return BehaveResult.Success;
    }
    switch (behaveResult)
    {
      case BehaveResult.Success:
        int num;
        // Example: step one succeeds, idx9 becomes 1, and Running is returned. Steps two and three
        // each do the same, and the fourth Success takes idx9 to 4, which resets the sequence and
        // returns Success.
        this.idx9 = num = this.idx9 + 1;
        if (num >= 4)
        {
          this.Reset9(sender);
          return BehaveResult.Success;
        }
        return BehaveResult.Running;
      case BehaveResult.Failure:
        this.Reset9(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Rewinds idx9 and resets all four leaves.
  /// </summary>
  private void Reset9(Tree sender)
  {
    if (!this.rst9)
      return;
    this.idx9 = 0;
    this.Reset10(sender);
    this.Reset11(sender);
    this.Reset12(sender);
    this.Reset13(sender);
    this.rst9 = false;
  }

  /// <summary>
  /// Leaf for action 17 (the GetNextSearchPoint forwards); same init and reset handling as Tick1.
  /// </summary>
  private BehaveResult Tick10(Tree sender)
  {
    this.rst10 = true;
    this.SetActiveComponent(10);
    if (Debugging.ShouldBreak((Tree) this, 10) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(17, this.init10, sender, string.Empty, 0.0f);
    sender.LastTickedAction = 17;
    this.init10 = behaveResult != BehaveResult.Running;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        this.Reset10(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure:
        this.Reset10(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets action 17 only if Tick10 has run since the last reset.
  /// </summary>
  private void Reset10(Tree sender)
  {
    if (!this.rst10)
      return;
    this.init10 = true;
    sender.ResetAgent(17, sender, string.Empty, 0.0f);
    this.rst10 = false;
  }

  /// <summary>
  /// Leaf for action 16 (the ContinueToNextSearchPoint forwards); same pattern as Tick1.
  /// </summary>
  private BehaveResult Tick11(Tree sender)
  {
    this.rst11 = true;
    this.SetActiveComponent(11);
    if (Debugging.ShouldBreak((Tree) this, 11) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(16, this.init11, sender, string.Empty, 0.0f);
    sender.LastTickedAction = 16;
    this.init11 = behaveResult != BehaveResult.Running;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        this.Reset11(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure:
        this.Reset11(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets action 16 only if Tick11 has run.
  /// </summary>
  private void Reset11(Tree sender)
  {
    if (!this.rst11)
      return;
    this.init11 = true;
    sender.ResetAgent(16, sender, string.Empty, 0.0f);
    this.rst11 = false;
  }

  /// <summary>
  /// Leaf for action 22 (the StartScanArea forwards); same pattern as Tick1.
  /// </summary>
  private BehaveResult Tick12(Tree sender)
  {
    this.rst12 = true;
    this.SetActiveComponent(12);
    if (Debugging.ShouldBreak((Tree) this, 12) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(22, this.init12, sender, string.Empty, 0.0f);
    sender.LastTickedAction = 22;
    this.init12 = behaveResult != BehaveResult.Running;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        this.Reset12(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure:
        this.Reset12(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets action 22 only if Tick12 has run.
  /// </summary>
  private void Reset12(Tree sender)
  {
    if (!this.rst12)
      return;
    this.init12 = true;
    sender.ResetAgent(22, sender, string.Empty, 0.0f);
    this.rst12 = false;
  }

  /// <summary>
  /// Leaf for action 12 (the ContinueScanArea forwards), the last step of Tick9.
  /// </summary>
  private BehaveResult Tick13(Tree sender)
  {
    this.rst13 = true;
    this.SetActiveComponent(13);
    if (Debugging.ShouldBreak((Tree) this, 13) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(12, this.init13, sender, string.Empty, 0.0f);
    sender.LastTickedAction = 12;
    this.init13 = behaveResult != BehaveResult.Running;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        this.Reset13(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure:
        this.Reset13(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets action 12 only if Tick13 has run.
  /// </summary>
  private void Reset13(Tree sender)
  {
    if (!this.rst13)
      return;
    this.init13 = true;
    sender.ResetAgent(12, sender, string.Empty, 0.0f);
    this.rst13 = false;
  }

  /// <summary>
  /// Leaf for action 14 (the ContinueToClosestSound forwards), reached after Tick8 succeeds; same
  /// pattern as Tick1.
  /// </summary>
  private BehaveResult Tick14(Tree sender)
  {
    this.rst14 = true;
    this.SetActiveComponent(14);
    if (Debugging.ShouldBreak((Tree) this, 14) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(14, this.init14, sender, string.Empty, 0.0f);
    sender.LastTickedAction = 14;
    this.init14 = behaveResult != BehaveResult.Running;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        this.Reset14(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure:
        this.Reset14(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets action 14 only if Tick14 has run.
  /// </summary>
  private void Reset14(Tree sender)
  {
    if (!this.rst14)
      return;
    this.init14 = true;
    sender.ResetAgent(14, sender, string.Empty, 0.0f);
    this.rst14 = false;
  }

  /// <summary>
  /// Leaf for action 20 (the StartGoingToHighPriorityLocation forwards), second child of Tick5.
  /// </summary>
  private BehaveResult Tick15(Tree sender)
  {
    this.rst15 = true;
    this.SetActiveComponent(15);
    if (Debugging.ShouldBreak((Tree) this, 15) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(20, this.init15, sender, string.Empty, 0.0f);
    sender.LastTickedAction = 20;
    this.init15 = behaveResult != BehaveResult.Running;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        this.Reset15(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure:
        this.Reset15(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets action 20 only if Tick15 has run.
  /// </summary>
  private void Reset15(Tree sender)
  {
    if (!this.rst15)
      return;
    this.init15 = true;
    sender.ResetAgent(20, sender, string.Empty, 0.0f);
    this.rst15 = false;
  }

  /// <summary>
  /// Leaf for action 15 (the ContinueToHighPriorityLocation forwards), last child of Tick5.
  /// </summary>
  private BehaveResult Tick16(Tree sender)
  {
    this.rst16 = true;
    this.SetActiveComponent(16);
    if (Debugging.ShouldBreak((Tree) this, 16) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(15, this.init16, sender, string.Empty, 0.0f);
    sender.LastTickedAction = 15;
    this.init16 = behaveResult != BehaveResult.Running;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        this.Reset16(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure:
        this.Reset16(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets action 15 only if Tick16 has run.
  /// </summary>
  private void Reset16(Tree sender)
  {
    if (!this.rst16)
      return;
    this.init16 = true;
    sender.ResetAgent(15, sender, string.Empty, 0.0f);
    this.rst16 = false;
  }

  /// <summary>
  /// Sequence of Tick18, Tick19 and Tick20. Only the first child's success recurses, so Tick19
  /// starts in the same frame as Tick18 finishes, while Tick20 starts on the tick after Tick19
  /// succeeds.
  /// </summary>
  private BehaveResult Tick17(Tree sender)
  {
    this.rst17 = true;
    this.SetActiveComponent(17);
    if (Debugging.ShouldBreak((Tree) this, 17) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult;
    switch (this.idx17)
    {
      case 0:
        behaveResult = this.Tick18(sender);
        break;
      case 1:
        behaveResult = this.Tick19(sender);
        break;
      case 2:
        behaveResult = this.Tick20(sender);
        break;
      default:
        this.Reset17(sender);
        return BehaveResult.Success;
    }
    switch (behaveResult)
    {
      case BehaveResult.Success:
        int num;
        this.idx17 = num = this.idx17 + 1;
        if (num >= 3)
        {
          this.Reset17(sender);
          return BehaveResult.Success;
        }
        // After Tick19 succeeds, idx17 - 1 is 1, no test matches, and Running is returned.
        if (this.idx17 - 1 == 0)
          return this.Tick17(sender);
        return BehaveResult.Running;
      case BehaveResult.Failure:
        this.Reset17(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Rewinds idx17 and resets all three children.
  /// </summary>
  private void Reset17(Tree sender)
  {
    if (!this.rst17)
      return;
    this.idx17 = 0;
    this.Reset18(sender);
    this.Reset19(sender);
    this.Reset20(sender);
    this.rst17 = false;
  }

  /// <summary>
  /// Leaf for action 23 (the StartSupriseAnimation forwards), first child of Tick17.
  /// </summary>
  private BehaveResult Tick18(Tree sender)
  {
    this.rst18 = true;
    this.SetActiveComponent(18);
    if (Debugging.ShouldBreak((Tree) this, 18) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(23, this.init18, sender, string.Empty, 0.0f);
    sender.LastTickedAction = 23;
    this.init18 = behaveResult != BehaveResult.Running;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        this.Reset18(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure:
        this.Reset18(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets action 23 only if Tick18 has run.
  /// </summary>
  private void Reset18(Tree sender)
  {
    if (!this.rst18)
      return;
    this.init18 = true;
    sender.ResetAgent(23, sender, string.Empty, 0.0f);
    this.rst18 = false;
  }

  /// <summary>
  /// Leaf for action 13 (the ContinueSupriseAnimation forwards).
  /// </summary>
  private BehaveResult Tick19(Tree sender)
  {
    this.rst19 = true;
    this.SetActiveComponent(19);
    if (Debugging.ShouldBreak((Tree) this, 19) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(13, this.init19, sender, string.Empty, 0.0f);
    sender.LastTickedAction = 13;
    this.init19 = behaveResult != BehaveResult.Running;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        this.Reset19(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure:
        this.Reset19(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets action 13 only if Tick19 has run.
  /// </summary>
  private void Reset19(Tree sender)
  {
    if (!this.rst19)
      return;
    this.init19 = true;
    sender.ResetAgent(13, sender, string.Empty, 0.0f);
    this.rst19 = false;
  }

  /// <summary>
  /// Leaf for action 9 (the ChaseRunners forwards). Its Success completes Tick17 and, through
  /// Tick3, decorator 31 and Tick2, may complete the root's second child.
  /// </summary>
  private BehaveResult Tick20(Tree sender)
  {
    this.rst20 = true;
    this.SetActiveComponent(20);
    if (Debugging.ShouldBreak((Tree) this, 20) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(9, this.init20, sender, string.Empty, 0.0f);
    sender.LastTickedAction = 9;
    this.init20 = behaveResult != BehaveResult.Running;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        this.Reset20(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure:
        this.Reset20(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets action 9 only if Tick20 has run.
  /// </summary>
  private void Reset20(Tree sender)
  {
    if (!this.rst20)
      return;
    this.init20 = true;
    sender.ResetAgent(9, sender, string.Empty, 0.0f);
    this.rst20 = false;
  }

  /// <summary>
  /// Leaf for action 19 (the StartConfusedAnimation forwards), third child of the root; it starts
  /// in the same frame that Tick2 succeeds.
  /// </summary>
  private BehaveResult Tick21(Tree sender)
  {
    this.rst21 = true;
    this.SetActiveComponent(21);
    if (Debugging.ShouldBreak((Tree) this, 21) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(19, this.init21, sender, string.Empty, 0.0f);
    sender.LastTickedAction = 19;
    this.init21 = behaveResult != BehaveResult.Running;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        this.Reset21(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure:
        this.Reset21(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets action 19 only if Tick21 has run.
  /// </summary>
  private void Reset21(Tree sender)
  {
    if (!this.rst21)
      return;
    this.init21 = true;
    sender.ResetAgent(19, sender, string.Empty, 0.0f);
    this.rst21 = false;
  }

  /// <summary>
  /// Leaf for action 10 (the ContinueConfusedAnimation forwards), the root's last child; its
  /// Success completes the whole tree for this pass.
  /// </summary>
  private BehaveResult Tick22(Tree sender)
  {
    this.rst22 = true;
    this.SetActiveComponent(22);
    if (Debugging.ShouldBreak((Tree) this, 22) && sender.Plugged)
    {
      sender.Plugged = false;
      return BehaveResult.Running;
    }
    BehaveResult behaveResult = sender.TickAgent(10, this.init22, sender, string.Empty, 0.0f);
    sender.LastTickedAction = 10;
    this.init22 = behaveResult != BehaveResult.Running;
    switch (behaveResult)
    {
      case BehaveResult.Success:
        this.Reset22(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure:
        this.Reset22(sender);
        return BehaveResult.Failure;
      default:
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets action 10 only if Tick22 has run; called from Reset0 as the last of the root's
  /// children.
  /// </summary>
  private void Reset22(Tree sender)
  {
    if (!this.rst22)
      return;
    this.init22 = true;
    sender.ResetAgent(10, sender, string.Empty, 0.0f);
    this.rst22 = false;
  }
}
