/*
 * Follows one achievement from the server to the player's chosen title. A new player is put on
 * MyPage, an admin command is queued on the server state, and the game restarts through Title so
 * the sync applies it. The popup then shows, and the single title is chosen on the achievements
 * screen. A final restart checks that the choice was saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// An achievement earned pops up after the sync, and its title can be chosen on the
// achievements screen opened from MyPage.
public class AchievementsTests
{
	[Fact]
	public void AnEarnedAchievementPopsUpAndItsTitleCanBeChosen ()
	{
		using var game = new GameHarness ();
		MyPageTests.NewPlayerOnMyPage (game);
		MyPageTests.CloseLoginBonus (game);
		// The five-day popup must not count as seen yet, or it would not appear.
		Assert.DoesNotContain ("logindays5", PlayerData.instance.achievementPopupsSeen);

		// The management sets the player's login days to 5 (admin queue); the next start's sync applies it.
		game.Server.State.QueueAdminCommand (PlayerData.instance.db_User_id, "set_daily_login:5");
		game.Restart ();
		game.Open ("Title");
		game.RunFrames (60);
		game.Press ("StartBtnTapped");
		Assert.True (game.RunUntil (() => GameHarness.Find<NewAchievementEarnedDialogManager> () != null));
		// Lets the popup fill its labels before they are read.
		game.RunFrames (2);
		var popup = GameHarness.Find<NewAchievementEarnedDialogManager> ();
		Assert.Equal ("Regular (5 days)", popup.achievementTitle.Text);
		Assert.Equal ("Logged in on 5 days.", popup.achievementDesc.Text);
		game.Press ("AchievementOkButton");
		Assert.True (game.RunUntil (() => MyPageManager.instance != null));
		MyPageTests.CloseLoginBonus (game);

		game.Press ("AchievementsButtonTap");
		Assert.True (game.RunUntil (() => GameHarness.Find<AchievementsTitlesManager> () != null));
		game.RunFrames (2);
		var screen = GameHarness.Find<AchievementsTitlesManager> ();
		Assert.Equal ("Regular (5 days)", screen.recentTitle1.Text);
		game.Press ("ChangeTitle");
		game.RunFrames (2);
		// Only one title has been earned, so the list holds one row.
		Assert.Equal (1, screen.titlesScrollList.Count);
		// Taps the only row directly through its button.
		screen.titlesScrollList.GetItem (0).gameObject.GetComponent<UIButton> ().SimulateTap ();
		Assert.Equal ("Regular (5 days)", PlayerData.instance.currentTitle);
		Assert.Equal ("Regular (5 days)", screen.currentTitleLbl.Text);
		game.Press ("BackButtonTapped");
		game.RunFrames (2);
		Assert.Equal ("Regular (5 days)", MyPageManager.instance.playerTitleLabel.Text);

		game.Restart ();
		// Reading currentTitle after a restart shows the choice was saved, not just held in
		// memory.
		Assert.Equal ("Regular (5 days)", PlayerData.instance.currentTitle);
		game.AssertNoExceptions ();
	}
}
