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
}
