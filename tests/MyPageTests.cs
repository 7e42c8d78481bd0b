using System;
using System.Linq;
using UnityEngine;
using Xunit;

// MyPage shows the player's info, the gift badge and the life recovery timer, and its
// buttons open the other screens.
public class MyPageTests
{
	/// <summary>
	/// A new player on MyPage, made by the game's own path: Title (which loads the news, login bonus and
	/// shop data), the account and character sync as character making runs it, then the menu tutorial's
	/// last step, which grants the tutorial presents and opens MyPage.
	/// </summary>
	public static MyPageManager NewPlayerOnMyPage (GameHarness game, bool male = false)
	{
		game.Open ("Title");
		Assert.True (game.RunUntil (() => game.Server.State.Requests.Any (r => r.Fields.ContainsValue ("CurrentVersionNoAuth"))));
		game.RunFrames (30);
		bool? synced = null;
		SyncManager.instance.SyncDataBetweenServerAndLocal (ok => synced = ok, new NewCharacterData {
			CharacterName = "Hana", Prefecture = PlayerData.PREFECTURE_LIST[12],
			Gender = male ? CharacterMakingGenderSelection.Male : CharacterMakingGenderSelection.Female });
		Assert.True (game.RunUntil (() => synced == true));
		new GameObject ("EndTutorial").AddComponent<MenuActionEndTutorial> ().Act ();
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "MyPage" && MyPageManager.instance != null));
		return MyPageManager.instance;
	}

	/// <summary>Lets the new-player login bonus that MyPage opens run to its end and closes it.</summary>
	public static void CloseLoginBonus (GameHarness game)
	{
		Assert.True (game.RunUntil (() => !UIManager.instance.blockInput));
		game.Press ("SkipButtonTap");
		game.RunFrames (2);
		game.Press ("CloseButtonTap");
		game.RunFrames (2);
	}

	[Fact]
	public void MyPageShowsThePlayerAndItsButtonsOpenTheOtherScreens ()
	{
		using var game = new GameHarness ();
		MyPageManager page = NewPlayerOnMyPage (game);

		Assert.Equal ("Hana", page.nameValueLabel.Text);
		Assert.Equal ("1,000", page.lunaValueLabel.Text);
		Assert.Equal ("0", page.teraValueLabel.Text);
		Assert.Equal ("10/10", page.lifeStatusLabel.Text);
		// The tutorial's nine presents; the login bonus adds its day to the box and the badge follows on closing.
		Assert.True (page.giftBadge.activeSelf);
		Assert.Equal ("9", page.giftBadgeText.Text);
		CloseLoginBonus (game);
		Assert.Equal ("10", page.giftBadgeText.Text);

		game.Press ("PresentButtonTap");
		Assert.True (game.RunUntil (() => GameHarness.Find<PresentBoxManager> () != null));
		game.RunFrames (2);
		Assert.True (GameHarness.Find<PresentBoxManager> ().sceneRoot.activeSelf);
		game.Press ("BackButtonTapped");
		game.RunFrames (2);
		Assert.False (GameHarness.Find<PresentBoxManager> ().sceneRoot.activeSelf);

		game.Press ("ShopButtonTap");
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "Shop"));
		// With 35 try points (level 2 from 30 in the level table) the player comes back to MyPage.
		PlayerData.instance.trypoints = 35;
		game.Press ("BackButtonTapped");
		Assert.True (game.RunUntil (() => MyPageManager.instance != null));
		game.RunFrames (1);
		Assert.Equal ("2", MyPageManager.instance.currentLevelLabel.Text);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void LifeRecoversOnePointPerThreeMinutes ()
	{
		using var game = new GameHarness ();
		MyPageManager page = NewPlayerOnMyPage (game);
		CloseLoginBonus (game);

		// A stage play moves full recovery 3 points × 180 s into the future; 10 s of that has passed when
		// the player comes back to MyPage.
		page.SetFullRecoveryDateTime ();
		PlayerData.fullRecoveryLifeDateTime = PlayerData.fullRecoveryLifeDateTime.AddSeconds (-10);
		game.Press ("ShopButtonTap");
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "Shop"));
		game.Press ("BackButtonTapped");
		Assert.True (game.RunUntil (() => MyPageManager.instance != null));
		page = MyPageManager.instance;
		game.RunFrames (1);

		Assert.Equal ("7/10", page.lifeStatusLabel.Text);
		Assert.StartsWith ("あと00:08:", page.lifeRecoveryDateTimeLabel.Text);
		// 170 s later (30 frames a second) the first point is back and the timer runs on.
		game.RunFrames (171 * 30);
		Assert.Equal ("8/10", page.lifeStatusLabel.Text);
		Assert.StartsWith ("あと00:05:", page.lifeRecoveryDateTimeLabel.Text);
		game.AssertNoExceptions ();
	}
}
