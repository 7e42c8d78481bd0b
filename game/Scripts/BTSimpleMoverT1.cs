/*
 * Runs a behavior tree for a mover agent as node methods written out by hand. Tick enters Tick0, a
 * four-step sequence that fetches a next destination, runs a nested five-step sequence under a
 * decorator, calculates a curve, and then ticks the referenced tree ref7. Leaf nodes call
 * sender.TickAgent with a numeric ID, which dispatches it to a registered forward delegate, to the
 * matching method on a BASimpleMover_NewAgentBlueprint1 agent, or to the agent's generic Tick.
 * Node state lives in idxN (sequence position), initN (whether to run the Init step) and rstN
 * (whether the node ran since its last reset). A Reset requested during a tick waits until Tick
 * finishes.
 */
using System;
using System.Collections.Generic;

using Behave.Runtime;
using Behave.Debugger;

using Behave;

/// <summary>
/// Each node of the tree is a TickN/ResetN pair below, numbered by component ID, and
/// SetActiveComponent reports that ID to the debugger.
/// </summary>
public class BTSimpleMoverT1 : Tree {
	
	/// <summary>
	/// Set only after Debugging.Register in the constructor, so SetActiveComponent pushes no
	/// debugger update before registration.
	/// </summary>
	bool m_DidRegisterDebug = false;
	/// <summary>
	/// Backing field for Plugged, true at start; the breakpoint checks in the TickN methods clear
	/// Plugged on sender, and nothing in this class sets it back to true.
	/// </summary>
	bool m_Plugged = true;
	/// <summary>
	/// Forward delegates come in trios per node ID: the first field replaces the Init step, the
	/// second the Tick step, the third the reset. The first six trios cover action IDs and the last
	/// three cover decorator IDs. A null field makes TickAgent and ResetAgent fall back to the
	/// blueprint agent's methods, so passing null to a SetXForward method restores the default.
	/// </summary>
	TickForward AIFCalculateCurve;
	TickForward ATFCalculateCurve;
	ResetForward ARFCalculateCurve;
	TickForward AIFContinueCurrentPathCurve;
	TickForward ATFContinueCurrentPathCurve;
	ResetForward ARFContinueCurrentPathCurve;
	TickForward AIFGetNextDestination;
	TickForward ATFGetNextDestination;
	ResetForward ARFGetNextDestination;
	TickForward AIFNotifyTrafficController;
	TickForward ATFNotifyTrafficController;
	ResetForward ARFNotifyTrafficController;
	TickForward AIFWaitAtIntersection;
	TickForward ATFWaitAtIntersection;
	ResetForward ARFWaitAtIntersection;
	TickForward AIFWaitForAgentToMove;
	TickForward ATFWaitForAgentToMove;
	ResetForward ARFWaitForAgentToMove;
	TickForward DIFCurrentPathStartsAtIntersection;
	TickForward DTFCurrentPathStartsAtIntersection;
	ResetForward DRFCurrentPathStartsAtIntersection;
	TickForward DIFIsCurrentPathRunning;
	TickForward DTFIsCurrentPathRunning;
	ResetForward DRFIsCurrentPathRunning;
	TickForward DIFIsNoAgentAhead;
	TickForward DTFIsNoAgentAhead;
	ResetForward DRFIsNoAgentAhead;

	/// <summary>
	/// Position of Tick0's sequence among its children, 0 to 3; Reset0 sets it back to 0.
	/// </summary>
	int idx0;
	/// <summary>
	/// rstN is set when node N is ticked and cleared by ResetN, so ResetN on a node that has not
	/// run since its last reset returns without calling ResetAgent.
	/// </summary>
	bool rst0;
	/// <summary>
	/// initN starts true so the first TickAgent for node N runs the Init step; it becomes false
	/// while the node reports Running and true again once the node finishes or is reset.
	/// </summary>
	bool init1 = true;
	bool rst1;
	bool init2 = true;
	bool rst2;
	/// <summary>
	/// Position of Tick3's nested sequence among its children, 0 to 4.
	/// </summary>
	int idx3;
	bool rst3;
	bool init4 = true;
	bool rst4;
	bool init5 = true;
	bool rst5;
	bool init6 = true;
	bool rst6;
	/// <summary>
	/// One referenced-tree instance shared by components 7 and 10: Tick7 and Tick10 both tick it,
	/// and Reset7 and Reset10 both reset it, each guarded by its own rst flag.
	/// </summary>
	BTSimpleMoverT2 ref7 = new BTSimpleMoverT2();
	bool rst7;
	bool init8 = true;
	bool rst8;
	bool init9 = true;
	bool rst9;
	bool rst10;
	
	/// <summary>
	/// Sets the starting bookkeeping before registering with the debugger and calling Init. Reset
	/// writes back the same 17, 22 and 7, so those values must change together. Forwards are
	/// reflected from the agent last, after Init, unless reflectAgent is false.
	/// </summary>
	internal BTSimpleMoverT1( IAgent agent, ICollection collection, bool reflectAgent ) {
		
		Core.Init();
		
		ActiveCollection = collection;
		ActiveContext = 7;
		
		int lastTicked = LastTickedAction = 17;
		LastTicked = lastTicked;
		ActiveID = lastTicked;
		
		LastTickedDecorator = 22;
		ActiveComponent = -1;

		bool valBool = TickInit = TickActive = false;
		
		Debugging.Register( this, agent );
		m_DidRegisterDebug = true;
		
		Init( agent );
		
		if ( reflectAgent ) {
			ReflectForwards( agent );
		}
	}

	/// <summary>
	/// Overload that always reflects forwards from the agent.
	/// </summary>
	internal BTSimpleMoverT1( IAgent agent, ICollection collection ) : this( agent, collection, true ) {
	}

	/// <summary>
	/// Action enum for this tree; TickAgent casts node IDs to it to name debugger overrides, so its
	/// values must line up with the action IDs used here.
	/// </summary>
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
		get { return "SimpleMover/MoveStopOnCollide_Car"; }
	}
	
	public override string ToString() {
		return Name;
	}

	/// <summary>
	/// Pairs with Debugging.Register in the constructor; a finalizer runs only when the garbage
	/// collector collects the tree, so the registration lasts until then.
	/// </summary>
	~BTSimpleMoverT1() {
		Debugging.Unregister( this );
	}

	/// <summary>
	/// Asset bytes come from the library by tree index 1.
	/// </summary>
	public override byte[] AssetData {
		get { return BLSimpleMover.TreeAssetData( 1, this ); }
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
	/// Records which node is running for the debugger. Components 7 and 10 are the two slots that
	/// tick ref7, so both expose it as ActiveReferenceTree; every other ID clears it. A reference
	/// tree whose ID is 0 is registered with the debugger each time it is made active. The update
	/// is pushed only after this tree has been registered.
	/// </summary>
	void SetActiveComponent( int id ) {
		ActiveComponent = id;

		switch ( id ) {
			case 7:
				ActiveReferenceTree = ref7;
				break;
			case 10:
				ActiveReferenceTree = ref7;
				break;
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
	/// Entry point for one tick. ActiveAgent and ActiveData hold values only while Tick0 runs, and
	/// TickActive marks the window in which Reset is deferred. A Reset requested inside the
	/// traversal runs here after Tick0 returns, with the same agent, sender and data. The result of
	/// this tick is still returned unchanged.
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
	/// Calling this during a tick only sets ResetRequest, so node state is never cleared under a
	/// running TickN. Otherwise it resets the root sequence and restores the bookkeeping values the
	/// constructor set.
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
		LastTickedAction = 17;
		LastTickedDecorator = 22;
		ActiveContext = 7;
	}

	/// <summary>
	/// Runs one leaf node by ID. With init true, the Init step runs first: the forward delegate if
	/// set, otherwise the blueprint agent's Init method, and if neither applies the result stays
	/// Success. Only a Failure from Init stops the call, so a Running Init still goes on to the
	/// Tick step in this tree. The Tick step then uses the forward, the blueprint method, or the
	/// agent's generic Tick, in that order.
	/// </summary>
	public override BehaveResult TickAgent( int id, bool init, Tree sender, string stringParameter, float floatParameter ) {
		
		BehaveResult result = BehaveResult.Success;
		ActiveID = id;
		TickInit = init;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch ( id ) {
			case 9: {
				// ActionNode: CalculateCurveAction [9]
				if ( init ) {
					if ( AIFCalculateCurve != null ) {
						result = AIFCalculateCurve( sender );
					}
					else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
						result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).InitCalculateCurveAction( sender );
					}
					if ( result == BehaveResult.Failure ) {
						break;
					}
				}
				if ( ATFCalculateCurve != null ) {
					result = ATFCalculateCurve( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).TickCalculateCurveAction( sender );
				}
				else {
					// Agents that are not blueprint instances get every ID through this one
					// generic Tick; the ActiveID, TickInit and parameter values set above are in
					// place during the call.
					result = sender.ActiveAgent.Tick( sender );
				}
				break;
			}
			case 10: {
				// ActionNode: ContinueCurrentPathCurveAction [10]
				if ( init ) {
					if ( AIFContinueCurrentPathCurve != null ) {
						result = AIFContinueCurrentPathCurve( sender );
					}
					else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
						result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).InitContinueCurrentPathCurveAction( sender );
					}
					if ( result == BehaveResult.Failure ) {
						break;
					}
				}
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
			case 12: {
				// ActionNode: GetNextDestinationAction [12]
				if ( init ) {
					if ( AIFGetNextDestination != null ) {
						result = AIFGetNextDestination( sender );
					}
					else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
						result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).InitGetNextDestinationAction( sender );
					}
					if ( result == BehaveResult.Failure ) {
						break;
					}
				}
				if ( ATFGetNextDestination != null ) {
					result = ATFGetNextDestination( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).TickGetNextDestinationAction( sender );
				}
				else {
					result = sender.ActiveAgent.Tick( sender );
				}
				break;
			}
			case 13: {
				// ActionNode: NotifyTrafficControllerAction [13]
				if ( init ) {
					if ( AIFNotifyTrafficController != null ) {
						result = AIFNotifyTrafficController( sender );
					}
					else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
						result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).InitNotifyTrafficControllerAction( sender );
					}
					if ( result == BehaveResult.Failure ) {
						break;
					}
				}
				if ( ATFNotifyTrafficController != null ) {
					result = ATFNotifyTrafficController( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).TickNotifyTrafficControllerAction( sender );
				}
				else {
					result = sender.ActiveAgent.Tick( sender );
				}
				break;
			}
			case 14: {
				// ActionNode: WaitAtIntersectionAction [14]
				if ( init ) {
					if ( AIFWaitAtIntersection != null ) {
						result = AIFWaitAtIntersection( sender );
					}
					else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
						result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).InitWaitAtIntersectionAction( sender );
					}
					if ( result == BehaveResult.Failure ) {
						break;
					}
				}
				if ( ATFWaitAtIntersection != null ) {
					result = ATFWaitAtIntersection( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).TickWaitAtIntersectionAction( sender );
				}
				else {
					result = sender.ActiveAgent.Tick( sender );
				}
				break;
			}
			case 15: {
				// ActionNode: WaitForAgentToMoveAction [15]
				if ( init ) {
					if ( AIFWaitForAgentToMove != null ) {
						result = AIFWaitForAgentToMove( sender );
					}
					else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
						result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).InitWaitForAgentToMoveAction( sender );
					}
					if ( result == BehaveResult.Failure ) {
						break;
					}
				}
				if ( ATFWaitForAgentToMove != null ) {
					result = ATFWaitForAgentToMove( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).TickWaitForAgentToMoveAction( sender );
				}
				else {
					result = sender.ActiveAgent.Tick( sender );
				}
				break;
			}
			case 18: {
				// CurrentPathStartsAtIntersectionDecorator [18]
				if ( init ) {
					if ( DIFCurrentPathStartsAtIntersection != null ) {
						result = DIFCurrentPathStartsAtIntersection( sender );
					}
					else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
						result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).InitCurrentPathStartsAtIntersectionDecorator( sender );
					}
					if ( result == BehaveResult.Failure ) {
						break;
					}
				}
				if ( DTFCurrentPathStartsAtIntersection != null ) {
					result = DTFCurrentPathStartsAtIntersection( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).TickCurrentPathStartsAtIntersectionDecorator( sender );
				}
				else {
					result = sender.ActiveAgent.Tick( sender );
				}
				break;
			}
			// Of the IDs handled here, the TickN methods of this class pass only 9, 12, 13, 14 and
			// 18; cases 10, 15, 19 and 20 serve other callers of TickAgent on this tree.
			case 19: {
				// IsCurrentPathRunningDecorator [19]
				if ( init ) {
					if ( DIFIsCurrentPathRunning != null ) {
						result = DIFIsCurrentPathRunning( sender );
					}
					else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
						result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).InitIsCurrentPathRunningDecorator( sender );
					}
					if ( result == BehaveResult.Failure ) {
						break;
					}
				}
				if ( DTFIsCurrentPathRunning != null ) {
					result = DTFIsCurrentPathRunning( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).TickIsCurrentPathRunningDecorator( sender );
				}
				else {
					result = sender.ActiveAgent.Tick( sender );
				}
				break;
			}
			case 20: {
				// IsNoAgentAheadDecorator [20]
				if ( init ) {
					if ( DIFIsNoAgentAhead != null ) {
						result = DIFIsNoAgentAhead( sender );
					}
					else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
						result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).InitIsNoAgentAheadDecorator( sender );
					}
					if ( result == BehaveResult.Failure ) {
						break;
					}
				}
				if ( DTFIsNoAgentAhead != null ) {
					result = DTFIsNoAgentAhead( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					result = ( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).TickIsNoAgentAheadDecorator( sender );
				}
				else {
					result = sender.ActiveAgent.Tick( sender );
				}
				break;
			}
			default: {
				// An unknown ID logs an error and fails the node; a TickN method that passes an ID
				// with no case here fails this way.
				Resources.LogError( "Tree evaluation error: Invalid ID: " + id );
				result = BehaveResult.Failure;
				break;
			}
		}
		// ActiveID and the parameters are cleared after every call, including a failed Init or
		// unknown ID, so they hold values only during a node's own call.
		ActiveID = -1;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0;
		// For IDs that BLSimpleMover.IsAction accepts, the debugger can replace the result after
		// the node has already run, so the agent's side effects still happen; the override is
		// looked up by the enum member name of the ID.
		if ( BLSimpleMover.IsAction( id ) ) {
			string debugAction = ( (BLSimpleMover.ActionType)id ).ToString();
			if ( Debugging.HasOverride( sender, debugAction ) ) {
				result = Debugging.GetOverride( sender, debugAction );
			}
		}
		return result;
	}
	
	/// <summary>
	/// Resets one leaf node by ID using the reset forward, the blueprint's Reset method, or the
	/// agent's generic Reset. It has no default case, so an unknown ID does nothing and logs
	/// nothing, though the parameters are still set and cleared.
	/// </summary>
	public override void ResetAgent( int id, Tree sender, string stringParameter, float floatParameter ) {
		ActiveID = id;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch ( id ) {
			case 9: {
				// ActionNode: CalculateCurveAction [9]
				if ( ARFCalculateCurve != null ) {
					ARFCalculateCurve( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).ResetCalculateCurveAction( sender );
				}
				else {
					sender.ActiveAgent.Reset( sender );
				}
				break;
			}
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
			case 12: {
				// ActionNode: GetNextDestinationAction [12]
				if ( ARFGetNextDestination != null ) {
					ARFGetNextDestination( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).ResetGetNextDestinationAction( sender );
				}
				else {
					sender.ActiveAgent.Reset( sender );
				}
				break;
			}
			case 13: {
				// ActionNode: NotifyTrafficControllerAction [13]
				if ( ARFNotifyTrafficController != null ) {
					ARFNotifyTrafficController( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).ResetNotifyTrafficControllerAction( sender );
				}
				else {
					sender.ActiveAgent.Reset( sender );
				}
				break;
			}
			case 14: {
				// ActionNode: WaitAtIntersectionAction [14]
				if ( ARFWaitAtIntersection != null ) {
					ARFWaitAtIntersection( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).ResetWaitAtIntersectionAction( sender );
				}
				else {
					sender.ActiveAgent.Reset( sender );
				}
				break;
			}
			case 15: {
				// ActionNode: WaitForAgentToMoveAction [15]
				if ( ARFWaitForAgentToMove != null ) {
					ARFWaitForAgentToMove( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).ResetWaitForAgentToMoveAction( sender );
				}
				else {
					sender.ActiveAgent.Reset( sender );
				}
				break;
			}
			case 18: {
				// CurrentPathStartsAtIntersectionDecorator [18]
				if ( DRFCurrentPathStartsAtIntersection != null ) {
					DRFCurrentPathStartsAtIntersection( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).ResetCurrentPathStartsAtIntersectionDecorator( sender );
				}
				else {
					sender.ActiveAgent.Reset( sender );
				}
				break;
			}
			case 19: {
				// IsCurrentPathRunningDecorator [19]
				if ( DRFIsCurrentPathRunning != null ) {
					DRFIsCurrentPathRunning( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).ResetIsCurrentPathRunningDecorator( sender );
				}
				else {
					sender.ActiveAgent.Reset( sender );
				}
				break;
			}
			case 20: {
				// IsNoAgentAheadDecorator [20]
				if ( DRFIsNoAgentAhead != null ) {
					DRFIsNoAgentAhead( sender );
				}
				else if ( sender.ActiveAgent is BASimpleMover_NewAgentBlueprint1 ) {
					( (BASimpleMover_NewAgentBlueprint1)sender.ActiveAgent ).ResetIsNoAgentAheadDecorator( sender );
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
	/// Installs the Init-step override for one node ID, or removes it when given null. It returns
	/// false and stores nothing for IDs that have no node.
	/// </summary>
	public override bool SetInitForward( int id, TickForward forward ) {
		switch ( id ) {
			case 9:
				AIFCalculateCurve = forward; break;
			case 10:
				AIFContinueCurrentPathCurve = forward; break;
			case 12:
				AIFGetNextDestination = forward; break;
			case 13:
				AIFNotifyTrafficController = forward; break;
			case 14:
				AIFWaitAtIntersection = forward; break;
			case 15:
				AIFWaitForAgentToMove = forward; break;
			case 18:
				DIFCurrentPathStartsAtIntersection = forward; break;
			case 19:
				DIFIsCurrentPathRunning = forward; break;
			case 20:
				DIFIsNoAgentAhead = forward; break;
			default: return false;
		}
		return true;
	}
	
	/// <summary>
	/// Same ID table as SetInitForward, for the Tick step.
	/// </summary>
	public override bool SetTickForward( int id, TickForward forward ) {
		switch ( id ) {
			case 9:
				ATFCalculateCurve = forward; break;
			case 10:
				ATFContinueCurrentPathCurve = forward; break;
			case 12:
				ATFGetNextDestination = forward; break;
			case 13:
				ATFNotifyTrafficController = forward; break;
			case 14:
				ATFWaitAtIntersection = forward; break;
			case 15:
				ATFWaitForAgentToMove = forward; break;
			case 18:
				DTFCurrentPathStartsAtIntersection = forward; break;
			case 19:
				DTFIsCurrentPathRunning = forward; break;
			case 20:
				DTFIsNoAgentAhead = forward; break;
			default: return false;
		}
		return true;
	}
	
	/// <summary>
	/// Same ID table, for the reset step; ResetAgent is the only reader of these fields.
	/// </summary>
	public override bool SetResetForward( int id, ResetForward forward ) {
		switch ( id ) {
			case 9:
				ARFCalculateCurve = forward; break;
			case 10:
				ARFContinueCurrentPathCurve = forward; break;
			case 12:
				ARFGetNextDestination = forward; break;
			case 13:
				ARFNotifyTrafficController = forward; break;
			case 14:
				ARFWaitAtIntersection = forward; break;
			case 15:
				ARFWaitForAgentToMove = forward; break;
			case 18:
				DRFCurrentPathStartsAtIntersection = forward; break;
			case 19:
				DRFIsCurrentPathRunning = forward; break;
			case 20:
				DRFIsNoAgentAhead = forward; break;
			default: return false;
		}
		return true;
	}

	/// <summary>
	/// Pairs each node ID with its node name and passes both to the base ReflectForwards overload;
	/// a null target is skipped. The ID list matches the cases of the SetXForward methods.
	/// </summary>
	public override void ReflectForwards( object target ) {
		if ( target != null ) {
			ReflectForwards( target, 9, "CalculateCurveAction" );
			ReflectForwards( target, 10, "ContinueCurrentPathCurveAction" );
			ReflectForwards( target, 12, "GetNextDestinationAction" );
			ReflectForwards( target, 13, "NotifyTrafficControllerAction" );
			ReflectForwards( target, 14, "WaitAtIntersectionAction" );
			ReflectForwards( target, 15, "WaitForAgentToMoveAction" );
			ReflectForwards( target, 18, "CurrentPathStartsAtIntersectionDecorator" );
			ReflectForwards( target, 19, "IsCurrentPathRunningDecorator" );
			ReflectForwards( target, 20, "IsNoAgentAheadDecorator" );
		}
	}

	#region _Tick0_
	/// <summary>
	/// Root sequence over four children, Tick1, Tick2, Tick9 and Tick10, with idx0 keeping the
	/// position across ticks. A child Failure resets the whole sequence and fails, and a Running
	/// child keeps idx0 so the next tick resumes there. After child 0 or child 2 succeeds the
	/// method recurses to start the next child in the same tick. When child 1 succeeds it returns
	/// Running, and the next child waits for the next tick.
	/// </summary>
	BehaveResult Tick0( Tree sender ) {
		rst0 = true;
		SetActiveComponent( 0 );
		// Breakpoint check, repeated in each TickN: when the debugger asks to break here and
		// sender is plugged, sender is unplugged and the node returns Running without doing any
		// work. While sender stays unplugged, the check lets the node run normally.
		if ( Debugging.ShouldBreak( this, 0 ) ) {
			bool plugged = sender.Plugged;
			sender.Plugged = false;
			
			if ( plugged ) {
				return BehaveResult.Running;
			}
		}

		BehaveResult result;
		switch ( idx0 ) {
			case 0: result = Tick1( sender ); break;
			case 1: result = Tick2( sender ); break;
			case 2: result = Tick9( sender ); break;
			case 3: result = Tick10( sender ); break;
			default:
				Reset0( sender );
				return BehaveResult.Success;
		}
		switch ( result ) {
			case BehaveResult.Success:
				// Trace: Tick1 succeeds at idx0 0, so idx0 becomes 1, case 0 matches and Tick2
				// runs at once. Tick2 succeeds, idx0 becomes 2, no case matches and Running is
				// returned. On the next tick Tick9 runs, then Tick10 in the same tick, and its
				// success makes idx0 4 and completes the sequence.
				if ( ++idx0 >= 4 ) {
					Reset0( sender );
					return BehaveResult.Success;
				}
				switch ( idx0 - 1 ) {
					case 0:
						return Tick0( sender );
					case 2:
						return Tick0( sender );
				}
				return BehaveResult.Running;
			case BehaveResult.Failure:
				Reset0( sender );
				return BehaveResult.Failure;
			default:
				return BehaveResult.Running;
		}
	}
	/// <summary>
	/// Does nothing unless Tick0 has run since the last reset; otherwise it rewinds idx0 and resets
	/// every child, and each child skips itself if it never ran.
	/// </summary>
	void Reset0( Tree sender ) {
		if ( !rst0 ) {
			return;
		}
		idx0 = 0;
		Reset1( sender );
		Reset2( sender );
		Reset9( sender );
		Reset10( sender );
		rst0 = false;
	}
	#region _Tick1_
	/// <summary>
	/// Leaf for action 12, the first step of the root sequence. On Success or Failure the node
	/// resets itself, so the next run starts with the Init step again.
	/// </summary>
	BehaveResult Tick1( Tree sender ) {
		rst1 = true;
		SetActiveComponent( 1 );
		if ( Debugging.ShouldBreak( this, 1 ) ) {
			bool plugged = sender.Plugged;
			sender.Plugged = false;
			
			if ( plugged ) {
				return BehaveResult.Running;
			}
		}

		BehaveResult result = sender.TickAgent( 12, init1, sender, string.Empty, 0 );
		sender.LastTickedAction = 12; // GetNextDestinationAction
		// Running clears init1 so follow-up ticks skip the Init step; any other result sets it
		// back to true.
		init1 = !( result == BehaveResult.Running );
		switch ( result ) {
            case BehaveResult.Success:
                Reset1( sender );
                return BehaveResult.Success;
            case BehaveResult.Failure:
                Reset1( sender );
                return BehaveResult.Failure;
            default:
                return BehaveResult.Running;
		}
	}
	void Reset1( Tree sender ) {
		if ( !rst1 ) {
			return;
		}
		init1 = true;
		sender.ResetAgent( 12, sender, string.Empty, 0 );
		rst1 = false;
	}
	#endregion
	#region _Tick2_
	/// <summary>
	/// Decorator node 18 guarding the Tick3 sequence. On decorator Success, Tick3 runs and its
	/// result is returned. On Failure, Tick3 is skipped and Success is reported, so Tick0 moves on
	/// without the nested sequence. While the decorator returns Running, Tick3 is still ticked and
	/// this node keeps returning Running.
	/// </summary>
	BehaveResult Tick2( Tree sender ) {
		rst2 = true;
		SetActiveComponent( 2 ); // CurrentPathStartsAtIntersectionDecorator

		if ( Debugging.ShouldBreak( this, 2 ) ) {
			bool plugged = sender.Plugged;
			sender.Plugged = false;
			
			if ( plugged ) {
				return BehaveResult.Running;
			}
		}

		BehaveResult result;
		result = sender.TickAgent( 18, init2, sender, string.Empty, 0 );
		sender.LastTickedDecorator = 18; // CurrentPathStartsAtIntersectionDecorator

		switch ( result ) {
			case BehaveResult.Success:
				result = Tick3( sender );
				switch ( result ) {
					case BehaveResult.Success:
						Reset2( sender );
						return BehaveResult.Success;
					case BehaveResult.Failure:
						Reset2( sender );
						return BehaveResult.Failure;
					default:
						// init2 goes false only after the decorator has passed and the child is
						// still running, so later ticks call the decorator without its Init step
						// until Reset2.
						init2 = false;
						return BehaveResult.Running;
				}
			case BehaveResult.Failure:	
				Reset2( sender );
				// Example: if the decorator fails on the first tick, Reset2 clears the node and
				// Tick0 counts this child as done, advancing idx0 from 1 to 2.
				return BehaveResult.Success;
			default:	// Decorator Returned Running
				result = Tick3( sender );
				switch ( result ) {
					case BehaveResult.Success:
					case BehaveResult.Failure:
						// With the decorator still Running, a finished child is reset so it starts
						// over on the next tick, and its result is dropped.
						Reset3( sender );
						break;
				}
				init2 = false;
				return BehaveResult.Running;
		}
	}
	/// <summary>
	/// Resets the decorator through ResetAgent before resetting the guarded sequence.
	/// </summary>
	void Reset2( Tree sender ) {
		if ( !rst2 ) {
			return;
		}
		init2 = true;
		sender.ResetAgent( 18, sender, string.Empty, 0 );
		Reset3( sender );
		rst2 = false;
	}
	#region _Tick3_
	/// <summary>
	/// Nested sequence over Tick4 to Tick8, tracked by idx3. When child 0 or 1 succeeds it
	/// continues in the same tick. When child 2 or 3 succeeds it returns Running, so the next child
	/// starts next tick. Success of child 4 makes idx3 5 and completes the sequence.
	/// </summary>
	BehaveResult Tick3( Tree sender ) {
		rst3 = true;
		SetActiveComponent( 3 );
		if ( Debugging.ShouldBreak( this, 3 ) ) {
			bool plugged = sender.Plugged;
			sender.Plugged = false;
			
			if ( plugged ) {
				return BehaveResult.Running;
			}
		}

		BehaveResult result;
		switch ( idx3 ) {
			case 0: result = Tick4( sender ); break;
			case 1: result = Tick5( sender ); break;
			case 2: result = Tick6( sender ); break;
			case 3: result = Tick7( sender ); break;
			case 4: result = Tick8( sender ); break;
			default:
				Reset3( sender );
				return BehaveResult.Success;
		}
		switch ( result ) {
			case BehaveResult.Success:
				// Example: in a tick where Tick4 and Tick5 both succeed and Tick6 returns Running,
				// idx3 stays at 2. The next tick resumes at Tick6; once it succeeds idx3 is 3 and
				// Running is returned before Tick7 runs.
				if ( ++idx3 >= 5 ) {
					Reset3( sender );
					return BehaveResult.Success;
				}
				switch ( idx3 - 1 ) {
					case 0:
						return Tick3( sender );
					case 1:
						return Tick3( sender );
					case 4:
						return Tick3( sender );
				}
				return BehaveResult.Running;
			case BehaveResult.Failure:
				Reset3( sender );
				return BehaveResult.Failure;
			default:
				return BehaveResult.Running;
		}
	}
	/// <summary>
	/// Rewinds idx3 and resets all five children; Reset7 resets the shared ref7 only if the Tick7
	/// slot ran.
	/// </summary>
	void Reset3( Tree sender ) {
		if ( !rst3 ) {
			return;
		}
		idx3 = 0;
		Reset4( sender );
		Reset5( sender );
		Reset6( sender );
		Reset7( sender );
		Reset8( sender );
		rst3 = false;
	}
	#region _Tick4_
	/// <summary>
	/// Leaf for action 9 inside the nested sequence. Tick9 drives the same action ID with its own
	/// init and rst flags, so the two slots reset independently.
	/// </summary>
	BehaveResult Tick4( Tree sender ) {
		rst4 = true;
		SetActiveComponent( 4 ); // ActionNode: CalculateCurveAction
		if ( Debugging.ShouldBreak( this, 4 ) ) {
			bool plugged = sender.Plugged;
			sender.Plugged = false;
			
			if ( plugged ) {
				return BehaveResult.Running;
			}
		}

		BehaveResult result = sender.TickAgent( 9, init4, sender, string.Empty, 0 );
		sender.LastTickedAction = 9; // CalculateCurveAction
		init4 = !( result == BehaveResult.Running );
		switch ( result ) {
			case BehaveResult.Success:
				Reset4( sender );
				return BehaveResult.Success;
			case BehaveResult.Failure:
				Reset4( sender );
				return BehaveResult.Failure;
			default:
				return BehaveResult.Running;
		}
	}
	void Reset4( Tree sender ) {
		if ( !rst4 ) {
			return;
		}
		init4 = true;
		sender.ResetAgent( 9, sender, string.Empty, 0 );
		rst4 = false;
	}
	#endregion
	#region _Tick5_
	/// <summary>
	/// Leaf for action 13 with float parameter 1. Tick8 calls the same action with 2, and the
	/// parameter is what separates the two uses of action 13.
	/// </summary>
	BehaveResult Tick5( Tree sender ) {
		rst5 = true;
		SetActiveComponent( 5 ); // ActionNode: NotifyTrafficControllerAction
		if ( Debugging.ShouldBreak( this, 5 ) ) {
			bool plugged = sender.Plugged;
			sender.Plugged = false;
			
			if ( plugged ) {
				return BehaveResult.Running;
			}
		}

		BehaveResult result = sender.TickAgent( 13, init5, sender, string.Empty, 1 );
		sender.LastTickedAction = 13; // NotifyTrafficControllerAction
		init5 = !( result == BehaveResult.Running );
		switch ( result ) {
			case BehaveResult.Success:
				Reset5( sender );
				return BehaveResult.Success;
			case BehaveResult.Failure:
				Reset5( sender );
				return BehaveResult.Failure;
			default:
				return BehaveResult.Running;
		}
	}
	/// <summary>
	/// Resets with the same float parameter used for ticking, so the agent sees which use of action
	/// 13 is being reset.
	/// </summary>
	void Reset5( Tree sender ) {
		if ( !rst5 ) {
			return;
		}
		init5 = true;
		sender.ResetAgent( 13, sender, string.Empty, 1 );
		rst5 = false;
	}
	#endregion
	#region _Tick6_
	/// <summary>
	/// Leaf for action 14; its success ends the tick with Running before Tick7 starts.
	/// </summary>
	BehaveResult Tick6( Tree sender ) {
		rst6 = true;
		SetActiveComponent( 6 ); // ActionNode: WaitAtIntersectionAction
		if ( Debugging.ShouldBreak( this, 6 ) ) {
			bool plugged = sender.Plugged;
			sender.Plugged = false;
			
			if ( plugged ) {
				return BehaveResult.Running;
			}
		}

		BehaveResult result = sender.TickAgent( 14, init6, sender, string.Empty, 0 );
		sender.LastTickedAction = 14; // WaitAtIntersectionAction
		init6 = !( result == BehaveResult.Running );
		switch ( result ) {
			case BehaveResult.Success:
				Reset6( sender );
				return BehaveResult.Success;
			case BehaveResult.Failure:
				Reset6( sender );
				return BehaveResult.Failure;
			default:
				return BehaveResult.Running;
		}
	}
	void Reset6( Tree sender ) {
		if ( !rst6 ) {
			return;
		}
		init6 = true;
		sender.ResetAgent( 14, sender, string.Empty, 0 );
		rst6 = false;
	}
	#endregion
	#region _Tick7_
	/// <summary>
	/// Ticks the shared ref7 with sender's current agent and data and forwards its result. A
	/// finished run is reset here, before Tick10 may tick the same instance later.
	/// </summary>
	BehaveResult Tick7( Tree sender ) {
		rst7 = true;
		SetActiveComponent( 7 );
		if ( Debugging.ShouldBreak( this, 7 ) ) {
			bool plugged = sender.Plugged;
			sender.Plugged = false;
			
			if ( plugged ) {
				return BehaveResult.Running;
			}
		}

		BehaveResult result = ref7.Tick( sender.ActiveAgent, sender, sender.ActiveData );
		switch ( result ) {
			case BehaveResult.Success:
				Reset7( sender );
				return BehaveResult.Success;
			case BehaveResult.Failure:
				Reset7( sender );
				return BehaveResult.Failure;
			default:
				return BehaveResult.Running;
		}
	}
	/// <summary>
	/// ref7 is reset with sender's ActiveAgent and ActiveData, which hold the values set by Tick or
	/// Reset for the current call.
	/// </summary>
	void Reset7( Tree sender ) {
		if ( !rst7 ) {
			return;
		}
		ref7.Reset( sender.ActiveAgent, sender, sender.ActiveData );
		rst7 = false;
	}
	#endregion
	#region _Tick8_
	/// <summary>
	/// Final child of the nested sequence: action 13 again, with float parameter 2. Its success
	/// completes Tick3 and therefore Tick2.
	/// </summary>
	BehaveResult Tick8( Tree sender ) {
		rst8 = true;
		SetActiveComponent( 8 ); // ActionNode: NotifyTrafficControllerAction
		if ( Debugging.ShouldBreak( this, 8 ) ) {
			bool plugged = sender.Plugged;
			sender.Plugged = false;
			
			if ( plugged ) {
				return BehaveResult.Running;
			}
		}

		BehaveResult result = sender.TickAgent( 13, init8, sender, string.Empty, 2 );
		sender.LastTickedAction = 13; // NotifyTrafficControllerAction
		init8 = !( result == BehaveResult.Running );
		switch ( result ) {
			case BehaveResult.Success:
				Reset8( sender );
				return BehaveResult.Success;
			case BehaveResult.Failure:
				Reset8( sender );
				return BehaveResult.Failure;
			default:
				return BehaveResult.Running;
		}
	}
	void Reset8( Tree sender ) {
		if ( !rst8 ) {
			return;
		}
		init8 = true;
		sender.ResetAgent( 13, sender, string.Empty, 2 );
		rst8 = false;
	}
	#endregion
	#endregion
	#region _Tick9_
	/// <summary>
	/// Action 9 in the root sequence, run after the decorator branch; its success continues
	/// straight into Tick10 in the same tick.
	/// </summary>
	BehaveResult Tick9( Tree sender ) {
		rst9 = true;
		SetActiveComponent( 9 ); // ActionNode: CalculateCurveAction
		if ( Debugging.ShouldBreak( this, 9 ) ) {
			bool plugged = sender.Plugged;
			sender.Plugged = false;
			
			if ( plugged ) {
				return BehaveResult.Running;
			}
		}

		BehaveResult result = sender.TickAgent( 9, init9, sender, string.Empty, 0 );
		sender.LastTickedAction = 9; // CalculateCurveAction
		init9 = !( result == BehaveResult.Running );
		switch ( result ) {
			case BehaveResult.Success:
				Reset9( sender );
				return BehaveResult.Success;
			case BehaveResult.Failure:
				Reset9( sender );
				return BehaveResult.Failure;
			default:
				return BehaveResult.Running;
		}
	}
	void Reset9( Tree sender ) {
		if ( !rst9 ) {
			return;
		}
		init9 = true;
		sender.ResetAgent( 9, sender, string.Empty, 0 );
		rst9 = false;
	}
	#endregion
	#region _Tick10_
	/// <summary>
	/// Second slot that ticks ref7, as the last child of the root sequence; its success completes
	/// Tick0. It shares the instance with Tick7, and whichever slot finishes resets it.
	/// </summary>
	BehaveResult Tick10( Tree sender ) {
		rst10 = true;
		SetActiveComponent( 10 );
		if ( Debugging.ShouldBreak( this, 10 ) ) {
			bool plugged = sender.Plugged;
			sender.Plugged = false;
			
			if ( plugged ) {
				return BehaveResult.Running;
			}
		}

		BehaveResult result = ref7.Tick( sender.ActiveAgent, sender, sender.ActiveData );
		switch ( result ) {
			case BehaveResult.Success:
				Reset10( sender );
				return BehaveResult.Success;
			case BehaveResult.Failure:
				Reset10( sender );
				return BehaveResult.Failure;
			default:
				return BehaveResult.Running;
		}
	}
	/// <summary>
	/// Resets ref7 only if this slot ran since its last reset. Reset0 calls it and also reaches
	/// Reset7 through Reset2, so one Reset0 can reset ref7 twice.
	/// </summary>
	void Reset10( Tree sender ) {
		if ( !rst10 ) {
			return;
		}
		ref7.Reset( sender.ActiveAgent, sender, sender.ActiveData );
		rst10 = false;
	}
	#endregion
	#endregion
	#endregion
}
