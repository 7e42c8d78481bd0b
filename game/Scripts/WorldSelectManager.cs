/*
 * Drives a world-select menu with three panels: a world list, a stage list for the chosen world,
 * and a stage detail panel, plus the level-download panel inherited from the base manager. A
 * static instance lets DisplayByLevelName either reactivate the scene already loaded or load it
 * additively, after which Start shows it. Tapping a world rebuilds the stage list and runs the
 * download-or-unzip check on the first listed stage. Selecting a stage runs the same check, then
 * offers to resume a save or shows the details. StartStage confirms the life cost, possibly offers
 * terra recovery, and loads the level. BringIn keeps one panel brought in and dismisses the
 * others.
 */
using System;
using UnityEngine;

public class WorldSelectManager : BaseWorldSelectManager,IAdditiveSceneManager
{
	public GameObject sceneRoot;
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so DisplayByLevelName can tell whether this scene is
	/// currently loaded.
	/// </summary>
	static IAdditiveSceneManager _instance;
	
	/// <summary>
	/// Both callbacks are static so DisplayByLevelName can store them before any instance exists;
	/// Hide and Display invoke them.
	/// </summary>
	static AdditiveSceneManagerDelegate _hidCallback;
	
	static AdditiveSceneManagerDelegate _displayedCallback;
	
	public UIPanel worldPanel;
	
	public UIPanel stagePanel;
	
	public UIPanel stageDetailPanel;
	
	public WorldThumbnailView[] worldThumbnailViews;

	public UIScrollList worldScrollList;
	[System.NonSerialized]
	public bool _unlockedWorldByTicket = false;
	
	public UIScrollList stageScrollList;
	
	public StageScrollListCell stageListCellPrefab;

	public UIScrollList stageDetailsScrollList;

	public UIListItemContainer stageDetailsContainer;

	public SpriteText stageDetails_Title;
	public SpriteText stageDetails_Story;
	
	[HideInInspector]
	public World worldSelected;
	
	/// <summary>
	/// Makes CustomDisplay add the world thumbnails to the scroll list only on the first display;
	/// later displays reuse the items already added.
	/// </summary>
	bool _added = false;
	
	/// <summary>
	/// When the scene is loaded, Display runs at once. Otherwise the level loads additively, and
	/// the new object's Awake and Start register it and call Display. Each call replaces both
	/// callbacks, so only the most recent pair fires.
	/// </summary>
	public static void DisplayByLevelName(string levelName, AdditiveSceneManagerDelegate onDisplayedCallbackObject, AdditiveSceneManagerDelegate onHidCallbackObject)
	{
		_hidCallback = onHidCallbackObject;
		_displayedCallback = onDisplayedCallbackObject;
		
		if (_instance != null)
			_instance.Display();
		else
			Application.LoadLevelAdditive(levelName);
	}
	
	void Awake()
	{
		_instance = this;
	}
	
	void Start()
	{
		Display();
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	public void Display()
	{
		// Turn on this scene
		sceneRoot.SetActive(true);
		
		// Scrolls back to the first world over 0.4 seconds. The displayed callback fires before
		// CustomDisplay rebuilds the panels.
		worldScrollList.ScrollToItem(0, 0.4f );
		
		if (_displayedCallback != null)
			_displayedCallback();

		CustomDisplay();
	}

	/// <summary>
	/// This field and panelSize are recorded from the most recent unlocked cell in
	/// UpdateStageListDisplay and feed calculatePanelPosition.
	/// </summary>
	public float firstPanelVirticalPosition;
	public float panelSize;
	/// <summary>
	/// Subtracted from panelSize, so ticket-locked cells are spaced one unit closer than a full
	/// panel height.
	/// </summary>
	float adjustPoint = 1;
	
	public void Hide()
	{
		// Turn off this scene
		sceneRoot.SetActive(false);
		
		if (_hidCallback != null)
			_hidCallback();
	}
	
	void CustomDisplay()
	{
		Game.instance.activeUnityLevelLoadedFromMenu = true;
		
		// Drops any stage cells left from an earlier visit; the list is rebuilt only when a world
		// is tapped.
		stageScrollList.ClearList(true);
		if( !_added )
		{
			_added = true;

			foreach( WorldThumbnailView view in worldThumbnailViews )
			{
				worldScrollList.AddItem(view.gameObject.GetComponent<UIListItemContainer>());
			}
			
			// Jumps with no animation to the first thumbnail. This needs worldThumbnailViews to
			// have at least one element.
			worldScrollList.ScrollToItem( worldThumbnailViews[0].gameObject.GetComponent<UIListItemContainer>(), 0f);
		}
		
		UpdateCurrencyText();
		BringIn(worldPanel);
	}
	
	public void UpdateCurrencyText()
	{
	}
	
	public void WorldList_BackButtonTapped(object sender)
	{
		AudioManager.OneShot("GUICancel");
		Hide();
	}
	
	#region Worlds Stuff

	/// <summary>
	/// Each world handler follows the same path. It rebuilds the stage list and passes the first
	/// listed stage to the preparation check as a world download. The stage panel appears right
	/// away only when nothing needs downloading or unzipping. Otherwise the download panel is
	/// shown, and OnDataPreparationFinished brings in the stage panel later.
	/// </summary>
	public void ArabiaWorldTapped(object sender)
	{
		// Map into list of Worlds
		worldSelected = World.ArabianVillage;
		StageData firstThumbsetStageData = UpdateStageListDisplay(worldSelected);
		if (DoDownloadOrUnzipFlowIfNeeded(firstThumbsetStageData, true) == false)
		    BringIn(stagePanel);
		
	}
	
	public void ShibuyaWorldTapped(object sender)
	{
		// Map into list of Worlds
		worldSelected = World.Shibuya;
		StageData firstThumbsetStageData = UpdateStageListDisplay(worldSelected);
		if (DoDownloadOrUnzipFlowIfNeeded(firstThumbsetStageData, true) == false)
		    BringIn(stagePanel);		
	}

	public void AmusementParkWorldTapped(object sender)
	{
		worldSelected = World.AmusementPark;
		StageData firstThumbsetStageData = UpdateStageListDisplay(worldSelected);
		if (DoDownloadOrUnzipFlowIfNeeded(firstThumbsetStageData, true) == false)
		    BringIn(stagePanel);		
	}
	
	public void EdoVillageWorldTapped(object sender)
	{
		// Map into list of Worlds
		worldSelected = World.EdoVillage;
		StageData firstThumbsetStageData = UpdateStageListDisplay(worldSelected);
		if (DoDownloadOrUnzipFlowIfNeeded(firstThumbsetStageData, true) == false)
		    BringIn(stagePanel);		
	}
	
	public void IkebukuroWorldTapped(object sender)
	{
		// Map into list of Worlds
		worldSelected = World.Ikebukuro;
		StageData firstThumbsetStageData = UpdateStageListDisplay(worldSelected);
		if (DoDownloadOrUnzipFlowIfNeeded(firstThumbsetStageData, true) == false)
		    BringIn(stagePanel);		
	}
	
	/// <summary>
	/// These four handlers scroll the world list to a fixed index over 0.4 seconds.
	/// </summary>
	public void WorldList_ScrollToItem0(object sender)
	{
		worldScrollList.ScrollToItem(0, 0.4f);
	}
	
	public void WorldList_ScrollToItem1(object sender)
	{
		worldScrollList.ScrollToItem(1, 0.4f);
	}

	public void WorldList_ScrollToItem2(object sender)
	{
		worldScrollList.ScrollToItem(2, 0.4f);
	}
	
	public void WorldList_ScrollToItem3(object sender)
	{
		worldScrollList.ScrollToItem(3, 0.4f);
	}
	
	#endregion
	
	protected override void ConfirmedCancelDownload()
	{
		// After the base cancel, the user returns to the panel the download started from: the
		// world list for a world tap, or the stage list for a stage tap.
		base.ConfirmedCancelDownload();
		
		if (selectedStageAsWorld == true)
			BringIn(worldPanel);
		else
			BringIn(stagePanel);
	}
	
	/// <summary>
	/// Returns the first stage that gets a cell, or null when none do; the preparation check treats
	/// null as nothing to prepare.
	/// </summary>
	public StageData UpdateStageListDisplay(World world)
	{
		// NOTE: Completely deletes list before updating
		if(PlayerData.instance.doneTutorial && PlayerPrefs.GetInt("SeenTutorialPanel6StageCosts", 0) == 0)
		{
			// The flag is set before the dialog starts, so the stage-cost tutorial is shown only
			// once after the tutorial is done.
			PlayerPrefs.SetInt("SeenTutorialPanel6StageCosts", 1);
			StartCoroutine(dialogBox.DoDialog(0.0f,
			                                  Language.Get("Tutorial", "CommonStrings"),
			                              	  Language.Get("Tutorial6", "InGameGUI"),
			                              	  new string[] { Language.Get("Ok", "CommonStrings") },
			                              	  null,
			                              	  SpriteText.Anchor_Pos.Middle_Left,
			                              	  SpriteText.Alignment_Type.Center,
			                              	  350,
			                              	  525));
		}

		StageData firstStageData = null;
		
		stageScrollList.ClearList(true);
		
		int i = 0;
		
		foreach( StageData stageData in StagesDatabase.Instance.Stages )
		{
			if (stageData.world == world && stageData.showInStageSelect)
			{
				_unlockedWorldByTicket = PlayerData.instance.HasPlayerUnlockedWorld(stageData);
				
				
				bool isTutorial = stageData.unityLevelName == "Shibuya1Tutorial";
				
				// if player already reached at end of practice stages.
				if( isTutorial && PlayerData.instance.doneTutorial)
					continue;
				
				bool unlockedStage;
				// A stage counts as unlocked only when both its world and the stage itself are
				// unlocked.
				if (_unlockedWorldByTicket && PlayerData.instance.HasPlayerUnlockedStage(stageData))
				{
					unlockedStage = true;
				}
				else
				{
					unlockedStage = false;
				}
				
				// A locked stage marked hideIfLocked gets no cell and can never become
				// firstStageData.
				if (unlockedStage == false && stageData.hideIfLocked)
					continue;
				
				if (firstStageData == null)
					firstStageData = stageData;
								
				GameObject tempObject = Instantiate(stageListCellPrefab.gameObject) as GameObject;
				StageScrollListCell tScroll = tempObject.GetComponent<StageScrollListCell>();
				
				tScroll.stageSelectManager = this;
				
				tScroll.UpdateDisplay(stageData, PlayerData.instance.GetStageClearData(stageData), unlockedStage);
				
					
				stageScrollList.AddItem( tempObject.GetComponent<UIListItemContainer>() );
				
				
				// Ticket-locked cells are moved below the last unlocked cell. The counter is
				// incremented first, so the first locked cell lands at calculatePanelPosition(1).
				// The base position and size come from the most recent unlocked cell, which may be
				// one from an earlier call or the field defaults.
				if(stageData.needWorldUnlockTicket && !_unlockedWorldByTicket)
				{
					tScroll.TryDisplayWorldlockPanel(i);
					i++;
					float newPosition = calculatePanelPosition(i);
					// This is set after AddItem, so it overrides wherever the list placed the
					// cell.
					tempObject.transform.localPosition = new Vector3(0, newPosition, 0);
					
				}
				else
				{
					firstPanelVirticalPosition = tempObject.transform.localPosition.y;
					panelSize = tScroll.ticketLockPanelObject.GetComponent<BTSprite>().height;
					
				}
			
			}

			
		}
		

		
		return firstStageData;
	}
	
	/// <summary>
	/// With firstPanelVirticalPosition 0 and panelSize 101, multipleNumber 1 gives -100 and 2 gives
	/// -200.
	/// </summary>
	public float calculatePanelPosition(int multipleNumber)
	{
		return firstPanelVirticalPosition - (panelSize -adjustPoint)* multipleNumber;
	}
	
	/// <summary>
	/// Reached when the player declines to resume a save. The buttons are No and Yes, so index 1
	/// means Yes, which shows the detail panel as a fresh start does. No hides the life bar again.
	/// </summary>
	void RestartStageDialog(StageData stageData)
	{
		MyPageManager.instance.SwitchLifeProgressBarOnPanel(true,stageData.lifeCost);
		// "N0" formats with group separators and no decimals; for example, 1500 becomes "1,500" in
		// an English culture.
		string tLifeCostText = string.Format(Language.Get("LifeCostTag", "CommonStrings"), stageData.lifeCost.ToString("N0"));
		StartCoroutine(dialogBox.DoDialog(0.0f,
		                                  Language.Get("StageStartConfirmDlgTitle", "SelectStageUI"),
		             					  String.Format(Language.Get("StageReStartDlgMessage", "SelectStageUI"), tLifeCostText),
		             					 new string[] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") },
		             					  delegate(int i) { if(i==1 ) 
														{ AudioManager.OneShot("GUIButtonPress");
														
														selectedStage = stageData;
														stageDetails_Story.Text = stageData.GetLocalizedStageDescription();
														stageDetails_Title.Text = stageData.GetLocalizedStageName();
														
														
														BringIn(stageDetailPanel); } 
														else { AudioManager.OneShot("GUICancel");

															MyPageManager.instance.SwitchLifeProgressBarOnPanel(false,0f);
														} },
		            					 SpriteText.Anchor_Pos.Middle_Left,
		            					 SpriteText.Alignment_Type.Center,
		            					 350,
		            					 525));
	}
	
	/// <summary>
	/// Returns true when it has taken over the UI, and false when the caller should carry on. It
	/// checks in this order: null stage, no download needed, asset bundle already present, no cache
	/// (which shows the download prompt), then a cached load that may need unzipping. Any load
	/// result other than OK or mustUnzip also returns true.
	/// </summary>
	bool DoDownloadOrUnzipFlowIfNeeded(StageData stageData, bool asWorldDownload)
	{
		if (stageData == null)
			return false; // no stage shown for this world, nothing to prepare
		
		UnityLevelData unityLevelData = StagesDatabase.Instance.GetLevelData(stageData);
		
		if (unityLevelData.levelRequiresDownload == false)
			return false;
		
		if (unityLevelData.assetBundle != null)
			return false; // already available
		if (unityLevelData.LevelCacheIsAvailable() == false)
		{
			// User must download it, present UI
			selectedStage = stageData;
			selectedStageAsWorld = asWorldDownload;
			
			BringIn(levelDownloadPanel);
			levelDownloadButton.Text = Language.Get("StartDownload", "SelectStageUI");

			return true;
		}
		
		// Already have cache, stage or world, we'll load it, but first we need to potentially unzip
		selectedStage = stageData;
		selectedStageAsWorld = asWorldDownload;
		
		LoadCachedLevelResult res = LoadCachedLevel();
		
		if (res == LoadCachedLevelResult.mustUnzip)
		{
			BringIn(levelDownloadPanel);
			
			// Runs after BringIn, which reactivates the button, so the button stays hidden while
			// unzipping.
			levelDownloadButton.gameObject.SetActive(false);
			
			StartCoroutine("UnzipCachedLevel");
		}
		else if (res == LoadCachedLevelResult.OK)
		{
			return false; // all good
		}

		return true;
	}

	/// <summary>
	/// StageScrollListCell calls this after UpdateStageListDisplay sets it up with this manager. It
	/// prepares data as a stage, not a world.
	/// </summary>
	public void OnStageSelected( StageData stageData )
	{
		if (DoDownloadOrUnzipFlowIfNeeded(stageData, false) == false)
			OnDataPreparationFinished(stageData, false);
	}
	
	public override void OnDataPreparationFinished(StageData stageData, bool asWorldDownload)
	{
		if (asWorldDownload == true)
		{
			BringIn(stagePanel);
			return; // world downloads don't show the stage details
		}
		
		// When a save exists, Yes resumes by loading the level directly, with no life-cost
		// confirmation. No leads to RestartStageDialog.
		if (stageData.DoesSaveFileExist())
		{
			StartCoroutine(dialogBox.DoDialog(0.0f,
		                                      Language.Get("StageStartConfirmDlgTitle", "SelectStageUI"),
		             					      Language.Get("StageResumeConfirmDlgMessage", "SelectStageUI"),
		             					      new string[] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") },
		             					      delegate(int i) { if(i==1 ) 
														{ AudioManager.OneShot("GUIButtonPress");
		              									Game.instance.activeUnityLevelName = stageData.unityLevelName;
														Game.instance.activeStageName = stageData.stageObjectName;
														Game.instance.activeUnityLevelLoadedFromMenu = true;
														
														LevelLoader.LoadLevel(stageData.unityLevelName); 
														
														} 
													else { AudioManager.OneShot("GUICancel");
															RestartStageDialog(stageData);
														}
													},
		            					  SpriteText.Anchor_Pos.Middle_Left,
		            					 SpriteText.Alignment_Type.Center,
		            					 350,
		            					 525));	
		}
		else
		{
			// Shows the stage's life cost on the life bar before the details appear.
			MyPageManager.instance.SwitchLifeProgressBarOnPanel(true,stageData.lifeCost);
			selectedStage = stageData;
			stageDetails_Story.Text = stageData.GetLocalizedStageDescription();
			stageDetails_Title.Text = stageData.GetLocalizedStageName();
			
			
			BringIn(stageDetailPanel);
		}
	}
	
	/// <summary>
	/// The first gate refuses any stage whose cost exceeds the player's maximum life. On Yes, a
	/// positive cost above current life opens terra recovery instead of starting. Otherwise the
	/// save is deleted, the cost and recovery time are recorded, and the level loads. A zero cost
	/// always starts.
	/// </summary>
	public void StartStage(object sender)
	{
		// check Life or not

		if(PlayerData.instance.maxLifePoint < selectedStage.lifeCost)
		{
			OpenNotEnoughLifePopup();
			return;
		}

		string tLifeCostText = string.Format(Language.Get("LifeCostTag", "CommonStrings"), selectedStage.lifeCost.ToString("N0"));
		StartCoroutine(dialogBox.DoDialog(0.0f,
		                                  Language.Get("StageStartConfirmDlgTitle", "SelectStageUI"),
		             					  String.Format(Language.Get("StageStartConfirmDlgMessage", "SelectStageUI"), tLifeCostText),
		             					 new string[] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") },
		             					  delegate(int i) { if(i==1 ) {

				// all life recover using terra
				if(selectedStage.lifeCost > 0 && selectedStage.lifeCost > PlayerData.instance.currentLifePoint)
				{
				AudioManager.OneShot("GUIButtonPress");
					OpenRecoveryLifeByTerraPopUp();
				}
				else
				{
				AudioManager.OneShot("GUIPay");
					selectedStage.DeleteSaveFile(); // so the game doesn't ask if we want to resume next time
					// The cost is stored on MyPageManager rather than deducted here.
					MyPageManager.instance.lifeCostForPlayStage = selectedStage.lifeCost;
					MyPageManager.instance.SetFullRecoveryDateTime();

		              		Game.instance.activeUnityLevelName = selectedStage.unityLevelName;
		              		Game.instance.activeStageName = selectedStage.stageObjectName;
					Game.instance.activeUnityLevelLoadedFromMenu = true;
					LevelLoader.LoadLevel(selectedStage.unityLevelName);
					// Called after LoadLevel starts the load.
					LevelLoader.SetMarkIfFadeOutFinished(true);
				}

														} 
		else { AudioManager.OneShot("GUICancel");}},
		            					 SpriteText.Anchor_Pos.Middle_Left,
		            					 SpriteText.Alignment_Type.Center,
		            					 350,
		            					 525));
	}

	/// <summary>
	/// Yes recovers life only when the player has some terra; otherwise it explains that there
	/// isn't enough. The stage does not start, so the player must confirm StartStage again.
	/// </summary>
	void OpenRecoveryLifeByTerraPopUp()
	{
		StartCoroutine(dialogBox.DoDialog(0.0f,
					  Language.Get("StageStartNoLifeTerraRecoveryDgTitle", "SelectStageUI"),
		             Language.Get("StageStartNoLifeTerraRecoveryDlgMessage", "SelectStageUI"),
		             new string[] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") },
		             delegate(int i) { if(i==1 ) {

										if(PlayerData.instance.terra > 0)
											RecoveryLifeByTerra(); 
										else
											OpenNotEnoughTerraPopUp();


										} 
					else { AudioManager.OneShot("GUICancel"); }},
		             SpriteText.Anchor_Pos.Middle_Left,
		             SpriteText.Alignment_Type.Center,
		             350,
		             525));

	}

	void OpenNotEnoughTerraPopUp()
	{
		StartCoroutine(dialogBox.DoDialog(0.0f,
					Language.Get("StageStartNoTerraDlgTitle", "SelectStageUI"),
		             				Language.Get("StageStartNoTerraDlgMessage", "SelectStageUI"),
		             				new string[] { Language.Get("Ok", "CommonStrings") },
		             				delegate(int i) { AudioManager.OneShot("GUICancel"); },
		             				SpriteText.Anchor_Pos.Middle_Left,
		             				SpriteText.Alignment_Type.Center,
		             				350,
		             				525));
	}

	void OpenNotEnoughLunaPopUp()
	{
	}

	void OpenNotEnoughLifePopup()
	{
		StartCoroutine(dialogBox.DoDialog(0.0f,
		                                  Language.Get("StageStartNoLifeDgTitle", "SelectStageUI"),
		                                  Language.Get("StageStartNoLifeDlgMessage", "SelectStageUI"),
		                                  new string[] { Language.Get("Ok", "CommonStrings") },
		                                  delegate(int i) { AudioManager.OneShot("GUICancel"); },
		                                  SpriteText.Anchor_Pos.Middle_Left,
		                                  SpriteText.Alignment_Type.Center,
		                                  350,
		                                  525));
	}
// Recover life after consume terra using PlayStage
	public void RecoveryLifeByTerra()
	{
		// After life is restored to the maximum, the status is re-read and redisplayed, so the
		// life and terra shown are current.
		PlayerData.instance.DecreaseTerra(-1);
		MyPageManager.instance.recoverLifePointToMax();
        MyPageManager.instance.InitPlayerStatus();
		MyPageManager.instance.DisplayInfo();
	}
	

	
	public void BackToWorldList(object sender)
	{
		// Both back handlers unload every asset bundle and hide the life bar shown for the stage
		// details.
		StagesDatabase.Instance.UnloadAllAssetBundles();
		
		BringIn(worldPanel);
		MyPageManager.instance.SwitchLifeProgressBarOnPanel(false,0f);
	}
	
	public void BackToStageList(object sender)
	{
		StagesDatabase.Instance.UnloadAllAssetBundles();
		
		BringIn(stagePanel);
		MyPageManager.instance.SwitchLifeProgressBarOnPanel(false,0f);
	}
	
	/// <summary>
	/// Any panel other than world, stage or download falls to the last branch and is treated as the
	/// detail panel.
	/// </summary>
	void BringIn( UIPanel panel )
	{
		if (panel == worldPanel)
		{
			worldPanel.BringIn();
			
			stagePanel.Dismiss();
			
			stageDetailPanel.Dismiss();
			
			levelDownloadPanel.Dismiss();
		}
		else if (panel == stagePanel)
		{
			worldPanel.Dismiss();
			
			stagePanel.BringIn();
			
			stageDetailPanel.Dismiss();
			
			levelDownloadPanel.Dismiss();
		}
		else if (panel == levelDownloadPanel)
		{
			worldPanel.Dismiss();
			
			stagePanel.Dismiss();
			
			stageDetailPanel.Dismiss();
			
			levelDownloadPanel.BringIn();
			// Resets the progress bar and re-enables the download button each time the panel
			// opens; the unzip path hides the button again afterwards.
			levelDownloadProgressBar.Value = 0;
			
			levelDownloadButton.gameObject.SetActive(true);
			
			// Shows the world name for world downloads and the stage name otherwise, so
			// selectedStage must already be set.
			levelDownloadLabel.Text = String.Format(Language.Get("DownloadLevelDataLabel", "SelectStageUI"), (selectedStageAsWorld) ? selectedStage.GetLocalizedWorldName() : selectedStage.GetLocalizedStageName());

			OnDisplayDownloadWorldPanel();	
		}
		else
		{
			// The details container is re-measured and the list scrolled to the top, because the
			// title and story text were just replaced.
			stageDetailsContainer.FindOuterEdges();
			stageDetailsScrollList.RepositionItems();
			stageDetailsScrollList.ScrollListTo(0);

			// stageDetails
			worldPanel.Dismiss();
			
			stagePanel.Dismiss();

			stageDetailPanel.BringIn();
			
			levelDownloadPanel.Dismiss();
		}
	}
	
}
