using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The new player's ten-day login bonus and the monthly daily one, shown on
// MyPage; the DokiDoki chain game that a daily bonus leads to.
public class LoginBonusTests
{
	/// <summary>
	/// The player, last seen yesterday, comes back: Title, start, the sync's day change, MyPage. A tutorial
	/// done more than 30 days ago ends the new player's table.
	/// </summary>
	static LoginBonusManager ComeBackNextDay (GameHarness game, bool tutorialMonthsAgo = false)
	{
		if (tutorialMonthsAgo) {
			PlayerData.instance.doneTutorialDateTime = DateTime.Now.AddDays (-31);
			PlayerData.instance.SavePlayerDataToPlayerPrefs ();
		}
		PlayerPrefs.SetString ("lastAccess", DateTime.Now.AddDays (-1).ToString ("yyyy-MM-dd HH:mm:ss"));
		PlayerPrefs.Save ();
		game.Restart ();
		game.Open ("Title");
		game.RunFrames (60);
		game.Press ("StartBtnTapped");
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "MyPage" && MyPageManager.instance != null));
		Assert.True (game.RunUntil (() => !UIManager.instance.blockInput));
		return GameHarness.Find<LoginBonusManager> ();
	}

	static PresentBoxCurrencyGift LastCurrencyPresent ()
	{
		return PlayerData.instance.currencyPresents.Last ();
	}

	[Fact]
	public void ANewPlayerGetsTheTenDayBonusThenTheMonthlyOne ()
	{
		using var game = new GameHarness ();
		MyPageTests.NewPlayerOnMyPage (game);
		var bonus = GameHarness.Find<LoginBonusManager> ();
		// Day 1 of the new player's table (month 5, day 1): 500 Luna, put in the present box.
		Assert.Equal ("Welcome bonus for new players", bonus.loginBonusTitleLabel.Text);
		Assert.Equal ("Day 1", bonus.bonusNumLabel.Text);
		Assert.Equal ((CurrencyType.Luna, 500, "LoginBonusPresent"), (LastCurrencyPresent ().presentCurrencyType, LastCurrencyPresent ().presentIntData, LastCurrencyPresent ().presentReason));
		MyPageTests.CloseLoginBonus (game);
		Assert.False (bonus.panel.activeSelf);

		// The next day: day 2 of that table, an energy drink; once it is closed, the monthly table's bonus
		// follows, from its first day: 300 Luna.
		bonus = ComeBackNextDay (game);
		Assert.Equal ("Day 2", bonus.bonusNumLabel.Text);
		Assert.Contains (PlayerData.instance.equipment.presentBoxes, p => p.iKey == "item001energyneo" && p.presentReason == "LoginBonusPresent");
		MyPageTests.CloseLoginBonus (game);
		Assert.Equal ("Login bonus", bonus.loginBonusTitleLabel.Text);
		Assert.Equal ("Day 1", bonus.bonusNumLabel.Text);
		Assert.Equal ((CurrencyType.Luna, 300), (LastCurrencyPresent ().presentCurrencyType, LastCurrencyPresent ().presentIntData));
		MyPageTests.CloseLoginBonus (game);

		// A second visit the same day gives nothing more.
		int presents = PlayerData.instance.currencyPresents.Count + PlayerData.instance.equipment.presentBoxes.Count;
		game.Restart ();
		game.Open ("Title");
		game.RunFrames (60);
		game.Press ("StartBtnTapped");
		Assert.True (game.RunUntil (() => MyPageManager.instance != null));
		game.RunFrames (30);
		Assert.Equal (presents, PlayerData.instance.currencyPresents.Count + PlayerData.instance.equipment.presentBoxes.Count);
		Assert.False (GameHarness.Find<LoginBonusManager> ().panel.activeSelf);

		// Once 30 days have passed since the tutorial, only the monthly table's next day is given.
		bonus = ComeBackNextDay (game, true);
		Assert.Equal ("Login bonus", bonus.loginBonusTitleLabel.Text);
		Assert.Equal ("Day 2", bonus.bonusNumLabel.Text);
		Assert.Equal (presents + 1, PlayerData.instance.currencyPresents.Count + PlayerData.instance.equipment.presentBoxes.Count);
		Assert.Equal (2, PlayerData.instance.lastLoginBonusPos);
		Assert.Equal (DateTime.Now.Month, PlayerData.instance.lastLoginBonusMonth);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void TheChainGamePaysForTheChainsPulledBeforeStopping ()
	{
		using var game = new GameHarness ();
		MyPageTests.NewPlayerOnMyPage (game);
		MyPageTests.CloseLoginBonus (game);
		ComeBackNextDay (game, true);
		game.Press ("SkipButtonTap");
		game.RunFrames (2);
		// Today's entry has a chain game: its button replaces the close button.
		game.Press ("OnDokiDokiGameButtonTapped");
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "DokiDokiGame"));
		game.RunFrames (2);
		var doki = GameHarness.Find<DokiDokiGameManager> ();
		game.Press ("ShowPanel2");
		game.RunFrames (2);
		game.AssertNoExceptions ();
		Assert.Equal ("100 Luna", doki.rewardValueLabels[0].Text);

		// The player pulls the first chain (a drag moves the chain's list past its start). One chain of the
		// five, chosen at random, is bad: it ends the game with the tier 0 prize (100 Luna). A good one offers
		// to go on; stopping there pays tier 1 (300 Luna).
		int presents = PlayerData.instance.currencyPresents.Count;
		doki.chains[0].ScrollPosition = 0.1f;
		game.RunFrames (8 * 30);
		if (doki.alertContinuePanel.gameObject.activeSelf) {
			game.Press ("AlertButtonNo");
			game.Press ("AlertButtonOK");
			Assert.Equal (300, LastCurrencyPresent ().presentIntData);
		} else {
			Assert.Equal (100, LastCurrencyPresent ().presentIntData);
			game.Press ("BackToMyPage");
		}
		Assert.Equal (presents + 1, PlayerData.instance.currencyPresents.Count);
		Assert.Equal ("LoginBonusPresent", LastCurrencyPresent ().presentReason);
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "MyPage"));
		game.AssertNoExceptions ();
	}
}
