using System.Linq;
using UnityEngine;
using Xunit;

// The in-game tutorial, and the in-game windows (HUD, pause, the phone and its
// pages, the map, the sonar, mission success, stage clear).
public class StageUITests
{
	// A window's own button, as the GameUI scene holds it, sending method to the window.
	static void SceneButton (MonoBehaviour window, string name, string method)
	{
		var button = new GameObject (name).AddComponent<UIButton> ();
		button.transform.parent = window.transform;
		button.scriptWithMethodToInvoke = window;
		button.methodToInvoke = method;
	}

	static bool Shown (string text)
	{
		return Object.FindObjectsOfType<SpriteText> ().Any (t => t.Text == text);
	}

	[Fact]
	public void HUDPausePhoneMapAndSonarWindows ()
	{
		using var game = new GameHarness ();
		Stage stage = StageHarness.Open (game, content: s => StageAgentsTests.Grid (s));
		AgentPlayer player = StageHarness.SpawnPlayer (game, new Vector3 (20, 0, 0));
		GameUI ui = GameUI.instance;
		GameUIWindow_HUD hud = ui.hud;
		// The HUD: run timer, money and money rate.
		Assert.Same (hud, ui.currentWindow);
		Assert.StartsWith ("100", hud.moneyRateLabel.Text);
		string timer = hud.timerLabel.Text, money = hud.moneyLabel.Text;
		game.RunFrames (65);
		Assert.True (string.CompareOrdinal (hud.timerLabel.Text, timer) < 0, timer + " then " + hud.timerLabel.Text);
		Assert.InRange (int.Parse (hud.moneyLabel.Text) - int.Parse (money), 200, 300);

		// Pause: the game stops; saving writes the stage save and says so; continuing resumes.
		game.Press ("ShowPauseMenu");
		Assert.Same (ui.pauseWindowManager, ui.currentWindow);
		Assert.Equal (0f, Time.timeScale);
		timer = hud.timerLabel.Text;
		money = hud.moneyLabel.Text;
		game.Press ("button1_Save");
		game.RunFrames (65);
		Assert.True (ES2.Exists ("Shibuya1Stage_01", new ES2Settings { saveLocation = ES2Settings.SaveLocation.PlayerPrefs }));
		Assert.True (Shown ("Your progress has been saved."));
		Assert.Equal (timer, hud.timerLabel.Text);
		Assert.Equal (money, hud.moneyLabel.Text);
		game.Press ("DialogButton0");
		game.Press ("button4_Continue");
		game.RunFrames (65);
		Assert.Same (hud, ui.currentWindow);
		Assert.Equal (1f, Time.timeScale);
		Assert.NotEqual (timer, hud.timerLabel.Text);

		// The phone: its home page, the items, save and settings pages, the full map; closing resumes.
		game.Press ("KeitaiButtonTap");
		Assert.Same (ui.keitaiHomeManager, ui.currentWindow);
		Assert.Equal (0f, Time.timeScale);
		Assert.Equal ("Hunters: 0", ui.keitaiHomeManager.labelHunterCount.Text);
		Assert.Equal ("No mission right now", ui.keitaiHomeManager.labelMissionName.Text);
		foreach (var page in new (string button, UIPanel panel)[] { ("ItemsButtonTapped", ui.keitaiItemsManager.EZGUIPanel),
			("SaveButtonTapped", ui.keitaiSaveManager.EZGUIPanel), ("SettingsButtonTapped", ui.keitaiSettingsManager.EZGUIPanel) }) {
			game.Press (page.button);
			game.RunFrames (2);
			Assert.True (page.panel.gameObject.activeInHierarchy, page.button);
			game.Press ("KeitaiHomeButtonTapped");
			game.RunFrames (2);
		}
		game.Press ("MapButtonTapped");
		game.RunFrames (2);
		Assert.True (ui.keitaiHomeManager.mapFullPanel.gameObject.activeInHierarchy);
		game.Press ("CloseMapButtonTapped");
		game.Press ("CloseButtonTapped");
		game.RunFrames (2);
		Assert.Same (hud, ui.currentWindow);
		Assert.Equal (1f, Time.timeScale);

		// The map (the level's map spans 0..40 on x and z, drawn 400 wide): the game goes on, the
		// player's dot follows the player.
		StageManager.instance.miniMapUpperLeft.position = Vector3.zero;
		StageManager.instance.miniMapLowerRight.position = new Vector3 (40, 0, 40);
		ui.mapUIManager.mapSprite.width = ui.mapUIManager.mapSprite.height = 400;
		game.Press ("MiniMapTap");
		Assert.Same (ui.mapUIManager, ui.currentWindow);
		Assert.Equal (1f, Time.timeScale);
		EZGUIInput.Hold ("joystick", new Vector2 (0, 40));
		game.RunFrames (30);
		EZGUIInput.Release ("joystick");
		Vector3 dot = ui.mapUIManager.mapYouAreHereDot.transform.localPosition;
		Assert.Equal (player.transform.position.x * 10, dot.x, 1);
		Assert.Equal (-player.transform.position.z * 10, dot.y, 1);
		Assert.True (player.transform.position.z > 2);
		SceneButton (ui.mapUIManager, "MapCloseButton", "CloseButtonTapped");
		game.Press ("MapCloseButton");
		Assert.Same (hud, ui.currentWindow);

		// The sonar, as the radar opens it: runners and hunters within its range are marked.
		AgentHunter near = StageAgentsTests.Hunter (player.transform.position + new Vector3 (0, 0, -5)), far = StageAgentsTests.Hunter (new Vector3 (0, 0, 40));
		near.transform.rotation = Quaternion.Euler (0, 180, 0);
		far.on = false;
		game.RunFrames (15);
		ui.sonarUIManager.mapSprite.width = ui.sonarUIManager.mapSprite.height = 400;
		ui.ConfigureSonarUI (20);
		game.RunFrames (1);
		Assert.Same (ui.sonarUIManager, ui.currentWindow);
		Assert.Equal (0f, Time.timeScale);
		Assert.Equal ("Danger: Caution", ui.sonarUIManager.dangerLevelLbl.Text);
		var marked = Object.FindObjectsOfType<PackedSprite> ().Where (d => d.transform.parent == ui.sonarUIManager.mapYouAreHereDot.transform.parent && d != ui.sonarUIManager.mapYouAreHereDot && d != ui.sonarUIManager.sonarCircle && !d.IsHidden ()).ToArray ();
		Assert.Single (marked);
		Assert.Equal (near.transform.position.z * 10 * -1, marked[0].transform.localPosition.y, 1);
		SceneButton (ui.sonarUIManager, "SonarCloseButton", "CloseButtonTapped");
		game.Press ("SonarCloseButton");
		Assert.Same (hud, ui.currentWindow);
		Assert.Equal (1f, Time.timeScale);

		// The item bar, as a tutorial's auto tap toggles it (the scene shows only its expand button at
		// first): the first tap opens it and pauses, the next closes it.
		hud.weaponPanelContractBtn.gameObject.SetActive (false);
		var tapItemBar = new GameObject ("TapItemBar").AddComponent<ActionAutoTapHUDElement> ();
		tapItemBar.element = HUDElements.ItemBar;
		tapItemBar.Act (player);
		Assert.True (hud.weaponPanelContractBtn.gameObject.activeSelf);
		Assert.Equal (0f, Time.timeScale);
		tapItemBar.Act (player);
		Assert.True (hud.weaponPanelExpandBtn.gameObject.activeSelf);
		Assert.Equal (1f, Time.timeScale);
		game.AssertNoExceptions ();
	}

	static T Under<T> (Stage stage, string name) where T : Component
	{
		var go = new GameObject (name);
		go.transform.parent = stage.transform;
		return go.AddComponent<T> ();
	}

	static EntityEventListener Listener (Stage stage, RFMNotifications notification, string data, params Action[] actions)
	{
		var listener = Under<EntityEventListener> (stage, notification.ToString ());
		listener.notification = notification;
		listener.eventData = data;
		listener.triggerOnEvent = actions;
		return listener;
	}

	[Fact]
	public void TheTutorialStageGuidesThePlayerStepByStep ()
	{
		using var game = new GameHarness ();
		StageHarness.PreparePlayer ();
		PlayerData.instance.doneTutorial = false;
		PlayerData.instance.tutorialInProgress = true;
		Stage stage = StageHarness.Open (game, "Shibuya1Tutorial", "Stage_01", s => {
			// The guide's welcome; once the player walks, the phone button is pointed out; opening the
			// phone takes the pointer away and shows the phone's tutorial panel.
			var welcome = Under<TutorialEntityDialog> (s[0], "Welcome");
			welcome.localizationTab = "InGameGUI";
			welcome.actionCompleteFlag = "StageTutorialWelcome";
			welcome.conversationParts = new[] { new DialogManager.DialogPart ("Guide", "TutorialStageWelcome", "TutorialStageGuideName") };
			welcome.actionOnComplete = new MenuAction[0];
			var point = Under<ActionIndicateHUDElement> (s[0], "PointAtPhone");
			point.element = HUDElements.PhoneButton;
			var walked = Listener (s[0], RFMNotifications.OnPlayerMoveWalk, "", point);
			var stopListening = Under<ActionTurnOffEntities> (s[0], "Once");
			stopListening.gameObjectsWithEntities = new[] { walked.gameObject };
			walked.triggerOnEvent = new Action[] { point, stopListening };
			var panel = Under<ActionActivateTutorialInterstitial> (s[0], "PhonePanel");
			panel.panelType = TutorialPanel.Panel3;
			Listener (s[0], RFMNotifications.OnUIShown, HUDElements.PhoneWindow.ToString (), Under<ActionRemoveHUDIndication> (s[0], "Unpoint"), panel);
		});
		GameUI ui = GameUI.instance;
		// The scene keeps its tutorial panels hidden until one is asked for.
		foreach (UIPanel tutorialPanel in ui.hud.tutorialPanels)
			tutorialPanel.gameObject.SetActive (false);
		Assert.True (stage.isTutorial);
		Assert.False (ui.hud.skipButton.gameObject.activeSelf);
		Assert.True (ui.hud.hudTargetArrow.enableArrow);
		AgentPlayer player = StageHarness.SpawnPlayer (game, new Vector3 (20, 0, 0));

		// The welcome is typed out; two taps (the first shows it all) close it and mark the step done.
		DialogManager dialog = ui.dialogWindow.dialogManager;
		Assert.True (game.RunUntil (() => dialog.DoingDialog (), 30));
		Assert.Equal ("Guide", dialog.nameText.Text);
		game.Press ("ContinueBtnTapped");
		game.RunFrames (20);
		Assert.Equal ("Welcome to the city! Run from the hunters until the time is up.", dialog.spriteText.Text);
		game.Press ("ContinueBtnTapped");
		game.RunUntil (() => PlayerData.instance.HaveTutorialFlag ("StageTutorialWelcome"), 30);
		Assert.True (PlayerData.instance.HaveTutorialFlag ("StageTutorialWelcome"));
		Assert.False (dialog.DoingDialog ());

		// Walking: the phone button is brought in front of the overlay, with the glow on it.
		GameUIWindow_UIOverlayTutorial overlay = ui.uiOverlayTutorialManager;
		Transform phoneButton = ui.hud.keitaiButtonParentGO.transform;
		Vector3 phoneAt = phoneButton.localPosition;
		Assert.Equal (Vector3.one, overlay.glowSprite.transform.localScale);
		EZGUIInput.Hold ("joystick", new Vector2 (0, 40));
		game.RunFrames (45);
		EZGUIInput.Release ("joystick");
		Assert.Equal (new Vector3 (300, 300, 1), overlay.glowSprite.transform.localScale);
		Assert.Equal (overlay.transform.position.z - 1, phoneButton.position.z);
		Assert.Equal (phoneButton.position, overlay.glowSprite.transform.position);
		Assert.Equal (1f, Time.timeScale);

		// Opening the phone as shown: the pointer goes and the phone's tutorial panel comes up.
		game.Press ("KeitaiButtonTap");
		game.RunFrames (2);
		Assert.Equal (phoneAt, phoneButton.localPosition);
		Assert.Equal (2500f, overlay.transform.localPosition.x);
		Assert.True (ui.hud.tutorialPanels[3].gameObject.activeSelf);
		Assert.False (ui.hud.tutorialPanels[2].gameObject.activeSelf);
		game.AssertNoExceptions ();
	}
}
