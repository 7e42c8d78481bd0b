/*
 * Restarts the harness to reload PlayerData from its save and checks what comes back. The first
 * test saves known values and restarts. It then overwrites three plain keys with ES2Writer and
 * restarts again, expecting the tamper flag and the first values back. The second test lets Title
 * bring both catalogues to the server's DBVersion, restarts, and counts item and task requests to
 * show they are read from storage and not fetched again. It ends by checking entries in the stage
 * database.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The anti-tamper copy in the save, and the item, task and stage databases the game loads at launch.
public class PlayerDataTests
{
	[Fact]
	public void TheCheckCopyPassesAnHonestSaveAndOverridesEditedValues ()
	{
		using var game = new GameHarness ();
		PlayerData.instance.SetNewCharacterData ("Aki", true, PlayerData.PREFECTURE_LIST[2]);
		PlayerData.instance.currentLevel = 4;
		PlayerData.instance.doneTutorialDateTime = new DateTime (2016, 3, 3);
		PlayerData.instance.IncreaseLuna (250);
		// The restart reloads the save, so the values checked next come from storage, not from
		// memory.
		game.Restart ();

		Assert.False (PlayerData.instance.saveTampering);
		Assert.Equal ((4, new DateTime (2016, 3, 3), 250), (PlayerData.instance.currentLevel, PlayerData.instance.doneTutorialDateTime, PlayerData.instance.luna));

		// someone edits the plain values in the save but not its check copy
		using (ES2Writer writer = ES2Writer.Create ("PlayerData", PlayerData.instance.GetES2Settings ())) {
			writer.Write (99999, "lunas");
			writer.Write (9, "currentLevel");
			// The date goes in as the string of its ToBinary value.
			writer.Write (new DateTime (2020, 1, 1).ToBinary ().ToString (), "doneTutorialDateTime");
			writer.Save ();
		}
		game.Restart ();

		Assert.True (PlayerData.instance.saveTampering);
		// The edited 99999, 9 and 2020 are replaced by the honest 250, 4 and 2016 date: the check
		// copy wins.
		Assert.Equal ((4, new DateTime (2016, 3, 3), 250), (PlayerData.instance.currentLevel, PlayerData.instance.doneTutorialDateTime, PlayerData.instance.luna));
	}

	[Fact]
	public void TheCataloguesASyncStoresLoadAfterARestartAndTheStagesFromResources ()
	{
		using var game = new GameHarness ();
		game.Open ("Title");
		// Both catalogues at the server's version means the Title sync has downloaded them.
		Assert.True (game.RunUntil (() => LocalTaskDatabase.Instance.dbVersion == game.Server.State.DBVersion && ItemDatabase.Instance.dbVersion == game.Server.State.DBVersion));
		int items = ItemDatabase.Instance.GetAllItemDefinitions ().Length;
		game.RunFrames (30);

		game.Restart ();
		// Both counts are taken after the restart, so the later comparisons see only what this
		// launch sends.
		int fetches = game.Server.State.Requests.Count (r => r.Path.StartsWith ("roar/tasks") || r.Path.StartsWith ("roar/items"));
		int versionChecks = game.Server.State.Requests.Count (r => r.Fields.ContainsValue ("CurrentVersionNoAuth"));
		game.Open ("Title");
		// Checked right after Open, before this launch's sync has run, so the version and item
		// count can only have come from storage.
		Assert.Equal (game.Server.State.DBVersion, ItemDatabase.Instance.dbVersion);
		Assert.Equal (items, ItemDatabase.Instance.GetAllItemDefinitions ().Length);
		// Keeps the equality above from passing on an empty or near-empty catalogue.
		Assert.True (items > 30);
		Assert.Equal (game.Server.State.DBVersion, LocalTaskDatabase.Instance.dbVersion);
		Assert.NotNull (LocalTaskDatabase.Instance.GetItem ("male_starterpack"));
		Assert.NotNull (LocalTaskDatabase.Instance.GetItem ("gashaponbronze"));
		// the catalogues are current: the sync at this launch does not fetch them again
		Assert.True (game.RunUntil (() => game.Server.State.Requests.Count (r => r.Fields.ContainsValue ("CurrentVersionNoAuth")) > versionChecks));
		// Sixty more frames give any fetch the sync might start time to be sent before the
		// recount.
		game.RunFrames (60);
		Assert.Equal (fetches, game.Server.State.Requests.Count (r => r.Path.StartsWith ("roar/tasks") || r.Path.StartsWith ("roar/items")));

		Assert.Contains (StagesDatabase.Instance.Stages, s => s.unityLevelName == "Shibuya1Tutorial" && s.stageObjectName == "Stage_01");
		Assert.Contains (StagesDatabase.Instance.LevelData, l => l.levelName == "EdoVillage1" && l.levelRequiresDownload);
		game.AssertNoExceptions ();
	}
}
