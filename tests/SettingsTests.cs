using UnityEngine;
using Xunit;

// The Settings screen over MyPage (music and sound preferences, the parental lock PIN
// that blocks the Terra purchase panel, the SNS buttons) and the analytics calls reaching their stand-ins.
public class SettingsTests
{
	static void OpenSettings (GameHarness game)
	{
		StageSelectTests.NewPlayerOnMyPage (game);
		game.Press ("SettingsButtonTap");
		Assert.True (game.RunUntil (() => GameHarness.Find<SettingsManager> () != null));
		game.RunFrames (5);
	}

	/// <summary>
	/// Presses one keypad button per character by composed name, then DialogButton1 submits; for
	/// "12" the presses are KeypadPRO1Tapped, KeypadPRO2Tapped, DialogButton1.
	/// </summary>
	static void EnterCode (GameHarness game, string code)
	{
		foreach (char digit in code)
			game.Press ("KeypadPRO" + digit + "Tapped");
		game.Press ("DialogButton1");
		game.RunFrames (3);
	}

	[Fact]
	public void MusicAndSoundAreTurnedOffAndStayOffAfterARestart ()
	{
		using var game = new GameHarness ();
		OpenSettings (game);
		game.Press ("GameSettingsButtonTap");
		game.Press ("musicBtn");
		game.Press ("soundBtn");
		// The toggles take effect once UpdatePreferences is pressed; off is stored as 0 in
		// PlayerPrefs.
		game.Press ("UpdatePreferences");

		Assert.Equal (0, PlayerPrefs.GetInt ("BGMusic"));
		Assert.Equal (0, PlayerPrefs.GetInt ("SoundFX"));
		Assert.True (MusicManager.instance.GetComponent<AudioSource> ().mute);
		Assert.True (AudioManager.instance.GetComponent<AudioSource> ().mute);
		game.AssertNoExceptions ();

		game.Restart ();
		game.Open ("Title");
		game.RunFrames (5);
		// After the restart, only the music source is checked.
		Assert.True (MusicManager.instance.GetComponent<AudioSource> ().mute);
	}

	[Fact]
	public void AParentalLockBlocksTheTerraPurchasePanelUntilItsCodeIsEnteredAgain ()
	{
		using var game = new GameHarness ();
		OpenSettings (game);
		var purchaser = GameHarness.Find<MyPageTerraPurchaser> ();

		game.Press ("ParentalSettingsButtonTap");
		game.RunFrames (3);
		EnterCode (game, "1234");
		// The PIN is entered twice before DialogButton0 confirms it.
		EnterCode (game, "1234");
		game.Press ("DialogButton0");
		game.RunFrames (3);
		// The lock is kept both on PlayerData and in PlayerPrefs.
		Assert.Equal ("1234", PlayerData.instance.parentalLockVal);
		Assert.Equal ("1234", PlayerPrefs.GetString ("parentalLock"));

		game.Press ("StartTerraPurchasePanel");
		// While locked, the first Terra button has an empty method name.
		Assert.Equal (string.Empty, purchaser.terraButtons[0].methodToInvoke);

		// A wrong code leaves the lock in place.
		game.Press ("ParentalSettingsButtonTap");
		game.RunFrames (3);
		EnterCode (game, "9999");
		game.Press ("DialogButton0");
		game.RunFrames (3);
		Assert.Equal ("1234", PlayerData.instance.parentalLockVal);

		game.Press ("ParentalSettingsButtonTap");
		game.RunFrames (3);
		EnterCode (game, "1234");
		game.Press ("DialogButton0");
		game.RunFrames (3);
		// Entering the saved code once more clears the lock to an empty string.
		Assert.Equal (string.Empty, PlayerData.instance.parentalLockVal);

		game.Press ("StartTerraPurchasePanel");
		// With the lock cleared, the same button is given BuyTerra_0 again.
		Assert.Equal ("BuyTerra_0", purchaser.terraButtons[0].methodToInvoke);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void ChangePasswordOpensFromSettings ()
	{
		using var game = new GameHarness ();
		OpenSettings (game);
		game.Press ("ChangePassword");
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "ChangePassword"));
	}

	[Fact]
	public void AnalyticsAndSnsCallsReachTheirStandIns ()
	{
		// The harness is created and disposed inside the captured block, so all output from setup,
		// the presses and disposal is in text.
		string text = GameHarness.ConsoleOutput (() => {
			using var game = new GameHarness ();
			OpenSettings (game);
			game.Press ("FacebookTest");
			game.Press ("TwitterTest");
			game.AssertNoExceptions ();
		});
		// Each line is matched with Contains, so other output may surround it.
		Assert.Contains ("GANBinding.InitializeGAN", text);
		Assert.Contains ("GANBinding.TrackEvent アカウント / 作成 / Hana", text);
		Assert.Contains ("FacebookAndroid.loginWithPublishPermissions publish_actions", text);
		Assert.Contains ("TwitterAndroid.showLoginDialog", text);
	}
}
