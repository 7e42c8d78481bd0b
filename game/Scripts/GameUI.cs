/*
 * Runs the in-game HUD and the windows and dialogs that sit over it. Awake picks one of three HUD
 * layouts from saved preferences. Start hooks that layout's dash, context and skip buttons. Update
 * then polls the player controller every frame to drive the sprint bar, held-button actions,
 * fast-forward before the stage starts, the hiding clock and the back view. `currentWindow`
 * decides which window owns the screen, with the HUD as the fallback. Other game code reaches the
 * single live instance through `instance` to show mission alerts, timers, danger music and
 * end-of-stage dialogs, and OnDestroy clears that reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Game/SceneControllers/GameUI")]
public class GameUI : MonoBehaviour
{
	/// <summary>
	/// Sentinel for `skippingEndTime` meaning the skip button is available but not held. Being
	/// negative, it is always below `Time.time`, so Update never speeds time up because of it.
	/// </summary>
	const float SkipUnusedValue = -1.0f;
	/// <summary>
	/// Sentinel for `skippingEndTime` meaning skipping is finished or turned off. It makes
	/// SkipBtnInputDelegate ignore input and makes Update's one-time stage-start switch run only
	/// once.
	/// </summary>
	const float SkipDisabledValue = -2.0f;
	
	#region Public
	public Camera uiCamera;
	
	/// <summary>
	/// Set in Awake to one of the three layouts below. Every HUD member access in this class, and
	/// the pass-through properties, go through it, so none of them work before Awake has run.
	/// </summary>
	[HideInInspector] public GameUIWindow_HUD hud;
	public GameUIWindow_HUD hudJoystickLeft;
	public GameUIWindow_HUD hudJoystickRight;
	public GameUIWindow_HUD hudJoystickAnnexed;
	
	public GameUIWindow_Dialog dialogWindow;
	public GameUIWindow_GameOver gameOverDialog;
	public GameUIWindow_Pause pauseWindowManager;
	public GameUIWindow_KeitaiHomeManager keitaiHomeManager;
	public GameUIWindow_UIOverlayTutorial uiOverlayTutorialManager;
	
	public KeitaiSubWindow_ItemsManager keitaiItemsManager;
	public KeitaiSubWindow_SaveManager keitaiSaveManager;
	public KeitaiSubWindow_SettingsManager keitaiSettingsManager;
	
	public GameUIWindow_KeypadPROManager keypadPROManager;
	public GameUIWindow_FullScreenInterstitialManager fullscreenInterstitialManager;
	public GameUIWindow_NonMissionInterstitialManager nonMissionInterstitialManager;
	public GameUIWindow_SonarUIManager sonarUIManager;
	public GameUIWindow_MapUIManager mapUIManager;
	public GameUIWindow_MissionSuccessDialog missionSuccessDialog;
	public GameUIWindow_StageClearDialog stageSuccessDialog;
	public HUDTargetArrow hudTargetArrow
	{
		get { return hud.hudTargetArrow; }
	}
	
	public Joystick camJoystick
	{
		get
		{
			return hud.camJoystick;
		}
	}
	
	public HidingPlaceClock hidingClock;
	
	public UITicker hudTicker
	{
		get
		{
			return hud.hudTicker;
		}
	}
	
	public Joystick joystick
	{
		get
		{
			return hud.joystick;
		}
	}
	
	/// <summary>
	/// When true, the pause, dash, context, weapon and phone button handlers return at once.
	/// </summary>
	public bool blockInputs;
	#endregion
	
	#region Private
	/// <summary>
	/// Called when a window finishes. The full-screen interstitial always clears the current window
	/// and broadcasts OnReadMission, even if it was not the current one. Any other window clears
	/// the slot only if it is the current one.
	/// </summary>
	public void OnWindowFinished(GameUIWindow window)
	{
		if (window.GetType() == typeof(GameUIWindow_FullScreenInterstitialManager))
		{
			// Do not deactivate other windows for a tutorial dialog if it's the full screen interstitial
			_currentWindow = null;
			EntityEventListener.DistributeEvent(RFMNotifications.OnReadMission, string.Empty);
		}
		else if (_currentWindow == window)
		{
			_currentWindow = null;
		}
	}
	
	protected GameUIWindow _currentWindow;
	/// <summary>
	/// Reading gives the HUD whenever no other window is current. Assigning only has an effect if
	/// the new window has `deactivateOtherWindows` set. In that case the previous window is
	/// finished, or the HUD if nothing else was up, and the new window takes the slot. A window
	/// without that flag never becomes current.
	/// </summary>
	public GameUIWindow currentWindow
	{
		get { return _currentWindow == null ? hud : _currentWindow; }
		set
		{
			if (value.deactivateOtherWindows)
			{
				if (_currentWindow != null)
				{
					_currentWindow.Finish();
				}
				else if (value != null && value != hud)
				{
					hud.Finish();
				}
				
				_currentWindow = value;
			}
		}
	}
	
	public RunForMoneyDialogBox rfmDialogBox;
	
	private IAgentInteractTarget			contextButtonTarget;
	private IAgentInteractTarget			dashButtonTarget;
	private IAgentInteractTarget			weaponButtonTarget;
	private IAgentKeyCodeEntryTarget			keyCodeEntryTarget;
	
	private PlayerController3rdPerson playerController;
	
	/// <summary>
	/// Time the hunters-released alert was last shown. It starts at 0, so the first alert can only
	/// appear once `Time.time` passes 3 seconds.
	/// </summary>
	float lastHunterReleasedPanelDisplayTime;
	
	/// <summary>
	/// Hold thresholds are -1 while idle. A press sets them to the press time plus 0.33 seconds.
	/// Update treats any positive value as a pending hold.
	/// </summary>
	private float dashBtnHoldThreshold = -1.0f;
	private float contextBtnHoldThreshold = -1.0f;
	/// <summary>
	/// Holds SkipUnusedValue, SkipDisabledValue, or a real time. While `Time.time` is below it and
	/// the stage has not started, Update runs the game at triple speed.
	/// </summary>
	private float skippingEndTime = -1.0f;
	
	public enum DangerIndicationMode
	{
		none,
		danger,
		lockon
	}
	
	private DangerIndicationMode dangerMode;
	
	private static GameUI _sharedInstance = null;
	public static GameUI instance
	{
		get
		{
			return _sharedInstance;
		}
	}
	
	/// <summary>
	/// Stored by ShowGameOverStageSuccessPanel so the later OK callback knows whether to queue the
	/// first-clear award dialog.
	/// </summary>
	private bool isFirstClear = false;
	/// <summary>
	/// Set true by each queued dialog's button callback, or by a failed dialog call.
	/// ProcShowOtherDialogs waits on it before moving to the next dialog.
	/// </summary>
	private bool isCloseOtherDialog = false;
	private List<MethodInvoker> listOtherDialog = new List<MethodInvoker>();
	private delegate void MethodInvoker();
	
	/// <summary>
	/// Chooses the HUD layout. `UseAnnexedGameUI` equal to 1 picks the annexed layout. Otherwise
	/// `JoystickOnRight` 0 or 1 picks the left or right joystick layout. The chosen layout's object
	/// and panel are activated, and the other two are deactivated. This runs in Awake so that `hud`
	/// is set before Start registers button delegates on it.
	/// </summary>
	void Awake()
	{
		// Switch the type of HUD according to user's preferences
		_sharedInstance = this;
		int useAnnexed = PlayerPrefs.GetInt("UseAnnexedGameUI", 0);
		int joystickOnRight = PlayerPrefs.GetInt("JoystickOnRight", 0);
		if (useAnnexed == 0)
		{
			if (joystickOnRight == 0)
			{
				hud = hudJoystickLeft;
				UpdateHiddenHUDElements();
				UpdateDisabledHUDElements();
				
				hudJoystickLeft.gameObject.SetActive(true);
				hudJoystickLeft.EZGUIPanel.gameObject.SetActive(true);
				hudJoystickRight.gameObject.SetActive(false);
				hudJoystickRight.EZGUIPanel.gameObject.SetActive(false);
				hudJoystickAnnexed.gameObject.SetActive(false);
				hudJoystickAnnexed.EZGUIPanel.gameObject.SetActive(false);
			}
			else if (joystickOnRight == 1)
			{
				hud = hudJoystickRight;
				UpdateHiddenHUDElements();
				UpdateDisabledHUDElements();
				
				hudJoystickLeft.gameObject.SetActive(false);
				hudJoystickLeft.EZGUIPanel.gameObject.SetActive(false);
				hudJoystickRight.gameObject.SetActive(true);
				hudJoystickRight.EZGUIPanel.gameObject.SetActive(true);
				hudJoystickAnnexed.gameObject.SetActive(false);
				hudJoystickAnnexed.EZGUIPanel.gameObject.SetActive(false);
			}
		}
		else if (useAnnexed == 1)
		{
			hud = hudJoystickAnnexed;
			UpdateHiddenHUDElements();
			UpdateDisabledHUDElements();
			
			hudJoystickLeft.gameObject.SetActive(false);
			hudJoystickLeft.EZGUIPanel.gameObject.SetActive(false);
			hudJoystickRight.gameObject.SetActive(false);
			hudJoystickRight.EZGUIPanel.gameObject.SetActive(false);
			hudJoystickAnnexed.gameObject.SetActive(true);
			hudJoystickAnnexed.EZGUIPanel.gameObject.SetActive(true);
		}
	}
	
	void Start()
	{
		// Because Unity overrides the Camera.enabled whenever it is set to false on. 
		// Ensure camera is always enabled/active!
		uiCamera.enabled = true;
		
		// The delegates are added to the layout chosen in Awake only. The inactive layouts'
		// buttons stay unhooked.
		hud.dashButton.AddInputDelegate(DashBtnInputDelegate);
		hud.contextButton.AddInputDelegate(ContextBtnInputDelegate);
		hud.skipButton.AddInputDelegate(SkipBtnInputDelegate);
		
		// `playerController` is usually still null here because Update binds it later. The default
		// dash target is therefore null, which Update's sprint check treats the same as the player
		// controller.
		ConfigureDefaultDashButton();
		ConfigureDefaultContextButton();
		ConfigureDefaultWeaponButton();
		// Operation buttons start hidden. Update shows them again once the stage start time is
		// reached.
		DisableHudOperationButtons();
	}
	
	public void DisableHUDSkipButton()
	{
		hud.skipButton.gameObject.SetActive(false);
		skippingEndTime = SkipDisabledValue;
	}
	
	public void EnableHUDSkipButton()
	{
		hud.skipButton.gameObject.SetActive(true);
		skippingEndTime = SkipUnusedValue;
	}
	
	public void DisableHudOperationButtons()
	{
		if (hud.camJoystick)
		{
			hud.camJoystick.gameObject.SetActive(false);
		}
		if (hud.backviewButton)
		{
			hud.backviewButton.gameObject.SetActive(false);
		}
		hud.dashButton.gameObject.SetActive(false);
		hud.contextButton.gameObject.SetActive(false);
		hud.weaponButton.gameObject.SetActive(false);
		hud.weaponButtonPanel.gameObject.SetActive(false);
	}
	
	public void EnableHudOperationButtons()
	{
		if (hud.camJoystick)
		{
			hud.camJoystick.gameObject.SetActive(true);
		}
		if (hud.backviewButton)
		{
			hud.backviewButton.gameObject.SetActive(true);
		}
		hud.dashButton.gameObject.SetActive(true);
		hud.contextButton.gameObject.SetActive(true);
		hud.weaponButton.gameObject.SetActive(true);
		hud.weaponButtonPanel.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// First reactivates all six hideable element groups, then hides those in the stage's
	/// `hideHUDElements`. Each call therefore reflects the current list and does not add to earlier
	/// calls. An element with no case here is logged as an error and left visible. Nothing happens
	/// if there is no stage instance.
	/// </summary>
	public void UpdateHiddenHUDElements()
	{
		if (Stage.instance != null)
		{
			hud.contextButtonParentGO.SetActive(true);
			hud.dashBarParentGO.SetActive(true);
			hud.dashButtonParentGO.SetActive(true);
			hud.weaponPanelParentGO.SetActive(true);
			hud.weaponButtonParentGO.SetActive(true);
			hud.timerParentGO.SetActive(true);
			
			foreach (HUDElements hiddenHUDElement in Stage.instance.hideHUDElements)
			{
				switch (hiddenHUDElement)
				{
					case HUDElements.ContextButton:
						hud.contextButtonParentGO.SetActive(false);
						break;
					case HUDElements.Dashbar:
						hud.dashBarParentGO.SetActive(false);
						break;
					case HUDElements.DashButton:
						hud.dashButtonParentGO.SetActive(false);
						break;
					case HUDElements.ItemBar:
						hud.weaponPanelParentGO.SetActive(false);
						break;
					case HUDElements.ItemButton:
						hud.weaponButtonParentGO.SetActive(false);
						break;
					case HUDElements.Timer:
						hud.timerParentGO.SetActive(false);
						break;
					default:
						Debug.LogError("Unable to hid HUD element: " + hiddenHUDElement.ToString() + ". Hiding of this element has not been implemented.");
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// <para>Sets the PackedSprite color safely - anything missing will be ignored.</para>
	/// </summary>
	/// <param name="button">The button containing the sub-sprite.</param>
	/// <param name="nameChild">The name of the child sprite.</param>
	/// <param name="color">The color to set.</param>
	private void SafeSetColorForPackedSprite(UIButton button, string nameChild, Color color)
	{
		if (button == null)
		{
			return;
		}
		
		GameObject buttonGO = button.gameObject;
		if (buttonGO == null)
		{
			return;
		}
		
		// Looks up the child by name under the button's transform. If the button, its object, the
		// child or the child's PackedSprite is missing, the method returns without doing anything.
		Transform childTrans = buttonGO.transform.FindChild(nameChild);
		if (childTrans == null)
		{
			return;
		}
		
		PackedSprite childPackedSprite = childTrans.GetComponent<PackedSprite>();
		if (childPackedSprite == null)
		{
			return;
		}
		
		childPackedSprite.SetColor(color);
	}
	
	/// <summary>
	/// Resets the context, weapon and dash button sprites to white, then tints those in the stage's
	/// `disableHUDElements` to 50% grey. The dash button itself gets no `SetColor` call, only its
	/// background and icon children. This only changes appearance; the input delegates separately
	/// refuse disabled buttons by checking the same list.
	/// </summary>
	public void UpdateDisabledHUDElements()
	{
		if (Stage.instance != null)
		{
			Color disabledColor = new Color(0.5f, 0.5f, 0.5f);
			Color enabledColor = new Color(1.0f, 1.0f, 1.0f);
			
			// Make sure the colors are initially set
			hud.contextButton.SetColor(enabledColor);
			SafeSetColorForPackedSprite(hud.contextButton, "ContextButtonIcon", enabledColor);
			hud.weaponButton.SetColor(enabledColor);
			SafeSetColorForPackedSprite(hud.weaponButton, "WeaponCountBG", enabledColor);
			SafeSetColorForPackedSprite(hud.weaponButton, "WeaponButtonIcon", enabledColor);
			SafeSetColorForPackedSprite(hud.weaponButton, "WeaponButtonLayer1", enabledColor);
			SafeSetColorForPackedSprite(hud.dashButton, "DashButtonBG", enabledColor);
			SafeSetColorForPackedSprite(hud.dashButton, "DashButtonIcon", enabledColor);
			
			foreach (HUDElements disabledHUDElement in Stage.instance.disableHUDElements)
			{
				switch (disabledHUDElement)
				{
					case HUDElements.ContextButton:
						hud.contextButton.SetColor(disabledColor);
						SafeSetColorForPackedSprite(hud.contextButton, "ContextButtonIcon", disabledColor);
						break;
					case HUDElements.DashButton:
						SafeSetColorForPackedSprite(hud.dashButton, "DashButtonBG", disabledColor);
						SafeSetColorForPackedSprite(hud.dashButton, "DashButtonIcon", disabledColor);
						break;
					case HUDElements.ItemButton:
						hud.weaponButton.SetColor(disabledColor);
						SafeSetColorForPackedSprite(hud.weaponButton, "WeaponCountBG", disabledColor);
						SafeSetColorForPackedSprite(hud.weaponButton, "WeaponButtonIcon", disabledColor);
						SafeSetColorForPackedSprite(hud.weaponButton, "WeaponButtonLayer1", disabledColor);
						break;
					case HUDElements.Phone_CloseButton:
						// Ignore this element here as it is handled in the UI ovelay window
						break;
					default:
						Debug.LogError("Unable to disable HUD element: " + disabledHUDElement.ToString() + ". Disabling of this element has not been implemented.");
						break;
				}
			}
		}
	} // private void UpdateDisabledHUDElements()
	
	/// <summary>
	/// Hands the entry target to the keypad window before showing it, so the window is configured
	/// when it opens.
	/// </summary>
	public void ConfigureKeyCodeEntryInterface(IAgentKeyCodeEntryTarget newCodeEntryTarget)
	{
		keypadPROManager.ConfigureKeyCodeEntryInterface(newCodeEntryTarget);
		keypadPROManager.ShowWindow();
	}
	
	/// <summary>
	/// The dialog is configured first, including whether it pauses the game and whether it takes
	/// over `currentWindow`, and then shown.
	/// </summary>
	public void ConfigureNPCDialogInterface(IAgentNPCDialogResultTarget newDialogTarget, TutorialEntityDialogPos position, bool deactivateOtherWindows, bool pausesGame = true)
	{
		dialogWindow.ConfigureDialog(newDialogTarget, position, deactivateOtherWindows, pausesGame);
		dialogWindow.ShowWindow();
	}
	
	#region BTButton callbacks
	// Please see the Callback section in the BTButton Reference PDF for details about Method parameters
	public void ShowPauseMenu(object sender)
	{
		if (blockInputs)
			return;
		
		AudioManager.OneShot("GUIButtonPress");
		pauseWindowManager.ShowWindow();
	}
	
	/// <summary>
	/// Started by name so it runs as a coroutine on this component. It hides the box after
	/// `CoroutineUtil.WaitForRealSeconds(3.0f)` completes.
	/// </summary>
	public void ShowAutoSavingBox()
	{
		hud.autoSavingBox.SetActive(true);
		StartCoroutine("HideAutoSavingBox");
	}
	
	IEnumerator HideAutoSavingBox()
	{
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(3.0f));
		hud.autoSavingBox.SetActive(false);
	}
	
	/// <summary>
	/// If the weapon panel is open, it is dismissed before the dialog appears. Button index 0 is No
	/// and index 1 is Yes. No restores a time scale of 1 when the caller asks for it and plays a
	/// cancel sound. Yes unequips any weapon in hand before `SaveGame`, then loads My Page.
	/// </summary>
	public void ShowTakeABreakConfirmationDialog(bool resetTimescaleOnCancel = false)
	{
		if (hud.weaponButtonPanel.gameObject.activeInHierarchy)
		{
			hud.weaponButtonPanel.Dismiss();
		}
		
		StartCoroutine(rfmDialogBox.DoDialog(0.0f, Language.Get("TakeABreakDialogTitle", "InGameGUI"), Language.Get("TakeABreakDialogMessage", "InGameGUI"), new string[] {Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings")}, delegate(int j)
		{
			if (j == 0)
			{
				if (resetTimescaleOnCancel)
				{
					Time.timeScale = 1.0f;
				}
				
				AudioManager.OneShot("GUICancel");
				return;
			}
			
			if (Stage.instance.playerAgent.currentWeaponInHand != null)
			{
				Stage.instance.playerAgent.currentWeaponInHand.UnequipFromAgent(Stage.instance.playerAgent);
			}
			
			Stage.instance.SaveGame();
			AudioManager.OneShot("GUIButtonPress");
			Stage.LoadMyPageSafely();
		}, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350.0f, 525.0f));
	}
	
	/// <summary>
	/// Same flow as the take-a-break dialog. The message key changes to the during-mission variant
	/// when `GetActiveMission` returns a mission.
	/// </summary>
	public void ShowSaveAndQuitConfirmationDialog(bool resetTimescaleOnCancel = false)
	{
		if (hud.weaponButtonPanel.gameObject.activeInHierarchy)
		{
			hud.weaponButtonPanel.Dismiss();
		}
		
		EntityMission mission = Stage.instance.GetActiveMission();
		StartCoroutine(rfmDialogBox.DoDialog(0.0f, Language.Get("SaveAndQuitDialogTitle", "InGameGUI"), Language.Get((mission == null ? "SaveAndQuitDialogMessage" : "SaveAndQuitDialogMessageDuringMission"), "InGameGUI"), new string[] {Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings")}, delegate(int j)
		{
			if (j == 0)
			{
				if (resetTimescaleOnCancel)
				{
					Time.timeScale = 1.0f;
				}
				
				AudioManager.OneShot("GUICancel");
				return;
			}
			
			if (Stage.instance.playerAgent.currentWeaponInHand != null)
			{
				Stage.instance.playerAgent.currentWeaponInHand.UnequipFromAgent(Stage.instance.playerAgent);
			}
			
			Stage.instance.SaveGame();
			AudioManager.OneShot("GUIButtonPress");
			Stage.LoadMyPageSafely();
		}, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350.0f, 525.0f));
	}
	
	/// <summary>
	/// Index 1 (Yes) retires from the stage. Any other index only plays the cancel sound.
	/// </summary>
	public void ShowRetireConfirmationDialog()
	{
		if (hud.weaponButtonPanel.gameObject.activeInHierarchy)
		{
			hud.weaponButtonPanel.Dismiss();
		}
		
		StartCoroutine(rfmDialogBox.DoDialog(0.0f, Language.Get("RetireDlgTitle", "InGameGUI"), Language.Get("RetireDlgMsg", "InGameGUI"), new string[] {Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings")}, delegate(int j)
		{
			if (j == 1)
			{
				AudioManager.OneShot("GUIButtonPress");
				Stage.instance.OnStageRetire();
			}
			else
			{
				AudioManager.OneShot("GUICancel");
			}
		}, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350.0f, 525.0f));
	}
	
	public void ShowGiveUpBoxConfirmationDialog(EntityPhoneOutBooth sender)
	{
		// Hands the give-up flow to a cutscene controller, passing the player, the booth and 0.33.
		CutsceneController.NewCustscene<GiveUpBoxCutsceneController>(null).Do(Stage.instance.playerAgent, sender, 0.33f);
	}
	#endregion
	
	/// <summary>
	/// Single-button dialog whose only outcome is returning to My Page.
	/// </summary>
	void ShowFinalInfoPopup(string title, string msg)
	{
		StartCoroutine(rfmDialogBox.DoDialog(0.0f, title, msg, new string[] {Language.Get("Ok", "CommonStrings")}, delegate(int obj)
		{
			AudioManager.OneShot("GUIButtonPress");
			// Return to My Page
			Stage.LoadMyPageSafely();
		}, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350.0f, 525.0f));
	}
	
	/// <summary>
	/// Turns off every non-null agent so nothing keeps acting behind the dialog. It then records
	/// the first-clear flag and shows the success dialog, whose OK button leads to
	/// OnTapOKSuccessDialog.
	/// </summary>
	public void ShowGameOverStageSuccessPanel(bool didClearByTimer, bool firstClear)
	{
		if (hud.weaponButtonPanel.gameObject.activeInHierarchy)
		{
			hud.weaponButtonPanel.Dismiss();
		}
		
		foreach (Agent agent in Agent.GetAllAgents())
		{
			if (agent != null)
			{
				agent.on = false;
			}
		}
		
		isFirstClear = firstClear;
		stageSuccessDialog.SetupDialog(didClearByTimer, firstClear, OnTapOKSuccessDialog);
		stageSuccessDialog.ShowWindow();
	}
	
	/// <summary>
	/// Builds the queue of follow-up dialogs: the first-clear award if it applies, then level-up.
	/// `SetCurrentLevel` and `SetMaxLifePoint` run before `isPlayerLevelUp` is read so that the
	/// check sees the updated level. With an empty queue, ProcShowOtherDialogs goes straight to My
	/// Page.
	/// </summary>
	void OnTapOKSuccessDialog(int j)
	{
		AudioManager.OneShot("GUIButtonPress");
		
		listOtherDialog.Clear();
		
		// Show a win screen or just show out of mission dialog
		if (isFirstClear)
		{
			listOtherDialog.Add(ShowDialogForFirstClear);
		}
		
		PlayerData.instance.SetCurrentLevel();
		PlayerData.instance.SetMaxLifePoint();
		
		if (PlayerData.instance.isPlayerLevelUp)
		{
			listOtherDialog.Add(ShowDialogForLevelUp);
		}
		
		StartCoroutine(ProcShowOtherDialogs());
	}
	
	/// <summary>
	/// Shows the queued dialogs one at a time. Each one's button sets `isCloseOtherDialog`, and the
	/// loop waits a frame at a time until that happens. If a dialog method throws, the flag is set
	/// at once so the queue keeps moving. After the last dialog it loads My Page.
	/// </summary>
	IEnumerator ProcShowOtherDialogs()
	{
		foreach (MethodInvoker method in listOtherDialog)
		{
			isCloseOtherDialog = false;
			
			try
			{
				method();
			}
			catch
			{
				isCloseOtherDialog = true;
			}
			
			while (isCloseOtherDialog == false)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		
		// Return to My Page
		Stage.LoadMyPageSafely();
	}
	
	void ShowDialogForFirstClear()
	{
		// The award string is a comma-separated list of item keys. Keys that `GetItem` cannot find
		// are skipped. For example, "a,b" with both found gives "NameA, NameB".
		string[] items = Stage.instance.GetStageData().awardOnFirstClear.Split(new char[] { ',' });
		string rewarded = string.Empty;
		
		for (int itemIndex = 0; itemIndex < items.Length; itemIndex++)
		{
			string ikey = items[itemIndex];
			ItemData firstClearItem = ItemDatabase.Instance.GetItem(ikey);
			
			if (firstClearItem != null)
			{
				rewarded += firstClearItem.localizedItemName;
				
				if (itemIndex != items.Length - 1)
				{
					rewarded += ", ";
				}
			}
		}
		
		// The OK callback releases ProcShowOtherDialogs. The GotItem sound plays as soon as the
		// dialog coroutine starts, not when OK is pressed.
		StartCoroutine(rfmDialogBox.DoDialog(0.0f, Language.Get("FirstClearAwardDlgTitle", "InGameGUI"), string.Format(Language.Get("FirstClearAwardDlgMsg", "InGameGUI"), rewarded), new string[] {Language.Get("Ok", "CommonStrings")}, delegate(int obj)
		{
			AudioManager.OneShot("GUIButtonPress");
			isCloseOtherDialog = true;
		}, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350.0f, 525.0f));
		
		AudioManager.OneShot("GotItem");
	}
	
	void ShowDialogForLevelUp()
	{
		// The localized message gets the level before the level-up, the current level and the max
		// life points as format arguments 0, 1 and 2.
		StartCoroutine(rfmDialogBox.DoDialog(0.0f, Language.Get("StageClearLevelUpTitle", "InGameGUI"), string.Format(Language.Get("StageClearLevelUpMsg", "InGameGUI"), PlayerData.instance.beforeLevelUpValue, PlayerData.instance.currentLevel, PlayerData.instance.maxLifePoint), new string[] {Language.Get("Ok", "CommonStrings")}, delegate(int obj)
		{
			AudioManager.OneShot("GUIButtonPress");
			isCloseOtherDialog = true;
		}, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350.0f, 525.0f));
	}
	
	public void ShowGameOverNoContinuePanel()
	{
		// Configures the dialog with `false` before showing it. ShowGameOverPanel and
		// OnPlayerCaptured show the same dialog without configuring it, so it keeps whatever setup
		// it last had.
		gameOverDialog.ConfigureDialog(false);
		gameOverDialog.ShowWindow();
	}
	
	public void ShowGameOverPanel()
	{
		gameOverDialog.ShowWindow();
	}
	
	public void ShowTutorialPanel(TutorialPanel ix)
	{
		// The panel index is the value's position in `Enum.GetValues` order, so `tutorialPanels`
		// must be laid out in that order. Positions at or beyond the array length are ignored.
		int itemIndex = Array.IndexOf(Enum.GetValues(typeof(TutorialPanel)), ix);
		if (hud.tutorialPanels.Length > itemIndex)
		{
			hud.tutorialPanels[itemIndex].gameObject.SetActive(true);
		}
	}
	
	public void DismissTutorialPanel(TutorialPanel ix)
	{
		int itemIndex = Array.IndexOf(Enum.GetValues(typeof(TutorialPanel)), ix);
		if (hud.tutorialPanels.Length > itemIndex)
		{
			hud.tutorialPanels[itemIndex].gameObject.SetActive(false);
		}
	}
	
	public void OnDismissTutorialPanel(object sender)
	{
		// The sender must be a BTButton whose parent holds the UIPanel to hide.
		UIPanel panel = ((BTButton)sender).transform.parent.GetComponent<UIPanel>();
		panel.gameObject.SetActive(false);
	} // end of OnDismissTutorialPanel()
	
	#region Dash (Run)
	/// <summary>
	/// Compares by reference with the current dash target.
	/// </summary>
	public bool IsDashTarget(IAgentInteractTarget target)
	{
		if (dashButtonTarget == target)
			return true;
		return false;
	}
	
	/// <summary>
	/// With the current language JA, Hide and Unhide are swapped for their JA icon variants. The
	/// icon enum value is used directly as the animation index, and `isActionChanged` compares
	/// against the index already playing. Calling this every frame with the same icon therefore
	/// only reassigns the target and does not flash again.
	/// </summary>
	public void ConfigureDashButton(ContextButtonIcon iconType, IAgentInteractTarget target)
	{
		if (iconType == ContextButtonIcon.Hide && Language.CurrentLanguage() == LanguageCode.JA)
		{
			iconType = ContextButtonIcon.HideJA;
		}
		
		if (iconType == ContextButtonIcon.Unhide && Language.CurrentLanguage() == LanguageCode.JA)
		{
			iconType = ContextButtonIcon.UnhideJA;
		}
		
		bool isActionChanged = iconType != (ContextButtonIcon)hud.dashButtonIcon.CurAnimIndex;
		
		dashButtonTarget = target;
		hud.dashButtonIcon.PlayAnim((int)iconType);
		
		if (isActionChanged)
		{
			// None, Stop and Run count as plain movement, so the action-available circle is hidden
			// for them and shown for every other icon.
			if ((iconType == ContextButtonIcon.None) ||
			    (iconType == ContextButtonIcon.Stop) ||
			    (iconType == ContextButtonIcon.Run))
			{
				hud.dashButtonActionAvailableCircle.gameObject.SetActive(false);
			}
			else
			{
				hud.dashButtonActionAvailableCircle.gameObject.SetActive(true);
			}
			
			hud.dashButtonActionChangedFlash.gameObject.SetActive(true);
			
			// Make a flash
			FadeSpriteAlpha.Do(hud.dashButtonActionChangedFlash,
				EZAnimation.ANIM_MODE.By,
				new Color(1.0f, 1.0f, 1.0f, 0.0f),
				new Color(1.0f, 1.0f, 1.0f, 1.0f),
				new EZAnimation.Interpolator(EZAnimation.linear),
				0.11f);
			
			FadeSpriteAlpha.Do(hud.dashButtonActionChangedFlash,
				EZAnimation.ANIM_MODE.By,
				new Color(1.0f, 1.0f, 1.0f, 1.0f),
				new Color(1.0f, 1.0f, 1.0f, 0.0f),
				new EZAnimation.Interpolator(EZAnimation.linear),
				0.1f,
				0.1f,
				null,
				DashButtonAnimationComplete);
		}
	}
	
	private void DashButtonAnimationComplete(EZAnimation anim)
	{
		hud.dashButtonActionChangedFlash.gameObject.SetActive(false);
	}
	
	public void ConfigureDefaultDashButton()
	{
		ConfigureDashButton(ContextButtonIcon.Run, playerController);
	}
	#endregion
	
	#region Context
	public bool IsContextTarget(IAgentInteractTarget target)
	{
		if (contextButtonTarget == target)
			return true;
		return false;
	}
	
	/// <summary>
	/// The button is reset to NORMAL on every call, so any caller that wants it disabled must set
	/// DISABLED afterwards, as ConfigureDefaultContextButton does. Icon remapping, change detection
	/// and the flash work the same way as for the dash button.
	/// </summary>
	public void ConfigureContextButton(ContextButtonIcon iconType, IAgentInteractTarget target)
	{
		hud.contextButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		
		if (iconType == ContextButtonIcon.Hide && Language.CurrentLanguage() == LanguageCode.JA)
		{
			iconType = ContextButtonIcon.HideJA;
		}
		
		if (iconType == ContextButtonIcon.Unhide && Language.CurrentLanguage() == LanguageCode.JA)
		{
			iconType = ContextButtonIcon.UnhideJA;
		}
		
		bool isActionChanged = iconType != (ContextButtonIcon)hud.contextButtonIcon.CurAnimIndex;
		contextButtonTarget = target;
		hud.contextButtonIcon.PlayAnim((int)iconType);
		
		if (isActionChanged)
		{
			if ((iconType == ContextButtonIcon.None) ||
			    (iconType == ContextButtonIcon.Stop) ||
			    (iconType == ContextButtonIcon.Run))
			{
				hud.contextButtonActionAvailableCircle.gameObject.SetActive(false);
			}
			else
			{
				hud.contextButtonActionAvailableCircle.gameObject.SetActive(true);
			}
			
			hud.contextButtonActionChangedFlash.gameObject.SetActive(true);
			
			// Make a flash
			FadeSpriteAlpha.Do(hud.contextButtonActionChangedFlash,
				EZAnimation.ANIM_MODE.By,
				new Color(1.0f, 1.0f, 1.0f, 0.0f),
				new Color(1.0f, 1.0f, 1.0f, 1.0f),
				new EZAnimation.Interpolator(EZAnimation.linear),
				0.11f);
			
			FadeSpriteAlpha.Do(hud.contextButtonActionChangedFlash,
				EZAnimation.ANIM_MODE.By,
				new Color(1.0f, 1.0f, 1.0f, 1.0f),
				new Color(1.0f, 1.0f, 1.0f, 0.0f),
				new EZAnimation.Interpolator(EZAnimation.linear),
				0.1f,
				0.1f,
				null,
				ContextButtonAnimationComplete);
		}
	}
	
	private void ContextButtonAnimationComplete(EZAnimation anim)
	{
		hud.contextButtonActionChangedFlash.gameObject.SetActive(false);
	}
	
	public void ConfigureDefaultContextButton()
	{
		ConfigureContextButton(ContextButtonIcon.None, null);
		hud.contextButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
	}
	#endregion
	
	/// <summary>
	/// Ignored when skipping is disabled, when the current window pauses the game, or once the
	/// stage has started. A press sets the end time to the stage start, so Update fast-forwards
	/// while the button is held. A release sets it to now, which stops the speed-up on the next
	/// frame. For example, with the stage starting at 20, pressing at 5 and releasing at 8 runs
	/// triple speed from 5 to 8.
	/// </summary>
	private void SkipBtnInputDelegate(ref POINTER_INFO ptr)
	{
		if (skippingEndTime == SkipDisabledValue) return;
		if (currentWindow.pauseGame) return;
		if(Time.time >= Stage.instance.stageStartTime) return;
		
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.NO_CHANGE:
			case POINTER_INFO.INPUT_EVENT.DRAG:
				break;
			case POINTER_INFO.INPUT_EVENT.PRESS:
				skippingEndTime = Stage.instance.stageStartTime;
				break;
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				skippingEndTime = Time.time;
				break;
		}
	}
	
	/// <summary>
	/// Press turns the back view on, and release or tap turns it off.
	/// </summary>
	private void BackviewBtnInputDelegate(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.PRESS:
				Stage.instance.playerCameraGroup.IsBackView = true;
				break;
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				Stage.instance.playerCameraGroup.IsBackView = false;
				break;
		}
	}

	/// <summary>
	/// Forwards a tap to whatever the dash button currently targets, on behalf of the player agent.
	/// Nothing happens if there is no target.
	/// </summary>
	public void SimulateDashButtonTap()
	{
		if (dashButtonTarget != null)
		{
			dashButtonTarget.OnUIButtonTap(Stage.instance.playerAgent);
		}
	}

	/// <summary>
	/// Press starts a 0.33-second hold window. Ending the touch before the window closes counts as
	/// a tap. Ending it later only resets the threshold, because Update has already been sending
	/// hold calls each frame. Every ending event re-enables the joystick.
	/// </summary>
	private void DashBtnInputDelegate(ref POINTER_INFO ptr)
	{
		if (blockInputs) return;
		if (currentWindow.pauseGame) return;
		if (Stage.instance == null || Stage.instance.playerAgent == null || !Stage.instance.playerAgent.wasReleasedFromSpawner) return;
		// Input is also refused until the player agent has been released from the spawner, and
		// while the stage lists the dash button as disabled.
		if (Stage.instance.disableHUDElements.Contains(HUDElements.DashButton)) return;
		
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.NO_CHANGE:
			case POINTER_INFO.INPUT_EVENT.DRAG:
				break;
			case POINTER_INFO.INPUT_EVENT.PRESS:
				dashBtnHoldThreshold = Time.time + 0.33f;
				break;
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				if (Time.time < dashBtnHoldThreshold)
				{
					SimulateDashButtonTap();
				}
				dashBtnHoldThreshold = -1.0f;
				
				hud.joystick.enabled = true;
				break;
		}
	}
	
	public void SimulateContextButtonTap()
	{
		if (contextButtonTarget != null)
		{
			contextButtonTarget.OnUIButtonTap(Stage.instance.playerAgent);
		}
	}

	/// <summary>
	/// Same tap-or-hold timing as the dash button. Update disables the joystick during a context
	/// hold on anything other than the player controller, so the ending events here turn it back
	/// on.
	/// </summary>
	private void ContextBtnInputDelegate(ref POINTER_INFO ptr)
	{
		if (blockInputs) return;
		if (currentWindow.pauseGame) return;
		if (Stage.instance.disableHUDElements.Contains(HUDElements.ContextButton)) return;
		
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.NO_CHANGE:
			case POINTER_INFO.INPUT_EVENT.DRAG:
				break;
			case POINTER_INFO.INPUT_EVENT.PRESS:
				contextBtnHoldThreshold = Time.time + 0.33f;
				break;
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				if (Time.time < contextBtnHoldThreshold)
				{
					SimulateContextButtonTap();
				}
				
				contextBtnHoldThreshold = -1.0f;
				
				hud.joystick.enabled = true;
				break;
		}
	}
	
	public void KeitaiButtonTap(object sender)
	{
		if (blockInputs) return;
		if (Stage.instance == null || Stage.instance.playerAgent == null || !Stage.instance.playerAgent.wasReleasedFromSpawner) return;

		// Before the phone home window opens, the weapon panel is dismissed and the camera
		// controller is detached.
		hud.DismissWeaponPanel(null);
		Stage.instance.playerCameraGroup.cameraController = null;
		AudioManager.OneShot("GUIButtonPress");
		keitaiHomeManager.ShowWindow();
	}

	public void ConfigureSonarUI(float distance)
	{
		sonarUIManager.sonarDistance = distance;
		sonarUIManager.ShowWindow();
	}

	public void SimulateWeaponButtonTap()
	{
		if (weaponButtonTarget == null)
		{
			return;
		}
		
		// The target must be an EntityAcquirableObject or the cast throws. Its key is read before
		// the tap and then broadcast with OnItemUsed.
		EntityAcquirableObject item = (EntityAcquirableObject)weaponButtonTarget;
		string itemIKey = item.iKey;
		weaponButtonTarget.OnUIButtonTap(Stage.instance.playerAgent);
		EntityEventListener.DistributeEvent(RFMNotifications.OnItemUsed, itemIKey);
	}
	
	public void WeaponButtonHold(object sender)
	{
		// Reads `blockInputs` through the static instance rather than this component.
		if (instance.blockInputs) return;
		if (currentWindow.pauseGame) return;
		if (Stage.instance.disableHUDElements.Contains(HUDElements.ItemButton)) return;

		SimulateWeaponButtonTap();
	}
	
	public void ConfigureDefaultWeaponButton()
	{
		ConfigureWeaponButton(WeaponButtonIcon.None, null, string.Empty);
		hud.weaponButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
	}
	
	/// <summary>
	/// Resets the button to NORMAL. A null target clears the count label and the target. A non-null
	/// target shows the player's count for the given key. With an empty key, the previous count
	/// text stays.
	/// </summary>
	public void ConfigureWeaponButton(WeaponButtonIcon iconType, IAgentInteractTarget target, string ikey = "")
	{
		hud.weaponButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		
		if (target == null)
		{
			hud.weaponButtonIcon.PlayAnim((int)iconType);
			hud.weaponButtonCountLabel.Text = string.Empty;
			weaponButtonTarget = null;
		}
		else
		{
			weaponButtonTarget = target;
			hud.weaponButtonIcon.PlayAnim((int)iconType);
			
			if (ikey != string.Empty)
			{
				int itemCount = Stage.instance.playerAgent.GetNumberOfItemByIKey(ikey);
				hud.weaponButtonCountLabel.Text = itemCount.ToString();
			}
		}
	}
	
	public DangerIndicationMode GetCurrentDangerMode()
	{
		return dangerMode;
	}
	
	/// <summary>
	/// Setting the mode it already has does nothing. Leaving lockon, whether to none or to danger,
	/// counts one escaped capture. Choosing none resumes the stage music and hides the glow. The
	/// mode is stored only after its effects have been applied.
	/// </summary>
	public void SetDangerMode(DangerIndicationMode newMode, AgentHunter hunter)
	{
		if (dangerMode == newMode)
		{
			return;
		}
		
		if (dangerMode == DangerIndicationMode.lockon)
		{
			Stage.instance.playerEscapedCaptureTimes++;
		}
		
		if (newMode == DangerIndicationMode.none)
		{
			MusicManager.Loop(StageManager.instance.musicAudioKey, true, 0.15f);
			hud.hunterLockOn_Glow.SetActive(false);
		}
		else if (newMode == DangerIndicationMode.danger)
		{
			DoDangerMode();
		}
		else if (newMode == DangerIndicationMode.lockon)
		{
			DoLockonMode(hunter);
		}
		
		dangerMode = newMode;
	} // end of SetDangerMode()
	
	/// <summary>
	/// Switches to chase music and shows the glow. It plays the lock-on sound and cutscene, brings
	/// in the label and sprite, and schedules both to dismiss after 1.2 seconds.
	/// </summary>
	private void DoLockonMode(AgentHunter hunter)
	{
		MusicManager.Loop("Chase", false, 0.15f);
		hud.hunterLockOn_Glow.SetActive(true);
		AudioManager.OneShot("HunterLockOn");
		CutsceneController.NewCustscene<HunterLockedOnCutsceneController>(null).Do(hunter);
		hud.hunterLockOn_Label.BringIn();
		hud.hunterLockOn_Sprite.BringIn();
		hud.hunterLockOn_Label.Invoke("Dismiss", 1.2f);
		hud.hunterLockOn_Sprite.Invoke("Dismiss", 1.2f);
	}
	
	private void DoDangerMode()
	{
		MusicManager.Loop("Danger", false, 0.15f);
		hud.hunterLockOn_Glow.SetActive(true);
	}
	
	public void OnPlayerCaptured()
	{
		gameOverDialog.ShowWindow();
	}
	
	public void PopinGameStarted()
	{
		InGameAlertView.Display("stageStart", 2.0f);
	}
	
	/// <summary>
	/// Shows the alert only if more than 3 seconds have passed since the last one. For example,
	/// after showing at 10, a call at 12 is dropped and a call at 13.5 is shown.
	/// </summary>
	public void PopinHuntersReleased()
	{
		if (lastHunterReleasedPanelDisplayTime + 3.0f < Time.time)
		{
			InGameAlertView.Display("huntersReleased", 2.0f);
			lastHunterReleasedPanelDisplayTime = Time.time;
		}
	}
	
	public void PopinHunter20SecToReleaseTitle()
	{
		InGameAlertView.Display("titleIn20SecHuntersReleased", 4.0f);
	}
	
	public void PopinHunterReleaseCountdownTitle()
	{
		InGameCountdownView.DisplayCountdownImage("huntersReleaseCountdownTitle");
	}
	
	public void Popin5MinLeft()
	{
		InGameTimeRemainingView.Display("titleTimeLeft5Min", 3.5f);
	}
	
	public void Popin3MinLeft()
	{
		InGameTimeRemainingView.Display("titleTimeLeft3Min", 3.5f);
	}
	
	public void Popin1MinLeft()
	{
		InGameTimeRemainingView.Display("titleTimeLeft1Min", 3.5f);
	}
	
	public void Popin30SecLeft()
	{
		InGameTimeRemainingView.Display("titleTimeLeft30Sec", 3.5f);
	}
	
	public void Popin10SecLeft()
	{
		InGameTimeRemainingView.Display("titleTimeLeft10Sec", 3.5f);
	}
	
	public void PopinMission1MinLeft()
	{
		InGameTimeRemainingView.Display("title1MinLeftInMission", 3.5f);
	}
	
	public void PopinMission30SecLeft()
	{
		InGameTimeRemainingView.Display("title30SecondsLeftInMission", 3.5f);
	}
	
	/// <summary>
	/// Restores the player camera group, then dismisses each window panel that is currently active.
	/// The interstitial has four panels, and all four are dismissed together.
	/// </summary>
	public void CloseAllGUIWindows()
	{
		Stage.instance.playerCameraGroup.SetActive(true, true);
		
		if (keitaiHomeManager.EZGUIPanel.gameObject.activeSelf)
		{
			keitaiHomeManager.EZGUIPanel.Dismiss();
		}
		
		if (keypadPROManager.EZGUIPanel.gameObject.activeSelf)
		{
			keypadPROManager.EZGUIPanel.Dismiss();
		}
		
		if (sonarUIManager.panel.gameObject.activeSelf)
		{
			sonarUIManager.panel.Dismiss();
		}
		
		if (fullscreenInterstitialManager.framePanel.gameObject.activeSelf)
		{
			fullscreenInterstitialManager.framePanel.Dismiss();
			fullscreenInterstitialManager.topBGPanel.Dismiss();
			fullscreenInterstitialManager.bottomBGPanel.Dismiss();
			fullscreenInterstitialManager.missionDescPanel.Dismiss();
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// Re-shows the HUD on every frame in which no other window is current.
		if (_currentWindow == null)
		{
			hud.ShowWindow();
		}
		
		// Not attempt to update if unable to bind player controller
		if (playerController == null)
		{
			// Binds the player controller once the player agent exists. Everything in the else
			// branch waits until this has happened.
			if (StageManager.instance != null && Stage.instance.playerAgent != null)
			{
				playerController = Stage.instance.playerAgent.controller3rdPerson;
			}
		}
		else
		{
			hud.sprintBar.Value = playerController.playerSprintPower;
			// The label is 100 divided by the drain rate, truncated. For example, a drain rate of
			// 3 gives "33".
			hud.sprintBar.Text = ((int)(100.0f / playerController.staminaDrainRate)).ToString();
			
			// After the hold window passes, the dash target receives a holding call on every frame
			// until release resets the threshold to -1.
			if (dashBtnHoldThreshold > 0)
			{
				if (Time.time >= dashBtnHoldThreshold && dashButtonTarget != null)
				{
					dashButtonTarget.OnUIButtonHolding(Stage.instance.playerAgent);
				}
			}
			
			// Switches the dash icon automatically only while the dash button belongs to the
			// player controller or to nothing. Sprinting shows Stop. Otherwise the icon returns to
			// Run once the sprint bar value is at or below 1.
			if (dashButtonTarget == playerController || dashButtonTarget == null)
			{
				if (playerController.GetIsSprinting())
				{
					ConfigureDashButton(ContextButtonIcon.Stop, playerController);
				}
				else if (hud.sprintBar.Value <= 1.0f)
				{
					ConfigureDashButton(ContextButtonIcon.Run, playerController);
				}
			}
			
			if (contextBtnHoldThreshold > 0)
			{
				if (Time.time >= contextBtnHoldThreshold)
				{
					if (contextButtonTarget != null)
					{
						contextButtonTarget.OnUIButtonHolding(Stage.instance.playerAgent);
					}
					
					if (contextButtonTarget != playerController)
					{
						hud.joystick.enabled = false;
					}
				}
			}
			
			if (Stage.instance != null)
			{
				// Before the stage starts, time runs at triple speed while `skippingEndTime` is in
				// the future, and returns to normal speed once it has passed. Only a scale of
				// exactly 1 is raised, and only a scale above 1 is lowered, so a paused scale of 0
				// is left alone.
				if (Time.time < Stage.instance.stageStartTime)
				{
					if ((Time.timeScale == 1.0f) && (Time.time < skippingEndTime))
					{
						Time.timeScale = 3.0f;
					}
					else if ((Time.timeScale > 1.0f) && (Time.time >= skippingEndTime))
					{
						Time.timeScale = 1.0f;
					}
				}
				else
				{
					// On the first frame at or after the stage start, this disables skipping and
					// hides the skip button. It also shows the operation buttons and restores
					// normal speed. The sentinel keeps this from repeating.
					if (skippingEndTime != SkipDisabledValue)
					{
						skippingEndTime = SkipDisabledValue;
						hud.skipButton.gameObject.SetActive(false);

						EnableHudOperationButtons();

						if (Time.timeScale > 1.0f)
						{
							Time.timeScale = 1.0f;
						}
					}
				}
				
				if (Stage.instance.playerAgent != null)
				{
					if (Stage.instance.playerAgent.hidingPlace != null)
					{
						hidingClock.gameObject.SetActive(true);
						hidingClock.SetupByHidingSpot(Stage.instance.playerAgent.hidingPlace);
					}
					else
					{
						hidingClock.gameObject.SetActive(false);
					}
				}
				
				if (hud.backviewButton && Stage.instance.playerCameraGroup)
				{
					// The back view follows the button's control state on every frame, so it stays
					// on only while the button is ACTIVE.
					Stage.instance.playerCameraGroup.IsBackView = hud.backviewButton.controlState == UIButton.CONTROL_STATE.ACTIVE;
				}
			}
		}
	}
	
	public void UpdateMoneyRateLabel(int rate)
	{
		hud.moneyRateLabel.Text = string.Format(Language.Get("TimerLunaRate", "InGameGUI"), rate);
	}
	
	/// <summary>
	/// The label pulses fast at 10 seconds or less remaining, pulses at 60 or less, and is idle
	/// otherwise. For example, 45 seconds remaining plays "pulse".
	/// </summary>
	public void UpdateTimerLabel(Timer timer)
	{
		float timeRemaining = timer.duration - timer.elapsedTime;

		if (timeRemaining <= 10)
		{
			hud.timerLabelAnimator.Play("pulseFast");
		}
		else if (timeRemaining <= 60)
		{
			hud.timerLabelAnimator.Play("pulse");
		}
		else
		{
			hud.timerLabelAnimator.Play("idle");
		}

		hud.timerLabel.SetColor(Color.white);
		hud.timerLabel.Text = timer.formattedTimeRemainingString;
	}
	
	public void UpdateMoneyLabel(float moneyAmount)
	{
		hud.moneyLabel.SetColor(Color.yellow);
		// Rounded to the nearest whole unit, so 12.6 shows as 13.
		hud.moneyLabel.Text = Mathf.RoundToInt(moneyAmount).ToString();
	}
	
	public void StartMissionSuccessAlert(EntityMission mission)
	{
		// When no agent or a non-player agent completes the mission, the result is only a ring and
		// a ticker line, with an empty name if there is no agent. When the player completes it,
		// the game freezes at time scale 0 and the camera controller is detached. The success clip
		// plays through `PlayRT` and the dialog opens. Its confirm callback restores the time
		// scale and then vibrates, if allowed, rings and posts the same ticker line.
		Agent byAgent = mission.GetCompletingAgent();
		
		// Let's suppose parallel missions co-exist in one stage. Un-roll parallel missions to see each individual mission
		// The mission itself should not be player's but who obtains the mission should be
		if (byAgent == null || byAgent.agentType != Agent.AgentType.Player)
		{
			AudioManager.OneShot("Ring");
			hud.keitaiButtonIcon.PlayAnim("Ring");
			hud.hudTicker.AddString(string.Format(Language.Get(mission.missionDescriptionKey, "MissionSuccess"), byAgent == null ? string.Empty : byAgent.characterName), "[#ffffff]");
		}
		else
		{
			Time.timeScale = 0.0f;
			Stage.instance.playerCameraGroup.cameraController = null;
			StartCoroutine(Stage.instance.playerAgent.animation.PlayRT(Stage.instance.playerAgent.missionSuccessClip.name));
			missionSuccessDialog.ConfigureDialog(0.0f, mission, delegate(int j)
			{
				AudioManager.OneShot("GUIButtonPress");
				Time.timeScale = 1.0f;
				
				// VibrateFX defaults to 1, so vibration is on unless the preference has been set
				// to something else.
				if (PlayerPrefs.GetInt("VibrateFX", 1) == 1)
				{
					Handheld.Vibrate();
				}
				
				AudioManager.OneShot("Ring");
				hud.keitaiButtonIcon.PlayAnim("Ring");
				hud.hudTicker.AddString(string.Format(Language.Get(mission.missionDescriptionKey, "MissionSuccess"), byAgent == null ? string.Empty : byAgent.characterName), "[#ffffff]");
			});
			missionSuccessDialog.ShowWindow();
		}
	} // end of StartMissionSuccessAlert()
	
	public void StartMissionFailureAlert(EntityMission mission)
	{
		// Plays the failure clip, vibrates if allowed, and posts the failure text to the ticker.
		// No window opens.
		StartCoroutine(Stage.instance.playerAgent.animation.PlayRT(Stage.instance.playerAgent.missionFailureClip.name));
		
		if (PlayerPrefs.GetInt("VibrateFX", 1) == 1)
		{
			Handheld.Vibrate();
		}
		
		hud.hudTicker.AddString(Language.Get(mission.missionDescriptionKey, "MissionFailure"), "[#ffffff]");
	}
	
	public void StartNewNonMissionAlert(EntityNonMission mission)
	{
		if (PlayerPrefs.GetInt("VibrateFX", 1) == 1)
		{
			Handheld.Vibrate();
		}
		
		AudioManager.OneShot("Ring");
		hud.keitaiButtonIcon.PlayAnim("Ring");
		// The camera controller is detached before the interstitial is shown.
		Stage.instance.playerCameraGroup.cameraController = null;
		
		nonMissionInterstitialManager.Configure(mission.GetMissionTitleResourceFilename());
		nonMissionInterstitialManager.ShowWindow();
	} // end of StartNewNonMissionAlert()
	
	public void StartNewMissionAlert(EntityMission mission)
	{
		// Vibrate device, if the device is not set to prohibit this
		if (PlayerPrefs.GetInt("VibrateFX", 1) == 1)
		{
			Handheld.Vibrate();
		}
		
		AudioManager.OneShot("Ring");
		hud.keitaiButtonIcon.PlayAnim("Ring");
		hud.hudTicker.AddString(Language.Get("Ticker_MissionAvailable", "InGameGUI"), "[#ffffff]");
		// The ring and ticker notice come first, then the full-screen interstitial for the
		// mission.
		ShowFullScreenInterstitial();
	}
	
	public void ShowFullScreenInterstitial()
	{
		Stage.instance.playerCameraGroup.cameraController = null;
		// Uses the active mission or, failing that, the last one. The title key is the mission
		// description key with "_Big" appended.
		EntityMission mission = Stage.instance.GetActiveOrLastMission();
		fullscreenInterstitialManager.ConfigureFullScreenInterstitial(
			Language.Get(mission.missionDescriptionKey + "_Big", "MissionStart"),
			Stage.instance.GetActiveOrLastMissionNumber(),
			mission.GetMissionTitleResourceFilename());
		fullscreenInterstitialManager.ShowWindow();
	}
	
	void OnDestroy()
	{
		// Clears the static reference so `instance` no longer returns a destroyed component.
		_sharedInstance = null;
	}
	#endregion
}
