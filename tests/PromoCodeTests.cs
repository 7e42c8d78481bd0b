using System.Linq;
using UnityEngine;
using Xunit;

// Promo codes entered on the Settings screen (promocodes/list, promocodes/usedirect, the
// reward delivered by the admin command queue), and pre-order codes.
public class PromoCodeTests
{
	static bool HasPromoPresent (CurrencyType type, int amount)
	{
		return PlayerData.instance.currencyPresents.Any (p => p.presentCurrencyType == type && p.presentIntData == amount && p.presentReason == "PromoPresent");
	}

	[Fact]
	public void APromoCodeFromTheListIsUsedOnceAndItsRewardArrivesInThePresentBox ()
	{
		using var game = new GameHarness ();
		StageSelectTests.NewPlayerOnMyPage (game);
		game.Press ("SettingsButtonTap");
		Assert.True (game.RunUntil (() => GameHarness.Find<PromoCodesUIManager> () != null));
		game.RunFrames (5);
		// A second tap while the list is still loading starts the load again.
		game.Press ("PromoCodeListButtonTap");
		game.Press ("PromoCodeListButtonTap");
		PromoCodeCellView[] cells = null;
		Assert.True (game.RunUntil (() => (cells = Object.FindObjectsOfType<PromoCodeCellView> ().Where (c => c.entryData != null).ToArray ()).Length > 0));
		var manager = GameHarness.Find<PromoCodesUIManager> ();
		// The developers' codes are not listed.
		Assert.Equal (new[] { "Welcome gift: 5 Terra", "Ponytail and 1000 Luna", "Last month's gift (ended)" }, cells.Select (c => c.promoTitle.Text));

		game.Press ("PromoEnterButton");
		Assert.True (manager.selectedCodeStaticCell.gameObject.activeSelf);
		game.Type ("codeInputField", "WELCOME");
		game.Press ("OnSubmitButtonTap");
		Assert.True (game.RunUntil (() => manager.codeInputResultLabel.Text == "OK!"));
		Assert.True (game.RunUntil (() => HasPromoPresent (CurrencyType.Terra, 5)));
		Assert.True (game.RunUntil (() => game.Server.State.Requests.Any (r => r.Path.Contains ("admin_cmd_confirm"))));

		// The same code again: the server's answer is shown and nothing more is given.
		game.Press ("OnSubmitButtonTap");
		Assert.True (game.RunUntil (() => manager.codeInputResultLabel.Text == "This promo code has already been used."));
		game.RunFrames (100);
		Assert.Single (PlayerData.instance.currencyPresents, p => p.presentReason == "PromoPresent");
		game.AssertNoExceptions ();
	}

	// PreorderCodeManager's two coroutines have no caller in the sources: the test starts them itself, as the
	// screen that took the code would have.
	[Fact]
	public void APreorderCodeGrantsItsOutfitAndTerraOnce ()
	{
		using var game = new GameHarness ();
		StageSelectTests.NewPlayerOnMyPage (game);
		var host = new GameObject ("PreorderCode").AddComponent<PreorderCodeManager> ();
		int terra = PlayerData.instance.terra;

		PreorderData data = null;
		host.StartCoroutine (PreorderCodeManager.GetInfoAndGrantItem ("PREORDER-0001", false, d => data = d));
		Assert.True (game.RunUntil (() => data != null));
		Assert.Equal ("200", data.code);
		Assert.Equal (terra + 5, PlayerData.instance.terra);
		Assert.Contains (PlayerData.instance.equipment.presentBoxes, i => i.iKey == "hair019bobmeshbrown");
		Assert.Contains (PlayerData.instance.equipment.presentBoxes, i => i.iKey == "tops052knitsweaterblue");
		int presents = PlayerData.instance.equipment.presentBoxes.Count;

		host.StartCoroutine (PreorderCodeManager.UpdatePreorderCodeStatus ("PREORDER-0001"));
		game.RunFrames (30);
		data = null;
		host.StartCoroutine (PreorderCodeManager.GetInfoAndGrantItem ("PREORDER-0001", false, d => data = d));
		Assert.True (game.RunUntil (() => data != null));
		Assert.Equal ("409", data.code);
		Assert.Equal (terra + 5, PlayerData.instance.terra);
		Assert.Equal (presents, PlayerData.instance.equipment.presentBoxes.Count);
		game.AssertNoExceptions ();
	}
}
