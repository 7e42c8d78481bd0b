using System.Linq;
using UnityEngine;
using Xunit;

// The menu tutorial's steps (TutorialEntity) and actions (MenuAction*). Which steps each menu scene
// holds is scene content that the sources do not have; the test places two steps on MyPage as a scene
// would: the first waits for an earlier step's flag and grants Luna, the second waits for the first one's
// flag and ends the tutorial.
public class MenuTutorialTests
{
	static T Step<T> (string completeFlag, string executeFlag, params MenuAction[] actions) where T : TutorialEntity
	{
		var step = new GameObject (completeFlag).AddComponent<T> ();
		step.actionCompleteFlag = completeFlag;
		step.actionExecuteFlag = executeFlag;
		step.actionOnComplete = actions;
		return step;
	}

	[Fact]
	public void TheStepsRunInTheOrderOfTheirFlagsAndTheLastEndsTheTutorial ()
	{
		using var game = new GameHarness ();
		game.Open ("Title");
		Assert.True (game.RunUntil (() => game.Server.State.Requests.Any (r => r.Fields.ContainsValue ("CurrentVersionNoAuth"))));
		game.RunFrames (30);
		bool? synced = null;
		SyncManager.instance.SyncDataBetweenServerAndLocal (ok => synced = ok, new NewCharacterData {
			CharacterName = "Hana", Prefecture = PlayerData.PREFECTURE_LIST[12], Gender = CharacterMakingGenderSelection.Female });
		Assert.True (game.RunUntil (() => synced == true));
		Assert.True (PlayerData.instance.tutorialInProgress);
		game.Open ("MyPage");
		int luna = PlayerData.instance.luna;
		// The action that shows the input blocker the scene keeps hidden.
		var blocker = new GameObject ("InputBlocker") { tag = "TutorialNormalUIInputBlocker" };
		blocker.SetActive (false);
		new GameObject ("ShowBlocker").AddComponent<MenuActionSetGOActive> ().Act ();
		Assert.True (blocker.activeSelf);

		var addLuna = new GameObject ("AddLuna").AddComponent<MenuActionAddCurrency> ();
		addLuna.currencyType = CurrencyType.Luna;
		addLuna.amount = 500;
		Step<TutorialEntity> ("TutorialMyPageEnd", "TutorialMyPageIntro", new GameObject ("End").AddComponent<MenuActionEndTutorial> ());
		Step<TutorialEntity> ("TutorialMyPageIntro", "TutorialStagesDone", addLuna);
		// Nothing runs before the flag of the step before them (here, of the tutorial stages) is set.
		game.RunFrames (10);
		Assert.Equal (luna, PlayerData.instance.luna);
		Assert.False (PlayerData.instance.doneTutorial);
		PlayerData.instance.SetTutorialFlag ("TutorialStagesDone");

		Assert.True (game.RunUntil (() => PlayerData.instance.doneTutorial && Application.loadedLevelName == "MyPage"));
		Assert.True (PlayerData.instance.HaveTutorialFlag ("TutorialMyPageIntro"));
		Assert.True (PlayerData.instance.HaveTutorialFlag ("TutorialMyPageEnd"));
		Assert.Equal (luna + 500, PlayerData.instance.luna);
		Assert.False (PlayerData.instance.tutorialInProgress);
		Assert.True (PlayerData.instance.HasPlayerClearedStage ("Shibuya1TutorialStage_03"));
		Assert.Contains (PlayerData.instance.currencyPresents, p => p.presentCurrencyType == CurrencyType.Terra && p.presentIntData == 5 && p.presentReason == "TutorialPresent");
		game.AssertNoExceptions ();
	}
}
