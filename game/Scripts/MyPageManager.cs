/*
 * Drives the main hub screen: it mirrors PlayerData into labels and progress bars, runs a
 * per-frame life-recovery countdown, loads the player's character model and an event banner, and
 * routes button taps to additive scenes or full level loads. Recovery state is a target date
 * (_fullRecoveryLifeDateTime, kept in step with PlayerData.fullRecoveryLifeDateTime) that
 * SetRecoveryTimeSpan turns into seconds left, which CountDownTimer then decrements each frame
 * from Update. InitPlayerStatus runs these in order: status, span, remaining points, then
 * TimerSwitch to unpause. Additive scenes block input when opened and get callbacks that move the
 * scroll list and landing panel out of or back into view.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;

public class MyPageManager : MonoBehaviour 
{
	/// <summary>
	/// Life points one stage play costs; IncreaseRecoveryTime multiplies it by PlayerData.unitTime
	/// to extend the full-recovery date.
	/// </summary>
	public int lifeCostForPlayStage = 3;

	public UIPanel newsPanel;
	/// <summary>
	/// Static, so it stays set for later instances of this manager; StartNewsPanel opens the news
	/// panel by itself only while it is false.
	/// </summary>
	public static bool isCheckedNewsPanel;

	public NewsScrollView newsScrollView;

	public GameObject	landingPanelObject;
	public GameObject	statusGaugesOnPanel;

	public GameObject       lifeGaugeOnPanel;	
	public GameObject       lifeGaugeOnPanel_InDescription;
	
	public GameObject	anchorPoint_ScrollList;
	public GameObject	anchorPoint_LandingPanel;
	
	[System.NonSerialized]
    public Vector3 anchorPoint_OriginPos = Vector3.zero;

	// ticker panel
	public GameObject      	myPageNewsTicker;

	// scroll list panel
	public GameObject       myPageNewsScrollList;

	public GameObject[]	pages;
	public UIScrollList scrollList;
	/// <summary>
	/// Starts true so the recovery countdown is idle until TimerSwitch finds time left;
	/// CountDownTimer sets it back to true when the countdown reaches zero.
	/// </summary>
	public bool	paused = true;
	/// <summary>
	/// Checked in Start so the pages are added to the scroll list only once per instance.
	/// </summary>
	private bool	pagesAdded;

	public GameObject[] landingPanelButtons;
	public UIScrollList	landingPanelScrollList;
	private bool	landingPanelButtonsAdded = true;

	public GameObject characterAnchor;
	public GameObject characterPrefab;
	private AgentClothesInstantiater characterInstance;

	public GameObject characterDownloadOverlay;
	public GameObject characterDownloadRetry;
	public SpriteText characterDownloadLabel;

	// gift badge
	public GameObject giftBadge;
	/// <summary>
	/// Set once the character appearance is available; the world select buttons show the
	/// missing-downloads dialog while it is false.
	/// </summary>
	bool	canPlayRFM = false;

	public SpriteText teraValueLabel;
	public SpriteText lunaValueLabel;
	public SpriteText coinValueLabel;
	public SpriteText nameValueLabel;
	public SpriteText speedValueLabel;
	public SpriteText stealthValueLabel;
	public SpriteText staminaValueLabel;

	public SpriteText playerTitleLabel;

	public SpriteText giftBadgeText;

	public RunForMoneyDialogBox classPyramidDialog;
	public RunForMoneyDialogBox dialogbox;

	#region test
	
	public bool	doingLoadImageCoroutine = false;

	public string	lastImageLoaded;
	
	public bool	beingDestroyed = false;
	
	// event banner
	public Material	eventBannerDefaultMaterial;

	public string bannerImageUrl;

	public GameObject eventBanner;
	#endregion
	
	/// <summary>
	/// Assigned in Start and cleared in OnDestroy, so instance is null before Start runs and after
	/// destruction.
	/// </summary>
	private static MyPageManager _singleton;
	public static MyPageManager instance
	{
		get { return _singleton; }
	}

	/// <summary>
	/// Local copy of the date life will be full; each method that writes it also writes
	/// PlayerData.fullRecoveryLifeDateTime, except SetPlayerStatus, which reads from it.
	/// </summary>
	private DateTime _fullRecoveryLifeDateTime = new DateTime();
	private TimeSpan _fullRecoveryLifeTimeSpan = new TimeSpan();
	
    #region Label
	public SpriteText currentLevelLabel;
	public SpriteText lifeStatusLabel;
	public SpriteText tryPointLabel;
	public SpriteText lifeRecoveryDateTimeLabel;

	/// <summary>
	/// Seconds until full recovery; counted down per frame and clamped at zero by CountDownTimer.
	/// </summary>
	float timeSpanSeconds;
	
	/// <summary>
	/// Seconds until the next single life point, taken as the remainder of timeSpanSeconds modulo
	/// the unit time.
	/// </summary>
	public float remainingSecondsToRecoverOnePoint;
	#endregion

	#region Progress bar	
	public UIProgressBar lifeProgressBar;
	public UIProgressBar experienceProgressBar;

	public UIProgressBar lifeProgressBarOnPanel;
	public UIProgressBar experienceProgressBarOnPanel;

	public UIProgressBar lifeProgressBarOnPanel_BeforePlay;
	public UIProgressBar lifeProgressBarOnPanel_AfterPlay;
	#endregion

	/// <summary>
	/// Life cost of the stage being described, set by SwitchLifeProgressBarOnPanel and used to
	/// preview the life gauge after play.
	/// </summary>
	public float	stageLifeCost = 0;
	
	/// <summary>
	/// Max life is read before CheckPlayerLevelUp, and a pending level-up zeroes the recovery time
	/// before the life and timer labels are written.
	/// </summary>
	public void SetDataToLabel()
    {
		{
			int value = PlayerData.instance.trypoints;
			tryPointLabel.Text = value.ToString( "N0" );
		}
		{
			int value = PlayerData.instance.currentLevel;
			currentLevelLabel.Text = value.ToString( "N0" );
		}
		
		int currentMaxLifePoint = PlayerData.instance.maxLifePoint;

		CheckPlayerLevelUp();

		int currentLifePoint = PlayerData.instance.currentLifePoint;
		FormatLifeStatusLabel( currentLifePoint, currentMaxLifePoint );

		lifeRecoveryDateTimeLabel.Text = formattedTimeRemainingString( timeSpanSeconds );	
    }
    
    /// <summary>
    /// Writes life as current/max, e.g. 7 and 10 give "7/10".
    /// </summary>
    public void FormatLifeStatusLabel( int currentLife, int maxLife )
    {
		string str1 = currentLife.ToString();
		string str2 = maxLife.ToString();
		
		lifeStatusLabel.Text = str1 + "/" + str2;
    }

    /// <summary>
    /// The span needs the date SetPlayerStatus loads, the point count needs the span, and
    /// TimerSwitch unpauses only if that span is positive.
    /// </summary>
    public void InitPlayerStatus()
    {
    	SetPlayerStatus();
    	SetRecoveryTimeSpan();
    	SetCurrentLifePoint();
    	TimerSwitch();
    }
    
    /// <summary>
    /// Recomputes level and max life in PlayerData and loads the stored full-recovery date into the
    /// local copy.
    /// </summary>
    public void SetPlayerStatus()
    {
    	PlayerData.instance.SetCurrentLevel();
    	PlayerData.instance.SetMaxLifePoint();
    	_fullRecoveryLifeDateTime = PlayerData.fullRecoveryLifeDateTime;
    }

    public void CheckPlayerLevelUp()
    {
    	// A level-up restores full life by moving the recovery date to now, then clears the flag
    	// so this happens once per level-up.
    	if (PlayerData.instance.isPlayerLevelUp)
    	{
    		recoverLifePointToMax();
    		PlayerData.instance.isPlayerLevelUp = false;
    	}
    }
    
    public void GetCurrentDateTime()
    {
    	SyncManager.instance.GetCurrentServerTime();
    }
    
    /// <summary>
    /// Seconds of recovery one stage play adds: with the default cost of 3 and a unit time of 300 s
    /// this is 900 s.
    /// </summary>
    public int IncreaseRecoveryTime()
    {
    	int recoverTimePerTileRelease = lifeCostForPlayStage * PlayerData.unitTime;
    	
    	return recoverTimePerTileRelease;
    }
    
    public void SetFullRecoveryDateTime()
    {
    	DateTime currentDateTimeInGame = SyncManager.currentDateTimeInGame;
    	// If recovery already finished, count from now; otherwise add on to the pending date. E.g.
    	// with now 10:00 and 900 s added, a target of 10:05 becomes 10:20, while a past target
    	// becomes 10:15.
    	if (_fullRecoveryLifeDateTime < currentDateTimeInGame)
    	{
    		PlayerData.fullRecoveryLifeDateTime = currentDateTimeInGame.AddSeconds(IncreaseRecoveryTime());
    		_fullRecoveryLifeDateTime = currentDateTimeInGame.AddSeconds(IncreaseRecoveryTime());
    	}
    	else
    	{
    		PlayerData.fullRecoveryLifeDateTime = _fullRecoveryLifeDateTime.AddSeconds(IncreaseRecoveryTime());
    		_fullRecoveryLifeDateTime = _fullRecoveryLifeDateTime.AddSeconds(IncreaseRecoveryTime());
    	}
    }

	/// <summary>
	/// Turns the recovery date into seconds left, zero when the date is not in the future.
	/// </summary>
	public void SetRecoveryTimeSpan()
	{
		DateTime currentDateTimeInGame = SyncManager.currentDateTimeInGame;
		
		if (_fullRecoveryLifeDateTime > currentDateTimeInGame)
		{
			_fullRecoveryLifeTimeSpan = _fullRecoveryLifeDateTime - currentDateTimeInGame;
		}
		else
		{
			_fullRecoveryLifeTimeSpan = new TimeSpan( 0, 0, 0, 0);
		}
		
		timeSpanSeconds = (float)_fullRecoveryLifeTimeSpan.TotalSeconds;
        // E.g. with a unit time of 300 s and 750 s left, the next point arrives in 150 s.
        remainingSecondsToRecoverOnePoint = timeSpanSeconds % PlayerData.unitTime; 
	}
	
	/// <summary>
	/// Converts seconds left into points still to recover, rounding up: 750 s at 300 s per point
	/// gives Ceiling(2.5) = 3.
	/// </summary>
	public void SetCurrentLifePoint() 
	{
		CheckPlayerLevelUp();

		float totalRecoveryTime = (float)( timeSpanSeconds / PlayerData.unitTime );
		PlayerData.instance.remainingLifePointToFullRecover = ( int )Math.Ceiling ( totalRecoveryTime );
	}
	
	/// <summary>
	/// Marks life as full by setting the recovery date to now, which SetRecoveryTimeSpan turns into
	/// zero seconds left.
	/// </summary>
	public void recoverLifePointToMax()
    {
    	DateTime currentDateTimeInGame = SyncManager.currentDateTimeInGame;
    	PlayerData.fullRecoveryLifeDateTime = currentDateTimeInGame;
    	_fullRecoveryLifeDateTime = currentDateTimeInGame;
    	SetRecoveryTimeSpan();
    	PlayerData.instance.remainingLifePointToFullRecover = 0;
    }

    /// <summary>
    /// Called each frame from Update; subtracts the frame time from both counters.
    /// </summary>
    private void CountDownTimer()
    {
    	if (paused) return;
	    
	    float gap = Time.deltaTime;
        remainingSecondsToRecoverOnePoint -= gap;
		timeSpanSeconds -= gap;
		
		// When the per-point timer runs out, one fewer point remains and the timer restarts at a
		// full unit.
		if ( remainingSecondsToRecoverOnePoint <= 0 )
		{
			UpdatelifePointData();
			
			remainingSecondsToRecoverOnePoint = PlayerData.unitTime;
		}

        // Clamps at zero and pauses, so the countdown stays stopped until InitPlayerStatus runs
        // again.
        if (timeSpanSeconds <= 0)
        {
            timeSpanSeconds = 0;
            paused = true;
        }
		
		lifeRecoveryDateTimeLabel.Text = formattedTimeRemainingString( timeSpanSeconds );
    }
    
    public void UpdatelifePointData()
    {
		UpDateCurrentLifePointLabel();
    }

	/// <summary>
	/// Decrements the points-to-full count without going below zero and redraws the life label from
	/// PlayerData.
	/// </summary>
	public void UpDateCurrentLifePointLabel()
    {
		if ( PlayerData.instance.remainingLifePointToFullRecover > 0 )
		{
			PlayerData.instance.remainingLifePointToFullRecover--;
		}
		
		FormatLifeStatusLabel( PlayerData.instance.currentLifePoint, PlayerData.instance.maxLifePoint );
    }
    
	/// <summary>
	/// Only ever unpauses; returns the resulting paused state.
	/// </summary>
	public bool TimerSwitch()
	{
	    if( 0<timeSpanSeconds )
	    {
		    paused = false;
	    }
		
		return paused;
	}
	
	/// <summary>
	/// Splits seconds into hours, minutes and seconds, each padded to two digits after a fixed
	/// prefix; 3725 s gives 01:02:05. Hours are not wrapped at 24.
	/// </summary>
	public string formattedTimeRemainingString( float time )
	{
		int hours = Mathf.FloorToInt( time / 60 / 60 );
	    int minutes = Mathf.FloorToInt( ( (time) - ( hours * 60 * 60 ) ) / 60 );
	    int seconds = Mathf.FloorToInt( time - ( hours * 60 * 60 ) - ( minutes * 60 ));

		string result = "あと";
		result += ( hours < 10 ) ? "0" + hours.ToString() : hours.ToString();
		result += ":";
		result += ( minutes < 10 ) ? "0" + minutes.ToString() : minutes.ToString();
		result += ":";
		result += ( seconds < 10 ) ? "0" + seconds.ToString() : seconds.ToString();
		
		return result;
	}
	
	public void UpDateProgressBar()
	{
		UpdateLifeProgressBar();
		UpdateExperienceProgressBar();
	}
	
	/// <summary>
	/// Fills all life gauges from PlayerData's current and max life; the after-play gauge subtracts
	/// stageLifeCost, e.g. 7 of 10 life with cost 3 shows 0.7 before and 0.4 after.
	/// </summary>
	public void UpdateLifeProgressBar()
	{
	    float currentLifePoint  = (float)PlayerData.instance.currentLifePoint;
	    float maxLifepoint 		= (float)PlayerData.instance.maxLifePoint;
	    
	    float value = currentLifePoint / maxLifepoint;
	    float expectedAfterPlayValue = ( currentLifePoint - stageLifeCost ) / maxLifepoint;
	    
	    int remainingLifePointToFullRecover = PlayerData.instance.remainingLifePointToFullRecover;
	    
    	lifeProgressBar.Value = value;
    	// This gauge's text shows the points left to full recovery rather than current/max.
    	lifeProgressBar.Text = remainingLifePointToFullRecover.ToString();
    	
    	lifeProgressBarOnPanel.Value = value; 
        lifeProgressBarOnPanel.Text = currentLifePoint + "/" + maxLifepoint;

		lifeProgressBarOnPanel_BeforePlay.Value = value; 
        lifeProgressBarOnPanel_BeforePlay.Text = currentLifePoint + "/" + maxLifepoint;
        
        lifeProgressBarOnPanel_AfterPlay.Value = expectedAfterPlayValue;
	}

	/// <summary>
	/// Shows either the normal life gauge or the stage-description one and stores the cost used for
	/// the after-play preview.
	/// </summary>
	public void SwitchLifeProgressBarOnPanel( bool isInStageDescription, float lifeCost = 0)
	{
		this.stageLifeCost = lifeCost;
		
		lifeGaugeOnPanel.SetActive(!isInStageDescription);
		lifeGaugeOnPanel_InDescription.SetActive(isInStageDescription);
	}
	
	/// <summary>
	/// Fills the experience gauges with progress in the current level section and labels them with
	/// the try points still needed, e.g. 30 of 50 gives 0.6 and 20.
	/// </summary>
	public void UpdateExperienceProgressBar()
	{
	    float currentTrypointInSection  = (float)PlayerData.instance.currentTrypointInSection;
	    float requiredTrypointToLevelup = (float)PlayerData.instance.requiredTrypointToLevelup;
	    
	    float value = currentTrypointInSection / requiredTrypointToLevelup; 
	    float remaining = requiredTrypointToLevelup - currentTrypointInSection;
	    
    	experienceProgressBar.Value = value;
    	experienceProgressBar.Text = "あと" + remaining.ToString();

    	experienceProgressBarOnPanel.Value = value;
    	experienceProgressBarOnPanel.Text = "あと" + remaining.ToString();
	}
    
	public void ShowClassPyramid( object sender )
	{
	}
	
	/// <summary>
	/// Hides the retry button, shows the overlay and asks the character component to load the
	/// player's appearance with OnLoadPlayerAppearanceComplete as the callback.
	/// </summary>
	public void RetryCharacterLoad( System.Object sender )
	{
		characterDownloadRetry.gameObject.SetActive( false );
		characterDownloadOverlay.gameObject.SetActive( true );

		// A false return shows the loading text and allows play at once; true shows the
		// download-required text and leaves play locked until the callback reports success.
		if( characterInstance.LoadCurrentPlayerAppearance( OnLoadPlayerAppearanceComplete ) == false )
		{
			characterDownloadLabel.Text = Language.Get( "LoadingAsset", "ChangeClothesUI" );
			canPlayRFM = true;
		}
		else
		{
			 characterDownloadLabel.Text = Language.Get( "DownloadRequired", "ChangeClothesUI" );
		}
	}
	
	
	/// <summary>
	/// On failure keeps the overlay and retry button visible with a failure message; on success
	/// hides both and allows play.
	/// </summary>
	private void OnLoadPlayerAppearanceComplete( bool success )
	{
		characterDownloadRetry.gameObject.SetActive( !success );
		characterDownloadOverlay.gameObject.SetActive( !success );

		if( success == false )
		{
			characterDownloadLabel.Text = Language.Get( "DownloadFailed", "ChangeClothesUI" );
		}
		else
		{
			canPlayRFM = true;
		}
	}
	
	private void OnDestroy()
	{
		// Clears the static reference so instance does not point at a destroyed manager.
		_singleton = null;
	}
	
	/// <summary>
	/// Runs status and timer setup first, then the singleton, pages, character creation and
	/// appearance load, stats and labels, then login bonus, menu music and the banner download.
	/// </summary>
	private void Start() {
    	InitPlayerStatus();
        IAPVerificationQueue.Initialize();
		
		_singleton = this;
		if (!pagesAdded)
		{
			pagesAdded = true;
			StartCoroutine( AddPagesToScrollView() );
		}
		if (!landingPanelButtonsAdded)
		{
			landingPanelButtonsAdded = true;
			StartCoroutine( AddButtonsToToScrollView() );
		}

		// Create character
		GameObject character = Instantiate( characterPrefab ) as GameObject;
		// Parents the new character under the anchor and zeroes its local position and rotation so
		// it sits exactly at the anchor.
		character.transform.parent = characterAnchor.transform;
		character.transform.localPosition = Vector3.zero;
		character.transform.localRotation = Quaternion.identity;
		characterInstance = character.GetComponent<AgentClothesInstantiater>();
		
		RetryCharacterLoad( null );
		PlayerData.instance.CalculateEquipStats();
		DisplayInfo();
		UpdateGiftBadge();

		StagesDatabase.Instance.UnloadAllAssetBundles();
		
		TryStartLoginBonus();
		
		TryChangeDisplay();
		
		MusicManager.Loop("Menu", false);
		SetBannerImageUrl();
		StartCoroutine( DisplayImageFromURL(bannerImageUrl) );
	}

	/// <summary>
	/// Skipped during the tutorial; when a sync is pending, eligibility is checked in the sync
	/// callback so it reads the flags after the sync, whatever its result.
	/// </summary>
	public void TryStartLoginBonus()
	{
		if (!PlayerData.instance.doingTutorial)
		{
			if (Game.instance.needSync)
			{
				Game.instance.DoSync((isSuccess) => {
					if (SyncManager.isEligibleForLoginBonus || SyncManager.instance.isEligibleForNewLoginBonus)
					{
						StartLoginBonus();
					}
				});
			}
			else if (SyncManager.isEligibleForLoginBonus || SyncManager.instance.isEligibleForNewLoginBonus)
			{
				StartLoginBonus();
			}
		}
	}
	
	public void TryChangeDisplay()
	{
	}

	/// <summary>
	/// Each frame: refresh news while the list is near its first page, advance the recovery
	/// countdown and redraw the gauges.
	/// </summary>
	private void Update()
	{
		if ( scrollList.scrollPos < 0.2f )
		{
			NewsDataManager.DownloadNewsIfOld(60);
		}
		CountDownTimer();
		UpDateProgressBar();
	}

	/// <summary>
	/// The badge counts present boxes plus currency presents and is hidden at zero.
	/// </summary>
	public void UpdateGiftBadge()
	{
		int giftCount = PlayerData.instance.equipment.presentBoxes.Count + PlayerData.instance.currencyPresents.Count;
		if( giftCount > 0 )
		{
			giftBadge.SetActive( true );
			giftBadgeText.Text = giftCount.ToString();
		}
		else
		{
			giftBadge.SetActive( false );
		}
	}
	
	#region public method
	/// <summary>
	/// Each ScrollTo handler animates the list to one page over 0.33; the first page also refreshes
	/// news with a threshold of 5.
	/// </summary>
	public void ScrollTo0( object sender )
	{
		scrollList.ScrollToItem( 0, 0.33f );
		NewsDataManager.DownloadNewsIfOld(5);
	}
	public void ScrollTo1( object sender )
	{
		scrollList.ScrollToItem( 1, 0.33f );
	}
	public void ScrollTo2( object sender )
	{
		scrollList.ScrollToItem( 2, 0.33f );
	}
	public void ScrollTo3( object sender )
	{
		scrollList.ScrollToItem( 3, 0.33f );
	}
	public void ScrollTo4( object sender )
	{
		scrollList.ScrollToItem( 4, 0.33f );
	}
	public void UpdateCurrencyText()
	{
		DisplayInfo();
	}
	#endregion
	
	/// <summary>
	/// Writes every currency, stat and profile label from PlayerData.
	/// </summary>
	public void DisplayInfo()
	{
		{
			int value = PlayerData.instance.lunaValue;
			lunaValueLabel.Text = value.ToString( "N0" );
		}
		{
			int value = PlayerData.instance.trypointsValue;
			tryPointLabel.Text = value.ToString( "N0" );
		}
		{
			int value = PlayerData.instance.currentLevel;
			currentLevelLabel.Text = value.ToString( "N0" );
		}
		{
			int currentLife 	= PlayerData.instance.currentLifePoint;
			int playerMaxLife 	= PlayerData.instance.maxLifePoint;
			
			FormatLifeStatusLabel( currentLife, playerMaxLife );
		}
		
		lifeRecoveryDateTimeLabel.Text = formattedTimeRemainingString( timeSpanSeconds );
		
		{
			int value = PlayerData.instance.terraValue;
			teraValueLabel.Text = value.ToString( "N0" );
		}
		{
			int value = PlayerData.instance.coinValue;
			coinValueLabel.Text = value.ToString( "N0" );
		}
		{
			int value = PlayerData.instance.speed;
			// Stat labels change only for positive values, so zero or a negative value leaves the
			// previous text in place.
			if ( value > 0 )
			{
				speedValueLabel.Text = "+" + value.ToString();
			}
		}
		{
			int value = PlayerData.instance.stealth;
			if ( value > 0 )
			{
				stealthValueLabel.Text = "+" + value.ToString();
			}
		}
		{
			int value = PlayerData.instance.stamina;
			if ( value > 0 )
			{
				staminaValueLabel.Text = "+" + value.ToString();
			}
		}

		{	
			string name = PlayerData.instance.characterName; 
			// A null name is shown as an empty string.
			nameValueLabel.Text = name == null ? string.Empty : name;
		}
		{
			playerTitleLabel.Text = PlayerData.instance.currentTitle;
		}
	}
	
	/// <summary>
	/// Waits one physics step before adding the buttons to the landing list.
	/// </summary>
	private IEnumerator AddButtonsToToScrollView()
	{
		yield return new WaitForFixedUpdate();

		foreach( GameObject button in landingPanelButtons )
		{
			landingPanelScrollList.AddItem( button );
		}
		
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
	}
	
	/// <summary>
	/// Waits a physics step before adding the pages, then two more before activating the news
	/// ticker.
	/// </summary>
	private IEnumerator AddPagesToScrollView()
	{
		yield return new WaitForFixedUpdate();
		foreach(GameObject page in pages)
		{
			scrollList.AddItem(page);
		}
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		myPageNewsTicker.SetActive(true);
	}
	#region PopUp
	/// <summary>
	/// Shows the scroll list and hides the landing panel and the three casino panels.
	/// </summary>
	public void ShowScrollListPanel()
	{
		MoveScrollListPanelInScene( true );
		MoveLandingPanelInScene( false );
		
		CasinoEntranceManager.instance.MoveCasinoSelectPanelInScene( false );
		CasinoEntranceManager.instance.MoveCasinoDownloadPanelInScene( false );
		CasinoEntranceManager.instance.MoveCasinoEntrancePanelInScene( false );
	}
	
	public void ShowLandingPanel()
	{
		CasinoEntranceManager.instance.ShowLandingPanel();
	}
	
	/// <summary>
	/// Runs when an additive scene opened from the scroll list appears: re-enables the input the
	/// tap handler blocked and moves both panels out of view.
	/// </summary>
	private void OnAdditiveSceneDisplayed()
	{
		UIManager.instance.blockInput = false;
		MoveScrollListPanelInScene( false );
		MoveLandingPanelInScene( false, false );
	}

	/// <summary>
	/// On return from an additive scene, refreshes the badge and labels, brings the scroll list
	/// back and, outside the tutorial with a sync pending, syncs and may start the login bonus.
	/// </summary>
	private void OnAdditiveSceneHidden()
	{
		UpdateGiftBadge();
		ShowScrollListPanel();
		DisplayInfo();
		
		if (!PlayerData.instance.doingTutorial)
		{
			if (Game.instance.needSync)
			{
				Game.instance.DoSync((isSuccess) => {
					if (SyncManager.isEligibleForLoginBonus)
					{
						StartLoginBonus();
					}
				});
			}
		}
	}

	/// <summary>
	/// Same as OnAdditiveSceneDisplayed, but keeps the status gauges visible.
	/// </summary>
	private void OnAdditiveSceneDisplayedFromLandingPanel()
	{
		UIManager.instance.blockInput = false;
		MoveScrollListPanelInScene( false );
		MoveLandingPanelInScene( false, true );
	}

	/// <summary>
	/// Returning from a scene opened from the landing panel goes back to the landing panel.
	/// </summary>
	private void OnAdditiveSceneHiddenFromLandingPanel()
	{
		ShowLandingPanel();
	}
	
	
	
	/// <summary>
	/// Showing puts the list at anchorPoint_OriginPos and enables its slider; hiding parks it at
	/// the scroll-list anchor. The status gauges are shown whenever the list is hidden.
	/// </summary>
	public void MoveScrollListPanelInScene( bool showPanel )
	{
		scrollList.gameObject.transform.position = showPanel ? anchorPoint_OriginPos : anchorPoint_ScrollList.transform.position;
		scrollList.slider.gameObject.SetActive( showPanel );
		
		statusGaugesOnPanel.SetActive(!showPanel);
	}
	
	/// <summary>
	/// The casino manager gets the original showPanel; fromLandingPanel only forces the status
	/// gauges on.
	/// </summary>
	public void MoveLandingPanelInScene( bool showPanel, bool fromLandingPanel = false )
	{
		CasinoEntranceManager.instance.MoveLandingPanelInScene( showPanel );
		
		if (fromLandingPanel)
		{
			showPanel = true;
		}
		
		statusGaugesOnPanel.SetActive(showPanel);
	}
	#endregion

	
    /// <summary>
    /// Shows a one-button dialog about missing downloads, used while play is not yet allowed.
    /// </summary>
    private void DisplayMissingDownloadsDlg()
	{
		StartCoroutine(
			dialogbox.DoDialog(0,
				Language.Get ("MissingDownloadsDlgTitle", "MyPageUI"),
				Language.Get ("MissingDownloadsDlgMsg", "MyPageUI"),
				(string[])new string[]{Language.Get ("Ok", "CommonStrings")},
				null,
				SpriteText.Anchor_Pos.Middle_Center,
				SpriteText.Alignment_Type.Center,
				350f,
				525f));
	}
	
	#region Login Bonus
	/// <summary>
	/// Needs a LoginBonusManager in the scene; the new-player bonus takes priority when eligible
	/// and receivable, otherwise the regular bonus starts if eligible.
	/// </summary>
	public void StartLoginBonus()
	{
		if (PlayerData.instance.doingTutorial)
		{
			return;
		}

		LoginBonusManager hubLoginBonus = FindObjectOfType<LoginBonusManager>();
		if (hubLoginBonus != null)
		{
			if (SyncManager.instance.isEligibleForNewLoginBonus && SyncManager.instance.isReceivableNewLoginBonus())
			{
				hubLoginBonus.TryStartLoginBonusForNewPlayer();
			}
			else if (SyncManager.isEligibleForLoginBonus)
			{
				hubLoginBonus.TryStartLoginBonus();
			}
		}
		
	}
	
	#endregion

#region NEWS
	/// <summary>
	/// Opens the news panel only while the static flag is false; this class never sets it back to
	/// false.
	/// </summary>
	public void StartNewsPanel()
	{
		if(!isCheckedNewsPanel)
		{
			NewsDataManager.DownloadNewsIfOld(60f);
			newsPanel.BringIn();
			isCheckedNewsPanel = !isCheckedNewsPanel;
		}
		else
		{
		}
	}
#endregion
	#region button
	/// <summary>
	/// Shows a dialog until the character appearance is ready; otherwise blocks input and opens the
	/// challenge stage select as an additive scene whose callbacks return to the landing panel.
	/// </summary>
	public void ChallengeWorldSelectButtonTap( object sender )
	{
		if ( !canPlayRFM )
		{
			DisplayMissingDownloadsDlg();
			
			return;
		}
		
		UIManager.instance.blockInput = true;
		
		ChallengeWorldSelectManager.DisplayByLevelName("ChallengeStageSelect",
			OnAdditiveSceneDisplayedFromLandingPanel,
			OnAdditiveSceneHiddenFromLandingPanel);
	}
	
	/// <summary>
	/// Same gate and flow as the challenge button, opening the regular stage select.
	/// </summary>
	public void WorldSelectButtonTap( object sender )
	{
		if ( !canPlayRFM )
		{
			DisplayMissingDownloadsDlg();
			
			return;
		}
		
		UIManager.instance.blockInput = true;
		
		WorldSelectManager.DisplayByLevelName("StageSelect",
			OnAdditiveSceneDisplayedFromLandingPanel,
			OnAdditiveSceneHiddenFromLandingPanel);
	}
	
	public void PlayButtonTap()
	{
		CasinoEntranceManager.instance.ShowLandingPanel();
	}
	
	public void EventBunnerTap()
	{
		Constants.OpenURL("http://promo.example/sp/promo/promo_1.html?lang=en", "http://promo.example/sp/promo/promo_1.html?lang=ja");
	}

	public void NewsButtonTap( object sender )
	{
		NewsDataManager.DownloadNewsIfOld(60f);
		newsPanel.BringIn();
	}
	
	public void HelpButtonTap( object sender )
	{
		Constants.OpenURL("http://support.example/cms/contact/?page=faq&lang=en", "http://support.example/cms/contact/?page=faq&lang=ja");
	}
	
	/// <summary>
	/// Each of these handlers blocks input and opens an additive scene; OnAdditiveSceneDisplayed
	/// re-enables input and OnAdditiveSceneHidden restores the scroll list.
	/// </summary>
	public void PresentButtonTap( object sender )
	{
		UIManager.instance.blockInput = true;
		
		PresentBoxManager.DisplayByLevelName("PresentBox",
			OnAdditiveSceneDisplayed,
			OnAdditiveSceneHidden);
	}
	
	public void SettingsButtonTap( object sender )
	{
		UIManager.instance.blockInput = true;
		
		SettingsManager.DisplayByLevelName("Settings",
			OnAdditiveSceneDisplayed,
			OnAdditiveSceneHidden);
	}

	public void AchievementsButtonTap( object sender )
	{
		UIManager.instance.blockInput = true;
		
		AchievementsTitlesManager.DisplayByLevelName("AchievementsTitles",
			OnAdditiveSceneDisplayed,
			OnAdditiveSceneHidden);
	}
	
	public void GashaponButtonTap( object sender )
	{
		UIManager.instance.blockInput = true;
		
		GashaponManager.DisplayByLevelName("Gashapon",
			OnAdditiveSceneDisplayed,
			OnAdditiveSceneHidden);
	}
	
	public void FriendsButtonTap( object sender )
	{
		UIManager.instance.blockInput = true;
		
		FriendManager.DisplayByLevelName("Friend",
			OnAdditiveSceneDisplayed,
			OnAdditiveSceneHidden);
	}
	
	/// <summary>
	/// Shop, event and clothes handlers load a full level instead of an additive scene.
	/// </summary>
	public void ShopButtonTap( object sender )
	{
		LevelLoader.LoadLevel("Shop");
	}
	
	public void EventButtonTap( object sender )
	{
		LevelLoader.LoadLevel("LoginBonus");
	}
	
	public void ChangeClothesButtonTap( object sender )
	{
		LevelLoader.LoadLevel("ChangeClothes");
	}
	
	public void TickerTap( object sender )
	{
		Constants.OpenURL("http://promo.example/sp/promo/promo_1.html?lang=en", "http://promo.example/sp/promo/promo_1.html?lang=ja");
	}
	
	public void BackMainPanelButtonTap()
	{
		UpdateGiftBadge();
		ShowScrollListPanel();
	}
	
	#endregion
	
	#region test News
	
	public void SetBannerImageUrl()
	{
		bannerImageUrl = "http://promo.example/sp/img/banner/banner.png";
	}

	// Start load
	public IEnumerator DisplayImageFromURL( string urlToLoad )
	{
		if(doingLoadImageCoroutine)
		{
			yield break;
		}

		if(lastImageLoaded == urlToLoad)
		{
			yield break;
		}

		doingLoadImageCoroutine = true;

		using(WWW www = new WWW(urlToLoad))
		{
			while(!www.isDone)
			{
				yield return new WaitForEndOfFrame();
			}

			// Stops without touching the banner while the manager is being torn down.
			if(beingDestroyed)
			{
				yield break;
			}

			doingLoadImageCoroutine = false;

			Material newMat = null;

			if(string.IsNullOrEmpty(www.error))
			{
				try
				{
					newMat = new Material(eventBannerDefaultMaterial);
					newMat.mainTexture = www.textureNonReadable;
					
				}
				catch{}
			}
			else
			{
				Debug.LogError(www.error);
			}

			// A request error or a failure building the material hides the banner; lastImageLoaded
			// is set only on success, so a failed URL can be tried again.
			if(newMat == null)
			{
				eventBanner.gameObject.SetActive(false);
			}
			else
			{
				lastImageLoaded = urlToLoad;
				if ( eventBanner != null )
				{
					eventBanner.renderer.material = newMat;
					
					eventBanner.gameObject.SetActive(true);
				}
			}
		}
	}
	
#endregion
#region PORTED

	/// <summary>
	/// On resume re-reads the recovery date and restarts the countdown, so time spent paused is
	/// taken into account.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
	  if(pauseStatus)
	  {
	  }
	  else
	  {
	  	InitPlayerStatus();
	  }
	}
	
#endregion
}
