/*
 * Evaluates a fixed behaviour tree one step per Tick call, keeping each node's progress in fields
 * so that Running nodes resume on the next update. The root sequence first runs decorator 21
 * wrapping a sub-sequence of leaves 12 then 11, and then runs leaf 16. Each TickN sets its rstN
 * flag, and the matching ResetN clears child state and calls ResetAgent only when that flag is
 * set. Leaf calls go through TickAgent and ResetAgent, which use the forwards stored by the
 * Set*Forward methods or ReflectForwards and otherwise fall back to the active agent.
 */
using System;
using UnityEngine;
using Behave.Runtime;
using Tree = Behave.Runtime.Tree;

public class BTSimpleMoverT0 : Tree
{
	/// <summary>
	/// m_DidRegisterDebug gates the debugger updates in SetActiveComponent. m_Plugged backs the
	/// Plugged property that breakpoints clear.
	/// </summary>
	bool m_DidRegisterDebug = false, m_Plugged = true;
	/// <summary>
	/// Per leaf id there are init (AIF/DIF), tick (ATF/DTF) and reset (ARF/DRF) forwards. A null
	/// tick or reset forward makes TickAgent or ResetAgent fall back to the active agent, and a
	/// null init forward is simply skipped.
	/// </summary>
	TickForward AIFContinueToDestination, ATFContinueToDestination;
	ResetForward ARFContinueToDestination;
	TickForward AIFGetNextDestination, ATFGetNextDestination;
	ResetForward ARFGetNextDestination;
	TickForward AIFWaitForParticipatingAgentToMove, ATFWaitForParticipatingAgentToMove;
	ResetForward ARFWaitForParticipatingAgentToMove;
	TickForward DIFIsNoParticipatingAgentAhead, DTFIsNoParticipatingAgentAhead;
	ResetForward DRFIsNoParticipatingAgentAhead;
	/// <summary>
	/// idxN is the running child of a sequence, initN marks that the next leaf tick is a first
	/// tick, and rstN marks that node N was ticked since its last reset.
	/// </summary>
	int idx0;
	bool rst0 = false;
	bool init1 = true;
	bool rst1 = false;
	int idx2;
	bool rst2 = false;
	bool init3 = true;
	bool rst3 = false;
	bool init4 = true;
	bool rst4 = false;
	bool init5 = true;
	bool rst5 = false;

	internal BTSimpleMoverT0(IAgent agent, ICollection collection, bool reflectAgent)
	{
		Core.Init();
		ActiveCollection = collection;
		ActiveContext = 7;

		// These start values are the same ones Reset restores, so a new tree and a reset tree hold
		// equal bookkeeping.
		int lastTicked = 17;
		LastTickedAction = lastTicked;
		LastTicked = lastTicked;
		ActiveID = lastTicked;
		LastTickedDecorator = 22;
		ActiveComponent = -1;
		bool ab1 = false;
		TickInit = ab1;
		TickActive = ab1;
		
		// The flag is set right after registering, so SetActiveComponent sends updates only for a
		// registered tree.
		Behave.Debugger.Debugging.Register(this, agent);
		m_DidRegisterDebug = true;
		Init(agent);
		// With reflectAgent true, the agent's methods are bound as forwards once here; the
		// two-argument constructor passes true.
		if (reflectAgent)
			ReflectForwards(agent);
	}

	internal BTSimpleMoverT0(IAgent agent, ICollection collection) : this(agent, collection, true)
	{
	}

	public override Type LibraryActions
	{
		get
		{
			return typeof(BLSimpleMover.ActionType);
		}
	}

	public override string Name
	{
		get
		{
			return "SimpleMover/MoveStopOnCollide";
		}
	}

	public override string ToString()
	{
		return Name;
	}

	~BTSimpleMoverT0()
	{
		Behave.Debugger.Debugging.Unregister(this);
	}

	public override byte[] AssetData { get { return BLSimpleMover.TreeAssetData(0,this); } }

	public override bool Plugged { get { return m_Plugged; } set { m_Plugged = value; } }
	void SetActiveComponent(int id)
	{
		ActiveComponent = id;
		
		ActiveReferenceTree = null;
		
		if(ActiveReferenceTree != null && ActiveReferenceTree.ID == 0)
				Behave.Debugger.Debugging.RegisterReferenceTree(ActiveReferenceTree);
		if (m_DidRegisterDebug)
			Behave.Debugger.Debugging.Update(this);
	}

	/// <summary>
	/// TickActive stays set for the whole pass, so a Reset requested from inside a leaf is deferred
	/// and then runs once the pass ends, with the same agent, sender and data.
	/// </summary>
	public override BehaveResult Tick(IAgent agent, Tree sender, object data)
	{
		TickActive = true;
		ActiveAgent = agent;
		ActiveData = data;
		LastTickTime = Behave.Runtime.Resources.Time;
		
		BehaveResult result = Tick0(sender);
		ActiveData = null;
		ActiveAgent = null;
		TickActive = false;
		
		if (ResetRequest)
			Reset(agent, sender, data);
		
		return result;
	}

	/// <summary>
	/// During a tick only the request flag is set. Otherwise the whole tree is reset and the
	/// bookkeeping fields return to their constructor values.
	/// </summary>
	public override void  Reset(IAgent agent, Tree sender, object data)
	{
		if (TickActive)
		{
			ResetRequest = true;
			return;
		}
		ResetRequest = false;
		ActiveAgent = agent;
		ActiveData = data;
		Reset0(sender);
		ActiveData = null;
		ActiveAgent = null;
		LastTickedAction = 17;
		LastTickedDecorator = 22;
		ActiveContext = 7;
	}

	/// <summary>
	/// For a known id with init true, the init forward runs first, and a Failure from it skips the
	/// tick. With no init forward the result stays Success and the tick proceeds. Afterwards the
	/// active id and parameters are cleared, and for action ids a debugger override may replace the
	/// result.
	/// </summary>
	public override BehaveResult TickAgent(int id, bool init, Tree sender, string stringParameter, float floatParameter)
	{
		BehaveResult result = BehaveResult.Success;
		ActiveID = id;
		TickInit = init;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;

		int id1 = id;
		switch (id1)
		{
        case 11:
        	if(init)
        	{
            	if (AIFContinueToDestination != null)
					result = AIFContinueToDestination(sender);
				if(result == BehaveResult.Failure)
					break;
			}
            if (ATFContinueToDestination != null)
					result = ATFContinueToDestination(sender);
            else 
                result = sender.ActiveAgent.Tick(sender);
			break;
        case 12:
        	if(init)
        	{
            	if (AIFGetNextDestination != null)
					result = AIFGetNextDestination(sender);
				if(result == BehaveResult.Failure)
					break;
			}
            if (ATFGetNextDestination != null)
					result = ATFGetNextDestination(sender);
            else 
                result = sender.ActiveAgent.Tick(sender);
			break;
        case 16:
        	if(init)
        	{
            	if (AIFWaitForParticipatingAgentToMove != null)
					result = AIFWaitForParticipatingAgentToMove(sender);
				if(result == BehaveResult.Failure)
					break;
			}
            if (ATFWaitForParticipatingAgentToMove != null)
					result = ATFWaitForParticipatingAgentToMove(sender);
            else 
                result = sender.ActiveAgent.Tick(sender);
			break;
        case 21:
        	if(init)
        	{
            	if (DIFIsNoParticipatingAgentAhead != null)
					result = DIFIsNoParticipatingAgentAhead(sender);
				if(result == BehaveResult.Failure)
					break;
			}
            if (DTFIsNoParticipatingAgentAhead != null)
					result = DTFIsNoParticipatingAgentAhead(sender);
            else 
                result = sender.ActiveAgent.Tick(sender);
			break;
		// An unknown id logs an error and returns Failure.
		default: 
			Behave.Runtime.Resources.LogError("Tree evaluation error: Invalid ID: " + id);
			result = BehaveResult.Failure;
			break;
		}
		ActiveID = -1; 
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0;
 
		string actionName = string.Empty;
		if(BLSimpleMover.IsAction(id))
		{
			actionName = ((BLSimpleMover.ActionType)id).ToString();
			if(Behave.Debugger.Debugging.HasOverride(sender, actionName))
				result = Behave.Debugger.Debugging.GetOverride(sender, actionName);
		}
		

		return result;
	}

	/// <summary>
	/// Same dispatch as TickAgent but for reset. An unknown id does nothing, and the active id and
	/// parameters are cleared afterwards.
	/// </summary>
	public override void ResetAgent(int id, Tree sender, string stringParameter, float floatParameter)
	{
		ActiveID = id;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		
		int id1 = id;
		switch (id1)
		{
		case 11:
			if (ARFContinueToDestination != null)
				ARFContinueToDestination(sender);
			else 
				sender.ActiveAgent.Reset(sender);
			break;
		case 12:
			if (ARFGetNextDestination != null)
				ARFGetNextDestination(sender);
			else 
				sender.ActiveAgent.Reset(sender);
			break;
		case 16:
			if (ARFWaitForParticipatingAgentToMove != null)
				ARFWaitForParticipatingAgentToMove(sender);
			else 
				sender.ActiveAgent.Reset(sender);
			break;
		case 21:
			if (DRFIsNoParticipatingAgentAhead != null)
				DRFIsNoParticipatingAgentAhead(sender);
			else 
				sender.ActiveAgent.Reset(sender);
			break;
		}
		ActiveID = -1;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0;
	}

	/// <summary>
	/// Stores nothing and returns false unless id is one of the leaf ids 11, 12, 16 or 21.
	/// SetTickForward and SetResetForward follow the same rule.
	/// </summary>
	public override bool SetInitForward(int id, TickForward forward)
	{
		int id1 = id;
		switch (id1)
		{
        case 11:
			AIFContinueToDestination = forward;
			break;
		case 12:
			AIFGetNextDestination = forward;
			break;
		case 16:
			AIFWaitForParticipatingAgentToMove = forward;
			break;
		case 21:
			DIFIsNoParticipatingAgentAhead = forward;
			break;
		default:
			return false;
		}
		return true;
	}

	public override bool SetTickForward(int id, TickForward forward)
	{
		int id1 = id;
		switch (id1)
		{
        case 11:
			ATFContinueToDestination = forward;
			break;
		case 12:
			ATFGetNextDestination = forward;
			break;
		case 16:
			ATFWaitForParticipatingAgentToMove = forward;
			break;
		case 21:
			DTFIsNoParticipatingAgentAhead = forward;
			break;
		default:
			return false;
		}
		return true;
	}

	public override bool SetResetForward(int id, ResetForward forward)
	{
		int id1 = id;
		switch (id1)
		{
        case 11:
			ARFContinueToDestination = forward;
			break;
		case 12:
			ARFGetNextDestination = forward;
			break;
		case 16:
			ARFWaitForParticipatingAgentToMove = forward;
			break;
		case 21:
			DRFIsNoParticipatingAgentAhead = forward;
			break;
		default:
			return false;
		}
		return true;
	}

	/// <summary>
	/// A null target binds nothing. Otherwise each leaf id is paired with the name of the agent
	/// method group it maps to.
	/// </summary>
	public override void ReflectForwards(object target)
	{
		if (target != null)
		{
			ReflectForwards(target, 11, "ContinueToDestinationAction");
			ReflectForwards(target, 12, "GetNextDestinationAction");
			ReflectForwards(target, 16, "WaitForParticipatingAgentToMoveAction");
			ReflectForwards(target, 21, "IsNoParticipatingAgentAheadDecorator");
		}
	}

	/// <summary>
	/// Root sequence over Tick1 and Tick5, one child per update. With idx0 at 0, Tick1 succeeding
	/// sets idx0 to 1 and returns Running. On the next update Tick5 succeeding sets idx0 to 2,
	/// which is not below 2, so Reset0 runs and the root returns Success. Any child Failure resets
	/// the root and makes it fail.
	/// </summary>
	BehaveResult Tick0(Tree sender)
	{
		rst0 = true;
		
		SetActiveComponent(0);
			
		// A breakpoint unplugs sender. If sender was plugged, this pass stops here with Running;
		// on later passes the unplugged sender lets evaluation go on. Every TickN repeats this
		// check with its own component id.
		if (Behave.Debugger.Debugging.ShouldBreak(this, 0)) {
			bool breakPlugged = sender.Plugged;
			sender.Plugged = false;
			if(breakPlugged)
				return BehaveResult.Running;
		}

		int index0 = idx0;
		BehaveResult result0;
		switch(index0)
		{
		case 0:
			result0 = Tick1(sender);
			break;
		case 1:
			result0 = Tick5(sender);
			break;
		// An idx0 past the last child counts as a finished sequence.
		default:
			Reset0(sender);
			return BehaveResult.Success;
		}

		switch(result0)
		{
		case BehaveResult.Success:
				if(++idx0 < 2)
					return BehaveResult.Running;//Ticks this parent again during the next update
			Reset0(sender);
			return BehaveResult.Success;
		case BehaveResult.Failure:
			Reset0(sender);
			return BehaveResult.Failure;
		}
		return BehaveResult.Running;
	}

	/// <summary>
	/// Returns early when this node was not ticked since its last reset, so untouched leaves get no
	/// ResetAgent call. Otherwise it rewinds idx0 and resets both children.
	/// </summary>
	void Reset0(Tree sender)
	{
		if (!rst0)
			return;
		else
		idx0 = 0;
		Reset1(sender);
		Reset5(sender);
		rst0 = false;
	}

	/// <summary>
	/// Decorator node: leaf 21 is ticked on every pass before the child sequence.
	/// </summary>
	BehaveResult Tick1(Tree sender)
	{
		rst1 = true;
		
		SetActiveComponent(1);
			
		if (Behave.Debugger.Debugging.ShouldBreak(this, 1)) {
			bool breakPlugged = sender.Plugged;
			sender.Plugged = false;
			if(breakPlugged)
				return BehaveResult.Running;
		}

		BehaveResult result0 = sender.TickAgent(21, init1, sender, string.Empty, 0);//IsNoParticipatingAgentAheadDecorator
		sender.LastTickedDecorator = 21;


		switch(result0)
		{
		case BehaveResult.Success:
			switch(Tick2(sender))
			{
			case BehaveResult.Success:
				Reset1(sender);
				return BehaveResult.Success;
			case BehaveResult.Failure:
				Reset1(sender);
				return BehaveResult.Failure;
			}
			// Clearing init1 makes later passes tick the decorator without its init step until
			// Reset1 sets it again.
			init1 = false;
			return BehaveResult.Running;
		// A decorator Failure skips the child and still reports Success, so the root moves on to
		// leaf 16.
		case BehaveResult.Failure:
			Reset1(sender);
			return BehaveResult.Success;
		// While the decorator is Running, the child is still ticked. If the child finishes, only
		// the child is reset and this node stays Running.
		default:
			switch(Tick2(sender))
			{
			case BehaveResult.Success:
			case BehaveResult.Failure:
				Reset2(sender);
				break;
			}
			init1 = false;
			return BehaveResult.Running;
		}
	}

	void Reset1(Tree sender)
	{
		if (!rst1)
			return;
		else
		init1 = true;
		sender.ResetAgent(21, sender, string.Empty, 0);//IsNoParticipatingAgentAheadDecorator
		Reset2(sender);
		rst1 = false;
	}

	/// <summary>
	/// Inner sequence of leaf 12 then leaf 11, one per update, under the same index rules as Tick0.
	/// </summary>
	BehaveResult Tick2(Tree sender)
	{
		rst2 = true;
		
		SetActiveComponent(2);
			
		if (Behave.Debugger.Debugging.ShouldBreak(this, 2)) {
			bool breakPlugged = sender.Plugged;
			sender.Plugged = false;
			if(breakPlugged)
				return BehaveResult.Running;
		}

		int index1 = idx2;
		BehaveResult result1;
		switch(index1)
		{
		case 0:
			result1 = Tick3(sender);
			break;
		case 1:
			result1 = Tick4(sender);
			break;
		default:
			Reset2(sender);
			return BehaveResult.Success;
		}

		switch(result1)
		{
		case BehaveResult.Success:
				if(++idx2 < 2)
					return BehaveResult.Running;//Ticks this parent again during the next update
			Reset2(sender);
			return BehaveResult.Success;
		case BehaveResult.Failure:
			Reset2(sender);
			return BehaveResult.Failure;
		}
		return BehaveResult.Running;
	}

	void Reset2(Tree sender)
	{
		if (!rst2)
			return;
		else
		idx2 = 0;
		Reset3(sender);
		Reset4(sender);
		rst2 = false;
	}

	BehaveResult Tick3(Tree sender)
	{
		rst3 = true;
		
		SetActiveComponent(3);
			
		if (Behave.Debugger.Debugging.ShouldBreak(this, 3)) {
			bool breakPlugged = sender.Plugged;
			sender.Plugged = false;
			if(breakPlugged)
				return BehaveResult.Running;
		}

		BehaveResult result0 = sender.TickAgent(12, init3, sender, string.Empty, 0);//GetNextDestinationAction
		sender.LastTickedAction = 12;


		// init3 stays false only while the leaf is Running, so the tick after a finished run
		// starts it with init again.
		init3 = !(result0 == BehaveResult.Running);
		switch(result0)
		{
		case BehaveResult.Success:
			Reset3(sender);
			return BehaveResult.Success;
		case BehaveResult.Failure:
			Reset3(sender);
			return BehaveResult.Failure;
		}
		return BehaveResult.Running;
	}

	void Reset3(Tree sender)
	{
		if (!rst3)
			return;
		else
		init3 = true;
		sender.ResetAgent(12, sender, string.Empty, 0);//GetNextDestinationAction
		rst3 = false;
	}

	BehaveResult Tick4(Tree sender)
	{
		rst4 = true;
		
		SetActiveComponent(4);
			
		if (Behave.Debugger.Debugging.ShouldBreak(this, 4)) {
			bool breakPlugged = sender.Plugged;
			sender.Plugged = false;
			if(breakPlugged)
				return BehaveResult.Running;
		}

		BehaveResult result0 = sender.TickAgent(11, init4, sender, string.Empty, 0);//ContinueToDestinationAction
		sender.LastTickedAction = 11;


		init4 = !(result0 == BehaveResult.Running);
		switch(result0)
		{
		case BehaveResult.Success:
			Reset4(sender);
			return BehaveResult.Success;
		case BehaveResult.Failure:
			Reset4(sender);
			return BehaveResult.Failure;
		}
		return BehaveResult.Running;
	}

	void Reset4(Tree sender)
	{
		if (!rst4)
			return;
		else
		init4 = true;
		sender.ResetAgent(11, sender, string.Empty, 0);//ContinueToDestinationAction
		rst4 = false;
	}

	BehaveResult Tick5(Tree sender)
	{
		rst5 = true;
		
		SetActiveComponent(5);
			
		if (Behave.Debugger.Debugging.ShouldBreak(this, 5)) {
			bool breakPlugged = sender.Plugged;
			sender.Plugged = false;
			if(breakPlugged)
				return BehaveResult.Running;
		}

		// Second child of the root, reached only on an update after Tick1 has succeeded.
		BehaveResult result0 = sender.TickAgent(16, init5, sender, string.Empty, 0);//WaitForParticipatingAgentToMoveAction
		sender.LastTickedAction = 16;


		init5 = !(result0 == BehaveResult.Running);
		switch(result0)
		{
		case BehaveResult.Success:
			Reset5(sender);
			return BehaveResult.Success;
		case BehaveResult.Failure:
			Reset5(sender);
			return BehaveResult.Failure;
		}
		return BehaveResult.Running;
	}

	void Reset5(Tree sender)
	{
		if (!rst5)
			return;
		else
		init5 = true;
		sender.ResetAgent(16, sender, string.Empty, 0);//WaitForParticipatingAgentToMoveAction
		rst5 = false;
	}
}
