/*
 * Checks that a car behaviour tree built by BLSimpleMover calls the agent's named Tick and Reset
 * methods for its leaves, passing the root tree as sender. The recording agent logs each leaf name
 * and its sender in two parallel lists. It answers with a preset result, or Success when none is
 * set, and its generic Tick only counts. The test presets answers, ticks four times, then checks
 * the sender, that no generic tick happened, and what Reset reaches.
 */
using System.Collections.Generic;
using Behave.Runtime;
using Xunit;

public class BehaveTreeTests
{
	// Records every forward a tree reaches and answers with the result set for it (Success by default).
	public abstract class RecordingAgent : IAgent
	{
		public readonly List<string> calls = new List<string> ();
		/// <summary>
		/// Kept index-aligned with calls, so calls.IndexOf(name) finds the sender of that leaf's
		/// first call.
		/// </summary>
		public readonly List<Tree> senders = new List<Tree> ();
		public readonly Dictionary<string, BehaveResult> results = new Dictionary<string, BehaveResult> ();
		public int fallbackTicks;

		protected BehaveResult Record (string name, Tree sender)
		{
			calls.Add (name);
			senders.Add (sender);
			return results.TryGetValue (name, out var result) ? result : BehaveResult.Success;
		}

		public BehaveResult Tick (Tree sender) { fallbackTicks++; return BehaveResult.Success; }
		public void Reset (Tree sender) { calls.Add ("Reset(fallback)"); }
		/// <summary>
		/// Returns the first of the given IDs.
		/// </summary>
		public int SelectTopPriority (Tree sender, params int[] IDs) { return IDs[0]; }
	}

	public class Car : RecordingAgent
	{
		public BehaveResult TickCalculateCurveAction (Tree t) => Record ("CalculateCurve", t);
		public BehaveResult TickContinueCurrentPathCurveAction (Tree t) => Record ("ContinueCurrentPathCurve", t);
		public void ResetContinueCurrentPathCurveAction (Tree t) => calls.Add ("ResetContinueCurrentPathCurve");
		public BehaveResult TickGetNextDestinationAction (Tree t) => Record ("GetNextDestination", t);
		public BehaveResult TickNotifyTrafficControllerAction (Tree t) => Record ("NotifyTrafficController", t);
		public BehaveResult TickWaitAtIntersectionAction (Tree t) => Record ("WaitAtIntersection", t);
		public BehaveResult TickWaitForAgentToMoveAction (Tree t) => Record ("WaitForAgentToMove", t);
		public BehaveResult TickCurrentPathStartsAtIntersectionDecorator (Tree t) => Record ("CurrentPathStartsAtIntersection", t);
		public BehaveResult TickIsCurrentPathRunningDecorator (Tree t) => Record ("IsCurrentPathRunning", t);
		public BehaveResult TickIsNoAgentAheadDecorator (Tree t) => Record ("IsNoAgentAhead", t);
	}

	[Fact]
	public void CarTreeRunsItsSubtreeWithTheRootAsSender ()
	{
		var car = new Car ();
		// These answers steer the tree's branches; the curve action answering Running keeps it
		// active, so the later Reset reaches its reset method.
		car.results["CurrentPathStartsAtIntersection"] = BehaveResult.Failure;
		car.results["ContinueCurrentPathCurve"] = BehaveResult.Running;
		var tree = BLSimpleMover.InstantiateTree (BLSimpleMover.TreeType.SimpleMover_MoveStopOnCollide_Car, car);
		Assert.IsType<BTSimpleMoverT1> (tree);

		for (int i = 0; i < 4; i++)
			tree.Tick ();

		int curve = car.calls.IndexOf ("ContinueCurrentPathCurve");
		Assert.True (curve >= 0, string.Join (",", car.calls));
		Assert.Contains ("IsCurrentPathRunning", car.calls);
		// The subtree hands its leaves to the root tree, which dispatches them to the agent.
		Assert.Same (tree, car.senders[curve]);
		// Zero means the generic Tick was never reached during the four ticks.
		Assert.Equal (0, car.fallbackTicks);
		tree.Reset ();
		Assert.Equal ("ResetContinueCurrentPathCurve", car.calls[^1]);
	}
}
