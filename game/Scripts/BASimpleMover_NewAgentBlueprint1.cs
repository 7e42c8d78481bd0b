/*
 * Supplies a base agent component in which every SimpleMover handler succeeds by default, so a
 * subclass overrides only the handlers it needs. Each Init handler returns Success, each Tick
 * handler forwards to Tick and each Reset handler forwards to Reset. Overriding Tick or Reset
 * therefore changes every handler that is not overridden on its own. The static SupportedTrees
 * list names the two tree types this base serves.
 */
using UnityEngine;
using Behave.Runtime;
using Tree = Behave.Runtime.Tree;

public abstract class BASimpleMover_NewAgentBlueprint1 : MonoBehaviour, Behave.Runtime.IAgent
{
	/// <summary>
	/// Backs SupportedTrees. The getter hands out this same array, so a write to one of its
	/// elements is seen by every caller.
	/// </summary>
	static BLSimpleMover.TreeType[] st = new BLSimpleMover.TreeType[] { BLSimpleMover.TreeType.SimpleMover_MoveStopOnCollide_ContinuePathSubtree,BLSimpleMover.TreeType.SimpleMover_MoveStopOnCollide_Car };
	/// <summary>
	/// Shared fallback for every Tick handler below. Returning Success makes an action or decorator
	/// that is not overridden finish on its first tick.
	/// </summary>
	public virtual BehaveResult Tick(Tree sender)
	{
		return BehaveResult.Success;
	}
	public virtual void Reset(Tree sender)
	{
	}
	/// <summary>
	/// Picks the first listed id. With no ids, the indexing throws IndexOutOfRangeException.
	/// </summary>
	public virtual int SelectTopPriority(Tree sender, params int[] ids)
	{
		return ids[0];
	}
	/// <summary>
	/// The handlers come in groups of three, Init, Tick and Reset, one group for each of the nine
	/// actions and decorators below, and each group follows this same pattern.
	/// </summary>
	public virtual BehaveResult InitCalculateCurveAction(Tree sender)
	{
	    return BehaveResult.Success;
	}
	public virtual BehaveResult TickCalculateCurveAction(Tree sender)
	{
	    return Tick(sender);
	}
	public virtual void ResetCalculateCurveAction(Tree sender)
	{
	    Reset(sender);
	}
	public virtual BehaveResult InitContinueCurrentPathCurveAction(Tree sender)
	{
	    return BehaveResult.Success;
	}
	public virtual BehaveResult TickContinueCurrentPathCurveAction(Tree sender)
	{
	    return Tick(sender);
	}
	public virtual void ResetContinueCurrentPathCurveAction(Tree sender)
	{
	    Reset(sender);
	}
	public virtual BehaveResult InitGetNextDestinationAction(Tree sender)
	{
	    return BehaveResult.Success;
	}
	public virtual BehaveResult TickGetNextDestinationAction(Tree sender)
	{
	    return Tick(sender);
	}
	public virtual void ResetGetNextDestinationAction(Tree sender)
	{
	    Reset(sender);
	}
	public virtual BehaveResult InitNotifyTrafficControllerAction(Tree sender)
	{
	    return BehaveResult.Success;
	}
	public virtual BehaveResult TickNotifyTrafficControllerAction(Tree sender)
	{
	    return Tick(sender);
	}
	public virtual void ResetNotifyTrafficControllerAction(Tree sender)
	{
	    Reset(sender);
	}
	public virtual BehaveResult InitWaitAtIntersectionAction(Tree sender)
	{
	    return BehaveResult.Success;
	}
	public virtual BehaveResult TickWaitAtIntersectionAction(Tree sender)
	{
	    return Tick(sender);
	}
	public virtual void ResetWaitAtIntersectionAction(Tree sender)
	{
	    Reset(sender);
	}
	public virtual BehaveResult InitWaitForAgentToMoveAction(Tree sender)
	{
	    return BehaveResult.Success;
	}
	public virtual BehaveResult TickWaitForAgentToMoveAction(Tree sender)
	{
	    return Tick(sender);
	}
	public virtual void ResetWaitForAgentToMoveAction(Tree sender)
	{
	    Reset(sender);
	}
	public virtual BehaveResult InitCurrentPathStartsAtIntersectionDecorator(Tree sender)
	{
	    return BehaveResult.Success;
	}
	public virtual BehaveResult TickCurrentPathStartsAtIntersectionDecorator(Tree sender)
	{
	    return Tick(sender);
	}
	public virtual void ResetCurrentPathStartsAtIntersectionDecorator(Tree sender)
	{
	    Reset(sender);
	}
	public virtual BehaveResult InitIsCurrentPathRunningDecorator(Tree sender)
	{
	    return BehaveResult.Success;
	}
	public virtual BehaveResult TickIsCurrentPathRunningDecorator(Tree sender)
	{
	    return Tick(sender);
	}
	public virtual void ResetIsCurrentPathRunningDecorator(Tree sender)
	{
	    Reset(sender);
	}
	public virtual BehaveResult InitIsNoAgentAheadDecorator(Tree sender)
	{
	    return BehaveResult.Success;
	}
	public virtual BehaveResult TickIsNoAgentAheadDecorator(Tree sender)
	{
	    return Tick(sender);
	}
	public virtual void ResetIsNoAgentAheadDecorator(Tree sender)
	{
	    Reset(sender);
	}
    /// <summary>
    /// Being static, this lets a caller check which tree types fit before any agent instance
    /// exists.
    /// </summary>
    public static BLSimpleMover.TreeType[] SupportedTrees{ get{ return st; } }
}
