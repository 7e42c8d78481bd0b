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
}
