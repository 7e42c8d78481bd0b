/*
 * Drives a new player from MyPage through the world or challenge select screens to download a
 * stage's level archive from the test server and load its scene. Each test presses buttons by name
 * through the harness, waits with RunUntil until the level data's asset bundle is set, and then
 * checks the server's recorded requests. Both tests end in StartTheStage, which confirms the start
 * dialog and waits for the level scene.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Choosing a stage on the stage select screens over MyPage, fetching and unpacking its level
// zip from the server (levels.example), and loading the level.
public class StageSelectTests
{
	/// <summary>A new player on MyPage (MyPageTests' path through the game), its first login bonus closed.</summary>
	internal static void NewPlayerOnMyPage (GameHarness game)
	{
		MyPageTests.NewPlayerOnMyPage (game);
		// The login bonus has to be closed after reaching MyPage, or its window sits over the
		// buttons the tests press next.
		MyPageTests.CloseLoginBonus (game);
	}

	static void StartTheStage (GameHarness game, string level)
	{
		game.Press ("StartStage");
		game.RunFrames (3);
		game.Press ("DialogButton1");
		// The loaded level's name is the failure message, so a timeout shows which scene came up
		// instead.
		Assert.True (game.RunUntil (() => Application.loadedLevelName == level), Application.loadedLevelName);
	}

	[Fact]
	public void ANormalStageIsDownloadedUnpackedAndLoaded ()
	{
		using var game = new GameHarness ();
		NewPlayerOnMyPage (game);
		StageData edo = StagesDatabase.Instance.GetEntity ("EdoVillage1Stage_01");
		// The world is unlocked straight in player data, so its button can be tapped without
		// playing earlier worlds.
		PlayerData.instance.OnPlayerUnlockWorld (edo.world);

		game.Press ("WorldSelectButtonTap");
		Assert.True (game.RunUntil (() => GameHarness.Find<WorldSelectManager> () != null));
		game.RunFrames (5);
		game.Press ("EdoVillageWorldTapped");
		game.RunFrames (3);
		// The stage costs are explained once, on the first world shown after the tutorial.
		game.Press ("DialogButton0");
		Assert.Equal (1, PlayerPrefs.GetInt ("SeenTutorialPanel6StageCosts"));
		game.Press ("DownloadWorld");
		UnityLevelData level = StagesDatabase.Instance.GetLevelData (edo);
		Assert.True (game.RunUntil (() => level.assetBundle != null));
		var requests = game.Server.State.Requests.Where (r => r.Path.EndsWith ("levels_Android/EdoVillage_1.unity3d.zip")).ToList ();
		// The HEAD request and the GET must both have reached the same level archive path.
		Assert.Contains (requests, r => r.Method == "HEAD");
		Assert.Contains (requests, r => r.Method == "GET");
		// With its extension removed, the cache path names a file that must exist on disk after
		// the download.
		Assert.True (File.Exists (Path.ChangeExtension (level.GetCachePath (), null)));

		game.RunFrames (3);
		game.Press ("StageCellButton");
		game.RunFrames (3);
		StartTheStage (game, "EdoVillage1");
		Assert.Equal ("Stage_01", Game.instance.activeStageName);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void AChallengeStageIsDownloadedUnpackedAndLoaded ()
	{
		using var game = new GameHarness ();
		NewPlayerOnMyPage (game);

		game.Press ("ChallengeWorldSelectButtonTap");
		Assert.True (game.RunUntil (() => GameHarness.Find<ChallengeWorldSelectManager> () != null));
		game.RunFrames (5);
		game.Press ("ChallengeWorld1Tapped");
		game.RunFrames (3);
		game.Press ("StageCellButton");
		game.RunFrames (3);
		game.Press ("DownloadWorld");
		UnityLevelData level = StagesDatabase.Instance.GetLevelData (StagesDatabase.Instance.GetEntity ("Challenge1Stage_01"));
		Assert.True (game.RunUntil (() => level.assetBundle != null));
		Assert.Contains (game.Server.State.Requests, r => r.Method == "GET" && r.Path.EndsWith ("levels_Android/Challenge_1.unity3d.zip"));

		game.RunFrames (3);
		StartTheStage (game, "Challenge1");
		Assert.Equal ("Stage_01", Game.instance.activeStageName);
		game.AssertNoExceptions ();
	}
}
