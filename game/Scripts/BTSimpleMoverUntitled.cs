/*
 * Runs a one-node behavior tree for the mover agent: each Tick calls Tick0, which hands action 10
 * to TickAgent and returns its result, resetting the node when it finishes. TickAgent routes the
 * action to a forward delegate, the blueprint agent's methods, or the agent's generic Tick. init0
 * and rst0 carry the node's Init and reset state between ticks. A Reset that arrives during a tick
 * is deferred until Tick0 returns.
 */
using System;
using System.Collections.Generic;

using Behave.Runtime;
using Behave.Debugger;

using Behave;

/* ------------------------------
 *  
 *  Referenced Assets:
 *  - Assets/AI/SimpleMover/Untitled/ContinueCurrentPathCurve.btvar
 *
 *  Behavior Tree Templates:
 *

Template: ```Untitled.bt```
[01] Repeater
[02] 	ActionNode: ContinueCurrentPathCurveAction [10]
 * 
 * ------------------------------*/
public partial class BTSimpleMoverUntitled : Tree {
	
	bool m_DidRegisterDebug = false;
	bool m_Plugged = true;
	/// <summary>
	/// Forward trio for action 10: Init step, Tick step and reset; null falls back to the blueprint
	/// agent.
	/// </summary>
	TickForward AIFContinueCurrentPathCurve;
	TickForward ATFContinueCurrentPathCurve;
	ResetForward ARFContinueCurrentPathCurve;

	/// <summary>
	/// init0 starts true so the first call runs the Init step; rst0 records that Tick0 has run
	/// since the last reset.
	/// </summary>
	bool init0 = true;
	bool rst0;
	
	/// <summary>
	/// Sets context 1 and last-ticked IDs 16 and 22 before registering with the debugger and
	/// calling Init; Reset restores these same three values, so they must change together.
	/// </summary>
	internal BTSimpleMoverUntitled( IAgent agent, ICollection collection, bool reflectAgent ) {
		
		Core.Init();
		
		ActiveCollection = collection;
		ActiveContext = 1; // Root_Sub
		
		int lastTicked = LastTickedAction = 16; // SimpleMover Null
		LastTicked = lastTicked;
		ActiveID = lastTicked;
		
		LastTickedDecorator = 22; // SimpleMover Null
		ActiveComponent = -1;

		bool valBool = TickInit = TickActive = false;
		
		Debugging.Register( this, agent );
		m_DidRegisterDebug = true;
		
		Init( agent );
		
		if ( reflectAgent ) {
			ReflectForwards( agent );
		}
	}

	internal BTSimpleMoverUntitled( IAgent agent, ICollection collection ) : this( agent, collection, true ) {
	}

	public override Type LibraryActions {
		get { return typeof( BLSimpleMover.ActionType ); }
	}

	#region Template Properties
	#region Action Properties
	#endregion
	#region Decorator Properties
	#endregion
	#endregion
	
	public override string Name {
		get { return "SimpleMover/Untitled"; }
	}
	
	public override string ToString() {
		return Name;
	}

	~BTSimpleMoverUntitled() {
		Debugging.Unregister( this );
	}

	/// <summary>
	/// Asset bytes come from the library by tree index 2.
	/// </summary>
	public override byte[] AssetData {
		get { return BLSimpleMover.TreeAssetData( 2, this ); }
	}
	
	public override bool Plugged {
		get {
			return m_Plugged;
		}
		set {
			m_Plugged = value;
		}
	}
	
	/// <summary>
	/// No component here maps to a reference tree, so ActiveReferenceTree is always cleared and the
	/// call only reports the active component.
	/// </summary>
	void SetActiveComponent( int id ) {
		ActiveComponent = id;

		switch ( id ) {
			default:
				ActiveReferenceTree = null;
				break;
		}
		
		if ( ActiveReferenceTree != null	&&	ActiveReferenceTree.ID == 0 ) {
			Debugging.RegisterReferenceTree( ActiveReferenceTree );
		}
		
		if ( m_DidRegisterDebug ) {
			Debugging.Update( this );
		}
	}

	/// <summary>
	/// Runs Tick0 with agent and data held on the tree only for the call; a Reset requested
	/// meanwhile runs afterward.
	/// </summary>
	public override BehaveResult Tick( IAgent agent, Tree sender, object data ) {
		
		TickActive = true;
		
		ActiveAgent = agent;
		ActiveData = data;
		
		LastTickTime = Resources.Time;

		BehaveResult result = Tick0( sender );
		
		ActiveData = null;
		ActiveAgent = null;
		TickActive = false;
		
		if ( ResetRequest ) {
			Reset( agent, sender, data );
		}
		
		return result;
	}
	
	/// <summary>
	/// Deferred while TickActive is set; otherwise it resets the node and restores the
	/// constructor's bookkeeping values.
	/// </summary>
	public override void Reset( IAgent agent, Tree sender, object data ) {
		
		if ( TickActive ) {
			ResetRequest = true;
			return;
		}
		ResetRequest = false;
		
		ActiveAgent = agent;
		ActiveData = data;
		
		Reset0( sender );
		
		ActiveData = null;
		ActiveAgent = null;
		LastTickedAction = 16; // SimpleMover Null
		LastTickedDecorator = 22; // SimpleMover Null
		ActiveContext = 1; // Root_Sub
	}

	/// <summary>
	/// Handles only ID 10; any other ID logs an error and fails. A debugger override for an action
	/// ID replaces the result after the node has run.
	/// </summary>
	public override BehaveResult TickAgent( int id, bool init, Tree sender, string stringParameter, float floatParameter ) {
		
		BehaveResult result = BehaveResult.Success;
		ActiveID = id;
		TickInit = init;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch ( id ) {
			case 10: {
				// ActionNode: ContinueCurrentPathCurveAction [10]
				if ( init ) {
					if ( AIFContinueCurrentPathCurve != null ) {
						result = AIFContinueCurrentPathCurve( sender );
					}
					else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
						result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).InitContinueCurrentPathCurveAction( sender );
					}
					// In this tree a Running Init ends the call before the Tick step. A failed
					// Init also ends the call before the Tick step.
					if ( result != BehaveResult.Success ) {
						break;
					}
				}
				// Trace with Tick0: if Init returns Running, this call returns Running without
				// ticking. Tick0 then sets init0 false, so the next tick skips Init and runs only
				// this Tick step.
				if ( ATFContinueCurrentPathCurve != null ) {
					result = ATFContinueCurrentPathCurve( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).TickContinueCurrentPathCurveAction( sender );
				}
				else {
					result = sender.ActiveAgent.Tick( sender );
				}
				break;
			}
			default: {
				Resources.LogError( "Tree evaluation error: Invalid ID: " + id );
				result = BehaveResult.Failure;
				break;
			}
		}
		ActiveID = -1;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0;
		if ( BLSimpleMover.IsAction( id ) ) {
			string debugAction = ( (BLSimpleMover.ActionType)id ).ToString();
			if ( Debugging.HasOverride( sender, debugAction ) ) {
				result = Debugging.GetOverride( sender, debugAction );
			}
		}
		return result;
	}
	
	/// <summary>
	/// Resets action 10; any other ID is ignored without logging.
	/// </summary>
	public override void ResetAgent( int id, Tree sender, string stringParameter, float floatParameter ) {
		ActiveID = id;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch ( id ) {
			case 10: {
				// ActionNode: ContinueCurrentPathCurveAction [10]
				if ( ARFContinueCurrentPathCurve != null ) {
					ARFContinueCurrentPathCurve( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).ResetContinueCurrentPathCurveAction( sender );
				}
				else {
					sender.ActiveAgent.Reset( sender );
				}
				break;
			}
		}
		ActiveID = -1;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0;
	}

	/// <summary>
	/// Returns false for any ID but 10.
	/// </summary>
	public override bool SetInitForward( int id, TickForward forward ) {
		switch ( id ) {
			case 10:
				AIFContinueCurrentPathCurve = forward; break;
			default: return false;
		}
		return true;
	}
	
	public override bool SetTickForward( int id, TickForward forward ) {
		switch ( id ) {
			case 10:
				ATFContinueCurrentPathCurve = forward; break;
			default: return false;
		}
		return true;
	}
	
	public override bool SetResetForward( int id, ResetForward forward ) {
		switch ( id ) {
			case 10:
				ARFContinueCurrentPathCurve = forward; break;
			default: return false;
		}
		return true;
	}

	public override void ReflectForwards( object target ) {
		if ( target != null ) {
			ReflectForwards( target, 10, "ContinueCurrentPathCurveAction" );
		}
	}

	#region _Tick0_
	/*  [0] Repeater [0x0000000A] {REPEAT, RUN}  */
	/*  [1] 	(invalid)  */
	/*  [2] 	ActionNode: ContinueCurrentPathCurveAction [0x0000000A]  */
	BehaveResult Tick0( Tree sender ) {
		rst0 = true;
		SetActiveComponent( 0 );
		// Here the check returns Running only when sender was already unplugged; the first tick
		// that hits the breakpoint unplugs sender and still runs the node.
		if ( Debugging.ShouldBreak( this, 0 ) ) {
			bool plugged = sender.Plugged;
			sender.Plugged = false;
			
			if ( !plugged ) {
				return BehaveResult.Running;
			}
		}

		/*  [2] 	ActionNode: ContinueCurrentPathCurveAction [0x0000000A]  */
		BehaveResult result = sender.TickAgent( 10, init0, sender, string.Empty, 0 );
		sender.LastTickedAction = 10; // ContinueCurrentPathCurveAction
		// Running clears init0 so later ticks skip Init; Success or Failure also reset the node,
		// so a new run starts with Init.
		init0 = !( result == BehaveResult.Running );
		switch ( result ) {
			case BehaveResult.Success:
				Reset0( sender );
				return BehaveResult.Success;
			case BehaveResult.Failure:
				Reset0( sender );
				return BehaveResult.Failure;
			default:
				return BehaveResult.Running;
		}
	}
	/// <summary>
	/// Skips when Tick0 has not run since the last reset, so a reset from Reset after the node
	/// already reset itself does not call ResetAgent again.
	/// </summary>
	void Reset0( Tree sender ) {
		if ( !rst0 ) {
			return;
		}
		init0 = true;
		sender.ResetAgent( 10, sender, string.Empty, 0 );
		rst0 = false;
	}
	#endregion
}
