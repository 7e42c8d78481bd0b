/*
 * Runs one behaviour tree for an agent, one Tick call at a time, with the debugger hooked in at
 * every node. Tick enters at Tick0. The numbered TickN/ResetN pairs each handle one node and keep
 * their progress in the idx, init and rst fields between calls. Leaf nodes go through
 * sender.TickAgent and sender.ResetAgent, which map ids 7–11 and 13–15 to forward delegates. Those
 * delegates are set by the SetXForward methods or by ReflectForwards, and the agent is used when
 * none is set. A Reset that arrives while a tick is in progress is recorded and carried out once
 * Tick0 returns.
 */
using System;
using Behave.Runtime;

/// <summary>
/// Root is a two-child sequence (Tick0). Its first child is decorator 13 guarding a sequence of
/// action 8 and then decorator 14 over action 9. Its second child is a five-step sequence: action
/// 10, action 11, decorator 15 over action 7, action 8 with float parameter 1, and decorator 14
/// over action 9.
/// </summary>
public class BTRunnerT0 : Behave.Runtime.Tree {
	 /// <summary>
	 /// Set once the constructor registers the tree with the debugger; SetActiveComponent only
	 /// pushes debugger updates when this is true.
	 /// </summary>
	 bool   m_DidRegisterDebug;
	 /// <summary>
	 /// Backing store for the Plugged override; the constructor starts it at true.
	 /// </summary>
	 bool   m_Plugged;

	 /// <summary>
	 /// Each leaf id has three delegates: init (AIF/DIF), run on the first tick of a run; tick
	 /// (ATF/DTF), run every tick; and reset (ARF/DRF). Any of them may be null, in which case the
	 /// agent handles that call.
	 /// </summary>
	 Behave.Runtime.TickForward AIFAttackHunter;
	 Behave.Runtime.TickForward ATFAttackHunter;
	 Behave.Runtime.ResetForward ARFAttackHunter;
	 Behave.Runtime.TickForward AIFCalculateNewPlan;
	 Behave.Runtime.TickForward ATFCalculateNewPlan;
	 Behave.Runtime.ResetForward ARFCalculateNewPlan;
	 Behave.Runtime.TickForward AIFContinueEscapePlan;
	 Behave.Runtime.TickForward ATFContinueEscapePlan;
	 Behave.Runtime.ResetForward ARFContinueEscapePlan;
	 Behave.Runtime.TickForward AIFTryDash;
	 Behave.Runtime.TickForward ATFTryDash;
	 Behave.Runtime.ResetForward ARFTryDash;
	 Behave.Runtime.TickForward AIFTryUseItem;
	 Behave.Runtime.TickForward ATFTryUseItem;
	 Behave.Runtime.ResetForward ARFTryUseItem;
	 /// <summary>
	 /// The DIF/DTF/DRF fields are the same three-delegate set for decorator ids 13, 14 and 15.
	 /// </summary>
	 Behave.Runtime.TickForward DIFAmNotLockedOn;
	 Behave.Runtime.TickForward DTFAmNotLockedOn;
	 Behave.Runtime.ResetForward DRFAmNotLockedOn;
	 Behave.Runtime.TickForward DIFIsCurrentPlanSafe;
	 Behave.Runtime.TickForward DTFIsCurrentPlanSafe;
	 Behave.Runtime.ResetForward DRFIsCurrentPlanSafe;
	 Behave.Runtime.TickForward DIFUsingGun;
	 Behave.Runtime.TickForward DTFUsingGun;
	 Behave.Runtime.ResetForward DRFUsingGun;
	 /// <summary>
	 /// idxN is the index of the child that sequence node N is currently running. It persists
	 /// across ticks so a Running child is resumed rather than restarted.
	 /// </summary>
	 int   idx0 = 0;
	 bool  rst0 = false;
	 /// <summary>
	 /// initN is passed to TickAgent as the init flag for node N. It stays true until that node
	 /// returns Running, so the init delegate fires once per run, not once per tick.
	 /// </summary>
	 bool  init1 = true;
	 /// <summary>
	 /// rstN records that node N was ticked since its last reset. ResetN returns early when it is
	 /// false, so untouched subtrees never get ResetAgent calls.
	 /// </summary>
	 bool  rst1 = false;
	 int   idx2 = 0;
	 bool  rst2 = false;
	 bool  init3 = true;
	 bool  rst3 = false;
	 bool  init4 = true;
	 bool  rst4 = false;
	 bool  init5 = true;
	 bool  rst5 = false;
	 int   idx6 = 0;
	 bool  rst6 = false;
	 bool  init7 = true;
	 bool  rst7 = false;
	 bool  init8 = true;
	 bool  rst8 = false;
	 bool  init9 = true;
	 bool  rst9 = false;
	 bool  init10 = true;
	 bool  rst10 = false;
	 bool  init11 = true;
	 bool  rst11 = false;
	 bool  init12 = true;
	 bool  rst12 = false;
	 bool  init13 = true;
	 bool  rst13 = false;
	// constructors

	internal BTRunnerT0(Behave.Runtime.IAgent agent, Behave.Runtime.ICollection collection, bool reflectAgent) {
		// The tree starts plugged, so the first debugger break it hits will pause it.
		m_Plugged = true;

		// Repeats the field initialisers so every leaf starts with a fresh init flag.
		init1 = true; init3 = true; init4 = true; init5 = true; init7 = true; init8 = true; init9 = true; init10 = true; init11 = true; init12 = true; init13 = true;
		Behave.Runtime.Core.Init();
		ActiveCollection = collection;
		// These starting values for ActiveContext, LastTickedAction and LastTickedDecorator are
		// the same ones Reset restores.
		ActiveContext = 5;
		LastTickedAction = 12;
		LastTicked = 12;
		ActiveID = 12;
		LastTickedDecorator = 16;
		ActiveComponent = -1;

		// Both flags must start false: a true TickActive would make the first Reset only set
		// ResetRequest instead of resetting.
		TickInit = false;
		TickActive = false;

		// Registration happens before Init and reflection. The finalizer undoes it.
		Behave.Debugger.Debugging.Register(this, agent);

		m_DidRegisterDebug = true;
		Init(agent);
		// When reflectAgent is true, forwards are bound by name on the agent object itself. The
		// two-argument constructor always takes this path.
		if (reflectAgent) ReflectForwards(agent);
	}

	/// <summary>
	/// Same as the main constructor with reflectAgent set to true.
	/// </summary>
	internal BTRunnerT0(Behave.Runtime.IAgent agent, Behave.Runtime.ICollection collection) : this (agent, collection, true)  {
	}

	// properties

	public override System.Type LibraryActions { get { return typeof(BLRunner.ActionType); } }
	public override string Name { get { return "RunningSet/RunFromHunter"; } }
	public override string ToString() { return Name; }
	/// <summary>
	/// Removes the debugger registration made in the constructor once the tree is collected.
	/// </summary>
	~BTRunnerT0() { Behave.Debugger.Debugging.Unregister(this);  }

	/// <summary>
	/// Serialized tree data is fetched from BLRunner under index 0 on every get.
	/// </summary>
	public override byte[] AssetData { get { return BLRunner.TreeAssetData(0, this); } }

	/// <summary>
	/// The debugger break code in the TickN methods writes this to pause the tree and reads it to
	/// decide whether to stop.
	/// </summary>
	public override bool Plugged {
		get { return m_Plugged; }
		set { m_Plugged = value; }
	}
	/// <summary>
	/// Records which node is running so the debugger can show the current position. It is called at
	/// the start of every TickN.
	/// </summary>
	void SetActiveComponent(int id) {
		ActiveComponent = id;
		ActiveReferenceTree = null;
		if (ActiveReferenceTree != null && ActiveReferenceTree.ID == 0) Behave.Debugger.Debugging.RegisterReferenceTree(ActiveReferenceTree);
		if (m_DidRegisterDebug) Behave.Debugger.Debugging.Update(this);
	}
	// methods

	public override Behave.Runtime.BehaveResult Tick(Behave.Runtime.IAgent agent, Behave.Runtime.Tree sender, object data) {
		// TickActive makes any Reset called during this tick be deferred, not run against
		// half-updated node state.
		TickActive = true;
		ActiveAgent = agent;
		ActiveData = data;
		// Stamps the tick time before any node runs, so every leaf in this tick sees the same
		// time.
		LastTickTime = Behave.Runtime.Resources.Time;

		// The whole tree is evaluated from the root. The result is Running until the root sequence
		// finishes or fails.
		var result = Tick0(sender);
		// The agent and data are only valid during a tick and are cleared afterwards.
		ActiveData = null;
		ActiveAgent = null;
		TickActive = false;
		// Carries out a Reset that was requested while the tick was running. TickActive is already
		// false here, so Reset proceeds immediately.
		if (ResetRequest) Reset(agent, sender, data);
		return result;
	}

	/// <summary>
	/// When called mid-tick, it only sets ResetRequest, and Tick performs the reset after Tick0
	/// returns. Otherwise it resets the whole tree and restores the constructor's tracking values.
	/// </summary>
	public override void Reset(Behave.Runtime.IAgent agent, Behave.Runtime.Tree sender, object data) {
		if (TickActive) {
			ResetRequest = true;
			return;
		}
		// Cleared first so a request that is served now is not served again after the next tick.
		ResetRequest = false;
		ActiveAgent = agent;
		ActiveData = data;
		Reset0(sender);
		ActiveData = null;
		ActiveAgent = null;
		LastTickedAction = 12;
		LastTickedDecorator = 16;
		ActiveContext = 5;
	}

	/// <summary>
	/// Runs one leaf by id. On the first tick of a run (init true), the init delegate runs, and a
	/// Failure from it ends the call with Failure without ticking. Otherwise the tick delegate's
	/// result, or the agent's Tick when no delegate is set, becomes the result. A Success or
	/// Running from the init delegate is overwritten by that tick result.
	/// </summary>
	public override Behave.Runtime.BehaveResult TickAgent(int id, bool init, Behave.Runtime.Tree sender, string stringParameter, float floatParameter) {
		var result = Behave.Runtime.BehaveResult.Success;
		ActiveID = id;
		TickInit = init;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		// Ids 7–11 are actions and 13–15 are decorators. Any other id, including 12, takes the
		// default branch.
		switch (id) {
		case 7:
			if (init) {
				if (AIFAttackHunter != null) result = AIFAttackHunter(sender);
				if (result == Behave.Runtime.BehaveResult.Failure) break;
			}
			result = ATFAttackHunter != null ? ATFAttackHunter(sender) : sender.ActiveAgent.Tick(sender);
			break;
		case 8:
			if (init) {
				if (AIFCalculateNewPlan != null) result = AIFCalculateNewPlan(sender);
				if (result == Behave.Runtime.BehaveResult.Failure) break;
			}
			result = ATFCalculateNewPlan != null ? ATFCalculateNewPlan(sender) : sender.ActiveAgent.Tick(sender);
			break;
		case 9:
			if (init) {
				if (AIFContinueEscapePlan != null) result = AIFContinueEscapePlan(sender);
				if (result == Behave.Runtime.BehaveResult.Failure) break;
			}
			result = ATFContinueEscapePlan != null ? ATFContinueEscapePlan(sender) : sender.ActiveAgent.Tick(sender);
			break;
		case 10:
			if (init) {
				if (AIFTryDash != null) result = AIFTryDash(sender);
				if (result == Behave.Runtime.BehaveResult.Failure) break;
			}
			result = ATFTryDash != null ? ATFTryDash(sender) : sender.ActiveAgent.Tick(sender);
			break;
		case 11:
			if (init) {
				if (AIFTryUseItem != null) result = AIFTryUseItem(sender);
				if (result == Behave.Runtime.BehaveResult.Failure) break;
			}
			result = ATFTryUseItem != null ? ATFTryUseItem(sender) : sender.ActiveAgent.Tick(sender);
			break;
		case 13:
			if (init) {
				if (DIFAmNotLockedOn != null) result = DIFAmNotLockedOn(sender);
				if (result == Behave.Runtime.BehaveResult.Failure) break;
			}
			result = DTFAmNotLockedOn != null ? DTFAmNotLockedOn(sender) : sender.ActiveAgent.Tick(sender);
			break;
		case 14:
			if (init) {
				if (DIFIsCurrentPlanSafe != null) result = DIFIsCurrentPlanSafe(sender);
				if (result == Behave.Runtime.BehaveResult.Failure) break;
			}
			result = DTFIsCurrentPlanSafe != null ? DTFIsCurrentPlanSafe(sender) : sender.ActiveAgent.Tick(sender);
			break;
		case 15:
			if (init) {
				if (DIFUsingGun != null) result = DIFUsingGun(sender);
				if (result == Behave.Runtime.BehaveResult.Failure) break;
			}
			result = DTFUsingGun != null ? DTFUsingGun(sender) : sender.ActiveAgent.Tick(sender);
			break;
		// An unknown id is logged and reported as Failure, so the calling node treats it like a
		// failed leaf.
		default:
			Behave.Runtime.Resources.LogError("Tree evaluation error: Invalid ID: " + id);
			result = Behave.Runtime.BehaveResult.Failure;
			break;
		}
		// The active id and parameters are cleared before the override check, so they only
		// describe the call in progress.
		ActiveID = -1;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0;
		// For ids BLRunner treats as actions, a debugger override registered under the action's
		// enum name replaces whatever the leaf returned.
		if (BLRunner.IsAction(id)) {
			var key = ((BLRunner.ActionType)id).ToString();
			if (Behave.Debugger.Debugging.HasOverride(sender, key)) result = Behave.Debugger.Debugging.GetOverride(sender, key);
		}
		return result;
	}

	/// <summary>
	/// Mirrors TickAgent's dispatch for resets: the reset delegate if set, else the agent's Reset.
	/// An unknown id matches no case and does nothing, with no error logged.
	/// </summary>
	public override void ResetAgent(int id, Behave.Runtime.Tree sender, string stringParameter, float floatParameter) {
		ActiveID = id;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch (id) {
		case 7:
			if (ARFAttackHunter != null) ARFAttackHunter(sender);
			else sender.ActiveAgent.Reset(sender);
			break;
		case 8:
			if (ARFCalculateNewPlan != null) ARFCalculateNewPlan(sender);
			else sender.ActiveAgent.Reset(sender);
			break;
		case 9:
			if (ARFContinueEscapePlan != null) ARFContinueEscapePlan(sender);
			else sender.ActiveAgent.Reset(sender);
			break;
		case 10:
			if (ARFTryDash != null) ARFTryDash(sender);
			else sender.ActiveAgent.Reset(sender);
			break;
		case 11:
			if (ARFTryUseItem != null) ARFTryUseItem(sender);
			else sender.ActiveAgent.Reset(sender);
			break;
		case 13:
			if (DRFAmNotLockedOn != null) DRFAmNotLockedOn(sender);
			else sender.ActiveAgent.Reset(sender);
			break;
		case 14:
			if (DRFIsCurrentPlanSafe != null) DRFIsCurrentPlanSafe(sender);
			else sender.ActiveAgent.Reset(sender);
			break;
		case 15:
			if (DRFUsingGun != null) DRFUsingGun(sender);
			else sender.ActiveAgent.Reset(sender);
			break;
		}
		ActiveID = -1;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0;
	}

	/// <summary>
	/// Returns false for an id outside 7–11 and 13–15, leaving every field unchanged. Passing null
	/// clears the delegate, and TickAgent then skips the init step.
	/// </summary>
	public override bool SetInitForward(int id, Behave.Runtime.TickForward forward) {
		switch (id) {
		case 7:
			AIFAttackHunter = forward;
			break;
		case 8:
			AIFCalculateNewPlan = forward;
			break;
		case 9:
			AIFContinueEscapePlan = forward;
			break;
		case 10:
			AIFTryDash = forward;
			break;
		case 11:
			AIFTryUseItem = forward;
			break;
		case 13:
			DIFAmNotLockedOn = forward;
			break;
		case 14:
			DIFIsCurrentPlanSafe = forward;
			break;
		case 15:
			DIFUsingGun = forward;
			break;
		default:
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same id mapping as SetInitForward. A null forward makes TickAgent fall back to
	/// sender.ActiveAgent.Tick.
	/// </summary>
	public override bool SetTickForward(int id, Behave.Runtime.TickForward forward) {
		switch (id) {
		case 7:
			ATFAttackHunter = forward;
			break;
		case 8:
			ATFCalculateNewPlan = forward;
			break;
		case 9:
			ATFContinueEscapePlan = forward;
			break;
		case 10:
			ATFTryDash = forward;
			break;
		case 11:
			ATFTryUseItem = forward;
			break;
		case 13:
			DTFAmNotLockedOn = forward;
			break;
		case 14:
			DTFIsCurrentPlanSafe = forward;
			break;
		case 15:
			DTFUsingGun = forward;
			break;
		default:
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same id mapping again. A null forward makes ResetAgent fall back to
	/// sender.ActiveAgent.Reset.
	/// </summary>
	public override bool SetResetForward(int id, Behave.Runtime.ResetForward forward) {
		switch (id) {
		case 7:
			ARFAttackHunter = forward;
			break;
		case 8:
			ARFCalculateNewPlan = forward;
			break;
		case 9:
			ARFContinueEscapePlan = forward;
			break;
		case 10:
			ARFTryDash = forward;
			break;
		case 11:
			ARFTryUseItem = forward;
			break;
		case 13:
			DRFAmNotLockedOn = forward;
			break;
		case 14:
			DRFIsCurrentPlanSafe = forward;
			break;
		case 15:
			DRFUsingGun = forward;
			break;
		default:
			return false;
		}
		return true;
	}

	
	/// <summary>
	/// Binds forwards by member name for each of the eight leaf ids through the base overload. A
	/// null target binds nothing.
	/// </summary>
	public override void ReflectForwards(object target) {
		if (target == null) return;
		ReflectForwards(target, 7, "AttackHunterAction");
		ReflectForwards(target, 8, "CalculateNewPlanAction");
		ReflectForwards(target, 9, "ContinueEscapePlanAction");
		ReflectForwards(target, 10, "TryDashAction");
		ReflectForwards(target, 11, "TryUseItemAction");
		ReflectForwards(target, 13, "AmNotLockedOnDecorator");
		ReflectForwards(target, 14, "IsCurrentPlanSafeDecorator");
		ReflectForwards(target, 15, "UsingGunDecorator");
	}
	/// <summary>
	/// Root sequence. When the first child succeeds, it returns Running and starts the second child
	/// on the next tick instead of in the same call. Example: idx0 0 → Tick1 Success → idx0 1,
	/// Running. Next tick → Tick6 Success → idx0 2, reset, Success.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick0(Behave.Runtime.Tree sender) {
		rst0 = true;
		SetActiveComponent(0);
		bool dbs;
		// Debugger break: the first hit unplugs the sender and returns Running without ticking.
		// While the sender stays unplugged, later hits fall through and the node runs normally.
		if (Behave.Debugger.Debugging.ShouldBreak(this, 0)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		Behave.Runtime.BehaveResult result;
		// An idx0 past the last child is treated as a finished sequence: reset and report Success.
		switch (idx0) {
		case 0:
			result = Tick1(sender);
			break;
		case 1:
			result = Tick6(sender);
			break;
		default:
			Reset0(sender);
			return Behave.Runtime.BehaveResult.Success;
		}
		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			if (++idx0 >= 2) { Reset0(sender); return Behave.Runtime.BehaveResult.Success; }
			return Behave.Runtime.BehaveResult.Running;
		// Any failing child fails the whole sequence and rewinds idx0 to 0.
		case Behave.Runtime.BehaveResult.Failure:
			Reset0(sender);
			return Behave.Runtime.BehaveResult.Failure;
		default:
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	/// <summary>
	/// Only resets when the root was ticked. Both children are reset so none of their indices or
	/// init flags carry into the next run.
	/// </summary>
	private void Reset0(Behave.Runtime.Tree sender) {
		if (!rst0) return;
		idx0 = 0;
		Reset1(sender);
		Reset6(sender);
		rst0 = false;
	}

	/// <summary>
	/// Decorator 13 over the Tick2 sequence. A Success from the decorator runs the child and passes
	/// its result up. A Failure skips the child and still reports Success, so the root moves on. A
	/// Running decorator ticks the child, resets the child if it finished, and reports Running.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick1(Behave.Runtime.Tree sender) {
		rst1 = true;
		SetActiveComponent(1);
		bool dbs;
		if (Behave.Debugger.Debugging.ShouldBreak(this, 1)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		// init1 is true only on the first tick after a reset, so the decorator's init delegate
		// runs once per run.
		Behave.Runtime.BehaveResult result = sender.TickAgent(13, init1, sender, string.Empty, 0);
		sender.LastTickedDecorator = 13;

		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			switch (Tick2(sender)) {
			case Behave.Runtime.BehaveResult.Success:
				Reset1(sender);
				return Behave.Runtime.BehaveResult.Success;
			case Behave.Runtime.BehaveResult.Failure:
				Reset1(sender);
				return Behave.Runtime.BehaveResult.Failure;
			default:
				init1 = false;
				return Behave.Runtime.BehaveResult.Running;
			}
		// Failure of the decorator counts as Success for this node, so the root sequence continues
		// to Tick6.
		case Behave.Runtime.BehaveResult.Failure:
			Reset1(sender);
			return Behave.Runtime.BehaveResult.Success;
		// While the decorator is Running, a child that finishes is reset at once, so the child
		// restarts on the next tick and its result is not passed up.
		default:
			switch (Tick2(sender)) {
			case Behave.Runtime.BehaveResult.Success:
			case Behave.Runtime.BehaveResult.Failure:
				Reset2(sender);
				break;
			}
			init1 = false;
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	/// <summary>
	/// Resets the decorator leaf and its child subtree together, so a rerun starts both with fresh
	/// init flags.
	/// </summary>
	private void Reset1(Behave.Runtime.Tree sender) {
		if (!rst1) return;
		init1 = true;
		sender.ResetAgent(13, sender, string.Empty, 0);
		Reset2(sender);
		rst1 = false;
	}

	/// <summary>
	/// Inner sequence: action 8, then the decorator 14 branch.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick2(Behave.Runtime.Tree sender) {
		rst2 = true;
		SetActiveComponent(2);
		bool dbs;
		if (Behave.Debugger.Debugging.ShouldBreak(this, 2)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		Behave.Runtime.BehaveResult result;
		switch (idx2) {
		case 0:
			result = Tick3(sender);
			break;
		case 1:
			result = Tick4(sender);
			break;
		default:
			Reset2(sender);
			return Behave.Runtime.BehaveResult.Success;
		}
		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			if (++idx2 >= 2) { Reset2(sender); return Behave.Runtime.BehaveResult.Success; }
			// A finished first child makes the sequence tick the next child in the same call.
			// Example: idx2 0 → Tick3 Success → idx2 1 → Tick2 again runs Tick4.
			if (idx2-1 == 0) return Tick2(sender);
			return Behave.Runtime.BehaveResult.Running;
		case Behave.Runtime.BehaveResult.Failure:
			Reset2(sender);
			return Behave.Runtime.BehaveResult.Failure;
		default:
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	/// <summary>
	/// Rewinds to the first child and resets both children, each of which returns early if it was
	/// never ticked.
	/// </summary>
	private void Reset2(Behave.Runtime.Tree sender) {
		if (!rst2) return;
		idx2 = 0;
		Reset3(sender);
		Reset4(sender);
		rst2 = false;
	}

	/// <summary>
	/// Leaf for action 8 with float parameter 0. Its result passes straight up, and the leaf resets
	/// itself once it stops Running.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick3(Behave.Runtime.Tree sender) {
		rst3 = true;
		SetActiveComponent(3);
		bool dbs;
		if (Behave.Debugger.Debugging.ShouldBreak(this, 3)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		Behave.Runtime.BehaveResult result = sender.TickAgent(8, init3, sender, string.Empty, 0);
		sender.LastTickedAction = 8;
		// init3 stays false only while the action is Running. Any finished result makes the next
		// tick a fresh start.
		init3 = (result != Behave.Runtime.BehaveResult.Running);

		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			Reset3(sender);
			return Behave.Runtime.BehaveResult.Success;
		case Behave.Runtime.BehaveResult.Failure:
			Reset3(sender);
			return Behave.Runtime.BehaveResult.Failure;
		default:
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	private void Reset3(Behave.Runtime.Tree sender) {
		if (!rst3) return;
		init3 = true;
		sender.ResetAgent(8, sender, string.Empty, 0);
		rst3 = false;
	}

	/// <summary>
	/// Decorator 14 over action 9, with the same result mapping as Tick1. A Failure from the
	/// decorator also counts as Success here.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick4(Behave.Runtime.Tree sender) {
		rst4 = true;
		SetActiveComponent(4);
		bool dbs;
		if (Behave.Debugger.Debugging.ShouldBreak(this, 4)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		// Decorator 14 is also used by Tick12, but each node keeps its own init flag, so their
		// init delegates fire independently.
		Behave.Runtime.BehaveResult result = sender.TickAgent(14, init4, sender, string.Empty, 0);
		sender.LastTickedDecorator = 14;

		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			switch (Tick5(sender)) {
			case Behave.Runtime.BehaveResult.Success:
				Reset4(sender);
				return Behave.Runtime.BehaveResult.Success;
			case Behave.Runtime.BehaveResult.Failure:
				Reset4(sender);
				return Behave.Runtime.BehaveResult.Failure;
			default:
				init4 = false;
				return Behave.Runtime.BehaveResult.Running;
			}
		case Behave.Runtime.BehaveResult.Failure:
			Reset4(sender);
			return Behave.Runtime.BehaveResult.Success;
		default:
			switch (Tick5(sender)) {
			case Behave.Runtime.BehaveResult.Success:
			case Behave.Runtime.BehaveResult.Failure:
				Reset5(sender);
				break;
			}
			init4 = false;
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	/// <summary>
	/// Resets decorator 14 through ResetAgent and then its action-9 child.
	/// </summary>
	private void Reset4(Behave.Runtime.Tree sender) {
		if (!rst4) return;
		init4 = true;
		sender.ResetAgent(14, sender, string.Empty, 0);
		Reset5(sender);
		rst4 = false;
	}

	/// <summary>
	/// Leaf for action 9 under decorator 14. Tick13 uses the same action with its own init and
	/// reset flags.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick5(Behave.Runtime.Tree sender) {
		rst5 = true;
		SetActiveComponent(5);
		bool dbs;
		if (Behave.Debugger.Debugging.ShouldBreak(this, 5)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		Behave.Runtime.BehaveResult result = sender.TickAgent(9, init5, sender, string.Empty, 0);
		sender.LastTickedAction = 9;
		init5 = (result != Behave.Runtime.BehaveResult.Running);

		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			Reset5(sender);
			return Behave.Runtime.BehaveResult.Success;
		case Behave.Runtime.BehaveResult.Failure:
			Reset5(sender);
			return Behave.Runtime.BehaveResult.Failure;
		default:
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	private void Reset5(Behave.Runtime.Tree sender) {
		if (!rst5) return;
		init5 = true;
		sender.ResetAgent(9, sender, string.Empty, 0);
		rst5 = false;
	}

	/// <summary>
	/// Five-child sequence. Each success immediately ticks the next child in the same call.
	/// Example: all five children succeed in one call → idx6 goes 1, 2, 3, 4, 5 through four
	/// recursive calls, and at 5 the node resets and reports Success.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick6(Behave.Runtime.Tree sender) {
		rst6 = true;
		SetActiveComponent(6);
		bool dbs;
		if (Behave.Debugger.Debugging.ShouldBreak(this, 6)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		Behave.Runtime.BehaveResult result;
		// Child order is Tick7, Tick8, Tick9, Tick11, Tick12. Tick10 and Tick13 are reached only
		// through their decorators.
		switch (idx6) {
		case 0:
			result = Tick7(sender);
			break;
		case 1:
			result = Tick8(sender);
			break;
		case 2:
			result = Tick9(sender);
			break;
		case 3:
			result = Tick11(sender);
			break;
		case 4:
			result = Tick12(sender);
			break;
		default:
			Reset6(sender);
			return Behave.Runtime.BehaveResult.Success;
		}
		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			// With five children, idx6 reaching 5 means every child succeeded.
			if (++idx6 >= 5) { Reset6(sender); return Behave.Runtime.BehaveResult.Success; }
			// After the increment, idx6 is between 1 and 4, so one of these checks always matches
			// and the next child runs in this call.
			if (idx6-1 == 0) return Tick6(sender);
			if (idx6-1 == 1) return Tick6(sender);
			if (idx6-1 == 2) return Tick6(sender);
			if (idx6-1 == 3) return Tick6(sender);
			return Behave.Runtime.BehaveResult.Running;
		case Behave.Runtime.BehaveResult.Failure:
			Reset6(sender);
			return Behave.Runtime.BehaveResult.Failure;
		default:
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	/// <summary>
	/// Resets every direct child of the sequence. Tick10 and Tick13 are reset through Reset9 and
	/// Reset12.
	/// </summary>
	private void Reset6(Behave.Runtime.Tree sender) {
		if (!rst6) return;
		idx6 = 0;
		Reset7(sender);
		Reset8(sender);
		Reset9(sender);
		Reset11(sender);
		Reset12(sender);
		rst6 = false;
	}

	/// <summary>
	/// Leaf for action 10. A failure here fails the whole five-step sequence and the root.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick7(Behave.Runtime.Tree sender) {
		rst7 = true;
		SetActiveComponent(7);
		bool dbs;
		if (Behave.Debugger.Debugging.ShouldBreak(this, 7)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		Behave.Runtime.BehaveResult result = sender.TickAgent(10, init7, sender, string.Empty, 0);
		sender.LastTickedAction = 10;
		init7 = (result != Behave.Runtime.BehaveResult.Running);

		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			Reset7(sender);
			return Behave.Runtime.BehaveResult.Success;
		case Behave.Runtime.BehaveResult.Failure:
			Reset7(sender);
			return Behave.Runtime.BehaveResult.Failure;
		default:
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	private void Reset7(Behave.Runtime.Tree sender) {
		if (!rst7) return;
		init7 = true;
		sender.ResetAgent(10, sender, string.Empty, 0);
		rst7 = false;
	}

	/// <summary>
	/// Leaf for action 11, ticked after action 10 succeeds.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick8(Behave.Runtime.Tree sender) {
		rst8 = true;
		SetActiveComponent(8);
		bool dbs;
		if (Behave.Debugger.Debugging.ShouldBreak(this, 8)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		Behave.Runtime.BehaveResult result = sender.TickAgent(11, init8, sender, string.Empty, 0);
		sender.LastTickedAction = 11;
		init8 = (result != Behave.Runtime.BehaveResult.Running);

		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			Reset8(sender);
			return Behave.Runtime.BehaveResult.Success;
		case Behave.Runtime.BehaveResult.Failure:
			Reset8(sender);
			return Behave.Runtime.BehaveResult.Failure;
		default:
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	private void Reset8(Behave.Runtime.Tree sender) {
		if (!rst8) return;
		init8 = true;
		sender.ResetAgent(11, sender, string.Empty, 0);
		rst8 = false;
	}

	/// <summary>
	/// Decorator 15 over action 7. A Failure from the decorator reports Success, so the sequence
	/// skips action 7 and carries on.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick9(Behave.Runtime.Tree sender) {
		rst9 = true;
		SetActiveComponent(9);
		bool dbs;
		if (Behave.Debugger.Debugging.ShouldBreak(this, 9)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		Behave.Runtime.BehaveResult result = sender.TickAgent(15, init9, sender, string.Empty, 0);
		sender.LastTickedDecorator = 15;

		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			switch (Tick10(sender)) {
			case Behave.Runtime.BehaveResult.Success:
				Reset9(sender);
				return Behave.Runtime.BehaveResult.Success;
			case Behave.Runtime.BehaveResult.Failure:
				Reset9(sender);
				return Behave.Runtime.BehaveResult.Failure;
			default:
				init9 = false;
				return Behave.Runtime.BehaveResult.Running;
			}
		case Behave.Runtime.BehaveResult.Failure:
			Reset9(sender);
			return Behave.Runtime.BehaveResult.Success;
		default:
			switch (Tick10(sender)) {
			case Behave.Runtime.BehaveResult.Success:
			case Behave.Runtime.BehaveResult.Failure:
				Reset10(sender);
				break;
			}
			init9 = false;
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	private void Reset9(Behave.Runtime.Tree sender) {
		if (!rst9) return;
		init9 = true;
		sender.ResetAgent(15, sender, string.Empty, 0);
		Reset10(sender);
		rst9 = false;
	}

	/// <summary>
	/// Leaf for action 7, reached only through decorator 15 in Tick9.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick10(Behave.Runtime.Tree sender) {
		rst10 = true;
		SetActiveComponent(10);
		bool dbs;
		if (Behave.Debugger.Debugging.ShouldBreak(this, 10)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		Behave.Runtime.BehaveResult result = sender.TickAgent(7, init10, sender, string.Empty, 0);
		sender.LastTickedAction = 7;
		init10 = (result != Behave.Runtime.BehaveResult.Running);

		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			Reset10(sender);
			return Behave.Runtime.BehaveResult.Success;
		case Behave.Runtime.BehaveResult.Failure:
			Reset10(sender);
			return Behave.Runtime.BehaveResult.Failure;
		default:
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	private void Reset10(Behave.Runtime.Tree sender) {
		if (!rst10) return;
		init10 = true;
		sender.ResetAgent(7, sender, string.Empty, 0);
		rst10 = false;
	}

	/// <summary>
	/// Second use of action 8. It differs from Tick3 only in its float parameter and its own init
	/// and reset flags.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick11(Behave.Runtime.Tree sender) {
		rst11 = true;
		SetActiveComponent(11);
		bool dbs;
		if (Behave.Debugger.Debugging.ShouldBreak(this, 11)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		// Float parameter 1 goes through ActiveFloatParameter, so the action 8 delegate can tell
		// this call apart from Tick3's call with 0.
		Behave.Runtime.BehaveResult result = sender.TickAgent(8, init11, sender, string.Empty, 1);
		sender.LastTickedAction = 8;
		init11 = (result != Behave.Runtime.BehaveResult.Running);

		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			Reset11(sender);
			return Behave.Runtime.BehaveResult.Success;
		case Behave.Runtime.BehaveResult.Failure:
			Reset11(sender);
			return Behave.Runtime.BehaveResult.Failure;
		default:
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	/// <summary>
	/// Passes float parameter 1 to ResetAgent, matching the tick call.
	/// </summary>
	private void Reset11(Behave.Runtime.Tree sender) {
		if (!rst11) return;
		init11 = true;
		sender.ResetAgent(8, sender, string.Empty, 1);
		rst11 = false;
	}

	/// <summary>
	/// Second use of decorator 14 over action 9. It is the last step of the sequence, so its
	/// Success completes Tick6 and the root.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick12(Behave.Runtime.Tree sender) {
		rst12 = true;
		SetActiveComponent(12);
		bool dbs;
		if (Behave.Debugger.Debugging.ShouldBreak(this, 12)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		Behave.Runtime.BehaveResult result = sender.TickAgent(14, init12, sender, string.Empty, 0);
		sender.LastTickedDecorator = 14;

		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			switch (Tick13(sender)) {
			case Behave.Runtime.BehaveResult.Success:
				Reset12(sender);
				return Behave.Runtime.BehaveResult.Success;
			case Behave.Runtime.BehaveResult.Failure:
				Reset12(sender);
				return Behave.Runtime.BehaveResult.Failure;
			default:
				init12 = false;
				return Behave.Runtime.BehaveResult.Running;
			}
		case Behave.Runtime.BehaveResult.Failure:
			Reset12(sender);
			return Behave.Runtime.BehaveResult.Success;
		default:
			switch (Tick13(sender)) {
			case Behave.Runtime.BehaveResult.Success:
			case Behave.Runtime.BehaveResult.Failure:
				Reset13(sender);
				break;
			}
			init12 = false;
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	private void Reset12(Behave.Runtime.Tree sender) {
		if (!rst12) return;
		init12 = true;
		sender.ResetAgent(14, sender, string.Empty, 0);
		Reset13(sender);
		rst12 = false;
	}

	/// <summary>
	/// Leaf for action 9 under Tick12's decorator.
	/// </summary>
	private Behave.Runtime.BehaveResult Tick13(Behave.Runtime.Tree sender) {
		rst13 = true;
		SetActiveComponent(13);
		bool dbs;
		if (Behave.Debugger.Debugging.ShouldBreak(this, 13)) {
			dbs = sender.Plugged;
			sender.Plugged = false;
			if (dbs) return Behave.Runtime.BehaveResult.Running;
		}
		Behave.Runtime.BehaveResult result = sender.TickAgent(9, init13, sender, string.Empty, 0);
		sender.LastTickedAction = 9;
		init13 = (result != Behave.Runtime.BehaveResult.Running);

		switch (result) {
		case Behave.Runtime.BehaveResult.Success:
			Reset13(sender);
			return Behave.Runtime.BehaveResult.Success;
		case Behave.Runtime.BehaveResult.Failure:
			Reset13(sender);
			return Behave.Runtime.BehaveResult.Failure;
		default:
			return Behave.Runtime.BehaveResult.Running;
		}
	}
	
	/// <summary>
	/// Only resets when Tick13 ran since its last reset, so Reset12 and Reset6 can call it
	/// unconditionally.
	/// </summary>
	private void Reset13(Behave.Runtime.Tree sender) {
		if (!rst13) return;
		init13 = true;
		sender.ResetAgent(9, sender, string.Empty, 0);
		rst13 = false;
	}
}
