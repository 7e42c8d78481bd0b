/*
 * Runs a fixed behaviour tree through hand-written tick and reset functions. Tick enters Tick0,
 * which asks the sender's TickAgent about decorator 19 and, depending on the answer, ticks a
 * two-step sequence (Tick1). The sequence's first child is decorator 20 guarding action 10, and
 * its second child is action 15. TickAgent and ResetAgent route each component id to a delegate
 * registered through SetInitForward, SetTickForward, SetResetForward or ReflectForwards, and fall
 * back to the agent's own Tick or Reset when none is set. The per-node init flags, the rst flags
 * and the sequence index idx1 carry state between ticks, and the Reset functions clear them.
 */
using Behave.Runtime;
using Debugger = Behave.Debugger;

// Core tree for SimpleMover MoveStopOnCollide_ContinuePathSubtree.
//    Decorator: IsCurrentPathRunning
//    - Sequence:
//        - Decorator: IsNoAgentAhead
//            - Action: ContinueCurrentPathCurve
//        - Action: WaitForAgentToMove

public class BTSimpleMoverT2 : Tree
{
	/// <summary>
	/// Set only by the full constructor. It gates Debugger.Debugging.Update in SetActiveComponent,
	/// so a tree built with the parameterless constructor never reports its active component.
	/// </summary>
	bool m_DidRegisterDebug;


	internal BTSimpleMoverT2(IAgent agent, ICollection collection, bool reflectAgent)
	{
		m_Plugged = true;
		// Every node starts in its init state, so the first TickAgent call for each component
		// passes init true and runs its init forward.
		init0=init2=init3=init4=true;

		Core.Init();
		
		ActiveCollection = collection;
		ActiveContext = 7;
		int lastId = 17;
		LastTickedAction = lastId;
		LastTicked = lastId;
		ActiveID = lastId;
		LastTickedDecorator = 22;
		ActiveComponent = -1;
		TickInit = false;
		TickActive = false;
		
		// Register with Debugger!
		Debugger.Debugging.Register(this, agent);
		m_DidRegisterDebug = true;
		// End register
		Init(agent);

		// The two-argument constructor always passes true here, so the agent is handed to
		// ReflectForwards after Init.
		if (reflectAgent)
			ReflectForwards(agent);
	}
	
	internal BTSimpleMoverT2(IAgent agent, ICollection collection) : this(agent, collection, true)
	{
	}
	private bool m_Plugged = true;
	private bool init0=true,init2=true,init3=true,init4=true;

	
	
	
	
	/// <summary>
	/// Only Core.Init runs here: there is no debugger registration, no agent Init and no forward
	/// reflection.
	/// </summary>
	internal BTSimpleMoverT2()
	{
		Core.Init();
	}
	
	public override System.Type LibraryActions
	{
		get { return typeof(BLSimpleMover.ActionType); }
	}
	
	public override string Name
	{
		get { return "SimpleMover/MoveStopOnCollide_ContinuePathSubtree"; }
	}
	
	public override string ToString()
	{
		return Name;
	}

	/// <summary>
	/// Runs whether or not m_DidRegisterDebug was set.
	/// </summary>
	~BTSimpleMoverT2()
	{
		Debugger.Debugging.Unregister(this);
	}
	
	public override byte[] AssetData
	{
		get { return BLSimpleMover.TreeAssetData(2, this); }
	}
	
	public override bool Plugged
	{
		get { return m_Plugged; }
		set { m_Plugged = value; }
	}

	
	/// <summary>
	/// Records which numbered node (0 to 4, matching TickN and ResetN) is being evaluated. If the
	/// tree registered with the debugger, it also pushes an update so the debugger can show that
	/// node.
	/// </summary>
	void SetActiveComponent(int id)
	{
		ActiveComponent = id;
		
		int lastID = id;


		ActiveReferenceTree = null;

		if (ActiveReferenceTree != null)
		{
			if (ActiveReferenceTree.ID == 0)
			{
				Debugger.Debugging.RegisterReferenceTree(ActiveReferenceTree);
			}
		}

		if (m_DidRegisterDebug)
		{
			Debugger.Debugging.Update(this);
		}
	}
	

	/// <summary>
	/// TickActive stays true for the whole of Tick0 so that a Reset arriving mid-tick is deferred.
	/// Any deferred reset then runs here, after the agent and data are cleared, using the same
	/// agent, sender and data.
	/// </summary>
	public override BehaveResult Tick(IAgent agent, Tree sender, object data)
	{
		TickActive = true;
		
		ActiveAgent = agent;
		ActiveData = data;
		LastTickTime = Resources.Time;
		
		BehaveResult res = Tick0(sender);

		ActiveData = null;
		ActiveAgent = null;
		TickActive = false;

		if (ResetRequest)
			Reset(agent, sender, data);

		return res;
	}
	
	/// <summary>
	/// Forces the tree to reset itself, if applicable.
	/// </summary>
	public override void Reset(IAgent agent, Tree sender, object data)
	{
		// A reset requested during a tick, for example from inside an action, is only recorded
		// here. Tick performs it once Tick0 returns, so node state is not torn down under the
		// running evaluation.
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

		// Restores the same markers that the constructor sets.
		LastTickedAction = 17;
		LastTickedDecorator = 22;
		ActiveContext = 7;
		
	}
	
	/// <summary>
	/// On a component's first tick (init true), its init forward runs first, and a Failure from it
	/// ends the call with Failure. Otherwise the tick forward decides the result, and without one
	/// the sender's active agent is ticked. With init true but no init forward, res stays Success
	/// and the tick step still runs.
	/// </summary>
	public override BehaveResult TickAgent(int id, bool init, Tree sender, string stringParameter, float floatParameter)
	{
		BehaveResult res = BehaveResult.Success;
		ActiveID = id;
		TickInit = init;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch (id)
		{
			case (int)BLSimpleMover.ActionType.ContinueCurrentPathCurve:
				if (init)
				{
					if (AIFContinueCurrentPathCurve != null)
						res = AIFContinueCurrentPathCurve.Invoke(sender);

					if (res == BehaveResult.Failure)
						break;
				}
				
				if (ATFContinueCurrentPathCurve != null)
				{
					res = ATFContinueCurrentPathCurve.Invoke(sender);
					break;
				}
				
				res = sender.ActiveAgent.Tick(sender);
				break;
			case (int)BLSimpleMover.ActionType.WaitForAgentToMove:
				if (init)
				{
					if (AIFWaitForAgentToMove != null)
						res = AIFWaitForAgentToMove.Invoke(sender);

					if (res == BehaveResult.Failure)
						break;
				}
				
				if (ATFWaitForAgentToMove != null)
				{
					res = ATFWaitForAgentToMove.Invoke(sender);
					break;
				}
				
				res = sender.ActiveAgent.Tick(sender);
				break;
			case (int)BLSimpleMover.ActionType.IsCurrentPathRunning:
				if (init)
				{
					if (DIFIsCurrentPathRunning != null)
						res = DIFIsCurrentPathRunning.Invoke(sender);

					if (res == BehaveResult.Failure)
						break;
				}
				
				if (DTFIsCurrentPathRunning != null)
				{
					res = DTFIsCurrentPathRunning.Invoke(sender);
					break;
				}
				
				res = sender.ActiveAgent.Tick(sender);
				break;
			case (int)BLSimpleMover.ActionType.IsNoAgentAhead:
				if (init)
				{
					if (DIFIsNoAgentAhead != null)
						res = DIFIsNoAgentAhead.Invoke(sender);

					if (res == BehaveResult.Failure)
						break;
				}
				
				if (DTFIsNoAgentAhead != null)
				{
					res = DTFIsNoAgentAhead.Invoke(sender);
					break;
				}
				
				res = sender.ActiveAgent.Tick(sender);
				break;
			default:
				// An unknown id fails with a logged error instead of throwing.
				Resources.LogError("Tree evaluation error: Invalid ID: " + id);
				res = BehaveResult.Failure;
				break;
		}
		
		ActiveID = -1;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0;
		
		// Apply an override from the debugger, if any
		if (BLSimpleMover.IsAction(id))
		{


			// Only ids accepted by IsAction can be overridden. The debugger looks up an override
			// for this sender by the enum name of the id, and a present override replaces whatever
			// the forward or agent returned.
			string instanceComponent = ((BLSimpleMover.ActionType)id).ToString();
			if (Debugger.Debugging.HasOverride(sender, instanceComponent))
			{
				res = Debugger.Debugging.GetOverride(sender, instanceComponent);
			}
		}
		
		return res;
	}
	
	/// <summary>
	/// Uses the reset forward if one is set, else resets the sender's active agent. Unlike
	/// TickAgent, an unknown id is silently ignored.
	/// </summary>
	public override void ResetAgent(int id, Tree sender, string stringParameter, float floatParameter)
	{
		ActiveID = id;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch (id)
		{
			case (int)BLSimpleMover.ActionType.ContinueCurrentPathCurve:
				if (ARFContinueCurrentPathCurve != null)
					ARFContinueCurrentPathCurve.Invoke(sender);
				else
					sender.ActiveAgent.Reset(sender);
				break;
			case (int)BLSimpleMover.ActionType.WaitForAgentToMove:
				if (ARFWaitForAgentToMove != null)
					ARFWaitForAgentToMove.Invoke(sender);
				else
					sender.ActiveAgent.Reset(sender);
				break;
			case (int)BLSimpleMover.ActionType.IsCurrentPathRunning:
				if (DRFIsCurrentPathRunning != null)
					DRFIsCurrentPathRunning.Invoke(sender);
				else
					sender.ActiveAgent.Reset(sender);
				break;
			case (int)BLSimpleMover.ActionType.IsNoAgentAhead:
				if (DRFIsNoAgentAhead != null)
					DRFIsNoAgentAhead.Invoke(sender);
				else
					sender.ActiveAgent.Reset(sender);
				break;

		}
		
		ActiveID = -1;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0;
	}

	/// <summary>
	/// The three setters share one shape: they store the delegate in the id's slot and return true,
	/// or return false for ids this tree does not use and change nothing. Passing null clears a
	/// slot, which restores the agent fallback.
	/// </summary>
	public override bool SetInitForward(int id, TickForward forward)
	{
		switch (id)
		{
			case (int)BLSimpleMover.ActionType.ContinueCurrentPathCurve:
				AIFContinueCurrentPathCurve = forward;
				break;
			case (int)BLSimpleMover.ActionType.WaitForAgentToMove:
				AIFWaitForAgentToMove = forward;
				break;
			case (int)BLSimpleMover.ActionType.IsCurrentPathRunning:
				DIFIsCurrentPathRunning = forward;
				break;
			case (int)BLSimpleMover.ActionType.IsNoAgentAhead:
				DIFIsNoAgentAhead = forward;
				break;
			default:
				return false;
		}
		return true;
	}
	
	public override bool SetTickForward(int id, TickForward forward)
	{
		switch (id)
		{
			case (int)BLSimpleMover.ActionType.ContinueCurrentPathCurve:
				ATFContinueCurrentPathCurve = forward;
				break;
			case (int)BLSimpleMover.ActionType.WaitForAgentToMove:
				ATFWaitForAgentToMove = forward;
				break;
			case (int)BLSimpleMover.ActionType.IsCurrentPathRunning:
				DTFIsCurrentPathRunning = forward;
				break;
			case (int)BLSimpleMover.ActionType.IsNoAgentAhead:
				DTFIsNoAgentAhead = forward;
				break;
			default:
				return false;
		}
		return true;
	}
	
	public override bool SetResetForward(int id, ResetForward forward)
	{
		switch (id)
		{
			case (int)BLSimpleMover.ActionType.ContinueCurrentPathCurve:
				ARFContinueCurrentPathCurve = forward;
				break;
			case (int)BLSimpleMover.ActionType.WaitForAgentToMove:
				ARFWaitForAgentToMove = forward;
				break;
			case (int)BLSimpleMover.ActionType.IsCurrentPathRunning:
				DRFIsCurrentPathRunning = forward;
				break;
			case (int)BLSimpleMover.ActionType.IsNoAgentAhead:
				DRFIsNoAgentAhead = forward;
				break;
			default:
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// A null target does nothing; otherwise each of the four component ids, paired with a method
	/// name, is handed to the Tree overload.
	/// </summary>
	public override void ReflectForwards(object target)
	{
		if (target == null)
			return;
		
		
		// Action: ContinueCurrentPathCurveAction
		ReflectForwards(target, (int)BLSimpleMover.ActionType.ContinueCurrentPathCurve, "ContinueCurrentPathCurveAction");

		// Action: WaitForAgentToMoveAction
		ReflectForwards(target, (int)BLSimpleMover.ActionType.WaitForAgentToMove, "WaitForAgentToMoveAction");

		// Decorator: IsCurrentPathRunningDecorator
		ReflectForwards(target, (int)BLSimpleMover.ActionType.IsCurrentPathRunning, "IsCurrentPathRunningDecorator");

		// Decorator: IsNoAgentAheadDecorator
		ReflectForwards(target, (int)BLSimpleMover.ActionType.IsNoAgentAhead, "IsNoAgentAheadDecorator");

	}
	
	/// <summary>
	/// A null slot makes TickAgent or ResetAgent fall back to sender.ActiveAgent.
	/// </summary>
	TickForward AIFContinueCurrentPathCurve, ATFContinueCurrentPathCurve;
	ResetForward ARFContinueCurrentPathCurve;
	TickForward AIFWaitForAgentToMove, ATFWaitForAgentToMove;
	ResetForward ARFWaitForAgentToMove;


	TickForward DIFIsCurrentPathRunning, DTFIsCurrentPathRunning;
	ResetForward DRFIsCurrentPathRunning;
	TickForward DIFIsNoAgentAhead, DTFIsNoAgentAhead;
	ResetForward DRFIsNoAgentAhead;

	/// <summary>
	/// rstN is set when node N is ticked and cleared when it is reset. ResetN therefore skips a
	/// node that has not run since its last reset, and ResetAgent is never called for it.
	/// </summary>
	bool rst0, rst1, rst2, rst3, rst4;


		//$TREETICK$
		BehaveResult Tick0(Tree sender)
		{
			rst0=true;
			SetActiveComponent(0);
            
            // On a debugger break the sender is unplugged. If it had been plugged, the node
            // returns Running without ticking; on later ticks, with the sender still unplugged,
            // evaluation continues past the break.
            if (Debugger.Debugging.ShouldBreak(this, 0))
            {
                var plugged = sender.Plugged;
                sender.Plugged = false;
                if (plugged)
                    return BehaveResult.Running;
            }  
			
			BehaveResult res0 = sender.TickAgent(19, init0, sender, string.Empty, 0F);
			sender.LastTickedDecorator = 19;
			
			// Success runs the sequence and passes its result up. Failure resets this subtree and
			// reports Success, so a failed check ends the subtree without failing the caller.
			// Running still ticks the sequence but always reports Running, and resets the sequence
			// if it finished.
			switch (res0)
			{
				case BehaveResult.Success:

					
					/*Sequence*/
					switch (Tick1(sender))
					{
						case BehaveResult.Success:
							// Last child succeeded
							Reset0(sender);
							return BehaveResult.Success;
						case BehaveResult.Failure:
							Reset0(sender);
							return BehaveResult.Failure;
                        default:
                            // Keeps decorator 19 out of its init state while its child runs, so
                            // the next tick does not rerun the init forward.
                            init0=false;
							return BehaveResult.Running;
					
					}
					break;
				case BehaveResult.Failure:
					Reset0(sender);
					return BehaveResult.Success;
				default:

					/*Sequence*/
					switch (Tick1(sender))
					{
						case BehaveResult.Success:
							Reset1(sender);
							break;
						case BehaveResult.Failure:
							Reset1(sender);
							break;
					}

					init0=false;
					return BehaveResult.Running;
			}
		}
		//$TREERESET$
		void Reset0(Tree sender)
		{
			if (!rst0) return;
			init0=true;

			// The decorator is reset before its child sequence.
			sender.ResetAgent(19, sender, string.Empty, 0F);
			
			Reset1(sender);
			rst0=false;
		}
	/// <summary>
	/// Index of the next sequence child to tick, where 0 is Tick2 and 1 is Tick4. It persists
	/// between ticks while the sequence is Running and returns to 0 in Reset1.
	/// </summary>
	int idx1;
		//$TREETICK$
		BehaveResult Tick1(Tree sender)
		{
			rst1=true;
			SetActiveComponent(1);
            
            // Same break handling as in Tick0.
            if (Debugger.Debugging.ShouldBreak(this, 1))
            {
                var plugged = sender.Plugged;
                sender.Plugged = false;
                if (plugged)
                    return BehaveResult.Running;
            }  

			BehaveResult res1;
			switch(idx1)
			{
				case 0:
					res1 = Tick2(sender);
					break;
				case 1:
					res1 = Tick4(sender);
					break;
                // An out-of-range index resets the sequence and counts it as finished.
                default:
                    Reset1(sender);
                    return BehaveResult.Success;
			}
			switch (res1)
			{
				// Example: Tick2 succeeds, so idx1 becomes 1, and since (1-1)==0, Tick1 recurses
				// and ticks Tick4 within the same call. When Tick4 succeeds, idx1 reaches 2, which
				// resets idx1 to 0 and returns Success.
				case BehaveResult.Success:
					/*sequence*/
					if ((++idx1) >= 2)
					{
						Reset1(sender);
						return BehaveResult.Success;
					}
					return ((idx1-1) == (0)) ? Tick1(sender) : BehaveResult.Running;
				case BehaveResult.Failure:
					Reset1(sender);
					return BehaveResult.Failure;
				default:
					return BehaveResult.Running;
			}
		}
		//$TREERESET$
		void Reset1(Tree sender)
		{
			if (!rst1) return;
			idx1=0;

            // Both children are reset; the rst flag turns the reset into a no-op for a child that
            // has not run.
            Reset2(sender);
			Reset4(sender);
			rst1=false;
		}
		//$TREETICK$
		BehaveResult Tick2(Tree sender)
		{
			rst2=true;
			SetActiveComponent(2);
            
            if (Debugger.Debugging.ShouldBreak(this, 2))
            {
                var plugged = sender.Plugged;
                sender.Plugged = false;
                if (plugged)
                    return BehaveResult.Running;
            }  
			
			BehaveResult res2 = sender.TickAgent(20, init2, sender, string.Empty, 0F);
			sender.LastTickedDecorator = 20;
			
			// Same rules as decorator 19 in Tick0. A Failure of decorator 20 becomes Success, so
			// the sequence still advances to Tick4.
			switch (res2)
			{
				case BehaveResult.Success:

					
					/*Sequence*/
					switch (Tick3(sender))
					{
						case BehaveResult.Success:
							// Last child succeeded
							Reset2(sender);
							return BehaveResult.Success;
						case BehaveResult.Failure:
							Reset2(sender);
							return BehaveResult.Failure;
                        default:
                            // Keeps decorator 20 out of its init state while action 10 is running.
                            init2=false;
							return BehaveResult.Running;
					
					}
					break;
				case BehaveResult.Failure:
					Reset2(sender);
					return BehaveResult.Success;
				default:

					/*Sequence*/
					switch (Tick3(sender))
					{
						case BehaveResult.Success:
							Reset3(sender);
							break;
						case BehaveResult.Failure:
							Reset3(sender);
							break;
					}

					init2=false;
					return BehaveResult.Running;
			}
		}
		//$TREERESET$
		void Reset2(Tree sender)
		{
			if (!rst2) return;
			init2=true;

			sender.ResetAgent(20, sender, string.Empty, 0F);
			
			Reset3(sender);
			rst2=false;
		}
		//$TREETICK$
		BehaveResult Tick3(Tree sender)
		{
			rst3=true;
			SetActiveComponent(3);
            
            if (Debugger.Debugging.ShouldBreak(this, 3))
            {
                var plugged = sender.Plugged;
                sender.Plugged = false;
                if (plugged)
                    return BehaveResult.Running;
            }  
			
			BehaveResult res3 = sender.TickAgent(10, init3, sender, string.Empty, 0F);
			sender.LastTickedAction = 10;
			
			// init3 becomes true again after any finished result, so the next run of action 10
			// starts with its init forward. It stays false while the action is Running.
			init3 = (res3 != BehaveResult.Running);
			switch (res3)
			{
				case BehaveResult.Success:

					Reset3(sender);
					return BehaveResult.Success;
				case BehaveResult.Failure:

					Reset3(sender);
					return BehaveResult.Failure;
				default:
					return BehaveResult.Running;
			}
		}
		//$TREERESET$
		void Reset3(Tree sender)
		{
			if (!rst3) return;
			// Forcing init3 true means an action interrupted while Running restarts with its init
			// step.
			init3=true;

			sender.ResetAgent(10, sender, string.Empty, 0F);
			rst3=false;
		}
		//$TREETICK$
		BehaveResult Tick4(Tree sender)
		{
			rst4=true;
			SetActiveComponent(4);
            
            if (Debugger.Debugging.ShouldBreak(this, 4))
            {
                var plugged = sender.Plugged;
                sender.Plugged = false;
                if (plugged)
                    return BehaveResult.Running;
            }  
			
			BehaveResult res4 = sender.TickAgent(15, init4, sender, string.Empty, 0F);
			sender.LastTickedAction = 15;
			
			// Same init rule as for action 10 in Tick3.
			init4 = (res4 != BehaveResult.Running);
			switch (res4)
			{
				case BehaveResult.Success:

					Reset4(sender);
					return BehaveResult.Success;
				case BehaveResult.Failure:

					Reset4(sender);
					return BehaveResult.Failure;
				default:
					return BehaveResult.Running;
			}
		}
		//$TREERESET$
		void Reset4(Tree sender)
		{
			if (!rst4) return;
			// An interrupted action 15 likewise restarts with its init step.
			init4=true;

			sender.ResetAgent(15, sender, string.Empty, 0F);
			rst4=false;
		}
}
