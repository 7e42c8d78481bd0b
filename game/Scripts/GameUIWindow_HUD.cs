/*
 * Runs the in-game HUD, a window that does not pause the game when shown, along with a weapon
 * panel that does pause it while open. The panel's open state is read from which of its expand and
 * contract buttons is active. BringInWeaponPanel and DismissWeaponPanel flip those buttons, raise
 * UI events and pause or resume through the base time-scale helpers. The panel's rows come from
 * consumable items found on prefabs under a Resources folder, cached after the first scan and
 * filled with the player's counts. The HUD also flashes the ticker background and routes minimap
 * taps.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameUIWindow_HUD : GameUIWindow
{
	public	UIPanel				EZGUIPanel;
	public	UIButton			pauseButton;
	public	UIButton			skipButton;
	public	Joystick			joystick;
	public	Joystick			camJoystick;
	public	UIButton			backviewButton;
	public	GameObject			autoSavingBox;
	public	UIPanel				hunterLockOn_Label;
	public	UIPanel				hunterLockOn_Sprite;
	public	GameObject			hunterLockOn_Glow;
	public	UITicker			hudTicker;
	public	PackedSprite		hudTickerBG;
	public	HUDTargetArrow		hudTargetArrow;
	public	SpriteText			boxCountPlat;
	public	SpriteText			boxCountGold;
	public	SpriteText			boxCountSilver;
	public	SpriteText			boxCountBronze;
	public	GameObject			contextButtonParentGO;
	public	UIButton			contextButton;
	public	PackedSprite		contextButtonActionAvailableCircle;
	public	PackedSprite		contextButtonActionChangedFlash;
	public	PackedSprite		contextButtonIcon;
	public	GameObject			dashBarParentGO;
	public	UIProgressBar		sprintBar;
	public	GameObject			dashButtonParentGO;
	public	UIButton			dashButton;
	public	PackedSprite		dashButtonActionAvailableCircle;
	public	PackedSprite		dashButtonActionChangedFlash;
	public	PackedSprite		dashButtonIcon;
	public	GameObject			weaponButtonParentGO;
	public	UIButton			weaponButton;
	public	PackedSprite		weaponButtonIcon;
	public	SpriteText			weaponButtonCountLabel;
	public	GameObject			weaponPanelParentGO;
	public	UIPanel				weaponButtonPanel;
	public	UIScrollList		weaponScrollList;
	public	UIButton			weaponPanelRemoveBtn;
	public	UIButton			weaponPanelContractBtn;
	public	UIButton			weaponPanelExpandBtn;
	public	GameObject			weaponScrollListButtonPrefab;
	public	GameObject			keitaiButtonParentGO;
	public	PackedSprite		keitaiButtonIcon;
	public	GameObject			timerParentGO;
	public	GameObject			timerDetailsGO;
	public	GameObject			timerPauseSpriteGO;
	public	Animator			timerLabelAnimator;
	public	SpriteText			timerLabel;
	public	SpriteText			moneyRateLabel;
	public	SpriteText			moneyLabel;
	public	UIPanel[]			tutorialPanels;

	private	List<ItemData>		allWeaponData;
	private	int					flashTimes;
	/// <summary>
	/// Makes the first opening build the list; later rebuilds go through
	/// UpdateWeaponPanelScrollList.
	/// </summary>
	private	bool				_weaponPanelInitialSetupDone;

	public override bool pauseGame
	{
		get { return false; }
	}

	public override void ShowWindow()
	{
		// Begin is called directly instead of through the Do coroutine, so the HUD appears in the
		// same frame.
		Begin();
		EZGUIPanel.BringIn();
	}

	public override void Finish()
	{
		if( EZGUIPanel.gameObject.activeSelf ){
			EZGUIPanel.Dismiss();
		}
		base.Finish();
	}

	public void MiniMapTap( object sender )
	{
		if( GameUI.instance.currentWindow == GameUI.instance.mapUIManager )
			return;
		if( Stage.instance.isTutorial )
			return;

		GameUI.instance.mapUIManager.ShowWindow();
	}

	public void FlashTickerBG()
	{
		// Eight 0.2-second fades, 1.6 s in all: each fade's completion calls the delegate again
		// until the count reaches 0.
		flashTimes = 8;
		FlashTickerBGFinishedDelegate(null);
	}

	void FlashTickerBGFinishedDelegate( EZAnimation anim )
	{
		if( flashTimes <= 0 )
			return;

		flashTimes--;
		// After the decrement, an odd count fades blue to red and an even one red to blue, so 8
		// gives 7 (blue to red) first and ends at 0 (red to blue).
		Color32 fromColor	= flashTimes % 2 == 1 ? new Color32( 0, 211, 255, 255 ) : new Color32( 211, 60, 60, 255 );
		Color32 toColor		= flashTimes % 2 == 0 ? new Color32( 0, 211, 255, 255 ) : new Color32( 211, 60, 60, 255 );
		FadeSprite.Do( hudTickerBG, EZAnimation.ANIM_MODE.FromTo, fromColor, toColor, new EZAnimation.Interpolator(EZAnimation.linear), 0.2f, 0f, null, new EZAnimation.CompletionDelegate(FlashTickerBGFinishedDelegate) );
	}

	List<ItemData> FindAllWeaponItemIKeys()
	{
		// The list is built once; any later call, even with an empty list, returns the cache
		// without rescanning.
		if( allWeaponData == null ){
			allWeaponData = new List<ItemData>();
		}
		else{
			return allWeaponData;
		}
		Object[] prefabs = Resources.LoadAll("ItemAcquirableObjectPrefabs/");
		foreach( Object prefab in prefabs ){
			string iKey = ((GameObject)prefab).GetComponent<EntityAcquirableObject>().iKey;
			// Prefabs with a null or blank iKey, or whose item is missing or not consumable, are
			// left out.
			if( iKey != null && iKey.Trim() != string.Empty ){
				ItemData item = ItemDatabase.Instance.GetItem(iKey);
				if( item != null && item.isConsumable ){
					allWeaponData.Add(item);
				}
			}
		}
		return allWeaponData;
	}

	public void RemoveWeapon( object sender )
	{
		if( Stage.instance.playerAgent.currentWeaponInHand != null ){
			// A failed unequip plays the warning and skips the press sound; having no weapon also
			// warns.
			if( !Stage.instance.playerAgent.currentWeaponInHand.UnequipFromAgent(Stage.instance.playerAgent) ){
				AudioManager.OneShot("GUIWarning");
				return;
			}
			AudioManager.OneShot("GUIButtonPress");
		}
		else{
			AudioManager.OneShot("GUIWarning");
		}
	}

	public void ToggleWeaponPanel()
	{
		if( weaponPanelContractBtn.gameObject.activeSelf ){
			DismissWeaponPanel(null);
		}
		else{
			BringInWeaponPanel(null);
		}
	}

	public void DismissWeaponPanel( object sender )
	{
		if( !weaponPanelContractBtn.gameObject.activeSelf )
			return;

		// Internal calls pass null and stay silent; only taps play the cancel sound.
		if( sender != null ){
			AudioManager.OneShot("GUICancel");
		}
		weaponButtonPanel.Dismiss();
		weaponPanelExpandBtn.gameObject.SetActive(true);
		weaponPanelContractBtn.gameObject.SetActive(false);
		timerPauseSpriteGO.gameObject.SetActive(false);
		// Resumes only when the HUD is still the current window, matching the BackupTimeScale in
		// BringInWeaponPanel; RestoreTimeScale also declines if another window took over since.
		if( GameUI.instance.currentWindow == this ){
			RestoreTimeScale();
		}
		EntityEventListener.DistributeEvent( RFMNotifications.OnUIClosed, HUDElements.ItemBar.ToString() );
	}

	public void BringInWeaponPanel( object sender )
	{
		// The panel opens only once the player has left the spawner, inputs are not blocked and
		// the panel is not already open.
		if( Stage.instance == null || Stage.instance.playerAgent == null || !Stage.instance.playerAgent.wasReleasedFromSpawner )
			return;
		if( GameUI.instance.blockInputs )
			return;
		if( !weaponPanelExpandBtn.gameObject.activeSelf )
			return;

		EntityEventListener.DistributeEvent( RFMNotifications.OnUIShown, HUDElements.ItemBar.ToString() );
		Stage.instance.playerCameraGroup.cameraController = null;
		DoInitialWeaponPanelSetup();
		weaponButtonPanel.BringIn();
		weaponPanelExpandBtn.gameObject.SetActive(false);
		weaponPanelContractBtn.gameObject.SetActive(true);
		timerPauseSpriteGO.gameObject.SetActive(true);
		if( Stage.instance.playerAgent.currentWeaponInHand != null ){
			weaponPanelRemoveBtn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else{
			weaponPanelRemoveBtn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		// Pauses the game while the panel is open, even though the HUD's pauseGame is false.
		BackupTimeScale();
	}

	void WeaponPanelItemButtonTapped()
	{
		AudioManager.OneShot("GUIListSelect");
		// Passing null closes the panel without the cancel sound, since the select sound has just
		// played.
		DismissWeaponPanel(null);
	}

	public void BringInItemPanel( object sender )
	{
	}

	void Update()
	{
		if( GameUI.instance.blockInputs ){
			// While inputs are blocked, a panel resting at a non-zero x and not animating is
			// dismissed directly; the expand and contract buttons and the time scale are left as
			// they are.
			if( Mathf.Abs( weaponButtonPanel.transform.localPosition.x ) != 0f && !weaponButtonPanel.IsTransitioning ){
				weaponButtonPanel.Dismiss();
			}
		}
	}

	public GameObject ScrollToItemInWeaponList( string ikey )
	{
		// Matching ignores case; the first row holding the key is scrolled into view over 0.1 s
		// and the item's object returned, or null if nothing matches.
		ikey = ikey.ToLower();
		for( int i = 0; i < weaponScrollList.Count; i++ ){
			MonoBehaviour listEntry	= weaponScrollList.GetItem(i) as MonoBehaviour;
			ItemList itemList		= listEntry.GetComponent<ItemList>();
			for( int j = 0; j < itemList.Items.Length; j++ ){
				if( itemList.Items[j] != null && itemList.Items[j].iKey.ToLower() == ikey ){
					weaponScrollList.ScrollToItem( weaponScrollList.GetItem(i), 0.1f );
					return itemList.Items[j].gameObject;
				}
			}
		}
		return null;
	}

	public void DoInitialWeaponPanelSetup()
	{
		if( _weaponPanelInitialSetupDone )
			return;

		UpdateWeaponPanelScrollList();
		_weaponPanelInitialSetupDone = true;
	}

	public void UpdateWeaponPanelScrollList()
	{
		if( Stage.instance == null || Stage.instance.playerAgent == null )
			return;

		List<ItemData> weaponData = FindAllWeaponItemIKeys();
		weaponScrollList.ClearList(true);
		ItemList currentLine = null;
		foreach( ItemData item in weaponData ){
			if( !item.isConsumable )
				continue;

			int count = Stage.instance.playerAgent.GetNumberOfItemByIKey(item.iKey);
			if( count > 0 ){
				// A new row is made when there is none yet or the current one is full, and the
				// finished row is measured and added first. If a row filled at four entries, six
				// owned item kinds would give one full row and a second row with two.
				if( currentLine == null || currentLine.IsLineFull ){
					if( currentLine != null ){
						currentLine.GetComponent<UIListItemContainer>().FindOuterEdges();
						weaponScrollList.AddItem(currentLine.gameObject);
					}
					GameObject lineObject = Instantiate(weaponScrollListButtonPrefab) as GameObject;
					currentLine = lineObject.GetComponent<ItemList>();
				}
				currentLine.Add( item.iKey, count, item, new ItemButtonTappedDelegate(WeaponPanelItemButtonTapped) );
			}
		}
		// The last row is added here, because the loop adds a row only when it starts the next
		// one.
		if( currentLine != null ){
			currentLine.GetComponent<UIListItemContainer>().FindOuterEdges();
			weaponScrollList.AddItem(currentLine.gameObject);
		}
		weaponScrollList.Invoke( "ReClipItems", 0.5f );
	}
}
