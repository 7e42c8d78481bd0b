using System.Collections.Generic;
using Behave.Runtime;
using Xunit;

public class BehaveTreeTests
{
	// Records every forward a tree reaches and answers with the result set for it (Success by default).
	public abstract class RecordingAgent : IAgent
	{
		public readonly List<string> calls = new List<string> ();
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
		public int SelectTopPriority (Tree sender, params int[] IDs) { return IDs[0]; }
	}

	public class Hunter : RecordingAgent
	{
		public BehaveResult TickChaseRunnersAction (Tree t) => Record ("ChaseRunners", t);
		public BehaveResult TickContinueConfusedAnimationAction (Tree t) => Record ("ContinueConfusedAnimation", t);
		public BehaveResult TickContinueScanAreaAction (Tree t) => Record ("ContinueScanArea", t);
		public BehaveResult TickContinueSupriseAnimationAction (Tree t) => Record ("ContinueSupriseAnimation", t);
		public BehaveResult TickContinueToClosestSoundAction (Tree t) => Record ("ContinueToClosestSound", t);
		public BehaveResult TickContinueToHighPriorityLocationAction (Tree t) => Record ("ContinueToHighPriorityLocation", t);
		public BehaveResult TickContinueToNextSearchPointAction (Tree t) => Record ("ContinueToNextSearchPoint", t);
		public BehaveResult TickGetNextSearchPointAction (Tree t) => Record ("GetNextSearchPoint", t);
		public BehaveResult TickRunOutOfSpawnBoxAction (Tree t) => Record ("RunOutOfSpawnBox", t);
		public void ResetRunOutOfSpawnBoxAction (Tree t) => calls.Add ("ResetRunOutOfSpawnBox");
		public BehaveResult TickStartConfusedAnimationAction (Tree t) => Record ("StartConfusedAnimation", t);
		public BehaveResult TickStartGoingToHighPriorityLocationAction (Tree t) => Record ("StartGoingToHighPriorityLocation", t);
		public BehaveResult TickStartScanAreaAction (Tree t) => Record ("StartScanArea", t);
		public BehaveResult TickStartSupriseAnimationAction (Tree t) => Record ("StartSupriseAnimation", t);
		public BehaveResult TickIsNotConfusedDecorator (Tree t) => Record ("IsNotConfused", t);
		public BehaveResult TickNoAudibleRunnersDecorator (Tree t) => Record ("NoAudibleRunners", t);
		public BehaveResult TickNoHighPriorityDestinationDecorator (Tree t) => Record ("NoHighPriorityDestination", t);
		public BehaveResult TickNoLockOnOrVisibleTargetsDecorator (Tree t) => Record ("NoLockOnOrVisibleTargets", t);
	}

	public class Runner : RecordingAgent
	{
		public BehaveResult TickAttackHunterAction (Tree t) => Record ("AttackHunter", t);
		public BehaveResult TickCalculateNewPlanAction (Tree t) => Record ("CalculateNewPlan", t);
		public BehaveResult TickContinueEscapePlanAction (Tree t) => Record ("ContinueEscapePlan", t);
		public void ResetContinueEscapePlanAction (Tree t) => calls.Add ("ResetContinueEscapePlan");
		public BehaveResult TickTryDashAction (Tree t) => Record ("TryDash", t);
		public BehaveResult TickTryUseItemAction (Tree t) => Record ("TryUseItem", t);
		public BehaveResult TickAmNotLockedOnDecorator (Tree t) => Record ("AmNotLockedOn", t);
		public BehaveResult TickIsCurrentPlanSafeDecorator (Tree t) => Record ("IsCurrentPlanSafe", t);
		public BehaveResult TickUsingGunDecorator (Tree t) => Record ("UsingGun", t);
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
	public void HunterTreeTicksAndResetsThroughItsAgentsForwards ()
	{
		var hunter = new Hunter ();
		hunter.results["RunOutOfSpawnBox"] = BehaveResult.Running;
		var tree = BLHunter.InstantiateTree (BLHunter.TreeType.HuntingSet_HuntRunner_new, hunter);
		Assert.IsType<BTHunterT1> (tree);

		Assert.Equal (BehaveResult.Running, tree.Tick ());
		Assert.Equal ("RunOutOfSpawnBox", hunter.calls[^1]);
		Assert.Equal (0, hunter.fallbackTicks);
		tree.Reset ();
		Assert.Equal ("ResetRunOutOfSpawnBox", hunter.calls[^1]);
	}

	[Fact]
	public void RunnerTreeTicksThroughItsAgentsForwards ()
	{
		var runner = new Runner ();
		runner.results["ContinueEscapePlan"] = BehaveResult.Running;
		var tree = BLRunner.InstantiateTree (BLRunner.TreeType.RunningSet_RunFromHunter, runner);
		Assert.IsType<BTRunnerT0> (tree);

		Assert.Equal (BehaveResult.Running, tree.Tick ());
		Assert.Contains ("ContinueEscapePlan", runner.calls);
		Assert.Equal (0, runner.fallbackTicks);
		tree.Reset ();
		Assert.Equal ("ResetContinueEscapePlan", runner.calls[^1]);
	}

	[Fact]
	public void CarTreeRunsItsSubtreeWithTheRootAsSender ()
	{
		var car = new Car ();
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
		Assert.Equal (0, car.fallbackTicks);
		tree.Reset ();
		Assert.Equal ("ResetContinueCurrentPathCurve", car.calls[^1]);
	}
}
