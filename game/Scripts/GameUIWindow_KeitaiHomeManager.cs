/*
 * Runs the in-game phone home screen. The Do coroutine exits before Begin unless the player agent
 * has left its spawner; otherwise it takes the camera away from player control, brings in the
 * panel and fills it through Display. Display projects world positions onto the minimap, rebuilds
 * the runner list from a pool of thumbnail views, and chooses the mission text from an override
 * entity, the no-mission case, a finished mission or the active steps, stacking the labels with
 * RepositionLabel. The tab handlers switch among sibling phone panels through the GameUI reference
 * that Display caches, so they depend on Display having run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameUIWindow_KeitaiHomeManager : GameUIWindow 
{
	public UIPanel EZGUIPanel;
	
	public UIScrollList currentRunnersScrollList;
	public UIScrollList missionDetailScrollList;
	
	public GameObject closeButtonParentGO;
	public GameObject settingsButtonParentGO;
	public GameObject itemsButtonParentGO;
	public GameObject saveButtonParentGO;
	public GameObject missionAreaParentGO;
	
	public UIButton quitSaveBtn;
	
	public ManualUVSprite mapSprite;
	
	public UIPanel mapFullPanel;
	public ManualUVSprite mapFullSprite;
	
	public PackedSprite mapYouAreHereDot;
	public PackedSprite mapGiveUpBoxDot;
	
	public RunnerStatusThumbnailView runnerStatusThumbnailViewPrefab;
	
	/// <summary>
	/// Thumbnail views are kept in this pool so that each Display call reuses them instead of
	/// cloning the prefab again. Awake builds it with 25 and CreateNewRunnerStatusThumbnailView as
	/// its factory.
	/// </summary>
	private ListReusabeObjects<RunnerStatusThumbnailView> thumbnailViewObjects;
	
	public SimpleSprite missionInterstitialSprite;
	
	public SpriteText missionNumberLabel;
	public SpriteText labelMissionName;
	public SpriteText labelMissionDescription;
	public SpriteText labelMissionTimer;
	public SpriteText labelMissionCurrentStep;
	public SpriteText labelHunterCount;
	
	/// <summary>
	/// Display sets this field. The tab handlers dereference it.
	/// </summary>
	private GameUI gameUI;
	
	/// <summary>
	/// Holds the active step titles, one per line, gathered by Display. It is emptied on each
	/// active-mission pass because the field outlives a single call. Its length decides which label
	/// the description is stacked under.
	/// </summary>
	private string stepText = string.Empty;
	
	protected override void Awake() 
	{
		// The pool is created once. A later Awake keeps the existing pool and the views it already
		// holds.
		if(thumbnailViewObjects == null)
		{
			thumbnailViewObjects = new ListReusabeObjects<RunnerStatusThumbnailView>(25, CreateNewRunnerStatusThumbnailView);
		}
		
		base.Awake();
	}
	
	/// <summary>
	/// Pool factory: clones the prefab's whole GameObject and returns the RunnerStatusThumbnailView
	/// on the clone. Display later hands the clone's GameObject to the scroll list.
	/// </summary>
	public RunnerStatusThumbnailView CreateNewRunnerStatusThumbnailView()
	{
		GameObject newRunnerStatusThumbnailViewGO = Instantiate(runnerStatusThumbnailViewPrefab.gameObject) as GameObject;
		RunnerStatusThumbnailView newRunnerStatusThumbnailView = newRunnerStatusThumbnailViewGO.GetComponent<RunnerStatusThumbnailView>();

		return newRunnerStatusThumbnailView;
	}
	
	protected override IEnumerator Do() 
	{
		// With no player, or a player still held by its spawner, the coroutine ends before Begin,
		// so the window never starts.
		if (Stage.instance.playerAgent == null || !Stage.instance.playerAgent.wasReleasedFromSpawner) {
			yield break;
		}
		
		Begin();
		
		// In a tutorial the quit/save button is disabled. Otherwise it is set back to normal, so a
		// disabled state left from an earlier tutorial opening does not persist.
		if(quitSaveBtn != null && Stage.instance.isTutorial)
			quitSaveBtn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		else if(quitSaveBtn != null)
			quitSaveBtn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		
		// Clearing the controller detaches the camera from player control while the phone is open.
		// Finish reactivates the camera group and clears the controller again.
		Stage.instance.playerCameraGroup.cameraController = null;
		EZGUIPanel.BringIn();
		
		Display(Stage.instance.GetActiveMission(), Stage.instance.GetActiveOrLastMissionNumber());
		
		EntityEventListener.DistributeEvent(RFMNotifications.OnUIShown, HUDElements.PhoneWindow.ToString());
	}
	
	public override void Finish() 
	{
		Stage.instance.playerCameraGroup.SetActive(true, true);
		Stage.instance.playerCameraGroup.cameraController = null;
		
		if (EZGUIPanel.gameObject.activeSelf) {
			EZGUIPanel.Dismiss();
		}

		base.Finish();
		
		//Distribute that we closed
		EntityEventListener.DistributeEvent(RFMNotifications.OnUIClosed, HUDElements.PhoneWindow.ToString());
	}

	private void Display(EntityMission currMission, int missionNumber) 
	{
		gameUI = GameUI.instance;
		
		// The count shows 0 when there is no Stage instance.
		labelHunterCount.Text = string.Format(Language.Get("HunterCountFormat", "InGameGUI"), Stage.instance == null ? 0 : Stage.instance.GetActiveHunterCount());
		
		//Map
		if(Stage.instance != null && Stage.instance.playerAgent != null)
		{
			Vector3 miniMapUpperMapping;
			Vector3 miniMapLowerMapping;
			// The two mapping points are world-space corners of the map. The player's x and z are
			// turned into a fraction of the span between them and scaled to the sprite size. For
			// example, upper.x 0, lower.x 200, player x 50 and a width of 256 give (50-0)/200*256
			// = 64.
			Stage.instance.GetMiniMapProperties(out miniMapUpperMapping, out miniMapLowerMapping);
			Vector2 dotPos = Vector2.zero;
			mapSprite.renderer.sharedMaterial.mainTexture = Stage.instance.GetMapTexture(false);
			dotPos.x = (Stage.instance.playerAgent.transform.position.x - miniMapUpperMapping.x) / (miniMapLowerMapping.x - miniMapUpperMapping.x) * mapSprite.width;
			dotPos.y = (Stage.instance.playerAgent.transform.position.z - miniMapUpperMapping.z) / (miniMapLowerMapping.z - miniMapUpperMapping.z) * mapSprite.height;
			// Y is negated so that a larger offset from the upper mapping moves the dot down the
			// sprite.
			mapYouAreHereDot.transform.localPosition = new Vector3(dotPos.x, -dotPos.y, -1f);
			// The player's yaw is turned into a roll of -(yaw+90). A yaw of 0 becomes a roll of
			// -90 degrees, and a yaw of 90 becomes -180.
			mapYouAreHereDot.transform.localRotation = Quaternion.Euler(0f, 0f, -(Stage.instance.playerAgent.transform.rotation.eulerAngles.y + 90));
			mapYouAreHereDot.Hide(false);
			
			Transform giveupTransform = null;
			// PhoneOutBooth
			EntityPhoneOutBooth phoneOutBooth = FindObjectOfType(typeof(EntityPhoneOutBooth)) as EntityPhoneOutBooth;
			if(phoneOutBooth == null)
			{
				// Tutorial giveup box
				ActionCashInEndGame cashInBox = FindObjectOfType(typeof(ActionCashInEndGame)) as ActionCashInEndGame;
				if(cashInBox != null)
				{
					giveupTransform = cashInBox.gameObject.transform;
				}
			}
			else
			{
				giveupTransform = phoneOutBooth.gameObject.transform;
			}
			
			// When neither a booth nor a cash-in action exists, the give-up dot is hidden.
			// Otherwise it uses the same projection as the player dot.
			if(giveupTransform != null)
			{
				dotPos.x = (giveupTransform.transform.position.x - miniMapUpperMapping.x) / (miniMapLowerMapping.x - miniMapUpperMapping.x) * mapSprite.width;
				dotPos.y = (giveupTransform.transform.position.z - miniMapUpperMapping.z) / (miniMapLowerMapping.z - miniMapUpperMapping.z) * mapSprite.height;
				mapGiveUpBoxDot.transform.localPosition = new Vector3(dotPos.x, -dotPos.y, -0.5f);
				mapGiveUpBoxDot.gameObject.SetActive(true);
			}
			else
			{
				mapGiveUpBoxDot.gameObject.SetActive(false);
			}
		}
		else
		{
			// Without a player only the you-are-here dot is hidden. The give-up dot keeps whatever
			// state the last call left it in.
			mapYouAreHereDot.Hide(true);
		}
		
		// The list is cleared and every pooled view is retired before rebuilding, so the pool can
		// hand the same views out again below.
		currentRunnersScrollList.ClearList(false);
		
		thumbnailViewObjects.RetireAllObjects();
		
		// One thumbnail is added per runner agent, dead ones included. Each thumbnail shows the
		// runner's dead state, name and gender flag.
		foreach(Agent a in Agent.GetAllAgents(Agent.AgentType.Runner))
		{
			RunnerStatusThumbnailView newThumb = thumbnailViewObjects.NewReusableObject();
			
			newThumb.UpdateView(a.IsDead, a.characterName, a.isMale);
			
			currentRunnersScrollList.AddItem(newThumb.gameObject);
		}
		
		// Scrolls the runner list back to its first entry.
		currentRunnersScrollList.ScrollToItem(0, 0.25f);
		
		
		// Sets the player dot position again with the same projection, this time without the
		// rotation, after the runner list has been rebuilt.
		if(Stage.instance != null && Stage.instance.playerAgent != null)
		{
			Vector3 miniMapUpperMapping;
			Vector3 miniMapLowerMapping;
			Stage.instance.GetMiniMapProperties(out miniMapUpperMapping, out miniMapLowerMapping);
			Vector2 dotPos = Vector2.zero;
			dotPos.x = (Stage.instance.playerAgent.transform.position.x - miniMapUpperMapping.x) / (miniMapLowerMapping.x - miniMapUpperMapping.x) * mapSprite.width;
			dotPos.y = (Stage.instance.playerAgent.transform.position.z - miniMapUpperMapping.z) / (miniMapLowerMapping.z - miniMapUpperMapping.z) * mapSprite.height;
			mapYouAreHereDot.transform.localPosition = new Vector3(dotPos.x, -dotPos.y, -1f);
		}
		
		
		// Find custom mission text override
		EntityMissionDetailOverride missionOverride = null;
		// Takes the first entity that is on, has an active GameObject and whose exact runtime type
		// is EntityMissionDetailOverride. Subclasses do not match because the check compares
		// GetType exactly.
		foreach(Entity entity in Entity.GetAllEntities())
		{
			if(!entity.on || !entity.gameObject.activeSelf)
				continue;
			
			if(entity.GetType() == typeof(EntityMissionDetailOverride))
			{
				missionOverride = (EntityMissionDetailOverride) entity;
				break;
			}
		}
		
		// If override defined use that instead of the current mission
		if(missionOverride != null)
		{
			// Override branch: shows the override's name and its "_Small" description, empty step
			// and timer labels, and mission number 0 with the noMission interstitial.
			labelMissionName.Text = Language.Get(missionOverride.missionNameKey, "MissionStart");
			
			labelMissionDescription.Text = Language.Get(missionOverride.missionDescriptionKey + "_Small", "MissionStart");
			
			labelMissionCurrentStep.Text = string.Empty;
			
			labelMissionTimer.Text = string.Empty;
			
			ConfigureMissionInterstitial(0, "MissionInterstitials/noMission");
			
			RepositionLabel(labelMissionName, labelMissionDescription);
		}
		else if(currMission == null)
		{
			labelMissionName.Text = Language.Get("NoMission", "InGameGUI");
			
			labelMissionDescription.Text = string.Empty;
			
			labelMissionCurrentStep.Text = string.Empty;
			
			labelMissionTimer.Text = string.Empty;
			
			// No active mission: the noMission image is shown, but the mission number passed in
			// still appears.
			ConfigureMissionInterstitial(missionNumber, "MissionInterstitials/noMission");
		}
		else
		{
			ConfigureMissionInterstitial(missionNumber, currMission.GetMissionTitleResourceFilename());
			
			// Finished mission: the description key is looked up in the MissionSuccess or
			// MissionFailure table and formatted with the completing agent's name, or an empty
			// string if there is none.
			if(currMission.IsMissionOver())
			{
				string locID = "MissionFailure";
				
				if(currMission.IsMissionSuccess())
					locID = "MissionSuccess";
				
				string name = currMission.GetCompletingAgent() == null ? string.Empty : currMission.GetCompletingAgent().characterName;
				
				labelMissionName.Text = Language.Get(currMission.missionNameKey, "MissionStart");
				
				labelMissionTimer.Text = string.Empty;
				
				labelMissionCurrentStep.Text = string.Format( Language.Get(currMission.missionDescriptionKey, locID), name);
				
				labelMissionDescription.Text = string.Empty;
				
				RepositionLabel(labelMissionName, labelMissionCurrentStep);
			}
			else
			{
				
				labelMissionTimer.Text = string.Empty;
				
				
				
				stepText = string.Empty;
				
				// Only steps that are enabled but not complete contribute. stepNames drops
				// repeats, so two steps whose keys resolve to the same title produce one line.
				List<string> stepNames = new List<string>();
				
				// loop through mission steps
				foreach(MissionStep step in currMission.missionSteps)
				{
					// if step is enabled and not complete
					if(step.onStepEnabledDone && !step.onStepCompleteDone)
					{
						// add localized title to current step text
						string curStepText = Language.Get(currMission.missionNameKey + step.stepID, "MissionSteps");
						
						if(stepNames.Contains(curStepText))
							continue;
						
						stepText += curStepText + System.Environment.NewLine;

						stepNames.Add(curStepText);
					}
				}
				
				
				labelMissionName.Text = Language.Get(currMission.missionNameKey, "MissionStart");
				
				labelMissionTimer.Text = string.Format(Language.Get("MissionTimeRemainingFormat", "InGameGUI"), currMission.timeRemainingStr);
				
				labelMissionCurrentStep.Text = string.Format(Language.Get("MissionCurrentStepFormat", "InGameGUI"), stepText);
				
				labelMissionDescription.Text = string.Format(Language.Get("MissionDescriptionFormat", "InGameGUI"), 
					Language.Get(currMission.missionDescriptionKey + "_Small", "MissionStart"));
				
				// Stacks the labels as name, timer, steps, then description. With no step titles,
				// the description goes directly under the timer instead.
				RepositionLabel(labelMissionName, labelMissionTimer);
				RepositionLabel(labelMissionTimer, labelMissionCurrentStep);
				RepositionLabel(stepText.Length > 0 ? labelMissionCurrentStep : labelMissionTimer, labelMissionDescription);
			}
	
		}
		
		// The scroll list is relaid out only after every label has moved, then reset to the top.
		missionDetailScrollList.RepositionItems();
		missionDetailScrollList.ScrollListTo(0);
		missionDetailScrollList.ReClipItemsIn3Frames();
	}
	
	/// <summary>
	/// Places label directly under aboveLabel. aboveLabel's unclipped height plus a 10-unit gap is
	/// subtracted from its y, and x and z are copied. For example, aboveLabel at y 0 with height 40
	/// puts label at y -50. label's size is recalculated first, so its bounds match its new text
	/// when the next call uses it as aboveLabel.
	/// </summary>
	private void RepositionLabel(SpriteText aboveLabel, SpriteText label)
	{
		label.CalcSize();
		
		Vector3 tempPos = aboveLabel.transform.localPosition;
		
		tempPos.y -= (aboveLabel.UnclippedTopLeft.y - aboveLabel.UnclippedBottomRight.y) + 10f;
		
		
		label.transform.localPosition = tempPos;
	}
	
	/// <summary>
	/// Sets the number label and loads the image from Resources. If the image is found, it goes on
	/// the shared material and the sprite is sized to the texture's pixel dimensions. If not, the
	/// sprite's renderer is turned off.
	/// </summary>
	public void ConfigureMissionInterstitial(int missionNumber, string interstitialResourceName)
	{
		missionNumberLabel.Text = missionNumber.ToString();
		
		Texture missionTex = (Resources.Load(interstitialResourceName, typeof(Texture)) as Texture);
		
		if(missionTex != null)
		{
			Material m = missionInterstitialSprite.renderer.sharedMaterial;
			m.mainTexture = missionTex;
			Vector2 pixelSize = new Vector2(missionTex.width, missionTex.height);
			missionInterstitialSprite.Setup(pixelSize.x, pixelSize.y,
				new Vector2(0, pixelSize.y), pixelSize);
			missionInterstitialSprite.renderer.enabled = true;
		}
		else
		{
			missionInterstitialSprite.renderer.enabled = false;
		}
	}

	/// <summary>
	/// When the full map texture is missing, the handler returns without bringing in the panel.
	/// When there is no player, the panel opens with whatever texture the material already holds.
	/// </summary>
	public void MapButtonTapped(object sender)
	{
		if(Stage.instance != null && Stage.instance.playerAgent != null)
		{
			Texture mapTexture = null;
			
			// Full map
			mapTexture = Stage.instance.GetMapTexture(true);
			if(mapTexture == null)
				return;
			
			mapFullSprite.renderer.sharedMaterial.mainTexture = mapTexture;
		}
		
		mapFullPanel.BringIn();
	}
	
	public void CloseMapButtonTapped(object sender)
	{
		mapFullPanel.Dismiss();
	}
	
	/// <summary>
	/// Dismisses the three sibling phone panels and brings this one back in.
	/// </summary>
	public void KeitaiHomeButtonTapped(object sender)
	{
		AudioManager.OneShot("GUIButtonPress");
		
		gameUI.keitaiSaveManager.EZGUIPanel.Dismiss();
		gameUI.keitaiSettingsManager.EZGUIPanel.Dismiss();
		gameUI.keitaiItemsManager.EZGUIPanel.Dismiss();
		
		EZGUIPanel.BringIn();
	}
	
	public void  CloseButtonTapped (object sender)
	{
		// The tap is ignored while the stage lists Phone_CloseButton among its disabled HUD
		// elements.
		if(pbUtil.Contains (Stage.instance.disableHUDElements, HUDElements.Phone_CloseButton))
			return;
		
		AudioManager.OneShot("GUIListSelect");
		
		Finish();
	}

	/// <summary>
	/// Each sub-panel is brought in and then given this window as the caller of its Display.
	/// </summary>
	public void ItemsButtonTapped(object sender)
	{
		AudioManager.OneShot("GUIButtonPress");
		
		gameUI.keitaiItemsManager.EZGUIPanel.BringIn();
		gameUI.keitaiItemsManager.Display(this);
	}
	
	public void SettingsButtonTapped (object sender)
	{
		AudioManager.OneShot("GUIButtonPress");
		
		gameUI.keitaiSettingsManager.EZGUIPanel.BringIn();
		gameUI.keitaiSettingsManager.Display(this);
	}

	public void SaveButtonTapped (object sender) 
	{
		AudioManager.OneShot("GUIButtonPress");
		
		gameUI.keitaiSaveManager.EZGUIPanel.BringIn();
		gameUI.keitaiSaveManager.Display(this);
	}
	
}
