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
