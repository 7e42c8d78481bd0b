using System.Linq;
using GameStart;
using UnityEngine;
using Xunit;

// A stage level opened through the start's table (StageHarness), its
// content built by the test, frames run.
public class StageRunTests
{
	static bool Shown<T> (string picture) where T : MonoBehaviour
	{
		return Object.FindObjectsOfType<T> ().Any (v => {
			var sprite = (SimpleSprite)v.GetType ().GetField ("sprite").GetValue (v);
			return sprite.renderer.material.mainTexture.name == picture + "EN";
		});
	}

	[Fact]
	public void EveryStageLevelOpensAndThePreSpawnCountdownCanBeSkipped ()
	{
		using var game = new GameHarness ();
		foreach (UnityLevelData level in StagesDatabase.Instance.LevelData) {
			game.Restart ();
			string stageName = StagesDatabase.Instance.Stages.First (s => s.unityLevelName == level.levelName).stageObjectName;
			Stage opened = StageHarness.Open (game, level.levelName, stageName);
			Assert.Equal (stageName, opened.name);
			Assert.Equal (level.levelName, Application.loadedLevelName);
			Assert.NotNull (GameUI.instance);
			Assert.IsType<PlayerGameCamerasOrbitCam> (StageManager.instance.playerCameras);
			Assert.True (EngineLoop.exceptions.Count == 0, level.levelName + ":\n" + string.Join ("\n\n", EngineLoop.exceptions));
		}

		// A player of the annexed controls, on the first stage of Shibuya1: the entry cost is held until saved.
		game.Restart ();
		PlayerPrefs.SetInt ("UseAnnexedGameUI", 1);
		Stage stage = StageHarness.Open (game);
		Assert.IsType<PlayerGameCameras3rdPersonAnnexed> (StageManager.instance.playerCameras);
		Assert.Equal (100, stage.lunaConsumedButNotYetSaved);
		Assert.Equal (1000, PlayerData.instance.luna);
		StageHarness.Build<EntitySpawnPlayer> (Vector3.zero);
		game.RunFrames (2);
		Assert.True (Time.time < stage.stageStartTime);
		Assert.False (stage.IsTimerActive ());

		// Holding skip runs the countdown three times as fast, up to the stage start.
		Assert.True (EZGUIInput.Hold ("skipButton", Vector2.zero));
		game.RunFrames (2);
		Assert.Equal (3f, Time.timeScale);
		float realStart = Time.realtimeSinceStartup;
		Assert.True (game.RunUntil (() => stage.IsTimerActive (), 300));
		Assert.True (Time.realtimeSinceStartup - realStart < 3f);
		game.RunFrames (2);
		Assert.Equal (1f, Time.timeScale);
		Assert.False (GameUI.instance.hud.skipButton.gameObject.activeSelf);
		Assert.True (GameUI.instance.hud.dashButton.gameObject.activeSelf);
		Assert.IsType<PlayerController3rdPersonAnnexed> (stage.playerAgent.controller3rdPerson);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void ThePlayerSpawnsTheMainTimerStartsAndTheHuntersAreReleased ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game);
		StageHarness.InfluenceMap (new Vector3 (0, 0, 0), new Vector3 (20, 0, 0), new Vector3 (20, 0, 20));
		StageHarness.Build<EntitySpawnHunter> (new Vector3 (20, 0, 0), h => {
			h.secondsUntilSpawn = stage.secondsCountdownAfterPlayerSpawn;
			h.gameObject.AddComponent<NavMeshObstacle> ();
		});
		// Far from the hunter's spawn, so the released hunter doesn't reach the player before the countdown ends.
		AgentPlayer player = StageHarness.SpawnPlayer (game, new Vector3 (60, 0, 60));

		Assert.Equal (new Vector3 (60, 0, 60), player.transform.position);
		Assert.True (player.controller3rdPerson.controlEnabled);
		Assert.Same (StageManager.instance.playerCameras, stage.playerCameraGroup);
		Assert.True (Shown<InGameAlertView> ("stageStart"));
		Assert.Equal (600f, stage.GetRunTimerRemaining (), 0);
		Assert.Equal (0, stage.GetActiveHunterCount ());

		// The hunters' countdown: its title at 11 s, the release cutscene at 1 s, the hunter out at 0.
		StageHarness.RunSeconds (5, 0.1f);
		Assert.NotEmpty (Object.FindObjectsOfType<InGameCountdownView> ());
		Assert.True (game.RunUntil (() => GameHarness.Find<HuntersReleasedCutsceneController> () != null, 400));
		Assert.True (game.RunUntil (() => stage.GetActiveHunterCount () == 1, 200));
		Assert.True (Agent.GetAllAgents (Agent.AgentType.Hunter)[0].on);
		Assert.True (stage.GetRunTimerRemaining () < 600f - 10f);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void TheRunPaysMoneyEachSecondTellsTheTimeLeftAndSavesAtTheSceneEnd ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game);
		StageHarness.SpawnPlayer (game);
		float remaining = stage.GetRunTimerRemaining ();
		StageHarness.RunSeconds (60, 1f);
		float paid = stage.GetCurrentTotalMoneyReward ();
		Assert.InRange (paid, (60 - 2) * stage.moneyAwardPerSecond, (60 + 1) * stage.moneyAwardPerSecond);
		Assert.InRange (remaining - stage.GetRunTimerRemaining (), 59f, 61f);
		Assert.Equal (string.Format (Language.Get ("TimerLunaRate", "InGameGUI"), 100), GameUI.instance.hud.moneyRateLabel.Text);

		// Five minutes in: the first scene of Shibuya1 ends (sceneEndsMinElapsed 5, 10) and the stage is saved,
		// the held entry cost then paid; five minutes are left.
		Assert.False (ES2.Exists ("Shibuya1Stage_01", new ES2Settings { saveLocation = ES2Settings.SaveLocation.PlayerPrefs }));
		var saves = new ES2Settings { saveLocation = ES2Settings.SaveLocation.PlayerPrefs };
		while (!ES2.Exists ("Shibuya1Stage_01", saves) && stage.GetRunTimerElapsed () < 310)
			EngineLoop.RunFrame (1f);
		Assert.InRange (stage.GetRunTimerElapsed (), 300f, 301f);
		Assert.True (ES2.Exists ("Shibuya1Stage_01", new ES2Settings { saveLocation = ES2Settings.SaveLocation.PlayerPrefs }));
		Assert.Equal ("Shibuya1Stage_01", PlayerPrefs.GetString ("LastSavedGameFile"));
		Assert.Equal (900, PlayerData.instance.luna);
		Assert.Equal (0, stage.lunaConsumedButNotYetSaved);
		Assert.True (GameUI.instance.hud.autoSavingBox.activeSelf);
		Assert.True (Shown<InGameTimeRemainingView> ("titleTimeLeft5Min"));
		Assert.True (stage.GetCurrentTotalMoneyReward () > paid);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void TheTimerRunningOutClearsTheStagePaysOutAndGoesBackToMyPage ()
	{
		using var game = new GameHarness ();
		StageHarness.LaunchToMyPage (game);
		int luna = PlayerData.instance.luna;
		Stage stage = StageHarness.Open (game);
		StageHarness.SpawnPlayer (game);
		StageHarness.RunSeconds (601, 1f);

		Assert.False (StageHarness.IsActive (stage));
		Assert.Equal (StageResultLevel.bronze, stage.stageResultLevel);
		StageData data = stage.GetStageData ();
		Assert.True (PlayerData.instance.HasPlayerClearedStage (data));
		PlayerData.StageProgressData record = PlayerData.instance.GetStageClearData (data);
		int money = Mathf.FloorToInt (stage.GetCurrentTotalMoneyReward ());
		Assert.True (money >= 59000);
		Assert.Equal (money, record.lunasWon);
		Assert.Equal (stage.GetTryPoints (), record.tryPointsGained);
		Assert.Equal (money / 100, stage.GetTryPoints ());
		Assert.Equal (luna - 100 + money, PlayerData.instance.luna);
		Assert.Equal (stage.GetTryPoints (), PlayerData.instance.trypoints);
		// The first clear of Shibuya1 Stage_01 gives its award to the present box.
		Assert.Contains (PlayerData.instance.equipment.presentBoxes, p => p.iKey == "tops031parkagreen");
		Assert.False (ES2.Exists ("Shibuya1Stage_01", new ES2Settings { saveLocation = ES2Settings.SaveLocation.PlayerPrefs }));

		// The result window counts it up; its button, then the first-clear award and level-up dialogs, lead to My Page.
		Assert.True (game.RunUntil (() => GameUI.instance.stageSuccessDialog.labelsOutputB[4].Text == "= " + stage.GetTryPoints (), 900));
		game.Press ("button");
		Assert.True (game.RunUntil (() => EZGUIInput.Press ("DialogButton0") && false || Application.loadedLevelName == "MyPage", 600));
		game.Restart ();
		Assert.True (PlayerData.instance.HasPlayerClearedStage (data));
	}

	[Fact]
	public void AHunterCatchesThePlayerWhoContinuesOnlyWithTerraThenQuits ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game);
		StageHarness.InfluenceMap (new Vector3 (0, 0, 0), new Vector3 (6, 0, 0), new Vector3 (6, 0, 6));
		// The hunter is let out within arm's reach of the player.
		StageHarness.Build<EntitySpawnHunter> (new Vector3 (0.5f, 0, 0), h => h.gameObject.AddComponent<NavMeshObstacle> ());
		AgentPlayer player = StageHarness.SpawnPlayer (game);
		Assert.True (game.RunUntil (() => player.IsDead, 900));
		Assert.Equal (1, stage.GetActiveHunterCount ());
		Assert.Equal (0f, Time.timeScale);
		Assert.Same (GameUI.instance.gameOverDialog, GameUI.instance.currentWindow);

		// No ticket, no Terra: continuing opens the Terra purchase, which the store leaves unpaid.
		game.RunFrames (120);
		game.Press ("GameOver_Continue");
		game.Press ("BuyTerra_0");
		game.RunFrames (30);
		Assert.True (player.IsDead);
		Assert.Equal (0, PlayerData.instance.terra);

		// One Terra: the continue takes it (held until the stage ends) and the run goes on.
		PlayerData.instance.IncreaseTerra (1, false);
		game.Press ("GameOver_Continue");
		Assert.False (player.IsDead);
		Assert.Equal (1f, Time.timeScale);
		Assert.Equal (1, stage.terraConsumedButNotYetSaved);

		// The hunter that caught the player stays still for 10 s after the continue, then chases and catches again.
		AgentHunter hunter = GameHarness.Find<AgentHunter> ();
		Vector3 held = hunter.transform.position;
		StageHarness.MoveTo (game, player, new Vector3 (3, 0, 0));
		StageHarness.RunSeconds (9.5f);
		Assert.False (player.IsDead);
		Assert.Equal (held, hunter.transform.position);
		Assert.True (game.RunUntil (() => player.IsDead, 300));

		// Caught again, the player quits: the retire dialog's Yes pays what the stage held and goes to My Page.
		game.RunFrames (120);
		game.Press ("GameOver_Quit");
		Assert.True (game.RunUntil (() => EZGUIInput.Press ("DialogButton1"), 60));
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "MyPage", 300));
		Assert.Equal (0, PlayerData.instance.terra);
		Assert.Equal (900, PlayerData.instance.luna);
		Assert.False (PlayerData.instance.HasPlayerClearedStage (stage.GetStageData ()));
	}

	[Fact]
	public void ASavedStageIsLoadedBackWithItsEntitiesAndThePlayer ()
	{
		using var game = new GameHarness ();
		// The level's content, the same at each launch: the player spawn and a counter, both saved with the stage.
		System.Action<Stage[]> content = stages => {
			Transform stage1 = stages.First (s => s.name == "Stage_01").transform;
			var spawn = StageHarness.Build<EntitySpawnPlayer> (Vector3.zero, e => e.GUID = "PlayerSpawn", stage1);
			var counter = StageHarness.Build<EntityNumberCounter> (Vector3.zero, e => e.GUID = "Counter", stage1);
			stage1.GetComponent<Stage> ().entitiesToSaveAndLoad = new Entity[] { spawn, counter };
		};
		Stage stage = StageHarness.Open (game, content: content);
		AgentPlayer player = StageHarness.SpawnPlayer (game);
		StageHarness.RunSeconds (40, 1f);
		GameHarness.Find<EntityNumberCounter> ().IncreaseCount (3);
		player.navAgent.Warp (new Vector3 (3, 0, 4));
		stage.AffectTryPoints (7, 0, 0);
		float elapsed = stage.GetRunTimerElapsed ();
		float money = stage.GetCurrentTotalMoneyReward ();
		StageHarness.Build<ActionAutoSave> (Vector3.zero).Act (player);
		int luna = PlayerData.instance.luna;

		game.Restart ();
		stage = StageHarness.Open (game, content: content);
		player = stage.playerAgent;
		Assert.NotNull (player);
		Assert.Equal (new Vector3 (3, 0, 4), player.transform.position);
		Assert.Equal (3, GameHarness.Find<EntityNumberCounter> ().count);
		Assert.True (stage.IsTimerActive ());
		Assert.InRange (stage.GetRunTimerElapsed (), elapsed, elapsed + 2);
		Assert.InRange (stage.GetCurrentTotalMoneyReward (), money, money + 2 * stage.moneyAwardPerSecond);
		Assert.Equal (Mathf.FloorToInt (stage.GetCurrentTotalMoneyReward () / 100) + 7, stage.GetTryPoints ());
		// The entry cost was paid at the save and is not taken again; the save, read, is gone.
		Assert.Equal (0, stage.lunaConsumedButNotYetSaved);
		Assert.Equal (luna, PlayerData.instance.luna);
		Assert.False (ES2.Exists ("Shibuya1Stage_01", new ES2Settings { saveLocation = ES2Settings.SaveLocation.PlayerPrefs }));
		money = stage.GetCurrentTotalMoneyReward ();
		StageHarness.RunSeconds (5, 1f);
		Assert.True (stage.GetCurrentTotalMoneyReward () > money);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void TheGiveUpBoxAndAnActionAlsoClearTheStageEachWithItsResultAndRecords ()
	{
		using var game = new GameHarness ();
		// The give-up box (a phone booth): its context button, then Yes, clears at bronze however well the run went.
		Stage stage = StageHarness.Open (game);
		var booth = StageHarness.Build<EntityPhoneOutBooth> (new Vector3 (0, 0, -10), b => {
			var box = b.gameObject.AddComponent<BoxCollider> ();
			box.isTrigger = true;
			b.entryTransform = b.transform;
			b.entryAnimCameraTransform = b.transform;
		});
		AgentPlayer player = StageHarness.SpawnPlayer (game);
		StageHarness.RunSeconds (30, 1f);
		stage.stageResultLevel = StageResultLevel.gold;
		player.navAgent.Warp (new Vector3 (0, 0, -10));
		game.RunFrames (2);
		game.Press ("contextButton");
		Assert.True (game.RunUntil (() => EZGUIInput.Press ("DialogButton1"), 300));
		Assert.True (game.RunUntil (() => !StageHarness.IsActive (stage), 300));
		Assert.Equal (StageResultLevel.bronze, stage.stageResultLevel);
		Assert.Equal (StageResultLevel.bronze, PlayerData.instance.GetStageClearData (stage.GetStageData ()).resultLevel);
		int luna = PlayerData.instance.luna;

		// On the challenge stage an action clears it as the timer would, always as a challenge clear.
		game.Restart ();
		stage = StageHarness.Open (game, "Challenge1", "Stage_01");
		player = StageHarness.SpawnPlayer (game);
		StageHarness.RunSeconds (30, 1f);
		StageHarness.Build<ActionSetStageResultLevel> (Vector3.zero, a => a.level = StageResultLevel.gold).Act (player);
		StageHarness.Build<ActionRunClearByTimerLogic> (Vector3.zero).Act (player);
		Assert.False (StageHarness.IsActive (stage));
		Assert.Equal (StageResultLevel.challengeclear, PlayerData.instance.GetStageClearData (stage.GetStageData ()).resultLevel);
		Assert.True (PlayerData.instance.luna > luna);
		Assert.Equal (PlayerData.instance.trypoints, stage.GetTryPoints () + PlayerData.instance.GetStageClearData (StagesDatabase.Instance.GetEntity ("Shibuya1Stage_01")).tryPointsGained);
	}

	[Fact]
	public void TheServersTickerLinesRunOnTheHUDAndItsChatLinesShowInTheLinkedBubble ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game);
		// A bubble the level links to the server's chat lines (denwa.js), where the player walks later.
		var bubble = new GameObject ("ChatBubble").AddComponent<WorldChatBubble> ();
		bubble.gameObject.SetActive (false);
		bubble.bubbleText = new GameObject ("Text").AddComponent<SpriteText> ();
		bubble.bubbleText.transform.parent = bubble.transform;
		var chat = StageHarness.Build<EntityTriggerServerLinkedChatBubble> (new Vector3 (0, 0, 10), c => {
			var box = c.gameObject.AddComponent<BoxCollider> ();
			box.isTrigger = true;
			box.size = new Vector3 (4, 2, 4);
			c.chatBubblePrefab = bubble;
		});
		StageHarness.SpawnPlayer (game);

		// A minute after the stage starts, the ticker runs a line of the server's list (ticker.js) that is in date.
		SpriteText ticker = GameUI.instance.hud.hudTicker.tickerText;
		string[] lines = { "The ranking event is on!", "New clothes in the shop.", "Log in every day for a bonus." };
		Assert.True (game.RunUntil (() => lines.Any (l => ticker.Text == "[#ffffff]" + l), 30 * 90), ticker.Text);
		Assert.True (Time.realtimeSinceStartup > 60);

		// The player at the bubble: the chat lines are fetched on first use, then one of them is shown.
		stage.playerAgent.navAgent.Warp (new Vector3 (0, 0, 10));
		Assert.True (game.RunUntil (() => chat.GetComponentInChildren<WorldChatBubble> () != null, 100));
		WorldChatBubble shown = chat.GetComponentInChildren<WorldChatBubble> ();
		Assert.Contains (shown.bubbleText.Text, new[] { "Watch out for the hunters!", "Find a place to hide.", "Don't forget the mission." });
		stage.playerAgent.navAgent.Warp (Vector3.zero);
		game.RunFrames (2);
		Assert.False (shown.gameObject.activeSelf);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void ANonMissionShowsItsInterstitialAtItsTimeAndRunsItsActions ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game);
		var counter = StageHarness.Build<EntityNumberCounter> (Vector3.zero);
		ActionCollection onStart = StageHarness.Build<ActionCollection> (Vector3.zero);
		StageHarness.Build<ActionIncreaseNumberCounter> (Vector3.zero, a => a.numberCounter = counter, onStart.transform);
		StageHarness.Build<EntityNonMission> (Vector3.zero, n => {
			n.secondsUntilStart = 30;
			n.missionTitle = NonMissionTypes.missionShibuyaStage3;
			n.onMissionStart = onStart;
		});
		StageHarness.SpawnPlayer (game);
		GameUIWindow_NonMissionInterstitialManager interstitial = GameUI.instance.nonMissionInterstitialManager;
		Assert.True (game.RunUntil (() => GameUI.instance.currentWindow == interstitial, 30 * 40));
		Assert.InRange (Time.time, 30f, 31f);
		Assert.Equal (1, counter.count);
		Assert.Equal ("missionShibuyaStage3_en", interstitial.missionInterstitialSprite.renderer.sharedMaterial.mainTexture.name);
		Assert.Equal (0f, Time.timeScale);
		Assert.Null (stage.GetActiveMission ());

		// Its continue button closes it and the run goes on.
		var button = new GameObject ("NonMissionContinueButton").AddComponent<UIButton> ();
		button.transform.parent = interstitial.transform;
		button.scriptWithMethodToInvoke = interstitial;
		button.methodToInvoke = "Continue";
		game.RunFrames (5);
		game.Press ("NonMissionContinueButton");
		game.RunFrames (2);
		Assert.Same (GameUI.instance.hud, GameUI.instance.currentWindow);
		Assert.Equal (1f, Time.timeScale);
		StageHarness.RunSeconds (30, 1f);
		Assert.Equal (1, counter.count);
		game.AssertNoExceptions ();
	}
}
