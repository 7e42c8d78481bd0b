using System;
using System.IO;
using System.Linq;
using GameStart;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TitleChecksTheConnectionSyncsAndLeadsANewPlayerToCharacterCreation ()
	{
		using var game = new GameHarness ();
		game.Open (Scenes.First);
		Assert.Equal ("Title", Application.loadedLevelName);
		// The connection check and the database-only sync of a player with no name yet.
		Assert.True (game.RunUntil (() => game.Server.State.Requests.Any (r => r.Path.Contains ("info/ping"))
			&& game.Server.State.Requests.Any (r => r.Fields.ContainsValue ("CurrentVersionNoAuth"))));
		game.RunFrames (30);

		game.Press ("StartBtnTapped");

		Assert.True (game.RunUntil (() => Application.loadedLevelName == "CharacterCreation"));
		Assert.NotNull (GameHarness.Find<CharacterMakingManager> ());
		game.AssertNoExceptions ();
	}

	// The debug build's test menus, run by the start with its input piped in and no frames asked between lines.
	[Fact]
	public void TheStartsTestMenuButtonsReachTheirScenesAndValues ()
	{
		using var game = new GameHarness ();
		TextReader input = Console.In;
		void RunStart (string lines)
		{
			Console.SetIn (new StringReader (lines));
			Program.Main (new[] { "--scene", "ScnDiveTest", "--fps", "0", "--frames", "100" });
		}
		try {
			RunStart ("press > MyPage\nquit\n");
			Assert.Equal ("MyPage", Application.loadedLevelName);

			game.Restart ();
			RunStart ("press > sugoroku\npress 100枚追加\npress START\nquit\n");
			Assert.Equal ("Sugoroku", Application.loadedLevelName);
			Assert.Equal (100, PlayerData.instance.coin);

			// A debug stage button opens its level with that stage selected.
			game.Restart ();
			RunStart ("press Edo Story\npress Stage_3\nquit\n");
		} finally {
			Console.SetIn (input);
		}
		Assert.Equal ("EdoVillageStory1", Application.loadedLevelName);
		Assert.Equal ("Stage_3", StageManager.GetCurrentStageObject ().name);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void EverySceneOfTheTableOpens ()
	{
		using var game = new GameHarness ();
		foreach (var (name, _) in Scenes.Table) {
			// GameUI is only ever loaded over a stage level: StageRunTests opens it with every level.
			if (name == "GameUI")
				continue;
			game.Restart ();
			game.Open (name);
			game.RunFrames (20);
			Assert.Equal (name, Application.loadedLevelName);
			Assert.True (EngineLoop.exceptions.Count == 0, name + ":\n" + string.Join ("\n\n", EngineLoop.exceptions));
		}
	}
}
