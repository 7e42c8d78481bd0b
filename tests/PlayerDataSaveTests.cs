using System;
using UnityEngine;
using Xunit;

// PlayerData's save and load through the Easy Save 2 replacement (stubs/ES2): a save is read back by a new
// instance after a restart, and a save in the older plain PlayerPrefs layout is migrated by PlayerData's own code.
public class PlayerDataSaveTests
{
	[Fact]
	public void SavedDataIsReadBackByANewInstanceAfterARestart ()
	{
		using var game = new GameHarness ();
		PlayerData first = PlayerData.instance;
		Assert.False (first.characterMade);

		first.SetNewCharacterData ("Tester", false, PlayerData.PREFECTURE_LIST[12]);
		first.speed = 3;
		first.IncreaseLuna (120);
		first.IncreaseCoin (30);

		Assert.True (PlayerPrefs.HasKey ("Encryption"));
		Assert.True (ES2.Exists ("PlayerData", first.GetES2Settings ()));
		// The entry is encrypted: it is not readable without the password PlayerData gives.
		ES2Settings plain = new ES2Settings ();
		plain.saveLocation = ES2Settings.SaveLocation.PlayerPrefs;
		using (ES2Reader reader = ES2Reader.Create ("PlayerData", plain))
			Assert.ThrowsAny<Exception> (() => reader.TagExists ("name"));

		game.Restart ();

		PlayerData second = PlayerData.instance;
		Assert.NotSame (first, second);
		Assert.True (second.isPlayerDataReadable);
		Assert.True (second.characterMade);
		Assert.Equal ("Tester", second.characterName);
		Assert.False (second.characterIsMale);
		Assert.Equal (PlayerData.PREFECTURE_LIST[12], second.prefecture);
		Assert.Equal (3, second.speed);
		Assert.Equal (120, second.luna);
		Assert.Equal (30, second.coin);
		Assert.False (second.saveTampering);
	}

	[Fact]
	public void PlainPlayerPrefsSaveIsMigrated ()
	{
		using var game = new GameHarness ();
		DateTime lastAward = new DateTime (2015, 6, 1, 9, 30, 0);
		PlayerPrefs.SetString ("name", "Oldtimer");
		PlayerPrefs.SetString ("doneTutorial", "True");
		PlayerPrefs.SetString ("characterMade", "True");
		PlayerPrefs.SetFloat ("exp", 12.5f);
		PlayerPrefs.SetString ("isMale", "True");
		PlayerPrefs.SetString ("prefecture", PlayerData.PREFECTURE_LIST[0]);
		PlayerPrefs.SetInt ("lunas", 40);
		PlayerPrefs.SetInt ("coins", 7);
		PlayerPrefs.SetInt ("stamina", 2);
		PlayerPrefs.SetInt ("stealth", 4);
		PlayerPrefs.SetInt ("currentLevel", 3);
		PlayerPrefs.SetString ("fullRecoveryLifeDate", new DateTime (1, 1, 1, 1, 1, 1).ToBinary ().ToString ());
		PlayerPrefs.SetString ("doneTutorialDateTime", new DateTime (2015, 5, 1).ToBinary ().ToString ());
		PlayerPrefs.SetString ("lastDailyAwardDateTime", lastAward.ToBinary ().ToString ());
		PlayerPrefs.SetString ("maxDateTimeSeen", lastAward.ToBinary ().ToString ());
		PlayerPrefs.Save ();

		game.Restart ();

		PlayerData old = PlayerData.instance;
		Assert.False (PlayerPrefs.HasKey ("Encryption"));
		Assert.Equal ("Oldtimer", old.characterName);
		Assert.Equal (40, old.luna);

		// The first save moves the data into the encrypted entry and drops the old plain keys.
		old.SavePlayerDataToPlayerPrefs ();
		Assert.True (PlayerPrefs.HasKey ("Encryption"));
		Assert.True (ES2.Exists ("PlayerData", old.GetES2Settings ()));
		Assert.False (PlayerPrefs.HasKey ("lunas"));
		Assert.False (PlayerPrefs.HasKey ("exp"));
		Assert.False (PlayerPrefs.HasKey ("doneTutorial"));

		game.Restart ();

		PlayerData migrated = PlayerData.instance;
		Assert.NotSame (old, migrated);
		Assert.True (migrated.isPlayerDataReadable);
		Assert.True (migrated.doneTutorial);
		Assert.True (migrated.characterMade);
		Assert.Equal ("Oldtimer", migrated.characterName);
		Assert.True (migrated.characterIsMale);
		Assert.Equal (PlayerData.PREFECTURE_LIST[0], migrated.prefecture);
		Assert.Equal (12.5f, migrated.exp);
		Assert.Equal (40, migrated.luna);
		Assert.Equal (7, migrated.coin);
		Assert.Equal (2, migrated.stamina);
		Assert.Equal (4, migrated.stealth);
		Assert.Equal (3, migrated.currentLevel);
		Assert.Equal (new DateTime (2015, 5, 1), migrated.doneTutorialDateTime);
		Assert.False (migrated.saveTampering);
	}
}
