using UnityEngine;
using Xunit;

// The item kinds not covered in StageItemsTests: each picked up on Shibuya1 Stage_01
// (with the influence map the hunters search), equipped and used with its effect on the stage.
public class StageItemKindsTests
{
	static readonly Vector3 Away = new Vector3 (100, 0, -60);

	// Items lying in the level, each picked up by walking into it; the player then goes back to where it stood.
	static void PickUp (GameHarness game, AgentPlayer player, params string[] keys)
	{
		Vector3 from = player.transform.position;
		for (int i = 0; i < keys.Length; i++) {
			Entity.Instantiate ("ItemAcquirableObjectPrefabs/" + keys[i]).transform.position = new Vector3 (3 * i, 0, 45);
			player.navAgent.Warp (new Vector3 (3 * i, 0, 45));
			game.RunFrames (2);
			Assert.Equal (1, Stage.instance.GetNumberOfAcquiredItemByIKey (keys[i]));
		}
		player.navAgent.Warp (from);
		game.RunFrames (2);
	}

	// The stage's hunters-released cutscene takes the input while it runs; the items are used after it.
	static void WaitForTheHuntersRelease (GameHarness game)
	{
		Assert.True (game.RunUntil (() => GameHarness.Find<HuntersReleasedCutsceneController> () != null, 900));
		Assert.True (game.RunUntil (() => !GameUI.instance.blockInputs, 900));
	}

	[Fact]
	public void ItemsFromThePanelOpenTheSonarFreezeDrawAndConfuseTheHunters ()
	{
		using var game = new GameHarness ();
		StageHarness.LaunchToMyPage (game);
		Stage stage = StageHarness.Open (game, content: s => StageAgentsTests.Grid (s));
		// Off the search graph's points, where a patrolling hunter does not come by itself.
		AgentPlayer player = StageHarness.SpawnPlayer (game, new Vector3 (25, 0, 5));
		PickUp (game, player, "item005radar", "item012freezergun", "item007firecracker", "item009oilcan", "item011smokebomb");
		WaitForTheHuntersRelease (game);
		GameUI ui = GameUI.instance;

		// The radar opens the sonar at its range.
		game.Press ("weaponScrollList_item005radar");
		game.Press ("WeaponButtonHold");
		Assert.Same (ui.sonarUIManager, ui.currentWindow);
		Assert.Equal (30f, ui.sonarUIManager.sonarDistance);
		Assert.Equal (0, stage.GetNumberOfAcquiredItemByIKey ("item005radar"));
		var close = new GameObject ("SonarCloseButton").AddComponent<UIButton> ();
		close.transform.parent = ui.sonarUIManager.transform;
		close.scriptWithMethodToInvoke = ui.sonarUIManager;
		close.methodToInvoke = "CloseButtonTapped";
		game.Press ("SonarCloseButton");
		game.RunFrames (2);

		// The freeze gun shows on the player and fires for its charge, freezing the hunter just ahead.
		AgentHunter hunter = StageAgentsTests.Hunter (player.transform.position + new Vector3 (0, 0, 1.5f));
		hunter.on = false;
		game.Press ("weaponScrollList_item012freezergun");
		Assert.True (player.transform.Find ("obj_freezegun").gameObject.activeSelf);
		game.Press ("WeaponButtonHold");
		Assert.True (game.RunUntil (() => hunter.IsFrozen, 30));
		Assert.True (hunter.freezeGunIce.gameObject.activeSelf);
		StageHarness.RunSeconds (11);
		Assert.Null (player.currentWeaponInHand);
		Assert.False (player.transform.Find ("obj_freezegun").gameObject.activeSelf);
		hunter.gameObject.SetActive (false);

		// The firecracker, dropped in front of the player, goes off and draws a far hunter to it.
		hunter = StageAgentsTests.Hunter (new Vector3 (0, 0, 40));
		game.Press ("weaponScrollList_item007firecracker");
		game.Press ("WeaponButtonHold");
		Vector3 bang = GameHarness.Find<EntityFirecrackerEffect> ().transform.position;
		Assert.Equal (player.transform.position + player.transform.forward, bang);
		StageHarness.MoveTo (game, player, Away);
		Assert.True (game.RunUntil (() => Vector3.Distance (hunter.transform.position, bang) < 2, 30 * 20));
		hunter.gameObject.SetActive (false);

		// Oil and smoke, left where the player stood, confuse the hunter that comes into them.
		foreach (string key in new[] { "item009oilcan", "item011smokebomb" }) {
			StageHarness.MoveTo (game, player, new Vector3 (25, 0, 25));
			game.Press ("weaponScrollList_" + key);
			game.Press ("WeaponButtonHold");
			StageHarness.MoveTo (game, player, Away);
			hunter = StageAgentsTests.Hunter (new Vector3 (26, 0, 25));
			Assert.False (hunter.questionMark.activeSelf);
			Assert.True (game.RunUntil (() => hunter.questionMark.activeSelf, 60), key);
			hunter.gameObject.SetActive (false);
		}
		Assert.True (stage.didPlayerUseItem);
		Assert.Empty (stage.playerAcquiredObjects);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void ItemsThatNetDecoyAndChargeShowInThePanelAndWorkAndBoxItemsAreKept ()
	{
		using var game = new GameHarness ();
		StageHarness.LaunchToMyPage (game);
		Stage stage = StageHarness.Open (game, content: s => StageAgentsTests.Grid (s));
		AgentPlayer player = StageHarness.SpawnPlayer (game, new Vector3 (25, 0, 5));
		PickUp (game, player, "netgun", "remotefirecracker", "doppelganger");
		WaitForTheHuntersRelease (game);
		// All three show in the item panel.
		foreach (string key in new[] { "netgun", "remotefirecracker", "doppelganger" })
			Assert.NotNull (GameUI.instance.hud.ScrollToItemInWeaponList (key));

		// The net gun, from the panel, nets the hunter in sight ahead with its one shot.
		AgentHunter hunter = StageAgentsTests.Hunter (player.transform.position + new Vector3 (0, 0, 5));
		game.Press ("weaponScrollList_netgun");
		Assert.True (player.transform.Find ("obj_netGun").gameObject.activeSelf);
		game.Press ("WeaponButtonHold");
		Assert.True (hunter.IsNetted);
		Assert.Null (player.currentWeaponInHand);
		Assert.False (player.transform.Find ("obj_netGun").gameObject.activeSelf);
		game.RunFrames (40);
		Assert.True (hunter.netGunNet.gameObject.activeSelf);
		hunter.gameObject.SetActive (false);

		// The remote firecracker: a tap places the charge (a second tap at once does nothing), a later tap sets it
		// off from afar, and a far hunter runs to it.
		hunter = StageAgentsTests.Hunter (new Vector3 (0, 0, 40));
		StageHarness.MoveTo (game, player, new Vector3 (25, 0, 25));
		game.Press ("weaponScrollList_remotefirecracker");
		game.Press ("WeaponButtonHold");
		GameObject charge = GameObject.Find ("RemoteFirecrackerBeforeDentonate(Clone)");
		Assert.Equal (new Vector3 (25, 0, 25), charge.transform.position);
		Assert.Equal ((int)WeaponButtonIcon.RemoteFirecrackerDetonate, GameUI.instance.hud.weaponButtonIcon.CurAnimIndex);
		game.Press ("WeaponButtonHold");
		Assert.NotNull (player.currentWeaponInHand);
		StageHarness.MoveTo (game, player, Away);
		StageHarness.RunSeconds (5);
		game.Press ("WeaponButtonHold");
		game.RunFrames (1);
		Assert.True (charge == null);
		Assert.Null (player.currentWeaponInHand);
		Assert.True (game.RunUntil (() => Vector3.Distance (hunter.transform.position, new Vector3 (25, 0, 25)) < 2, 30 * 20));
		hunter.gameObject.SetActive (false);

		// The doppelganger, equipped by a level script, leaves a decoy where the player stands.
		StageHarness.MoveTo (game, player, new Vector3 (25, 0, 5));
		StageHarness.Build<ActionAutoEquipItem> (Vector3.zero, a => a.ikey = "doppelganger").Act (player);
		game.Press ("WeaponButtonHold");
		Assert.Equal (new Vector3 (25, 0, 5), GameHarness.Find<AgentRunnerDoppelganger> ().transform.position);
		Assert.Null (player.currentWeaponInHand);
		Assert.Empty (stage.playerAcquiredObjects);

		// A box holding a mission item and a piece of clothing: the mission item is shown and kept, the clothing
		// is taken with it, and both stay with the player; at the stage's clear the clothing is the player's.
		EntityAOMissionItem missionItem = StageHarness.Build<EntityAOMissionItem> (new Vector3 (15, 0, 5), m => {
			m.worldMeshGameObject = new GameObject ("Mesh");
			m.worldMeshGameObject.transform.parent = m.transform;
		});
		game.RunFrames (1);
		Assert.NotNull (missionItem.GetComponentInChildren<ParticleSystem> ());
		var clothing = (EntityAcquirableObject)Entity.Instantiate ("ItemAcquirableObjectPrefabs/specialItemEquipment");
		clothing.iKey = "shoes010bootsbrown";
		StageHarness.Build<EntityContainer> (new Vector3 (35, 0, 5), c => {
			c.gameObject.AddComponent<BoxCollider> ().isTrigger = true;
			c.contents = new[] { missionItem, clothing };
		});
		StageHarness.MoveTo (game, player, new Vector3 (35, 0, 5));
		Assert.True (game.RunUntil (() => GameHarness.Find<InGameGotItemAlertView> () != null, 90));
		Assert.Equal ("Mission item", GameHarness.Find<InGameGotItemAlertView> ().itemNameLabel.Text);
		Assert.Equal (0f, Time.timeScale);
		game.Press ("GotItemOKButton");
		Assert.True (game.RunUntil (() => !GameUI.instance.blockInputs, 150));
		Assert.Equal (new EntityAcquirableObject[] { missionItem, clothing }, stage.playerAcquiredObjects);
		Assert.Null (missionItem.GetComponentInChildren<ParticleSystem> ());
		StageHarness.Build<ActionRunClearByTimerLogic> (Vector3.zero).Act (player);
		game.AssertNoExceptions ();
		game.Restart ();
		Assert.Equal (1, PlayerData.instance.equipment.GetNumberOfItemByIKey ("shoes010bootsbrown"));
	}
}
