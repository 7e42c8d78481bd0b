/*
 * Builds scene content in code on Shibuya1 Stage_01 and drives the game frame by frame through
 * GameHarness to check hiding places, warp spots, the runner cage, influence-map danger, road
 * edges, NPC chat bubbles, dialogs and the keypad. Point and Trigger are the building helpers the
 * scene helpers (Dumpster, Manhole, Bubble) and the tests share. Every test opens the stage with
 * StageAgentsTests.Grid as content, spawns the player, then steers it by pressing named buttons,
 * holding the joystick and running frames until a condition holds or a frame budget runs out. Each
 * test ends with AssertNoExceptions, so an error the engine loop caught fails the test even when
 * every other assertion passed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Hiding places, warp spots, the runner cage, the influence map and road graphs,
// and the NPCs' chat bubbles, dialogs and keypad, on Shibuya1 Stage_01 with scene content built by the test.
public class StagePlacesTests
{
	/// <summary>
	/// A named marker transform, a child of parent, placed at a world position; the scene objects
	/// below read their entry points, camera spots and door poses from such markers.
	/// </summary>
	static Transform Point (Transform parent, string name, Vector3 at)
	{
		var t = new GameObject (name).transform;
		t.parent = parent;
		t.position = at;
		return t;
	}

	/// <summary>
	/// setup runs inside Build's own setup, so after Serialized has filled empty fields and before
	/// the object is switched on. The box collider therefore already exists when the object wakes,
	/// which lets an agent already standing in it, such as a player spawned there, be picked up.
	/// </summary>
	static T Trigger<T> (Vector3 at, Vector3 size, System.Action<T> setup) where T : Component
	{
		return StageHarness.Build<T> (at, c => {
			var box = c.gameObject.AddComponent<BoxCollider> ();
			box.isTrigger = true;
			box.size = size;
			setup (c);
		});
	}

	// A dumpster to hide in: the player's spawn is inside its trigger.
	static EntityHidingPlace Dumpster (Vector3 at)
	{
		// The 3x2x3 box centred on at spans z from at.z-1.5 to at.z+1.5; a spawn half a unit south
		// of at, as in the test below, starts inside it.
		return Trigger<EntityHidingPlace> (at, new Vector3 (3, 2, 3), h => {
			h.entryTransform = Point (h.transform, "Entry", at + new Vector3 (0, 0, -1));
			h.entryAnimCameraTransform = Point (h.transform, "EntryCamera", at + new Vector3 (-2, 2, -3));
			h.hidingCameraFullShut = Point (h.transform, "Shut", at + new Vector3 (0, 1, 0));
			h.hidingCameraFullOpen = Point (h.transform, "Open", at + new Vector3 (0, 1, -0.5f));
			h.hidingCameraInitialTarget = Point (h.transform, "Look", at + new Vector3 (0, 1, -3));
			var door = Point (h.transform, "Lid", at + Vector3.up);
			h.hidingDoor = new[] { door.gameObject };
			h.hidingDoorFullShut = new[] { Point (h.transform, "LidShut", at) };
			h.hidingDoorFullOpen = new[] { Point (h.transform, "LidOpen", at) };
			// The open lid pose differs from the shut one only by this tilt about x; both sit at
			// the same position.
			h.hidingDoorFullOpen[0].localRotation = Quaternion.Euler (-80, 0, 0);
			h.entryAnimName = "HideEnter";
			h.exitAnimName = "HideExit";
			// Empty action lists, so entering and leaving the place run no level actions.
			h.triggerOnAgentEntered = h.triggerOnAgentExited = new Action[0];
		});
	}

	[Fact]
	public void PlayerHidesUnseenComesOutAndIsThrownOutWhenTheTimeIsUp ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game, content: s => StageAgentsTests.Grid (s));
		EntityHidingPlace place = Dumpster (new Vector3 (12, 0, 12));
		AgentPlayer player = StageHarness.SpawnPlayer (game, new Vector3 (12, 0, 11.5f));
		// The player spawns inside the trigger, so the place becomes the context target without
		// any walking; the wait also requires the button itself to be shown.
		game.RunUntil (() => GameUI.instance.IsContextTarget (place) && GameUI.instance.hud.contextButton.gameObject.activeInHierarchy, 100);
		Assert.Equal ((int)ContextButtonIcon.Hide, GameUI.instance.hud.contextButtonIcon.CurAnimIndex);

		game.Press ("contextButton");
		// Hiding hands control to the first-person controller, so the wait ends once that
		// controller is enabled.
		game.RunUntil (() => player.controller1stPerson.controlEnabled, 100);
		Assert.Same (place, player.hidingPlace);
		Assert.True (stage.didPlayerHide && !player.controller3rdPerson.controlEnabled && !player.navAgent.enabled);
		Assert.False (player.transform.GetChild (0).gameObject.activeSelf);
		Assert.Equal (0f, place.GetPercentOpen ());
		Assert.Equal ((int)ContextButtonIcon.Unhide, GameUI.instance.hud.contextButtonIcon.CurAnimIndex);

		// A hunter walks up to the shut dumpster: it neither sees nor catches the player inside.
		AgentHunter hunter = StageAgentsTests.Hunter (new Vector3 (12, 0, 6));
		// Checked on every frame rather than once at the end, so a lock-on that is gained and then
		// lost again still fails the test.
		for (int i = 0; i < 90; i++) {
			game.RunFrames (1);
			Assert.Null (hunter.GetLockedOnTarget ());
		}
		Assert.False (player.IsDead);
		hunter.gameObject.SetActive (false);

		game.Press ("contextButton");
		game.RunUntil (() => player.controller3rdPerson.controlEnabled, 100);
		Assert.Null (player.hidingPlace);
		Assert.True (player.navAgent.enabled && !player.controller1stPerson.controlEnabled);
		Assert.True (player.transform.GetChild (0).gameObject.activeSelf);
		// Coming out puts the player on the entry marker, at+(0,0,-1), that is (12,0,11).
		Assert.True (Vector3.Distance (place.entryTransform.position, player.transform.position) < 0.01f);

		// The place's 20 s run only while someone is inside: 3 s are gone, the rest throws the player out.
		Assert.True (place.GetTimePercentRemaining () < 1 && place.GetTimePercentRemaining () > 0.8f);
		// The entry marker lies inside the trigger box (z 10.5 to 13.5), yet right after coming
		// out the place is not offered, so the player walks south out of it and then north until
		// it is offered again.
		Assert.False (GameUI.instance.IsContextTarget (place));
		EZGUIInput.Hold ("joystick", new Vector2 (0, -40));
		game.RunFrames (20);
		EZGUIInput.Release ("joystick");
		game.RunFrames (30);
		EZGUIInput.Hold ("joystick", new Vector2 (0, 40));
		game.RunUntil (() => GameUI.instance.IsContextTarget (place), 60);
		EZGUIInput.Release ("joystick");
		game.Press ("contextButton");
		game.RunUntil (() => player.hidingPlace == place, 60);
		// The place throws the player out when its time runs out; after that it takes no one at
		// all.
		game.RunUntil (() => player.hidingPlace == null, 30 * 20);
		Assert.Null (player.hidingPlace);
		Assert.True (player.controller3rdPerson.controlEnabled);
		Assert.False (place.AgentCanEnter (player));
		game.AssertNoExceptions ();
	}

	/// <summary>
	/// A warp spot with no doors: the empty door arrays leave nothing to animate.
	/// </summary>
	static EntityWarpSpot Manhole (Vector3 at)
	{
		return Trigger<EntityWarpSpot> (at, new Vector3 (3, 2, 3), w => {
			w.entryTransform = Point (w.transform, "Entry", at + new Vector3 (0, 0, -1));
			w.entryAnimCameraTransform = Point (w.transform, "EntryCamera", at + new Vector3 (-2, 2, -3));
			w.warpDoor = new GameObject[0];
			w.warpDoorFullOpen = w.warpDoorFullShut = new Transform[0];
			w.entryAnimName = "WarpEnter";
			w.exitAnimName = "WarpExit";
			w.triggerOnAgentEntered = w.triggerOnAgentExited = new Action[0];
		});
	}

	[Fact]
	public void PlayerWarpsToTheLinkedSpot ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game, content: s => StageAgentsTests.Grid (s));
		// The link runs one way only: to.warpTo stays unset.
		EntityWarpSpot from = Manhole (new Vector3 (12, 0, 12)), to = Manhole (new Vector3 (30, 0, 36));
		from.warpTo = to;
		AgentPlayer player = StageHarness.SpawnPlayer (game, new Vector3 (12, 0, 11.5f));
		game.RunUntil (() => GameUI.instance.IsContextTarget (from) && GameUI.instance.hud.contextButton.gameObject.activeInHierarchy, 100);
		Assert.Equal ((int)ContextButtonIcon.Interact, GameUI.instance.hud.contextButtonIcon.CurAnimIndex);

		game.Press ("contextButton");
		// The spot takes the player as soon as the button is pressed, before any frame has run.
		Assert.Same (from, player.warpSpot);
		game.RunUntil (() => player.warpSpot == null && player.controller3rdPerson.controlEnabled, 100);
		// The player arrives at the linked spot's entry marker, (30,0,35).
		Assert.True (Vector3.Distance (to.entryTransform.position, player.transform.position) < 0.01f, "at " + player.transform.position);
		Assert.True (player.navAgent.enabled && player.transform.GetChild (0).gameObject.activeSelf);
		Assert.Null (from.warpAgent);
		Assert.Null (to.warpAgent);
		Assert.Equal (1f, Time.timeScale);
		game.RunFrames (2);
		// Two frames let the camera rig catch up with the player's new place.
		Assert.True (Vector3.Distance (stage.playerCameraGroup.transform.position, player.transform.position) < 10);
		// A spot linked to nothing takes no one.
		Assert.False (to.AgentCanEnter (player));
		game.AssertNoExceptions ();
	}

	// A chat bubble as a level holds it, to copy for each line shown.
	static WorldChatBubble Bubble ()
	{
		var go = new GameObject ("ChatBubble");
		// Kept inactive so the template never shows as a bubble itself; FindObjectsOfType skips
		// inactive objects, so the tests count only the copies.
		go.SetActive (false);
		var bubble = go.AddComponent<WorldChatBubble> ();
		bubble.bubbleText = new GameObject ("Text").AddComponent<SpriteText> ();
		bubble.bubbleText.transform.parent = go.transform;
		return bubble;
	}

	[Fact]
	public void CaughtRunnersWaitInTheCageTalkingUntilReleased ()
	{
		using var game = new GameHarness ();
		EntityRunnerCage cage = null;
		// The cage is built before the level wakes, and the stage is told of it through its
		// stageRunnerCage field. The captured local is filled inside the callback and used after
		// Open returns.
		Stage stage = StageHarness.Open (game, content: s => {
			StageAgentsTests.Grid (s);
			var go = new GameObject ("RunnerCage");
			go.SetActive (false);
			go.transform.parent = s[0].transform;
			go.transform.position = new Vector3 (30, 0, 30);
			var box = go.AddComponent<BoxCollider> ();
			box.isTrigger = true;
			box.size = new Vector3 (6, 2, 6);
			cage = go.AddComponent<EntityRunnerCage> ();
			// The entry point (31,0,31) lies inside the 6x6 box, which spans 27 to 33 on x and z;
			// the exit (34,0,40) lies outside it.
			cage.entryTransform = Point (go.transform, "In", new Vector3 (31, 0, 31));
			cage.exitTransform = Point (go.transform, "Out", new Vector3 (34, 0, 40));
			cage.chatBubblePrefab = Bubble ();
			s[0].stageRunnerCage = cage;
			go.SetActive (true);
		});
		AgentPlayer player = StageHarness.SpawnPlayer (game, new Vector3 (30, 0, 29));
		// The release trigger spans z 36 to 38. Walking north from the spawn at z 29 passes
		// through it, firing the release action on entry.
		var release = Trigger<EntityTriggerArea> (new Vector3 (30, 0, 37), new Vector3 (2, 2, 2), t => {
			t.triggerOnAgentEnter = new Action[] { t.gameObject.AddComponent<ActionReleaseRunnersFromCage> () };
			t.triggerOnAgentExit = t.triggerOnAgentStay = new Action[0];
			t.enabledForAgents = new Agent[0];
		});
		var captured = StageHarness.Build<ConditionIsRunnerCaptured> (Vector3.zero);
		// The condition reads false while the cage holds no one.
		Assert.False (captured.Act (player));

		var spawn = StageHarness.Build<EntitySpawnNPCRunner> (new Vector3 (10, 0, 10));
		game.RunUntil (() => spawn.IsDone (), 100);
		var runner = spawn.GetSpawnedGameObject ().GetComponent<AgentRunner> ();
		// A hunter half a unit from the new runner catches it within the 30-frame budget.
		AgentHunter hunter = StageAgentsTests.Hunter (new Vector3 (10, 0, 9.5f));
		game.RunUntil (() => runner.IsDead, 30);
		hunter.gameObject.SetActive (false);
		Assert.Contains (runner, cage.GetCapturedRunners ());
		Assert.True (captured.Act (player));
		// A caught runner is carried to the cage's entry point.
		Assert.True (Vector3.Distance (runner.transform.position, cage.entryTransform.position) < 1);

		// The player stands at the cage: the caught runner calls out now and then.
		string said = null;
		// The assignment inside the condition keeps the first non-empty bubble text seen; bubbles
		// whose text object is gone are skipped. The budget is 450 frames.
		game.RunUntil (() => (said = Object.FindObjectsOfType<WorldChatBubble> ().Where (b => b.bubbleText != null).Select (b => b.bubbleText.Text).FirstOrDefault (t => !string.IsNullOrEmpty (t))) != null, 30 * 15);
		// Each line is shown prefixed with the runner's name and ": ".
		Assert.Contains (said, new[] { "Somebody get me out of here!", "I was so close..." }.Select (l => runner.characterName + ": " + l));

		// Walking to the release point lets the runners out.
		EZGUIInput.Hold ("joystick", new Vector2 (0, 40));
		// The runner counts as freed once it is no longer dead; it is then switched on again and
		// stands at the exit point.
		game.RunUntil (() => !runner.IsDead, 90);
		EZGUIInput.Release ("joystick");
		Assert.Empty (cage.GetCapturedRunners ());
		Assert.False (captured.Act (player));
		Assert.True (runner.on);
		Assert.True (Vector3.Distance (runner.transform.position, cage.exitTransform.position) < 1);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void DangerSpreadsOverTheInfluenceMapAndRoadEdgesKeepTheirMirrorInStep ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game, content: s => StageAgentsTests.Grid (s));
		StageHarness.SpawnPlayer (game, new Vector3 (40, 0, 40));
		var map = stage.influenceMap;
		// Reads the influence of the graph point that GetPosition returns for a place on the
		// ground.
		System.Func<float, float, float> at = (x, z) => map.GetPosition (new Vector3 (x, 0, z)).influence;
		Assert.All (map._points, p => Assert.Equal (0f, p.influence));

		// A hunter standing at a corner: danger at the points next to it, fading with the distance.
		AgentHunter hunter = StageAgentsTests.Hunter (Vector3.zero);
		// Switched off, the hunter stays at the corner, so the danger spreads from one fixed
		// source.
		hunter.on = false;
		game.RunFrames (45);
		Assert.True (at (10, 0) < -0.2f && at (0, 10) < -0.2f, "next to the hunter: " + at (10, 0));
		game.RunFrames (60);
		// Danger is negative and fades with distance: (10,0) must read lower than (30,0), and
		// (30,0) must still be below zero.
		Assert.True (at (10, 0) < at (30, 0) && at (20, 0) < at (30, 0) && at (30, 0) < 0, at (10, 0) + " " + at (20, 0) + " " + at (30, 0));
		// (40,40) is where the player stands, the far corner from the hunter; it may still read
		// zero.
		Assert.True (at (10, 10) < at (40, 40) && at (40, 40) <= 0);
		// Once the hunter is gone, the danger ebbs away.
		float before = at (10, 0);
		hunter.gameObject.SetActive (false);
		game.RunFrames (60);
		// Without its source, the value climbs back toward zero.
		Assert.True (at (10, 0) > before);

		// Roads: an edge and its mirror are one road; a change on one side is copied to the other.
		var roads = StageHarness.Build<EntityGraph_Road> (Vector3.zero, r => r._points = new GraphPoint_Road[0]);
		GraphPoint a = roads.AddPoint (Vector3.zero), b = roads.AddPoint (new Vector3 (30, 0, 0));
		// AddNewEdge returns the base edge type; on a road graph it is a road edge, whose mirror
		// runs from b back to a.
		var road = (GraphEdge_Road)roads.AddNewEdge (a, b);
		var mirror = (GraphEdge_Road)road.GetMirrorEdge ();
		Assert.Same (a, mirror.destination);
		Assert.Equal (roads.defaultEdgeWidth, mirror.edgeWidth);
		road.edgeWidth = 8;
		road.edgeLanes = 4;
		// Width and lanes set on one edge show on its mirror as well.
		Assert.Equal (8f, mirror.edgeWidth);
		Assert.Equal (4, mirror.edgeLanes);
		// Deleting one direction removes the pair, so neither point keeps an edge to the other.
		a.DeleteEdgeTo (b);
		Assert.Null (a.GetEdgeTo (b));
		Assert.Null (b.GetEdgeTo (a));
		game.AssertNoExceptions ();
	}

	[Fact]
	public void NPCsChatTalkAndTheKeypadOpensTheGate ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game, content: s => StageAgentsTests.Grid (s));
		var gate = new GameObject ("Gate");
		var alarm = new GameObject ("Alarm");
		alarm.SetActive (false);
		var shopkeeper = StageHarness.Build<Agent> (new Vector3 (20, 0, 16), a => a.gameObject.AddComponent<NavMeshAgent> ());
		// The dialog box spans z 14.5 to 17.5 and the chat box (4x4 at the spawn) spans z 8 to 12,
		// so walking north leaves the chat before reaching the shopkeeper.
		var talk = Trigger<EntityTriggerNPCDialogInterface> (new Vector3 (20, 0, 16), new Vector3 (3, 2, 3), d => {
			d.attachToAgent = shopkeeper;
			d.dialogParts = new[] { new DialogManager.DialogPart ("Shopkeeper", "ShibuyaShop1", "ShibuyaShopName"), new DialogManager.DialogPart ("Shopkeeper", "ShibuyaShop2", "ShibuyaShopName") };
			d.triggerOnDialogStart = new Action[0];
			var action = d.gameObject.AddComponent<ActionToggleGameObject> ();
			action.gameObjectTarget = alarm;
			action.enable = true;
			d.triggerOnDialogEnd = new Action[] { action };
		});
		AgentPlayer player = StageHarness.SpawnPlayer (game, new Vector3 (20, 0, 10));
		// Passers-by chatting where the player stands.
		var chat = Trigger<EntityTriggerNPCChatBubble> (new Vector3 (20, 0, 10), new Vector3 (4, 2, 4), c => {
			c.chatBubblePrefab = Bubble ();
			// Each tuple is (start time, end time, text key); every line's bubble hangs at its own
			// marker at (21,2,10).
			c.lines = new[] { (0.5f, 3f, "ShibuyaChat1"), (1f, 2f, "ShibuyaChat2") }.Select (l => new EntityTriggerNPCChatBubble.NPCChatBubbleLine {
				timeStart = l.Item1, timeEnd = l.Item2, textKey = l.Item3, transform = Point (c.transform, l.Item3, new Vector3 (21, 2, 10)) }).ToArray ();
		});

		// lineIx is at least 0 only on a bubble that is showing a line; the wait ends when both
		// lines are up.
		game.RunUntil (() => Object.FindObjectsOfType<WorldChatBubble> ().Count (b => b.lineIx >= 0) == 2, 60);
		// Sorted so the order FindObjectsOfType returns does not matter.
		var shown = Object.FindObjectsOfType<WorldChatBubble> ().Where (b => b.lineIx >= 0).Select (b => b.bubbleText.Text).OrderBy (t => t);
		Assert.Equal (new[] { "Excuse me, have you seen a hunter?", "Run! They are coming!" }, shown);

		EZGUIInput.Hold ("joystick", new Vector2 (0, 40));
		game.RunUntil (() => GameUI.instance.IsContextTarget (talk), 60);
		EZGUIInput.Release ("joystick");
		// Leaving the passers-by takes their bubbles away.
		Assert.Equal (0, Object.FindObjectsOfType<WorldChatBubble> ().Count (b => b.lineIx >= 0));
		// The dialog trigger offers the same Interact icon that the warp spot does.
		Assert.Equal ((int)ContextButtonIcon.Interact, GameUI.instance.hud.contextButtonIcon.CurAnimIndex);

		// The shopkeeper's two lines, each typed out, then rushed and passed by a tap.
		game.Press ("contextButton");
		DialogManager dialog = GameUI.instance.dialogWindow.dialogManager;
		Assert.Same (GameUI.instance.dialogWindow, GameUI.instance.currentWindow);
		// The dialog stops the game clock and marks the player hidden until it closes.
		Assert.Equal (0f, Time.timeScale);
		Assert.True (player.hidden);
		foreach (string line in new[] { "You are in the game too? Be careful out there.", "The hunters never look inside the dumpsters." }) {
			game.RunFrames (10);
			Assert.Equal ("Shopkeeper", dialog.nameText.Text);
			// Ten frames in, the line is only partly typed: a strict prefix. The first tap
			// completes it and the second moves on to the next line.
			Assert.True (line.StartsWith (dialog.spriteText.Text) && dialog.spriteText.Text.Length < line.Length, dialog.spriteText.Text);
			game.Press ("ContinueBtnTapped");
			game.RunFrames (10);
			Assert.Equal (line, dialog.spriteText.Text);
			Assert.False (alarm.activeSelf);
			game.Press ("ContinueBtnTapped");
		}
		// The end-of-dialog action switches the alarm on; it does not fire before the last line is
		// passed.
		game.RunUntil (() => alarm.activeSelf, 30);
		Assert.NotSame (GameUI.instance.dialogWindow, GameUI.instance.currentWindow);
		Assert.Equal (1f, Time.timeScale);
		Assert.False (player.hidden);

		// The keypad by the gate: a wrong code sounds the buzzer, the right one opens the gate.
		var buzzer = new GameObject ("Buzzer");
		buzzer.SetActive (false);
		var keypad = Trigger<EntityTriggerKeypadInterface> (new Vector3 (20, 0, 24), new Vector3 (3, 2, 3), k => {
			k.code = "2468";
			var open = k.gameObject.AddComponent<ActionToggleGameObject> ();
			open.gameObjectTarget = gate;
			var buzz = k.gameObject.AddComponent<ActionToggleGameObject> ();
			buzz.gameObjectTarget = buzzer;
			buzz.enable = true;
			k.triggerOnCodeCorrect = new Action[] { open };
			k.triggerOnCodeIncorrect = new Action[] { buzz };
			k.triggerOnCancel = new Action[0];
		});
		EZGUIInput.Hold ("joystick", new Vector2 (0, 40));
		game.RunUntil (() => GameUI.instance.IsContextTarget (keypad), 90);
		EZGUIInput.Release ("joystick");
		Assert.Equal ((int)ContextButtonIcon.EnterKeypadCode, GameUI.instance.hud.contextButtonIcon.CurAnimIndex);
		// The wrong code goes first, then the right one. The extra 9 typed after the four digits
		// does not reach the output, so the pad holds only four digits.
		foreach (string code in new[] { "1234", "2468" }) {
			// Reset on each pass, so a buzz left over from the wrong code cannot carry into the
			// check for the right one.
			buzzer.SetActive (false);
			game.Press ("contextButton");
			Assert.Same (GameUI.instance.keypadPROManager, GameUI.instance.currentWindow);
			Assert.Equal (0f, Time.timeScale);
			game.RunFrames (5);
			foreach (char digit in code + "9")
				game.Press ("KeypadPRO" + digit + "Tapped");
			Assert.Equal (code, GameUI.instance.keypadPROManager.outputLabel.Text);
			// The code is judged when the pad is closed, and the clock runs again afterwards.
			game.Press ("KeypadPROCloseTapped");
			game.RunFrames (2);
			Assert.Equal (1f, Time.timeScale);
			Assert.Equal (code == "1234", buzzer.activeSelf);
			// The correct-code action leaves the gate inactive, so the gate stays active after the
			// wrong code and is switched off after the right one.
			Assert.Equal (code == "1234", gate.activeSelf);
		}
		game.AssertNoExceptions ();
	}
}
