using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The clothing bundles (assets.example/playerParts_Android/). My Page dresses the player's character through ItemDatabase.Load:
// a part not among the Resources is fetched from the assets host (HEAD, then ranged GET over BestHTTP)
// into persistentDataPath/PlayerParts, then read with WWW("file://" + cache).
public class ClothesBundleTests
{
	[Fact]
	public void TheCharactersClothesAreDownloadedOnceAndThenLoadedFromTheCache ()
	{
		using var game = new GameHarness ();
		MyPageManager page = MyPageTests.NewPlayerOnMyPage (game);
		// The download overlay stays up until every worn part is in.
		Assert.True (game.RunUntil (() => !page.characterDownloadOverlay.activeSelf, 300));
		Assert.False (page.characterDownloadRetry.activeSelf);
		CharacterEquipment equipment = PlayerData.instance.equipment;
		string[] worn = new[] { equipment.hair, equipment.face, equipment.top, equipment.bottom, equipment.shoes }
			.Select (id => ItemDatabase.Instance.GetItem (equipment.GetItemInstance (id).iKey).meshName).ToArray ();
		foreach (string mesh in worn) {
			string url = "assets.example/playerParts_Android/" + mesh + ".unity3d";
			Assert.Contains (game.Server.State.Requests, r => r.Method == "HEAD" && r.Path == url);
			Assert.Contains (game.Server.State.Requests, r => r.Method == "GET" && r.Path == url);
			string cached = Path.Combine (Application.persistentDataPath, "PlayerParts", mesh + ".unity3d");
			Assert.Equal ("asset bundle stand-in: " + mesh + ".unity3d", File.ReadAllText (cached).Trim ());
		}

		// The next launch dresses the character from the cache, asking the assets host for nothing.
		int requests = game.Server.State.Requests.Count (r => r.Path.StartsWith ("assets.example/"));
		game.Restart ();
		game.Open ("Title");
		game.RunFrames (60);
		game.Press ("StartBtnTapped");
		Assert.True (game.RunUntil (() => MyPageManager.instance != null));
		Assert.True (game.RunUntil (() => !MyPageManager.instance.characterDownloadOverlay.activeSelf, 300));
		Assert.Equal (requests, game.Server.State.Requests.Count (r => r.Path.StartsWith ("assets.example/")));
		game.AssertNoExceptions ();
	}

	[Fact]
	public void ALoadOutlivesAHiddenCharacterKeepsTheTimeScaleAndAnOutfitAskedBeforeStartIsWorn ()
	{
		using var game = new GameHarness ();
		AgentClothesInstantiater character = MyPageTests.NewPlayerOnMyPage (game).characterAnchor.GetComponentInChildren<AgentClothesInstantiater> ();
		Assert.True (character.isLoadingApperance);
		// A copy that loads the player's clothes by itself (the field's default), asked for another outfit at
		// once, before its Start runs and while the player's parts are still downloading, wears that one.
		var copy = ((GameObject)UnityEngine.Object.Instantiate (character.gameObject)).GetComponent<AgentClothesInstantiater> ();
		copy.autoLoadPlayerAppearance = true;
		bool? worn = null;
		copy.LoadCustomAppearance (new[] { "hair019bobmeshbrown" }, ok => worn = ok);
		// Hidden while its parts are still downloading, the character drops that load and takes the next.
		character.gameObject.SetActive (false);
		character.gameObject.SetActive (true);
		bool? loaded = null;
		Time.timeScale = 0.5f;
		character.LoadCurrentPlayerAppearance (ok => loaded = ok);

		Assert.True (game.RunUntil (() => loaded != null && worn != null, 300));
		Assert.True (loaded);
		Assert.True (worn);
		string hair = ItemDatabase.Instance.GetItem ("hair019bobmeshbrown").meshName;
		Assert.Contains (game.Server.State.Requests, r => r.Method == "GET" && r.Path == "assets.example/playerParts_Android/" + hair + ".unity3d");
		// Loads done in slow motion leave the slow motion on.
		Assert.Equal (0.5f, Time.timeScale);
		Time.timeScale = 1f;
		game.AssertNoExceptions ();
	}
}
