using System.Linq;
using UnityEngine;
using Xunit;

// Item boxes with the platinum-box bonus, and the items the player picks up,
// equips and uses.
public class StageItemsTests
{
	static EntityContainer Box (Vector3 at, EntityContainerQuality quality = EntityContainerQuality.normal, bool off = false)
	{
		EntityContainer container = StageHarness.Build<EntityContainer> (at, c => {
			c.quality = quality;
			c.gameObject.AddComponent<BoxCollider> ().isTrigger = true;
		});
		// A box the level holds back starts switched off.
		container.gameObject.SetActive (!off);
		return container;
	}

	[Fact]
	public void OpeningEveryBoxBringsThePlatinumBoxAndItsTryPointBonus ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game);
		EntityContainer first = Box (new Vector3 (10, 0, 0)), second = Box (new Vector3 (20, 0, 0), EntityContainerQuality.silver);
		EntityContainer platinum = Box (new Vector3 (30, 0, 0), EntityContainerQuality.specific, off: true);
		stage.platnumBoxSystem = StageHarness.Build<EntityPlatnumContainerSystem> (Vector3.zero, s => {
			s.staticMemberContainers = new[] { first, second };
			s.platnumContainer = platinum;
		});
		AgentPlayer player = StageHarness.SpawnPlayer (game);
		StageHarness.RunSeconds (20, 1f);
		int tryPoints = stage.GetTryPoints ();

		StageHarness.MoveTo (game, player, new Vector3 (10, 0, 0));
		Assert.True (first.used);
		Assert.Equal ("x1", GameUI.instance.hud.boxCountBronze.Text);
		Assert.False (platinum.gameObject.activeSelf);
		StageHarness.MoveTo (game, player, new Vector3 (20, 0, 0));
		Assert.True (second.used);
		Assert.Equal ("x1", GameUI.instance.hud.boxCountSilver.Text);
		// The last member box brings the platinum box out, and the bonus for all boxes opened.
		Assert.True (platinum.gameObject.activeSelf);
		Assert.Contains (Object.FindObjectsOfType<InGameFormattedAlertView> (), v => v.sprite.renderer.material.mainTexture.name == "BonusBoxTitle2EN");
		Assert.Equal (Mathf.FloorToInt (stage.GetCurrentTotalMoneyReward () / 100 * 1.2f), stage.GetTryPoints ());
		StageHarness.MoveTo (game, player, new Vector3 (30, 0, 0));
		Assert.True (platinum.used);
		Assert.Equal ("x1", GameUI.instance.hud.boxCountPlat.Text);
		Assert.True (stage.GetTryPoints () > tryPoints);

		// A box opens once.
		StageHarness.MoveTo (game, player, new Vector3 (0, 0, 0));
		StageHarness.MoveTo (game, player, new Vector3 (10, 0, 0));
		Assert.Equal ("x1", GameUI.instance.hud.boxCountBronze.Text);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void ItemsArePickedUpEquippedFromTheItemPanelAndUsed ()
	{
		using var game = new GameHarness ();
		StageHarness.LaunchToMyPage (game);
		Stage stage = StageHarness.Open (game);
		StageHarness.Build<EntityAOMoneyPickup> (new Vector3 (5, 0, 0), m => {
			m.moneyAwardAmount = 500;
			m.gameObject.AddComponent<BoxCollider> ().isTrigger = true;
		});
		AgentPlayer player = StageHarness.SpawnPlayer (game);
		Entity.Instantiate ("ItemAcquirableObjectPrefabs/item001energyneo").transform.position = new Vector3 (10, 0, 0);
		Entity.Instantiate ("ItemAcquirableObjectPrefabs/item016arrowlarge").transform.position = new Vector3 (15, 0, 0);

		// Money is paid as it is picked up.
		float money = stage.GetCurrentTotalMoneyReward ();
		StageHarness.MoveTo (game, player, new Vector3 (5, 0, 0));
		Assert.InRange (stage.GetCurrentTotalMoneyReward () - money, 500, 500 + 2 * stage.moneyAwardPerSecond);

		// The energy drink and the arrow go to the item panel; the drink, equipped from it, is used with the item button.
		StageHarness.MoveTo (game, player, new Vector3 (10, 0, 0));
		StageHarness.MoveTo (game, player, new Vector3 (15, 0, 0));
		Assert.Equal (1, stage.GetNumberOfAcquiredItemByIKey ("item001energyneo"));
		Assert.Equal (1, stage.GetNumberOfAcquiredItemByIKey ("item016arrowlarge"));
		game.Press ("weaponScrollList_item001energyneo");
		Assert.IsType<EntityAOEnergyDrink> (player.currentWeaponInHand);
		Assert.False (stage.didPlayerUseItem);
		game.Press ("WeaponButtonHold");
		Assert.True (player.hasEnergyDrinkEffect);
		Assert.True (stage.didPlayerUseItem);
		Assert.Null (player.currentWeaponInHand);
		Assert.Equal (0, stage.GetNumberOfAcquiredItemByIKey ("item001energyneo"));

		// The arrow, equipped the same way, is used up too.
		game.RunFrames (2);
		game.Press ("weaponScrollList_item016arrowlarge");
		Assert.IsType<EntityAOMissionArrow> (player.currentWeaponInHand);
		game.Press ("WeaponButtonHold");
		Assert.Equal (0, stage.GetNumberOfAcquiredItemByIKey ("item016arrowlarge"));
		Assert.Null (player.currentWeaponInHand);
		game.AssertNoExceptions ();
	}
}
