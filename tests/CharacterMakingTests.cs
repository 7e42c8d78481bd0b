using System;
using System.Linq;
using UnityEngine;
using Xunit;

// A new player makes a character, the account is created on the server, and the tutorial stage loads.
public class CharacterMakingTests
{
	// Waits for the operator's next line and taps on until it has been read.
	static void Listen (GameHarness game)
	{
		Assert.True (game.RunUntil (() => GameHarness.Find<DialogManager> ().DoingDialog ()));
		var making = GameHarness.Find<CharacterMakingManager> ();
		string line = making.GetDialogString ();
		for (int taps = 0; taps < 20 && GameHarness.Find<DialogManager> ().DoingDialog () && making.GetDialogString () == line; taps++) {
			game.Press ("ContinueBtnTapped");
			game.RunFrames (3);
		}
	}

	/// <summary>The buttons of the rows in the open dropdown list.</summary>
	public static UIButton[] ListRows ()
	{
		UIScrollList list = UnityEngine.Object.FindObjectsOfType<UIScrollList> ().Single (l => l.Count > 0);
		return Enumerable.Range (0, list.Count).Select (i => list.GetItem (i).gameObject.GetComponent<UIButton> ()).ToArray ();
	}

	[Fact]
	public void ANewPlayerMakesACharacterAndReachesTheTutorialStage ()
	{
		using var game = new GameHarness ();
		Environment.SetEnvironmentVariable ("GAME_LANGUAGE", "JA");
		try {
			MakeCharacter (game);
		} finally {
			Environment.SetEnvironmentVariable ("GAME_LANGUAGE", null);
		}
	}

	static void MakeCharacter (GameHarness game)
	{
		// two taps skip the intro text, then the operator calls
		game.Open ("CharacterCreation");
		game.Press ("Panel0Done");
		game.Press ("Panel0Done");
		for (int i = 0; i < 4; i++)
			Listen (game);

		game.Type ("panel4TextField", "Hana");
		game.Press ("panel4FemaleBtn");
		// In Japanese the player picks a prefecture from the list of 47.
		game.Press ("Dropdown");
		UIButton[] rows = ListRows ();
		Assert.Equal (47, rows.Length);
		rows[12].gameObject.name = "Prefecture12";
		game.Press ("Prefecture12");
		game.Press ("Panel4Done");
		Assert.Equal ("Hana", GameHarness.Find<CharacterMakingManager> ().panel5NameLbl.Text);
		game.Press ("Panel5Done");
		Assert.True (game.RunUntil (() => PlayerData.instance.characterMade && PlayerPrefs.GetInt ("new_player", 1) == 0));
		for (int i = 0; i < 2; i++)
			Listen (game);
		game.AssertNoExceptions ();

		Assert.True (game.RunUntil (() => Application.loadedLevelName == "Shibuya1Tutorial"));
		Assert.Equal ("Stage_01", Game.instance.activeStageName);
		PlayerData player = PlayerData.instance;
		Assert.Equal (("Hana", false, true, PlayerData.PREFECTURE_LIST[12]), (player.characterName, player.characterIsMale, player.tutorialInProgress, player.prefecture));
		// the account made for the player (user/create, user/login) and the female starter pack of the task catalogue, worn
		Assert.StartsWith ("Hana", game.Server.State.Accounts.Single ().Name);
		Assert.Equal (game.Server.State.Accounts.Single ().UserId, player.db_User_id);
		Assert.NotEmpty (player.equipment.inventoryRaw);
		Assert.False (string.IsNullOrEmpty (player.equipment.top));
	}
}
