using UnityEngine;
using Xunit;

// The camera rigs following the player, and the cutscenes that take the camera.
public class StageCamerasTests
{
	static float Flat (Vector3 a, Vector3 b)
	{
		return Vector2.Distance (new Vector2 (a.x, a.z), new Vector2 (b.x, b.z));
	}

	[Theory]
	[InlineData (0)]
	[InlineData (1)]
	public void TheCameraRigFollowsThePlayerAndTheCameraStickTurnsIt (int annexedUI)
	{
		using var game = new GameHarness ();
		PlayerPrefs.SetInt ("UseAnnexedGameUI", annexedUI);
		Stage stage = StageHarness.Open (game, content: s => StageAgentsTests.Grid (s));
		AgentPlayer player = StageHarness.SpawnPlayer (game, new Vector3 (20, 0, 0));
		PlayerGameCameras rig = stage.playerCameraGroup;
		Assert.Equal (annexedUI == 0 ? typeof(PlayerGameCamerasOrbitCam) : typeof(PlayerGameCameras3rdPersonAnnexed), rig.GetType ());
		Assert.Equal (annexedUI == 0 ? typeof(PlayerController3rdPersonSeparated) : typeof(PlayerController3rdPersonAnnexed), player.controller3rdPerson.GetType ());
		game.RunFrames (5);
		float distance = Flat (rig.transform.position, player.transform.position);
		Assert.True (distance > 2 && distance < 12, "camera at " + distance);
		Assert.True (rig.transform.position.y > player.transform.position.y);

		// Walking on: the rig keeps its distance behind the player, looking at it.
		EZGUIInput.Hold ("joystick", new Vector2 (0, 40));
		game.RunFrames (60);
		EZGUIInput.Release ("joystick");
		game.RunFrames (30);
		Assert.True (player.transform.position.z > 3, "player at " + player.transform.position);
		Assert.True (Mathf.Abs (Flat (rig.transform.position, player.transform.position) - distance) < 1, "camera at " + Flat (rig.transform.position, player.transform.position));
		Assert.True (rig.transform.position.z < player.transform.position.z);
		Vector3 look = player.cameraLookAtTarget.position - rig.transform.position;
		Assert.True (Vector3.Angle (rig.transform.forward, look) < 5, "looking " + Vector3.Angle (rig.transform.forward, look) + " degrees off");

		Vector3 before = rig.transform.position - player.transform.position;
		if (annexedUI == 0) {
			// The camera stick turns the view round the player.
			Assert.True (EZGUIInput.Hold ("camJoystick", new Vector2 (40, 0)));
			game.RunFrames (10);
			EZGUIInput.Release ("camJoystick");
		} else {
			// This view has no camera stick: walking sideways, it swings round after the player's heading.
			EZGUIInput.Hold ("joystick", new Vector2 (40, 0));
			game.RunFrames (90);
			EZGUIInput.Release ("joystick");
		}
		game.RunFrames (30);
		Vector3 after = rig.transform.position - player.transform.position;
		Assert.True (Vector3.Angle (new Vector3 (before.x, 0, before.z), new Vector3 (after.x, 0, after.z)) > 30, "turned " + Vector3.Angle (before, after));
		Assert.True (Mathf.Abs (Flat (rig.transform.position, player.transform.position) - distance) < 1);
		game.AssertNoExceptions ();
	}

	static T Await<T> (GameHarness game, int frames) where T : CutsceneController
	{
		game.RunUntil (() => GameHarness.Find<T> () != null, frames);
		Assert.NotNull (GameHarness.Find<T> ());
		return GameHarness.Find<T> ();
	}

	// Runs the cutscene through, checking that it holds the camera (and the player's input and the game
	// clock, where it takes them) until it ends and hands everything back.
	static Vector3 Play (GameHarness game, CutsceneController cut, bool takesInput, bool pauses, Vector3 shot)
	{
		Stage stage = Stage.instance;
		Vector3 closest = stage.playerCameraGroup.transform.position;
		game.RunUntil (() => {
			if (cut == null)
				return true;
			Assert.Same (cut, stage.playerCameraGroup.cameraController);
			Assert.Equal (takesInput, GameUI.instance.blockInputs);
			Assert.Equal (takesInput, !stage.playerAgent.controller3rdPerson.controlEnabled);
			Assert.Equal (pauses, Time.timeScale == 0);
			if (Vector3.Distance (stage.playerCameraGroup.transform.position, shot) < Vector3.Distance (closest, shot))
				closest = stage.playerCameraGroup.transform.position;
			return false;
		}, 300);
		Assert.True (cut == null);
		Assert.IsNotType<CutsceneController> (stage.playerCameraGroup.cameraController);
		Assert.False (GameUI.instance.blockInputs);
		Assert.True (stage.playerAgent.controller3rdPerson.controlEnabled);
		Assert.Equal (1f, Time.timeScale);
		return closest;
	}

	[Fact]
	public void CutscenesTakeTheCameraAndGiveItBack ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game, content: s => {
			StageAgentsTests.Grid (s);
			GameObject.FindGameObjectWithTag ("StageStartHunterCamera").transform.position = new Vector3 (50, 20, 50);
		});
		AgentPlayer player = StageHarness.SpawnPlayer (game, new Vector3 (20, 0, 0));

		// The hunters' release: the camera flies to the level's release shot and back; the player waits.
		var release = Await<HuntersReleasedCutsceneController> (game, 30 * 16);
		Vector3 shot = Play (game, release, true, false, new Vector3 (50, 20, 50));
		Assert.True (Vector3.Distance (shot, new Vector3 (50, 20, 50)) < 0.1f, "release shot at " + shot);
		Assert.True (Vector3.Distance (stage.playerCameraGroup.transform.position, player.transform.position) < 12);

		// A hunter locks on: the game stops while the camera looks down on the hunter from above.
		AgentHunter hunter = StageAgentsTests.Hunter (new Vector3 (20, 0, 15));
		hunter.transform.rotation = Quaternion.Euler (0, 180, 0);
		var lockOn = Await<HunterLockedOnCutsceneController> (game, 60);
		Vector3 above = Vector3.MoveTowards (hunter.transform.position, player.transform.position, 7) + Vector3.up * 8;
		shot = Play (game, lockOn, false, true, above);
		Assert.True (Vector3.Distance (shot, above) < 0.5f, "lock-on shot at " + shot + ", not " + above);
		hunter.gameObject.SetActive (false);

		// Talking to an NPC whose dialog has a camera angle: the camera goes to that angle for the
		// talk and comes back after it.
		game.RunFrames (30);
		var shopkeeper = StageHarness.Build<Agent> (player.transform.position + new Vector3 (0, 0, 2), a => a.gameObject.AddComponent<NavMeshAgent> ());
		var angle = new GameObject ("ShopAngle").transform;
		angle.position = player.transform.position + new Vector3 (4, 3, 4);
		var talk = StageHarness.Build<EntityTriggerNPCDialogInterface> (shopkeeper.transform.position, d => {
			var box = d.gameObject.AddComponent<BoxCollider> ();
			box.isTrigger = true;
			box.size = new Vector3 (4, 2, 4);
			d.attachToAgent = shopkeeper;
			d.cameraViewAngle = angle;
			d.dialogParts = new[] { new DialogManager.DialogPart ("Shopkeeper", "ShibuyaShop1", "ShibuyaShopName") };
			d.triggerOnDialogStart = d.triggerOnDialogEnd = new Action[0];
		});
		game.RunUntil (() => GameUI.instance.IsContextTarget (talk), 30);
		game.Press ("contextButton");
		var dialogShot = GameHarness.Find<NPCDialogCutsceneController> ();
		Assert.NotNull (dialogShot);
		game.RunFrames (15);
		Assert.Same (dialogShot, stage.playerCameraGroup.cameraController);
		Assert.True (Vector3.Distance (angle.position, stage.playerCameraGroup.transform.position) < 0.01f);
		game.Press ("ContinueBtnTapped");
		game.RunFrames (20);
		game.Press ("ContinueBtnTapped");
		game.RunUntil (() => dialogShot == null, 60);
		Assert.True (dialogShot == null);
		Assert.IsNotType<NPCDialogCutsceneController> (stage.playerCameraGroup.cameraController);
		Assert.Equal (1f, Time.timeScale);
		game.RunFrames (2);
		Assert.True (Vector3.Distance (stage.playerCameraGroup.transform.position, player.transform.position) < 12);
		game.AssertNoExceptions ();
	}
}
