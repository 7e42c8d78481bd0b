/*
 * Shows one stage in a scrolling list, with its cost, time, reward, difficulty, rank and lock
 * state, and reacts when the player taps it. UpdateDisplay must run before a tap does anything,
 * because it stores the stage and the unlock flag that ButtonTapped reads. An unlocked tap passes
 * the stage to the select manager. Locked taps open dialogs through the shared dialog box, and the
 * ticket path ends in TryUnlockWorldByTicket, which asks the manager to redraw the list once the
 * unlock succeeds. The world-lock panel methods switch two panel objects and a padlock sprite
 * without reading any stage data.
 */
using UnityEngine;
using System;

public class StageScrollListCell : MonoBehaviour
{	
	public SpriteText		costLabel;
	public SpriteText		lifeCostLabel;
	public SpriteText		missionsCountLabel;
	public SpriteText		timeLabel;
	public SpriteText		nameLabel;
	public SpriteText		rankLabel;
	public SpriteText		totalRewardLabel;
    /// <summary>
    /// UpdateDisplay indexes entries 0 to 4, so this array needs at least five stars.
    /// </summary>
    public PackedSprite[]	difficultyStars;
	public ManualSprite		thumbnailSprite;
	public BTSprite 		outlineSprite;
	public BTSprite 		backgroundSprite;
	public GameObject 		inProgressSprite;
	public GameObject 		lockSprite;
	
    /// <summary>
    /// ShowWorldlockMiddlePanel turns this panel on, while ShowWorldlockEdgePanel turns on
    /// ticketLockPanelObject2 instead; each leaves only one of the two active.
    /// </summary>
    public GameObject       ticketLockPanelObject;
    public GameObject       ticketLockPanelObject2;
    public GameObject       lockSprite_TicketLock;

	public Shader thumbnailSpriteShader;
	public WorldSelectManager stageSelectManager;
	
	/// <summary>
	/// Built only on the first UpdateDisplay call and then kept, so later calls for a different
	/// stage keep the first thumbnail texture.
	/// </summary>
	Material 	thumbnailMat;
	/// <summary>
	/// Stays null until UpdateDisplay runs, and ButtonTapped returns early while it is null.
	/// </summary>
	StageData 	_stageData;
	bool 		_unlocked;

	/// <summary>
	/// Unlocked stages open; ticket-locked worlds offer a ticket unlock; other locked stages name
	/// the first required stage.
	/// </summary>
	public void ButtonTapped(System.Object sender)
	{
		if (_stageData == null)
			return;
	
		if (_unlocked)
		{
			AudioManager.OneShot("GUIListSelect");
			stageSelectManager.OnStageSelected(_stageData);
		}
		else if (_stageData.needWorldUnlockTicket && !PlayerData.instance.HasPlayerUnlockedWorld(_stageData))
		{
			// Tickets are counted by their name key, so every world-unlock ticket the player owns
			// adds to the count.
			var ticketName = PlayerData.instance.equipment.GetTicketNameString( TicketType.WorldUnlock );
			var numTickets = PlayerData.instance.equipment.GetNumberOfItemByIKey(ticketName);
			if(numTickets > 0)
			{
				var strNum = string.Format(Language.Get("UnlockTicketCountTag", "CommonStrings"), numTickets);
                
				// The buttons are No at index 0 and Yes at index 1, so the callback's j == 1 means
				// the player confirmed.
				StartCoroutine(RunForMoneyDialogBox.instance.DoDialog(0.0f, Language.Get("SelectLockedWorldPopupTitle", "SelectStageUI"), string.Format(Language.Get("SelectLockedWorldPopupDlgMessage", "SelectStageUI"), strNum),
				                                                      new string[] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") }, (int j) =>
                                                      {
					                                      if (j == 1)
					                                      {
						                                      AudioManager.OneShot("GUIButtonPress");
						                                      TryUnlockWorldByTicket();
					                                      }
					                                      else
					                                      {
						                                      AudioManager.OneShot("GUICancel");
					                                      }
				                                      }, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350, 525));
			}
			else
			{
				// With no tickets this dialog only informs the player, and dismissing it changes
				// nothing.
				StartCoroutine(RunForMoneyDialogBox.instance.DoDialog(0.0f, Language.Get("SelectLockedWorldPopupTitle", "SelectStageUI"), Language.Get("SelectLockedWorldPopupDlgMessage_NoTicket", "SelectStageUI"),
				                                                      new string[] { Language.Get("Ok", "CommonStrings") }, (int j) =>
                                                      {
					                                      AudioManager.OneShot("GUIButtonPress");								
				                                      }, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350, 525));
			}
		}
		else
		{
			string msg;
			// Assumes requiredStages has at least one entry for a locked stage that needs no
			// ticket.
			var preStageName = Language.Get(_stageData.requiredStages[0].ToString() + "Name", "StageNames");
			// The localized name of the first required stage is inserted into the locked-stage
			// message.
			msg = String.Format(Language.Get("SelectLockedStagesPopupDlgMessage", "SelectStageUI"), preStageName);
			
			StartCoroutine(RunForMoneyDialogBox.instance.DoDialog(0.0f, Language.Get("SelectLockedStagesPopupTitle", "SelectStageUI"), msg,
			                                                      new string[] { Language.Get("Ok", "CommonStrings") }, (int j) =>
                                              {
				                                      AudioManager.OneShot("GUICancel");
			                                      }, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350, 525));
			                                      
		}
	}


	/// <summary>
	/// The ticket count is checked again because it may change while the confirm dialog is open.
	/// </summary>
	public void TryUnlockWorldByTicket()
	{
		var ticketName = PlayerData.instance.equipment.GetTicketNameString( TicketType.WorldUnlock );
		// The name key counts the tickets, and the instance id picks which one Consume removes.
		var ticketInstanceId = PlayerData.instance.equipment.GetTicketInstanceIdString( TicketType.WorldUnlock );
		var numTickets = PlayerData.instance.equipment.GetNumberOfItemByIKey(ticketName);
		if(numTickets > 0)
		{
			// If OnPlayerUnlockWorld returns false, no ticket is spent and no dialog opens.
			if (PlayerData.instance.OnPlayerUnlockWorld(_stageData.world))
			{
                // The ticket is consumed only after the world unlock succeeds.
                PlayerData.instance.equipment.Consume(ticketInstanceId);

                StartCoroutine(RunForMoneyDialogBox.instance.DoDialog(0.0f, "", Language.Get("SelectLockedWorldPopupDlgMessage_Success", "SelectStageUI"),
                                                              new string[] { Language.Get("Ok", "CommonStrings") }, (int j) =>
                                                              {
                                                                  AudioManager.OneShot("GUICancel");
                                                                  // The list is redrawn only when the success dialog
                                                                  // is dismissed, so the new lock state appears after
                                                                  // the player closes it.
                                                                  stageSelectManager.UpdateStageListDisplay(_stageData.world);
                                                              }, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350, 525));
			}
		}
    }


    /// <summary>
    /// Ids 0 to 3 choose the lock panel layout; other ids change nothing.
    /// </summary>
    public void TryDisplayWorldlockPanel(int id)
    {
        // Case 1 and case 2 both show the middle panel and differ only in whether the padlock
        // sprite appears.
        switch (id)
        {
            case 0: //left edge
                ShowWorldlockEdgePanel();
                break;
            case 1: //third
                ShowWorldlockMiddlePanel(true);
                break;
            case 2: //second
                ShowWorldlockMiddlePanel(false);
                break;
            case 3: //right edge
                ShowWorldlockEdgePanel(true);
                break;
        }
    }

    /// <summary>
    /// Turns off both panels and the padlock, undoing any of the layouts below.
    /// </summary>
    public void HideWorldlockPanel()
    {
        ticketLockPanelObject.SetActive(false);
        ticketLockPanelObject2.SetActive(false);
        showPadLockSplite(false);
    }

    public void ShowWorldlockEdgePanel(bool isLast = false)
    {
        ticketLockPanelObject.SetActive(false);
        showPadLockSplite(false);
        ticketLockPanelObject2.SetActive(true);

        // A y scale of -1 mirrors the edge panel for the right edge; the left-edge call does not
        // touch the scale.
        if(isLast)
            ticketLockPanelObject2.transform.localScale = new Vector3(1, -1, 1);
    }

    public void ShowWorldlockMiddlePanel(bool showPadLock)
    {
        ticketLockPanelObject.SetActive(true);
        showPadLockSplite(showPadLock);
        ticketLockPanelObject2.SetActive(false);
    }

    public void showPadLockSplite(bool show)
    {
       lockSprite_TicketLock.SetActive( show );
    }

    /// <summary>
    /// Refreshes every label, star and lock state for one stage; safe to call again on the same
    /// cell.
    /// </summary>
    public void UpdateDisplay(StageData stageData, PlayerData.StageProgressData progressStats, bool stageUnlocked = false)
	{
		// Used only in the unlocked branch below, where it shows the in-progress marker and the
		// outline.
		bool hasSavedFile = stageData.DoesSaveFileExist();		
		_unlocked = stageUnlocked;
		_stageData = stageData;
		
		// setup thumbnail
		if (thumbnailMat == null)
		{
			thumbnailMat = new Material(thumbnailSpriteShader);
			// Loads from a Resources path built from the level name; if no texture is found, an
			// error is logged and the sprite's material stays as it was.
			Texture tex = Resources.Load("MapThumbnail/" + stageData.unityLevelName, typeof(Texture)) as Texture;
			if (tex != null)
			{
				thumbnailMat.mainTexture = tex;
				thumbnailSprite.renderer.sharedMaterial = thumbnailMat;
			}
			else
			{
				Debug.LogError("unable to find thumbnail for level "+stageData.unityLevelName);
			}
		}
		
		// A white tint at half alpha, used to fade the stars, sprites and labels of locked stages.
		Color grayColor = new Color(1f, 1f, 1f, 0.5f);
		// Assumes exactly five difficulty stars; stars at or above the difficulty are grayed, e.g.
		// difficulty 3 lights stars 0 to 2.
		for(int i = 0; i < 5; ++i)
		{
	        difficultyStars[i].SetColor((i >= stageData.difficulty) ?	grayColor : Color.white);
		}
		
        nameLabel.Text      			= stageData.GetLocalizedStageName();
        // Terra cost wins when above zero; otherwise the luna cost is shown.
        costLabel.Text      			= stageData.terraCost > 0 ?
			String.Format(Language.Get("TerraPriceTag", "CommonStrings"), stageData.terraCost) : String.Format(Language.Get("LunaPriceTag", "CommonStrings"), stageData.lunaCost);
		
		lifeCostLabel.Text				= stageData.lifeCost.ToString();
        // The mission count is the length of sceneEndsMinElapsed, with one mission for each entry.
        missionsCountLabel.Text 		= stageData.sceneEndsMinElapsed.Length.ToString(); 
        // The cast truncates the minutes, so 2.7 minutes shows as 2 followed by the localized
        // suffix.
        timeLabel.Text         			= ((int)stageData.runTimeMinutes).ToString() + Language.Get("Minutes", "SelectStageUI");
		// Minutes times 60 gives seconds, then times 100 and the multiplier, e.g. 2 minutes at 1.5
		// gives 18000.
		var totalReward = stageData.runTimeMinutes*60.0f*100.0f*stageData.moneyAwardPerSecondMultiplier;
		// The float's default string is shown as it is, so a fractional multiplier can leave
		// decimals in the label.
		totalRewardLabel.Text 			= totalReward.ToString();

		if (PlayerData.instance.HasPlayerClearedStage(stageData))
		{
			// The rank key is built from resultLevel as an integer, so a result level of 2 looks
			// up StageRankValue2; a stage that has not been cleared shows a dash.
			rankLabel.Text      			= Language.Get("StageRankValue" + ((int)progressStats.resultLevel).ToString(), "SelectStageUI");
		}
		else
		{
	        rankLabel.Text      			= "-";
		}
		
		if (_unlocked == false)
		{
			// A locked cell hides the in-progress marker and outline even when a save file exists.
			lockSprite.gameObject.SetActive(true);
			inProgressSprite.gameObject.SetActive(false);
			outlineSprite.gameObject.SetActive(false);
			backgroundSprite.SetColor(grayColor);
			thumbnailSprite.SetColor(grayColor);
			
			// Collects every SpriteText under this cell, including the labels assigned above, so
			// all of them fade together.
			var textlabels = base.gameObject.GetComponentsInChildren(typeof(SpriteText));
			foreach(SpriteText label in textlabels)
			{
				var labelColor = label.color;
				// Sets alpha to half, so repeated updates of a locked cell keep the same fade
				// until an unlocked update sets it back to 1.
				labelColor.a = 0.5f;
				label.SetColor(labelColor);
			}
		}
		else
		{
			lockSprite.gameObject.SetActive(false);
			// The in-progress marker and outline appear only for an unlocked stage that has a save
			// file.
			inProgressSprite.gameObject.SetActive(hasSavedFile);
			outlineSprite.gameObject.SetActive(hasSavedFile);
			backgroundSprite.SetColor(Color.white);
			thumbnailSprite.SetColor(Color.white);

			var textlabels = base.gameObject.GetComponentsInChildren(typeof(SpriteText));
			foreach(SpriteText label in textlabels)
			{
				var labelColor = label.color;
				// Keeps each label's RGB and restores only its alpha, undoing the fade from a
				// locked update.
				labelColor.a = 1f;
				label.SetColor(labelColor);
			}
		}
	}
}
