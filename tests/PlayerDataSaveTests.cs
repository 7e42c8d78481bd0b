/*
 * Checks that PlayerData reads a save written in the older plain PlayerPrefs layout and rewrites
 * it on its first save. The first test seeds the plain keys and restarts the game through
 * GameHarness. It then checks the loaded values before and after SavePlayerDataToPlayerPrefs, and
 * a second restart shows they come back from the new encrypted ES2 entry. The second test checks
 * that tickets and the in-stage inventory outlive a restart. Each test holds its harness in a
 * using declaration, so it is disposed when the test ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// PlayerData's save and load through the Easy Save 2 replacement (stubs/ES2): a save in the older plain
// PlayerPrefs layout is migrated by PlayerData's own code.
public class PlayerDataSaveTests
{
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
		// The old layout keeps a DateTime as the decimal text of its ToBinary value, and the
		// doneTutorialDateTime check after migration shows the loader parses it back.
		PlayerPrefs.SetString ("doneTutorialDateTime", new DateTime (2015, 5, 1).ToBinary ().ToString ());
		PlayerPrefs.SetString ("lastDailyAwardDateTime", lastAward.ToBinary ().ToString ());
		PlayerPrefs.SetString ("maxDateTimeSeen", lastAward.ToBinary ().ToString ());
		// Flushes the seeded keys so the restart finds them as a stored save.
		PlayerPrefs.Save ();

		game.Restart ();

		PlayerData old = PlayerData.instance;
		// Loading alone does not migrate; the encrypted entry only appears with the first save.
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
		// A fresh instance, so every value checked below was read from storage, not kept in
		// memory.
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

	[Fact]
	public void TheTicketsAndTheInGameInventoryComeBackAfterARestart ()
	{
		using var game = new GameHarness ();
		StageHarness.PreparePlayer ();
		PlayerData data = PlayerData.instance;
		// An item the player carries in a stage, kept with a stage save until the stage goes on.
		data.equipment.AssignIngameInventoryData (new List<ItemDataInstance> { ItemDataInstance.CreateItemInstance (new ItemData { iKey = "energydrink" }) });
		data.continueTickets = 2;
		data.worldUnlockTickets = 1;

		// The test calls no save here, so the restart itself must keep the tickets and the
		// inventory.
		game.Restart ();

		PlayerData loaded = PlayerData.instance;
		Assert.Equal ((2, 1), (loaded.continueTickets, loaded.worldUnlockTickets));
		// Assert.Single fails unless exactly one item came back, and returns it for the key check.
		Assert.Equal ("energydrink", Assert.Single (loaded.equipment.inventoryIngameRaw).iKey);
	}
}
