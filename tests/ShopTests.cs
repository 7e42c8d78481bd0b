using System.Linq;
using UnityEngine;
using Xunit;

// The shop's buy and sell with Luna and Terra, Terra purchases through the billing
// stand-in and the verification queue, and the Luna/Terra exchange.
public class ShopTests
{
	/// <summary>A new player who took the tutorial presents (1,500 Luna, 5 Terra), in the shop with its list downloaded.</summary>
	static ShopManager PlayerInShop (GameHarness game)
	{
		MyPageTests.NewPlayerOnMyPage (game);
		MyPageTests.CloseLoginBonus (game);
		game.Press ("PresentButtonTap");
		Assert.True (game.RunUntil (() => GameHarness.Find<PresentBoxManager> () != null));
		game.RunFrames (2);
		game.Press ("TakeAllTapped");
		game.Press ("ShopButtonTap");
		Assert.True (game.RunUntil (() => ShopManager.instance != null && Object.FindObjectsOfType<ShopListItem_BuyTab> ().Length > 0));
		return ShopManager.instance;
	}

	/// <summary>Taps the shop row showing that entry (buy list) or item (sell list).</summary>
	static void TapRow (GameHarness game, string key)
	{
		var row = Object.FindObjectsOfType<MonoBehaviour> ().OfType<IShopListItem> ().First (r => r.GetiKey () == key);
		((MonoBehaviour)row).GetComponentInChildren<UIButton> ().SimulateTap ();
		game.RunFrames (2);
	}

	static int ShopLogs (GameHarness game, string action)
	{
		return game.Server.State.Requests.Count (r => r.Path.Contains ("log_ingame_trans") && r.Fields["action"] == action);
	}

	[Fact]
	public void BuyingAndSellingPaysInLunaOrTerraAndIsLoggedOnTheServer ()
	{
		using var game = new GameHarness ();
		ShopManager shop = PlayerInShop (game);
		PlayerData pd = PlayerData.instance;
		Assert.Equal ("1,500", shop.lunaValue.Text);

		// A hoodie for 800 Luna.
		TapRow (game, "shop_tops030hoodiered");
		game.Press ("DialogButton1");
		game.RunFrames (2);
		Assert.Equal (700, pd.luna);
		Assert.Equal (1, pd.equipment.GetNumberOfItemByIKey ("tops030hoodiered"));
		Assert.Equal ("700", shop.lunaValue.Text);
		Assert.True (Game.instance.needSync);
		game.Press ("DialogButton0");

		// A continue ticket for 1 Terra.
		TapRow (game, "shop_continue");
		game.Press ("DialogButton1");
		game.RunFrames (2);
		Assert.Equal (4, pd.terra);
		Assert.Equal (1, pd.equipment.GetNumberOfItemByIKey ("continuePrepaid"));
		game.Press ("DialogButton0");

		// Boots for 1,500 Luna: not enough money, nothing changes.
		TapRow (game, "shop_shoes010bootsbrown");
		Assert.Equal ("Not enough money", shop.dialogBox.title.Text);
		game.Press ("DialogButton0");
		Assert.Equal (700, pd.luna);
		Assert.Equal (0, pd.equipment.GetNumberOfItemByIKey ("shoes010bootsbrown"));

		// The hoodie sold back for its 800 Luna.
		game.Press ("Tab02");
		game.RunFrames (2);
		TapRow (game, "tops030hoodiered");
		game.Press ("buttons1");
		game.RunFrames (2);
		Assert.Equal (1500, pd.luna);
		Assert.Equal (0, pd.equipment.GetNumberOfItemByIKey ("tops030hoodiered"));

		Assert.True (game.RunUntil (() => ShopLogs (game, "0") == 2 && ShopLogs (game, "1") == 1));
		var bought = game.Server.State.Requests.Where (r => r.Path.Contains ("log_ingame_trans") && r.Fields["action"] == "0").ToList ();
		Assert.Equal (new[] { "shop_tops030hoodiered", "0", "800" }, new[] { bought[0].Fields["item_id"], bought[0].Fields["currency"], bought[0].Fields["price"] });
		Assert.Equal (new[] { "shop_continue", "1", "1" }, new[] { bought[1].Fields["item_id"], bought[1].Fields["currency"], bought[1].Fields["price"] });
		game.AssertNoExceptions ();
	}

	[Fact]
	public void TerraIsCreditedOnlyForAPurchaseTheServerVerifies ()
	{
		using var game = new GameHarness ();
		PlayerInShop (game);
		PlayerData pd = PlayerData.instance;

		// The billing stand-in answers every purchase unpaid: nothing is credited, nothing is sent.
		game.Press ("CategoryTab02");
		game.RunFrames (2);
		TapRow (game, "terra6");
		game.RunFrames (2);
		Assert.Contains (EtceteraAndroid.openAlerts, a => a.title == "Purchase failed");
		Assert.Equal (5, pd.terra);
		Assert.DoesNotContain (game.Server.State.Requests, r => r.Path.Contains ("log_iap_android"));

		// A paid purchase whose receipt the server does not accept stays uncredited.
		GoogleIAB.TestReportPurchase (new GooglePurchase { productId = "6tera_a", orderId = "GPA.0001", purchaseToken = "t1" });
		Assert.True (game.RunUntil (() => EtceteraAndroid.openAlerts.Any (a => a.title == "Purchase not accepted")));
		Assert.Equal (5, pd.terra);

		// Once the server accepts it, the queue's next retry credits the 6 Terra, once.
		game.Server.State.MarkReceiptValid ("GPA.0001");
		Assert.True (game.RunUntil (() => pd.terra != 5, 20 * 30));
		Assert.Equal (11, pd.terra);
		game.RunFrames (11 * 30);
		Assert.Equal (11, pd.terra);
		Assert.Equal ("11", ShopManager.instance.terraValue.Text);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void TerraIsExchangedForLunaOnMyPage ()
	{
		using var game = new GameHarness ();
		MyPageManager page = MyPageTests.NewPlayerOnMyPage (game);
		MyPageTests.CloseLoginBonus (game);
		PlayerData pd = PlayerData.instance;

		// Without Terra the exchange is refused.
		game.Press ("OnButtonTapped");
		game.Press ("DialogButton1");
		game.RunFrames (2);
		Assert.Equal ("NotEnoughTerraDlgTitle", GameHarness.Find<LunaTerraExchanger> ().dialogbox.title.Text);
		Assert.Equal (1000, pd.luna);
		game.Press ("DialogButton0");
		game.RunFrames (2);

		pd.currencyPresents[0].AcceptPresent ();
		Assert.Equal (5, pd.terra);
		game.Press ("OnButtonTapped");
		game.Press ("DialogButton1");
		game.RunFrames (2);
		Assert.Equal (4, pd.terra);
		Assert.Equal (2000, pd.luna);
		Assert.Equal ("2,000", page.lunaValueLabel.Text);
		game.AssertNoExceptions ();
	}
}
