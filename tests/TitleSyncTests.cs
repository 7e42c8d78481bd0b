using System.IO;
using System.Linq;
using ServerStandIn;
using UnityEngine;
using Xunit;

// Title (connection check, kill-switch, start button, delete cache) and the sync with the server.
public class TitleSyncTests
{
	// A player who made a character earlier on this device; the game knows the account's DB name and password.
	public static Account ReturningPlayer (GameHarness game, string email = null)
	{
		// The account is returned so a test can change it on the server side, such as its password
		// or admin queue.
		Account account = game.Server.State.CreateAccount ("Kenji0a1b2c3d", "5e6f7a8b");
		PlayerData.instance.SetDbUserNameAndPassword (account.Name, account.Password);
		PlayerData.instance.SetNewCharacterData ("Kenji", true, PlayerData.PREFECTURE_LIST[3]);
		PlayerData.instance.email = email;
		// Saving to PlayerPrefs before Restart is what lets the restarted game see this player as
		// already made.
		PlayerData.instance.SavePlayerDataToPlayerPrefs ();
		game.Restart ();
		return account;
	}

	static string Common (string key) => Language.Get (key, "CommonStrings");

	/// <summary>
	/// The pattern match yields false while no dialog box exists yet, so RunUntil keeps polling
	/// instead of failing.
	/// </summary>
	static bool Dialog (string message) => GameHarness.Find<RunForMoneyDialogBox> () is RunForMoneyDialogBox box && box.IsDoingDialog () && box.message.Text == message;

	static bool Synced (GameHarness game) => game.Server.State.Requests.Any (r => r.Path.StartsWith ("customdb/log_access"));

	[Fact]
	public void TitleLeadsAReturningPlayerToMyPageAfterTheGameAndTheServerAreRelaunched ()
	{
		using var game = new GameHarness ();
		ReturningPlayer (game);
		game.Open ("Title");
		Assert.True (game.RunUntil (() => Synced (game)));
		// Both the server and the game are relaunched; the second sync has to log in again with
		// only the credentials stored on the device.
		game.RestartServer ();
		game.Restart ();
		game.Open ("Title");
		Assert.True (game.RunUntil (() => Synced (game)));
		game.RunFrames (10);
		// The common bundle that the start button fetches, as the scene lists it.
		AssetData common = new AssetData { assetLocation = "common" };
		// Replacing the bundle list with one entry lets the assertion after the start button check
		// exactly that bundle's cache.
		GameHarness.Find<TitleController> ().assetBundleLoader.assetBundles = new[] { common };

		game.Press ("StartBtnTapped");

		Assert.True (game.RunUntil (() => Application.loadedLevelName == "MyPage"));
		Assert.Equal ("Kenji", PlayerData.instance.characterName);
		Assert.True (common.HaveCachedAssetBundle ());
	}

	[Fact]
	public void SyncLogsInAppliesAdminCommandsAndUploadsTheSaveAndSnapshot ()
	{
		using var game = new GameHarness ();
		Account account = ReturningPlayer (game, "kenji@example.com");
		// A server whose version script answers an empty result: the sync goes on with the version it has.
		game.Server.State.DBVersion = "";
		// Two admin commands are queued; the sync applies both, checked below as luna 300, terra 7
		// and an emptied queue.
		game.Server.State.QueueAdminCommand (account.UserId, "set_luna:300");
		game.Server.State.QueueAdminCommand (account.UserId, "grant_currency:Terra:7");
		game.Open ("Title");

		// Waiting for lastAccess as well as the log_access request makes the local values read
		// below settled.
		Assert.True (game.RunUntil (() => Synced (game) && PlayerPrefs.HasKey ("lastAccess")));
		Assert.Equal (account.UserId, PlayerData.instance.db_User_id);
		Assert.Equal (account.Token, PlayerPrefs.GetString ("auth_token"));
		Assert.Equal ((300, 7), (PlayerData.instance.luna, PlayerData.instance.terra));
		Assert.Empty (account.AdminQueue);
		Assert.Equal (1, PlayerData.instance.totalDailyLogin);
		// the linked account's save (save_data) and the protobuf snapshot (sync_pb)
		Assert.NotNull (account.SaveData);
		// The uploaded stats hold the same two values the admin commands set locally.
		Assert.Equal ((300, 7), (account.Stats[4539], account.Stats[4000]));
		Assert.Equal ("Kenji", account.CustomAttributes["player_name"]);
		Assert.Equal ("kenji@example.com", account.CustomAttributes["email"]);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void TitleStopsOnMaintenanceANewerDatabaseAndAnUnreachableServer ()
	{
		using var game = new GameHarness ();
		game.Server.Maintenance = true;
		game.Open ("Title");
		Assert.True (game.RunUntil (() => Dialog (Common ("ServerMaintenanceMsg"))));
		game.Press ("DialogButton0");
		game.Press ("StartBtnTapped");
		Assert.True (game.RunUntil (() => Dialog (Common ("ServerMaintenanceMsg"))));
		game.Press ("DialogButton0");
		// Under maintenance the Title stops before it ever asks for the database version.
		Assert.DoesNotContain (game.Server.State.Requests, r => r.Fields.ContainsValue ("CurrentVersionNoAuth"));

		// the database needs a newer app: the update prompt, on this tap and every later one
		game.Server.Maintenance = false;
		game.Server.State.DBVersion = "3.0.0.0.0";
		game.Press ("StartBtnTapped");
		Assert.True (game.RunUntil (() => EtceteraAndroid.openAlerts.Any (a => a.title == Common ("PleaseUpdateAndroidRFMTitle"))));
		// Cancel and then Go are both tried; either way the level stays on Title.
		EtceteraAndroid.PressAlertButton (Common ("PleaseUpdateCancelBtn"));
		game.Press ("StartBtnTapped");
		Assert.True (game.RunUntil (() => EtceteraAndroid.openAlerts.Any (a => a.title == Common ("PleaseUpdateAndroidRFMTitle"))));
		EtceteraAndroid.PressAlertButton (Common ("PleaseUpdateGoBtn"));
		game.RunFrames (30);
		Assert.Equal ("Title", Application.loadedLevelName);

		// Disposing the server makes it unreachable, which the restarted Title reports as no
		// connection.
		game.Server.Dispose ();
		game.Restart ();
		game.Open ("Title");
		Assert.True (game.RunUntil (() => Dialog (Common ("NoInternetMsg"))));
		Assert.Equal ("Title", Application.loadedLevelName);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void RejectedCredentialsWipeTheLocalPlayerAndLeadToCharacterCreation ()
	{
		using var game = new GameHarness ();
		Account account = ReturningPlayer (game);
		// Only the server's password changes, so the password stored on the device is rejected.
		account.Password = "changed1";
		game.Open ("Title");
		Assert.True (game.RunUntil (() => GameHarness.Find<RunForMoneyDialogBox> () is RunForMoneyDialogBox box && box.IsDoingDialog ()
			&& box.title.Text == Common ("CredentialsRejectedDlgTitle")));

		// The second button accepts the wipe, after which the saved name and characterMade are
		// gone.
		game.Press ("DialogButton1");

		Assert.True (game.RunUntil (() => Application.loadedLevelName == "CharacterCreation"));
		Assert.False (PlayerPrefs.HasKey ("name"));
		Assert.False (PlayerData.instance.characterMade);
	}

	[Fact]
	public void DeleteCacheRemovesTheDownloadedBundles ()
	{
		using var game = new GameHarness ();
		string cache = Path.Combine (Application.persistentDataPath, "AssetBundle");
		Directory.CreateDirectory (cache);
		File.WriteAllText (Path.Combine (cache, "common.unity3d"), "bundle");
		game.Open ("Title");
		// The version request shows the Title's startup checks have run before DeleteCache is
		// pressed.
		Assert.True (game.RunUntil (() => game.Server.State.Requests.Any (r => r.Fields.ContainsValue ("CurrentVersionNoAuth"))));
		game.RunFrames (30);

		game.Press ("DeleteCache");
		Assert.True (game.RunUntil (() => Dialog (Common ("DeleteCacheDlgMsg"))));
		game.Press ("DialogButton1");

		Assert.True (game.RunUntil (() => Dialog (Common ("DeletedCacheDlgMsg"))));
		Assert.False (Directory.Exists (cache));
		game.AssertNoExceptions ();
	}
}
