using System.Linq;
using UnityEngine;
using Xunit;

// The level designer's triggers, actions and conditions, the spawners, and
// the missions, built as the level's content on Shibuya1 Stage_01.
public class StageScriptingTests
{
	static EntityNumberCounter Counter ()
	{
		return StageHarness.Build<EntityNumberCounter> (Vector3.zero);
	}

	static ActionIncreaseNumberCounter Count (EntityNumberCounter counter, int amount = 1, Transform parent = null)
	{
		return StageHarness.Build<ActionIncreaseNumberCounter> (Vector3.zero, a => { a.numberCounter = counter; a.amount = amount; }, parent);
	}

	/// <summary>Reads the mission's full-screen interstitial through, tapping its continue button until it closes.</summary>
	static void ReadTheMission (GameHarness game)
	{
		GameUIWindow_FullScreenInterstitialManager interstitial = GameUI.instance.fullscreenInterstitialManager;
		if (interstitial.transform.Find ("MissionContinueButton") == null) {
			var button = new GameObject ("MissionContinueButton").AddComponent<UIButton> ();
			button.transform.parent = interstitial.transform;
			button.scriptWithMethodToInvoke = interstitial;
			button.methodToInvoke = "Continue";
		}
		Assert.True (game.RunUntil (() => GameUI.instance.currentWindow != interstitial || EZGUIInput.Press ("MissionContinueButton") && false, 100));
	}

	static BoxCollider TriggerBox (Component on)
	{
		var box = on.gameObject.AddComponent<BoxCollider> ();
		box.isTrigger = true;
		box.size = new Vector3 (2, 2, 2);
		return box;
	}

	[Fact]
	public void TriggersRunTheirActionsWhenTheirConditionsHold ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game);
		EntityNumberCounter entered = Counter (), stayed = Counter (), left = Counter (), ticks = Counter (), tapped = Counter (), fixedTime = Counter ();

		// An area: entering, staying in and leaving it each count.
		StageHarness.Build<EntityTriggerArea> (new Vector3 (10, 0, 0), t => {
			TriggerBox (t);
			t.triggerOnAgentEnter = new Action[] { Count (entered) };
			t.triggerOnAgentStay = new Action[] { Count (stayed) };
			t.triggerOnAgentExit = new Action[] { Count (left) };
		});
		// Every game tick; a fixed time whose collections run only as their conditions allow; a timer that
		// changes the money rate and arms the fixed time 5 s after the player spawns.
		StageHarness.Build<EntityTriggerEveryGameTick> (Vector3.zero, t => t.triggerOnGameTick = new Action[] { Count (ticks) });
		var inWindow = StageHarness.Build<ActionCollection> (Vector3.zero, c => {
			var window = c.gameObject.AddComponent<ConditionIsRunTimerBetween> ();
			window.secondsVal1 = 0;
			window.secondsVal2 = 30;
		});
		Count (fixedTime, 1, inWindow.transform);
		var outOfWindow = StageHarness.Build<ActionCollection> (Vector3.zero, c => {
			var window = c.gameObject.AddComponent<ConditionIsRunTimerBetween> ();
			window.secondsVal1 = 100;
			window.secondsVal2 = 200;
		});
		Count (fixedTime, 10, outOfWindow.transform);
		var notInLateWindow = StageHarness.Build<ActionCollection> (Vector3.zero, c => {
			c.conditionalType = ActionCollection.ActionCollectionConditionType.Not;
			var window = c.gameObject.AddComponent<ConditionIsRunTimerBetween> ();
			window.secondsVal1 = 100;
			window.secondsVal2 = 200;
		});
		Count (fixedTime, 100, notInLateWindow.transform);
		// The fixed-time trigger starts off and is armed when the timer trigger turns it on.
		var atFixedTime = StageHarness.Build<EntityTriggerAtFixedTime> (Vector3.zero, t => {
			t.initiallyOn = false;
			t.triggerTimeSecondsElapsed = 20;
			t.triggerOnFixedTimeReached = new Action[] { inWindow, outOfWindow, notInLateWindow };
		});
		StageHarness.Build<EntityTriggerTimer> (Vector3.zero, t => {
			t.secondsUntilTrigger = 5;
			t.triggerOnTimeElapsed = new Action[] {
				StageHarness.Build<ActionChangeStageMoneyRate> (Vector3.zero, a => a.newMoneyAmount = 250),
				StageHarness.Build<ActionTurnOnEntities> (Vector3.zero, a => a.gameObjectsWithEntities = new[] { atFixedTime.gameObject }) };
		});
		// A context button at the player's spawn.
		StageHarness.Build<EntityTriggerContextButton> (new Vector3 (0, 0, -10), t => {
			TriggerBox (t);
			t.triggerOnContextButtonTap = new Action[] { Count (tapped) };
		});

		AgentPlayer player = StageHarness.SpawnPlayer (game);
		Assert.True (ticks.count > 0);
		StageHarness.RunSeconds (6, 0.5f);
		Assert.Equal (250f, stage.moneyAwardPerSecond);

		player.navAgent.Warp (new Vector3 (10, 0, 0));
		game.RunFrames (3);
		player.navAgent.Warp (new Vector3 (30, 0, 0));
		game.RunFrames (2);
		Assert.Equal ((1, 1), (entered.count, left.count));
		Assert.True (stayed.count >= 2);

		Assert.Equal (0, fixedTime.count);
		StageHarness.RunSeconds (16, 0.5f);
		Assert.Equal (101, fixedTime.count);

		player.navAgent.Warp (new Vector3 (0, 0, -10));
		game.RunFrames (2);
		game.Press ("contextButton");
		Assert.Equal (1, tapped.count);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void SpawnersLetOutHuntersAndRunnersOnTheirTimers ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game);
		StageHarness.InfluenceMap (new Vector3 (0, 0, 0), new Vector3 (20, 0, 0), new Vector3 (20, 0, 20));
		EntityNumberCounter released = Counter (), afterRelease = Counter ();
		var hunterSpawner = StageHarness.Build<EntitySpawnHunter> (new Vector3 (20, 0, 0), h => {
			h.secondsUntilSpawn = 60;
			h.gameObject.AddComponent<NavMeshObstacle> ();
			h.triggerOnAgentReleased = new Action[] { Count (released) };
		});
		var runnerSpawner = StageHarness.Build<EntitySpawnNPCRunner> (new Vector3 (-10, 0, 0), r => r.secondsUntilSpawn = 3);
		// A talk trigger that follows the runner this spawner makes.
		var talk = StageHarness.Build<EntityTriggerNPCDialogInterface> (new Vector3 (-10, 0, 0), d => {
			d.gameObject.AddComponent<BoxCollider> ().isTrigger = true;
			d.attachToSpawner = runnerSpawner;
			d.dialogParts = new[] { new DialogManager.DialogPart ("Runner", "ShibuyaShop1", "ShibuyaShopName") };
		});
		// A continuous spawner: a hunter after 10 s, then one each 20 s, three at most.
		StageHarness.Build<EntitySpawnContinuousHunter> (new Vector3 (20, 0, 20), c => {
			c.initialSecondsToSpawn = 10;
			c.repeatSecondsToSpawn = 20;
			c.maxSpawnCount = 3;
			c.gameObject.AddComponent<NavMeshObstacle> ();
			c.triggerAfterAgentReleased = new Action[] { Count (afterRelease) };
		});
		// Far from the hunters, so none of them catches the player (a capture stops the spawners).
		StageHarness.SpawnPlayer (game, new Vector3 (300, 0, 300));

		// The runner waits, off, at its spawn until its timer ends; then it runs, named from the runner database.
		Agent runner = runnerSpawner.GetSpawnedGameObject ().GetComponent<Agent> ();
		Assert.Contains (runner, Agent.GetAllAgents (Agent.AgentType.Runner));
		StageHarness.RunSeconds (4, 0.25f);
		Assert.True (runner.on);
		Assert.True (talk.on);
		Assert.Same (runner.transform, talk.transform.parent);
		Assert.Contains (runner.characterName, RunnerDatabase.Instance.Items.Select (r => Language.Get ("RunnerName_" + r.id, "InGameGUI")));

		// An action brings the hunter spawner's release forward.
		StageHarness.Build<ActionChangeSpawnTimer> (Vector3.zero, a => { a.spawner = hunterSpawner; a.newDuration = 5; }).Act (null);
		StageHarness.RunSeconds (7, 0.25f);
		Assert.True (hunterSpawner.IsDone ());
		Assert.Equal (1, released.count);
		Assert.True (hunterSpawner.GetSpawnedGameObject ().GetComponent<Agent> ().on);

		StageHarness.RunSeconds (80, 0.25f);
		Assert.Equal (1 + 3, stage.GetActiveHunterCount ());
		Assert.Equal (3, afterRelease.count);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void AMissionSucceedsWithItsStepsAndRewardAnotherFailsOnTimeout ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game);
		var saves = new ES2Settings { saveLocation = ES2Settings.SaveLocation.PlayerPrefs };
		// Mission 1 starts 2 s into the stage: reaching the area completes its one step, which pays 2000 and
		// succeeds (silver). Mission 2 starts at 40 s, lasts 10 s and is not done (bronze, the level stays silver).
		ActionCollection onReached = StageHarness.Build<ActionCollection> (Vector3.zero);
		var reward = StageHarness.Build<ActionRewardMoneyOnce> (Vector3.zero, a => { a.amount = 2000; a.method = ActionRewardMathType.AddMoney; }, onReached.transform);
		var succeed = StageHarness.Build<ActionMissionSuccess> (Vector3.zero, null, onReached.transform);
		EntityMission first = StageHarness.Build<EntityMission> (Vector3.zero, m => {
			m.secondsUntilStart = 2;
			m.secondsDuration = 60;
			m.missionDescriptionKey = "Shibuya1Mission1";
			m.stageResultLevelForSuccess = StageResultLevel.silver;
			m.stageResultLevelForFailure = StageResultLevel.bronze;
			m.missionSteps = new[] { new MissionStep { stepID = "reach", prerequisiteStepIDs = new string[0], onStepComplete = onReached } };
		});
		reward.mission = succeed.mission = first;
		StageHarness.Build<EntityTriggerArea> (new Vector3 (10, 0, 0), t => {
			var box = t.gameObject.AddComponent<BoxCollider> ();
			box.isTrigger = true;
			t.triggerOnAgentEnter = new Action[] { StageHarness.Build<ActionTryCompleteMissionStep> (Vector3.zero, a => { a.mission = first; a.missionStepID = "reach"; }) };
		});
		EntityMission second = StageHarness.Build<EntityMission> (Vector3.zero, m => {
			m.secondsUntilStart = 40;
			m.secondsDuration = 10;
			m.missionDescriptionKey = "Shibuya1Mission2";
			m.stageResultLevelForSuccess = StageResultLevel.gold;
			m.stageResultLevelForFailure = StageResultLevel.bronze;
		});
		AgentPlayer player = StageHarness.SpawnPlayer (game);

		Assert.True (game.RunUntil (() => first.IsInMission (), 300));
		Assert.Same (first, stage.GetActiveMission ());
		Assert.Same (GameUI.instance.fullscreenInterstitialManager, GameUI.instance.currentWindow);
		ReadTheMission (game);
		player.navAgent.Warp (new Vector3 (10, 0, 0));
		game.RunFrames (2);
		Assert.True (first.IsMissionSuccess ());
		Assert.Same (player, first.GetCompletingAgent ());
		Assert.Equal (StageResultLevel.silver, stage.stageResultLevel);
		Assert.Equal (1, stage.GetMissionsSucceededCount ());
		Assert.True (ES2.Exists ("Shibuya1Stage_01", saves));
		// The success window stops the game until its button.
		Assert.Equal (0f, Time.timeScale);
		game.RunFrames (5);
		game.Press ("buttons0");
		game.RunFrames (2);
		Assert.Equal (1f, Time.timeScale);
		float money = stage.GetCurrentTotalMoneyReward ();
		Assert.True (money >= 2000);

		Assert.True (game.RunUntil (() => second.IsInMission (), 1800));
		ReadTheMission (game);
		StageHarness.RunSeconds (12, 0.5f);
		Assert.True (second.IsMissionOver ());
		Assert.False (second.IsMissionSuccess ());
		Assert.Null (second.GetCompletingAgent ());
		Assert.Equal (StageResultLevel.silver, stage.stageResultLevel);
		Assert.Equal (1, stage.GetMissionsSucceededCount ());
		Assert.Equal (Mathf.FloorToInt (stage.GetCurrentTotalMoneyReward () / 100f * 1.05f * 1.05f), stage.GetTryPoints ());
		game.AssertNoExceptions ();
	}
}
