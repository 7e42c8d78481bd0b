/*
 * Runs challenge-mode stage selection inside an additively loaded scene, moving between a world
 * list, a stage list, a stage detail panel and a level download panel. DisplayByLevelName stores
 * the show and hide callbacks, then either redisplays the live instance or loads the scene, whose
 * Start calls Display. Stage cells call OnStageSelected, which readies the level data and ends in
 * OnDataPreparationFinished. That method offers to resume a saved run or opens the detail panel.
 * StartStage then confirms the life cost and loads the level. selectedStage is the state these
 * steps share, and BringIn must see it set before it shows the download panel.
 */
using UnityEngine;
using System;

public class ChallengeWorldSelectManager : BaseWorldSelectManager, IAdditiveSceneManager
{
	public GameObject sceneRoot;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy. A non-null value means the scene is already loaded,
	/// so DisplayByLevelName redisplays it instead of loading a second copy.
	/// </summary>
	static IAdditiveSceneManager _instance = null;

    /// <summary>
    /// Kept static because they are stored before the scene, and so this instance, exists. Each
    /// DisplayByLevelName call replaces both callbacks.
    /// </summary>
    static AdditiveSceneManagerDelegate _hidCallback;
    static AdditiveSceneManagerDelegate _displayedCallback;

    public static void DisplayByLevelName(string levelName,AdditiveSceneManagerDelegate onDisplayedCallbackObject , AdditiveSceneManagerDelegate onHidCallbackObject )
    {
        _hidCallback = onHidCallbackObject;
        _displayedCallback = onDisplayedCallbackObject;
        if (_instance != null)
        {
            _instance.Display();
        }
        else
        {
            // The new scene's Awake registers the instance and its Start calls Display, which
            // fires the displayed callback stored just above.
            Application.LoadLevelAdditive(levelName);
        }
    }
	
	// Use this for initialization
	void Awake () {
		_instance = this;
	}
	
	void Start () {
        Display();	
	}

    void OnDestroy() {
        _instance = null;
    }

    /// <summary>
    /// Reactivates the root, eases the world list back to its first item, fires the displayed
    /// callback and then resets the panels through CustomDisplay.
    /// </summary>
    public void Display() {
        sceneRoot.SetActive( true );
		worldScrollList.ScrollToItem( 0 , 0.4f );
        if (_displayedCallback != null) {
            _displayedCallback();
        }

        CustomDisplay();
    }

    /// <summary>
    /// Only deactivates the root, so the scene and _instance stay alive for the next
    /// DisplayByLevelName.
    /// </summary>
    public void Hide() {
        sceneRoot.SetActive(false);
        if (_hidCallback != null) {
            _hidCallback();
        }
    }
	
    public UIPanel worldPanel;
	public UIPanel stagePanel;
	public UIPanel stageDetailPanel;
	
	public ChallengeWorldThumbnailView[] worldThumbnailViews;
	public UIScrollList worldScrollList;
	public UIScrollList stageScrollList;
	public ChallengeStageScrollListCell stageListCellPrefab;

	[HideInInspector]
	public World worldSelected;
	
	public UIScrollList stageDetailsScrollList;
	public UIListItemContainer stageDetailsContainer;
	public SpriteText stageDetails_Title;
	public SpriteText stageDetails_Story;
	
	/// <summary>
	/// Ensures the world thumbnails are added to the scroll list only once, however often Display
	/// runs.
	/// </summary>
	bool _added = false;
	
	void CustomDisplay() {
        Game.instance.activeUnityLevelLoadedFromMenu = true;
		
		// Empties any stage cells left from an earlier visit.
		stageScrollList.ClearList(true);
		
		if(!_added) {
			_added = true;
			foreach(ChallengeWorldThumbnailView item in worldThumbnailViews) {
				worldScrollList.AddItem( item.gameObject.GetComponent<UIListItemContainer>() );
			}
			
			// Jumps straight to the first world, with zero duration, the first time the list is
			// filled.
			worldScrollList.ScrollToItem( worldThumbnailViews[0].gameObject.GetComponent<UIListItemContainer>() , 0f );
		}
		
		UpdateCurrencyText();
		
		BringIn( worldPanel );
	}

    public void UpdateCurrencyText()
    {
    }
	
	public  void WorldList_BackButtonTapped(object sender)
	{
		AudioManager.OneShot("GUICancel");
		Hide();
	}
	
	/// <summary>
	/// Each world button differs only in the World value. Each one shows the stage panel and
	/// rebuilds the list for that world.
	/// </summary>
	public void ChallengeWorld1Tapped(object sender)
	{
		worldSelected = World.ChallengePage1;
		
		BringIn( stagePanel );
		UpdateStageListDisplay( worldSelected );
	}
	public void ChallengeWorld2Tapped(object sender)
	{
		worldSelected = World.ChallengePage2;
		
		BringIn( stagePanel );
		UpdateStageListDisplay( worldSelected );
	}
	public void ChallengeWorld3Tapped(object sender)
	{
		worldSelected = World.ChallengePage3;
		
		BringIn( stagePanel );
		UpdateStageListDisplay( worldSelected );
	}
	public void ChallengeWorld4Tapped(object sender)
	{
		worldSelected = World.ChallengePage4;
		
		BringIn( stagePanel );
		UpdateStageListDisplay( worldSelected );
	}
	
	/// <summary>
	/// Scroll handlers for the four fixed world positions, each easing over 0.4 seconds.
	/// </summary>
	public void WorldList_ScrollToItem0(object sender)
	{
		worldScrollList.ScrollToItem( 0 , 0.4f );
	}
	public void WorldList_ScrollToItem1(object sender)
	{
		worldScrollList.ScrollToItem( 1 , 0.4f );
	}
	public void WorldList_ScrollToItem2(object sender)
	{
		worldScrollList.ScrollToItem( 2 , 0.4f );
	}
	public void WorldList_ScrollToItem3(object sender)
	{
		worldScrollList.ScrollToItem( 3 , 0.4f );
	}
	
	/// <summary>
	/// After the base class cancels a download, returns the player to the stage list.
	/// </summary>
	protected override void ConfirmedCancelDownload() {
		base.ConfirmedCancelDownload();
		
		BringIn( stagePanel );
	}

    public void UpdateStageListDisplay( World world) {
		
		// The list is rebuilt from the database each time, with one new cell per shown stage.
		stageScrollList.ClearList(true);
		
		foreach (StageData item in StagesDatabase.Instance.Stages) {
            if (item.world == world && item.showInStageSelect) {
                // The tutorial stage is recognized by its level name and is listed only while the
                // player is doing the tutorial.
                bool tutorial = item.unityLevelName == "Shibuya1Tutorial" ;
                    if (tutorial && PlayerData.instance.doingTutorial == false )
                        continue;

                bool unlocked = PlayerData.instance.HasPlayerUnlockedStage(item) ;
                // Locked stages stay listed, dimmed by their cell, unless the stage asks to be
                // hidden while locked.
                if( !unlocked && item.hideIfLocked ) {
                    continue;
                }
		
                GameObject cell = Instantiate( stageListCellPrefab.gameObject ) as GameObject;
				
                ChallengeStageScrollListCell cellScript = cell.GetComponent<ChallengeStageScrollListCell>();
				
                // The manager must be assigned before the cell can be tapped, because ButtonTapped
                // calls back into it.
                cellScript.stageSelectManager = this;
				
                cellScript.UpdateDisplay(item , PlayerData.instance.GetStageClearData(item) );
				
                stageScrollList.AddItem( cell.GetComponent<UIListItemContainer>() );
            }
		}
	}

    /// <summary>
    /// Runs when the player declines to resume a saved run. It shows the life bar with the stage
    /// cost and asks whether to restart. Yes opens the detail panel, where StartStage deletes the
    /// save. No hides the life bar again.
    /// </summary>
    private void RestartStageDialog(StageData stageData) {
		MyPageManager.instance.SwitchLifeProgressBarOnPanel( true , stageData.lifeCost );
		string lifeCost = String.Format(Language.Get("LifeCostTag" , "CommonStrings"), stageData.lifeCost.ToString("N0"));
        StartCoroutine( dialogBox.DoDialog(
			     0f
			    ,Language.Get("StageStartConfirmDlgTitle" , "SelectStageUI" )
                ,string.Format(Language.Get("StageReStartDlgMessage", "SelectStageUI" ),lifeCost)
                ,new string[] {
                    Language.Get("No", "CommonStrings"), 
				    Language.Get("Yes", "CommonStrings")
                }
                ,(j) => {
					// Index 1 is Yes because the button labels list No first.
					if ( j==1 ) {
						AudioManager.OneShot("GUIButtonPress");

						selectedStage = stageData;
						
						stageDetails_Story.Text = stageData.GetLocalizedStageDescription();
						stageDetails_Title.Text = stageData.GetLocalizedStageName();
						
						BringIn( stageDetailPanel );
					} else{
						AudioManager.OneShot("GUICancel");
						MyPageManager.instance.SwitchLifeProgressBarOnPanel( false , 0f );
					}
                }
                ,SpriteText.Anchor_Pos.Middle_Center 
                ,SpriteText.Alignment_Type.Center
                ,350 , 525 )
             );
    }

    #region 4
    /// <summary>
    /// Checks the cases in order. A level needing no download, or one whose asset bundle is already
    /// loaded, goes straight on. A level with no cache opens the download panel. A cached level
    /// goes through LoadCachedLevel, which either proceeds, starts unzipping, or does nothing on
    /// bad input.
    /// </summary>
    public void OnStageSelected( StageData stageData ) {

        UnityLevelData levelData = StagesDatabase.Instance.GetLevelData(stageData);

        if (levelData.levelRequiresDownload == false ) {
            OnDataPreparationFinished( stageData , false );
        } else if ( levelData.assetBundle != null ) {
            OnDataPreparationFinished( stageData , false );
        } else if( levelData.LevelCacheIsAvailable() == false ) {
            // selectedStage must be set before BringIn, which puts the stage name into the
            // download label.
            selectedStage = stageData;
            selectedStageAsWorld = false;

            BringIn( levelDownloadPanel );

            levelDownloadButton.Text = Language.Get("StartDownload" , "SelectStageUI");
        } else {
            selectedStage = stageData;
            selectedStageAsWorld = false;

            switch( LoadCachedLevel() ) {
            case LoadCachedLevelResult.badInput:
                break;
            case LoadCachedLevelResult.mustUnzip:
                BringIn( levelDownloadPanel );
                // Hidden after BringIn, because BringIn reactivates the download button.
                levelDownloadButton.gameObject.SetActive( false );
                StartCoroutine( "UnzipCachedLevel" );
                break;
            case LoadCachedLevelResult.OK:
                OnDataPreparationFinished( stageData , false );
                break;
            }
        }

    }

    /// <summary>
    /// With a save file, Yes resumes by loading the level directly, without charging life or
    /// deleting the save, and No moves to the restart dialog. Without a save file, the detail panel
    /// opens with the life bar showing the cost.
    /// </summary>
    public override void OnDataPreparationFinished( StageData stageData , bool asWorldDownload ) {

        if (stageData.DoesSaveFileExist()) {
            StartCoroutine(dialogBox.DoDialog(
                 0f
                , Language.Get("StageStartConfirmDlgTitle", "SelectStageUI")
                , Language.Get("StageResumeConfirmDlgMessage", "SelectStageUI")
                , new string[] {
                    Language.Get("No", "CommonStrings")
                    , Language.Get("Yes", "CommonStrings")
                }
                , (j) => {
                    if ( j==1) {
                        AudioManager.OneShot("GUIButtonPress");

                        Game.instance.activeUnityLevelName = stageData.unityLevelName;
                        Game.instance.activeStageName = stageData.stageObjectName;

                        Game.instance.activeUnityLevelLoadedFromMenu = true;

                        LevelLoader.LoadLevel( stageData.unityLevelName );
                    } else{
						AudioManager.OneShot("GUICancel");
                        RestartStageDialog(stageData);
					}
                    
                }
                , SpriteText.Anchor_Pos.Middle_Center
                , SpriteText.Alignment_Type.Center
                , 350, 525));
        } else {
			MyPageManager.instance.SwitchLifeProgressBarOnPanel( true , stageData.lifeCost );
            selectedStage = stageData;
   
            stageDetails_Story.Text = stageData.GetLocalizedStageDescription();
            stageDetails_Title.Text = stageData.GetLocalizedStageName();

            BringIn( stageDetailPanel );
        }
    }
    #endregion


	/// <summary>
	/// First rejects any stage whose cost exceeds maximum life, since recovery cannot cover it. For
	/// example, with max 5, current 2 and cost 3, the check passes, and confirming then leads to
	/// the terra recovery popup because 3 is more than 2.
	/// </summary>
	public void StartStage(object sender )
	{
        if (PlayerData.instance.maxLifePoint < selectedStage.lifeCost) {
            OpenNotEnoughLifePopup();
            return;
        }

		string lifeCost = String.Format(Language.Get("LifeCostTag" , "CommonStrings"), selectedStage.lifeCost.ToString("N0"));
        StartCoroutine(dialogBox.DoDialog(
			0f
			,Language.Get("StageStartConfirmDlgTitle" , "SelectStageUI")
            ,string.Format(Language.Get("StageStartConfirmDlgMessage", "SelectStageUI" ),lifeCost)
            ,new string[] {
                Language.Get("No", "CommonStrings")
			    ,Language.Get("Yes", "CommonStrings")
            }
            ,(j) => {
                if (j == 1) {
                    
                    if (selectedStage.lifeCost > 0 && selectedStage.lifeCost > PlayerData.instance.currentLifePoint) {
                        AudioManager.OneShot("GUIButtonPress");
                        OpenRecoveryLifeByTerraPopUp();
                    } else {
                        AudioManager.OneShot("GUIPay");

                        // Deleting the save makes a confirmed start a fresh run, so the stage is
                        // no longer offered for resume.
                        selectedStage.DeleteSaveFile();

                        MyPageManager.instance.lifeCostForPlayStage = selectedStage.lifeCost;
                        MyPageManager.instance.SetFullRecoveryDateTime();
                        Game.instance.activeUnityLevelName = selectedStage.unityLevelName;
                        Game.instance.activeStageName = selectedStage.stageObjectName;

                        Game.instance.activeUnityLevelLoadedFromMenu = true;

                        LevelLoader.LoadLevel(selectedStage.unityLevelName);
                    }
				} else {
					AudioManager.OneShot("GUICancel");
				}
             }
            ,SpriteText.Anchor_Pos.Middle_Center
            ,SpriteText.Alignment_Type.Center
            ,350 , 525)
         );
	}

    /// <summary>
    /// On Yes, recovers life only when the player holds some terra. Otherwise it shows the
    /// not-enough-terra notice.
    /// </summary>
    private void OpenRecoveryLifeByTerraPopUp() {
        StartCoroutine(dialogBox.DoDialog(
                 0f
                , Language.Get("StageStartNoLifeTerraRecoveryDgTitle", "SelectStageUI")
                , Language.Get("StageStartNoLifeTerraRecoveryDlgMessage", "SelectStageUI")
                , new string[] {
                    Language.Get("No", "CommonStrings")
                    , Language.Get("Yes", "CommonStrings")
                }
                , (j) => {
                    if (j==1){
                        if (PlayerData.instance.terra > 0) {
                           RecoveryLifeByTerra();
                        } else {
                            OpenNotEnoughTerraPopUp();
                        }
                    } else {
						AudioManager.OneShot("GUICancel");
					}
                }
                , SpriteText.Anchor_Pos.Middle_Center
                , SpriteText.Alignment_Type.Center
                , 350, 525)
         );
    }

    private void OpenNotEnoughTerraPopUp()
    {
        StartCoroutine(dialogBox.DoDialog(
                 0f
                , Language.Get("StageStartNoTerraDlgTitle", "SelectStageUI")
                , Language.Get("StageStartNoTerraDlgMessage", "SelectStageUI")
                , new string[] {
                    Language.Get("Ok", "CommonStrings")
                }
                , (j) => {
                    AudioManager.OneShot("GUICancel");
                }
                , SpriteText.Anchor_Pos.Middle_Center
                , SpriteText.Alignment_Type.Center
                , 350, 525)
         );
    }

    private void OpenNotEnoughLunaPopUp()
    {
    }

    private void OpenNotEnoughLifePopup()
    {
        StartCoroutine(dialogBox.DoDialog(
                 0f
                , Language.Get("StageStartNoLifeDgTitle", "SelectStageUI")
                , Language.Get("StageStartNoLifeDlgMessage", "SelectStageUI")
                , new string[] {
                    Language.Get("Ok", "CommonStrings")
                }
                , (j) => {
                    AudioManager.OneShot("GUICancel");
                }
                , SpriteText.Anchor_Pos.Middle_Center
                , SpriteText.Alignment_Type.Center
                , 350, 525)
         );
    }

    /// <summary>
    /// Calls DecreaseTerra with -1, the same sign convention LunaTerraExchanger uses for its terra
    /// cost. It then refills life to maximum and refreshes the MyPage status and display.
    /// </summary>
    public void RecoveryLifeByTerra()
    {
        PlayerData.instance.DecreaseTerra(-1);
        MyPageManager.instance.recoverLifePointToMax();
        MyPageManager.instance.InitPlayerStatus();
        MyPageManager.instance.DisplayInfo();
    }

	public void BackToWorldList( object sender ) 
	{
		// Both back handlers unload all asset bundles and hide the life bar before switching
		// panels.
		StagesDatabase.Instance.UnloadAllAssetBundles();
		BringIn( worldPanel );
		MyPageManager.instance.SwitchLifeProgressBarOnPanel( false , 0f );
	}
	
	public void BackToStageList( object sender ) 
	{
		StagesDatabase.Instance.UnloadAllAssetBundles();
		BringIn( stagePanel );
		MyPageManager.instance.SwitchLifeProgressBarOnPanel( false , 0f );
	}
	
	/// <summary>
	/// Shows the given panel and dismisses the other three. Any panel other than the world, stage
	/// or download panel is treated as the detail panel.
	/// </summary>
	void BringIn( UIPanel panel ) {
		if(panel == worldPanel)
		{
			worldPanel.BringIn();
			stagePanel.Dismiss();
			stageDetailPanel.Dismiss();
			levelDownloadPanel.Dismiss();
			
		} else if( panel == stagePanel )
		{
			worldPanel.Dismiss();
			stagePanel.BringIn();
			stageDetailPanel.Dismiss();
			levelDownloadPanel.Dismiss();
			
		} else if( panel == levelDownloadPanel ){
			
			worldPanel.Dismiss();
			stagePanel.Dismiss();
			stageDetailPanel.Dismiss();
			levelDownloadPanel.BringIn();
			
			// Each time the download panel opens, it resets the progress to zero, shows the button
			// again and names selectedStage in the label.
			levelDownloadProgressBar.Value = 0;
			
			levelDownloadButton.gameObject.SetActive( true );
			levelDownloadLabel.Text = String.Format( Language.Get("DownloadLevelDataLabel" , "SelectStageUI" ) , selectedStage.GetLocalizedStageName() ); 
			
			OnDisplayDownloadWorldPanel();
			
		} else {
			// Recomputes the detail container's bounds and scrolls to the top, so newly set title
			// and story text lay out correctly.
			stageDetailsContainer.FindOuterEdges();
			stageDetailsScrollList.RepositionItems();
			stageDetailsScrollList.ScrollListTo( 0 );
			
			worldPanel.Dismiss();
			stagePanel.Dismiss();
			stageDetailPanel.BringIn();
			levelDownloadPanel.Dismiss();
		}
	} 
}
