using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The hunters, the runners and the doppelganger decoy, the traffic cars, and the
// player agent driven by the joystick. Each stage is Shibuya1 Stage_01 with an influence map (the hunters'
// and runners' search graph) laid as scene content.
public class StageAgentsTests
{
	// The level's influence map: an n x n grid of points, spacing apart, each linked to its neighbours.
	internal static void Grid (Stage[] stages, int n = 5, float spacing = 10)
	{
		var map = stages[0].influenceMap;
		map._points = new GraphPoint_InfluenceMap[0];
		var points = new GraphPoint[n, n];
		for (int x = 0; x < n; x++)
			for (int z = 0; z < n; z++)
				points[x, z] = map.AddPoint (new Vector3 (x * spacing, 0, z * spacing));
		for (int x = 0; x < n; x++)
			for (int z = 0; z < n; z++) {
				if (x + 1 < n) map.AddNewEdge (points[x, z], points[x + 1, z]);
				if (z + 1 < n) map.AddNewEdge (points[x, z], points[x, z + 1]);
			}
		// The level editor measures each edge.
		foreach (GraphPoint point in map.points)
			foreach (GraphEdge_InfluenceMap edge in point.edges)
				edge.RecalculateLength ();
	}

	// A hunter as its spawner makes it and lets it out.
	internal static AgentHunter Hunter (Vector3 at)
	{
		var hunter = (AgentHunter)Entity.Instantiate ("Hunter/GenericHunterAgentTopDown_Mecanim");
		hunter.transform.position = at;
		hunter.wasReleasedFromSpawner = true;
		return hunter;
	}

	[Fact]
	public void HunterPatrolsSeesChasesAndCatchesThePlayer ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game, content: s => Grid (s));
		AgentPlayer player = StageHarness.SpawnPlayer (game, new Vector3 (40, 0, 40));
		AgentHunter hunter = Hunter (Vector3.zero);
		var visited = new HashSet<Vector3> ();
		bool lockedOn = false;
		game.RunUntil (() => {
			visited.Add (hunter.currentDestination == null ? Vector3.zero : hunter.currentDestination.position);
			lockedOn |= hunter.GetLockedOnTarget () == player && player.dangerLevel == 2;
			return player.IsDead;
		}, 1800);
		Assert.True (visited.Count >= 3, "patrolled " + visited.Count + " points");
		Assert.True (lockedOn, "locked on");
		Assert.True (player.IsDead);
		Assert.True (Vector3.Distance (hunter.transform.position, player.transform.position) <= 0.725f);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void PlayerWalksByTheJoystickDashesAndSensesDanger ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game, content: s => Grid (s));
		AgentPlayer player = StageHarness.SpawnPlayer (game, new Vector3 (20, 0, 0));
		Assert.True (EZGUIInput.Hold ("joystick", new Vector2 (0, 40)));
		game.RunFrames (30);
		Vector3 walked = player.transform.position - new Vector3 (20, 0, 0);
		Assert.True (walked.z > 3 && Mathf.Abs (walked.x) < 0.1f, "walked " + walked);
		// The stick is read against the camera, which has come round behind the player.
		Assert.True (EZGUIInput.Hold ("joystick", new Vector2 (40, 0)));
		Vector3 from = player.transform.position;
		game.RunFrames (30);
		Vector3 right = stage.playerCameraGroup.mainCamera.transform.right, moved = player.transform.position - from;
		Assert.True (moved.x * right.x + moved.z * right.z > 3, "moved " + moved);

		game.Press ("dashButton");
		Assert.True (player.isSprinting && stage.didPlayerSprint);
		from = player.transform.position;
		game.RunFrames (30);
		float sprintSpeed = Vector3.Distance (from, player.transform.position);
		Assert.True (player.sprintPower < 1);
		game.RunUntil (() => !player.isSprinting, 300);
		Assert.True (player.sprintPower <= 0);
		from = player.transform.position;
		game.RunFrames (30);
		Assert.True (Vector3.Distance (from, player.transform.position) < sprintSpeed);
		EZGUIInput.Release ("joystick");
		game.RunFrames (30);
		from = player.transform.position;
		game.RunFrames (10);
		Assert.True (Vector3.Distance (from, player.transform.position) < 0.01f);

		Assert.Equal (0, player.dangerLevel);
		// A hunter 8 m away, looking the other way at a player who stands still.
		AgentHunter hunter = Hunter (player.transform.position + new Vector3 (0, 0, -8));
		hunter.transform.rotation = Quaternion.Euler (0, 180, 0);
		game.RunFrames (15);
		Assert.Equal (1, player.dangerLevel);
		Assert.True (GameUI.instance.hud.hunterLockOn_Glow.activeSelf);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void CarsDriveTheRoadsAndQueueAtIntersections ()
	{
		using var game = new GameHarness ();
		AgentNPCCar[] cars = null;
		Stage stage = StageHarness.Open (game, content: s => {
			// A square block of roads, 40 m a side, with a spur off one corner; two cars that the
			// stage switches on after 1 s of the run.
			var roads = new GameObject ("Roads").AddComponent<EntityGraph_Road> ();
			roads.transform.parent = s[0].transform;
			roads._points = new GraphPoint_Road[0];
			var corners = new[] { new Vector3 (0, 0, 0), new Vector3 (40, 0, 0), new Vector3 (40, 0, 40), new Vector3 (0, 0, 40) }
				.Select (p => roads.AddPoint (p)).ToArray ();
			for (int i = 0; i < 4; i++)
				roads.AddNewEdge (corners[i], corners[(i + 1) % 4]);
			roads.AddNewEdge (corners[1], roads.AddPoint (new Vector3 (80, 0, 0)));
			cars = new[] { new Vector3 (1, 0, 1), new Vector3 (39, 0, 39) }.Select (p => {
				var car = new GameObject ("Car");
				car.SetActive (false);
				car.transform.parent = s[0].transform;
				car.transform.position = p;
				return car.AddComponent<AgentNPCCar> ();
			}).ToArray ();
			var activator = new GameObject ("SpecialCars").AddComponent<SpecialCarActivator> ();
			activator.transform.parent = s[0].transform;
			activator.cars = cars;
			activator.minElapsedSecToActivate = 1;
		});
		StageHarness.SpawnPlayer (game, new Vector3 (20, 0, -30));
		Assert.False (cars[0].gameObject.activeSelf);
		game.RunUntil (() => cars[0].gameObject.activeSelf, 100);
		Assert.Equal (cars, TrafficController.carsCache.OrderBy (c => System.Array.IndexOf (cars, c)));
		var junctions = cars.Select (c => new HashSet<string> ()).ToArray ();
		float closest = float.MaxValue;
		for (int f = 0; f < 30 * 60; f++) {
			game.RunFrames (1);
			for (int i = 0; i < cars.Length; i++) {
				junctions[i].Add (cars[i].intersectionID);
				Vector3 p = cars[i].transform.position;
				// On the road: within its half width (5 m) of a centre line.
				float off = Mathf.Min (Mathf.Min (Mathf.Abs (p.x), Mathf.Abs (p.x - 40)), Mathf.Min (Mathf.Abs (p.z), Mathf.Abs (p.z - 40)));
				Assert.True (off <= 5f, "car " + i + " off the road at " + p);
			}
			closest = Mathf.Min (closest, Vector3.Distance (cars[0].transform.position, cars[1].transform.position));
		}
		Assert.All (junctions, j => Assert.True (j.Count >= 4, "drove through " + j.Count + " junctions"));
		Assert.True (closest > 1, "the cars met: " + closest);

		// The intersection lets one car in at a time, in the order they came.
		var a = new Waiting ();
		var b = new Waiting ();
		TrafficController.AddToIntersectionQueue (a, "J");
		TrafficController.AddToIntersectionQueue (b, "J");
		Assert.True (a.ok && !b.ok);
		TrafficController.RemoveFromIntersection (b, "J");
		Assert.False (b.ok);
		TrafficController.RemoveFromIntersection (a, "J");
		Assert.True (b.ok);
		game.AssertNoExceptions ();
	}

	class Waiting : ITrafficControllerDelegate
	{
		public bool ok;
		public string intersectionID { get { return "J"; } }
		public void OnIntersectionControllerOK () { ok = true; }
	}

	[Fact]
	public void RunnerFleesTheHunterUntilCaughtAndTheDecoyDrawsTheHunter ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game, content: s => Grid (s));
		// The player waits out of the way, beyond the map.
		StageHarness.SpawnPlayer (game, new Vector3 (100, 0, -60));
		var spawn = StageHarness.Build<EntitySpawnNPCRunner> (new Vector3 (20, 0, 20));
		game.RunUntil (() => spawn.IsDone () && spawn.GetSpawnedGameObject ().GetComponent<AgentRunner> ().on, 100);
		var runner = spawn.GetSpawnedGameObject ().GetComponent<AgentRunner> ();
		Assert.Contains (runner.characterName, new[] { "Kenta", "Yui" });
		AgentHunter hunter = Hunter (new Vector3 (20, 0, 8));
		bool sprinted = false, fled = false;
		game.RunUntil (() => {
			if (hunter.GetLockedOnTarget () == runner) {
				sprinted |= runner.isSprinting;
				fled |= Vector3.Distance (runner.transform.position, new Vector3 (20, 0, 20)) > 8;
			}
			return runner.IsDead;
		}, 30 * 60);
		Assert.True (sprinted && fled, "sprinted " + sprinted + ", fled " + fled);
		Assert.True (runner.IsDead && !runner.on);
		Assert.Contains (runner, stage.stageRunnerCage.GetCapturedRunners ());
		Assert.False (stage.playerAgent.IsDead);

		// The doppelganger decoy is a runner to the hunters: the hunter runs it down and catches it.
		var decoy = (GameObject)Object.Instantiate (Resources.Load ("Item Effects/Doppelganger Effect"), hunter.transform.position + hunter.transform.forward * 6, Quaternion.identity);
		game.RunUntil (() => !decoy.activeSelf, 30 * 20);
		Assert.False (decoy.activeSelf);
		Assert.True (decoy.GetComponent<AgentRunnerDoppelganger> ().IsDead);
		Assert.False (stage.playerAgent.IsDead);
		game.RunFrames (30);
		game.AssertNoExceptions ();
	}
}
