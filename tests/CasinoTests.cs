using System.Linq;
using UnityEngine;
using Xunit;

// MyPage's play button, the casino select panel over the Sugoroku stage table (the CSV master tables
// in Resources GameLand/Sugoroku), the bet and the start of the board game. The board game's own scene code
// is not in the sources: the Sugoroku scene holds only its controller.
public class CasinoTests
{
	static void OpenCasinoSelectPanel (GameHarness game)
	{
		game.Press ("PlayButtonTap");
		Assert.True (CasinoEntranceManager.instance.landingPanel.activeSelf);
		game.Press ("ShowCasinoSelectPanel");
		Assert.True (CasinoEntranceManager.instance.casinoSelectPanel.activeSelf);
	}

	[Fact]
	public void TheBetIsPaidInCasinoCoinsAndTheBoardGameOpens ()
	{
		using var game = new GameHarness ();
		StageSelectTests.NewPlayerOnMyPage (game);
		PlayerData.instance.IncreaseCoin (300);
		OpenCasinoSelectPanel (game);
		// A new player stands on the first round of the table, with its first-clear bonus.
		Assert.Equal (1, SugorokuGameData.instance.mapData.no);
		Assert.Equal (100, SugorokuGameData.instance.mapData.firstClearBonus);
		// The bet starts at 100 coins and its buttons move it by their step.
		game.Press ("UpBet 100");
		game.Press ("UpBet 100");
		game.Press ("DownBet 100");
		Assert.Equal (200, SugorokuGameData.instance.coin);
		// The escape time starts at 15 minutes and stays within 15 to 30.
		game.Press ("UpTime 10");
		game.Press ("UpTime 10");
		game.Press ("DownTime 5");
		Assert.Equal (25, SugorokuGameData.instance.time);

		game.Press ("SugorokuStart");

		Assert.True (game.RunUntil (() => Application.loadedLevelName == "Sugoroku"));
		Assert.Equal (100, PlayerData.instance.coin);
		Assert.Equal (200, SugorokuGameData.instance.coin);
		Assert.Equal ("SugorokuRandom", SugorokuGameData.instance.casinoName + SugorokuGameData.instance.stageName);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void WithoutEnoughCoinsTheBetIsRefusedAndTheRoundsPastTheClearedOneStayLocked ()
	{
		using var game = new GameHarness ();
		StageSelectTests.NewPlayerOnMyPage (game);
		PlayerData.instance.sugorokuCleared = 9;
		int coins = PlayerData.instance.coin;
		Assert.True (coins < 100);
		OpenCasinoSelectPanel (game);
		var select = GameHarness.Find<SugorokuSelectManager> ();
		// Holding the next button steps many rounds: rounds 1 to 10 are open after nine clears. The table
		// lists round 10 on map 2 (200 squares, a hunter per 100).
		select.NextStage (20);
		Assert.Equal (10, SugorokuGameData.instance.mapData.no);
		Assert.Equal (200, SugorokuGameData.instance.mapData.mapSize);
		Assert.Equal (2, SugorokuGameData.instance.mapData.hunter);

		game.Press ("SugorokuStart");
		game.RunFrames (5);

		Assert.Equal ("MyPage", Application.loadedLevelName);
		Assert.Equal (coins, PlayerData.instance.coin);
		Assert.True (select.coinErrorPanel.activeSelf);

		// Back on MyPage, a second visit with enough coins starts the game.
		game.Press ("ReturnMyPage");
		PlayerData.instance.IncreaseCoin (100);
		OpenCasinoSelectPanel (game);
		// The balance left after the 100-coin bet is 0, drawn as one 0 digit.
		Assert.Equal (0, coins);
		Assert.Contains (GameHarness.Find<BetUICtrl> ().coin.transform.Cast<Transform> (), digit => digit.name == "0(Clone)");
		game.Press ("SugorokuStart");
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "Sugoroku"));
		Assert.Equal (coins, PlayerData.instance.coin);
		game.AssertNoExceptions ();
	}
}
