/*
 * Shows the present box as an additively loaded scene that stays loaded and is then shown or
 * hidden. DisplayByLevelName stores the callbacks and either reshows the live instance or loads
 * the level. That level's Awake registers _instance, and its Start calls Display. Display clears
 * the "newly added" flags on all gifts, saves only if any flag changed, and rebuilds the list with
 * two gifts per row, currency gifts first. TakeAllTapped accepts every present, saves and
 * refreshes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Roar.DomainObjects;

public class PresentBoxManager : MonoBehaviour, IAdditiveSceneManager {
	
	public GameObject sceneRoot;
	
	static IAdditiveSceneManager _instance;
	static AdditiveSceneManagerDelegate _hidCallback;
	static AdditiveSceneManagerDelegate _displayedCallback;
	public UIScrollList presentScrollList;	
	public GameObject presentBoxItemPrefab;
	public UIButton acceptAllItemsBtn;
	public UIButton backBtn;
	public SpriteText emptyDiscription;
	
	/// <summary>
	/// The callbacks are replaced on every call, so the next Display and Hide invoke the ones
	/// passed most recently.
	/// </summary>
	public static void DisplayByLevelName(string levelName, AdditiveSceneManagerDelegate onDisplayedCallbackObject,  AdditiveSceneManagerDelegate onHidCallbackObject){
		_hidCallback = onHidCallbackObject;
		_displayedCallback = onDisplayedCallbackObject;
		if (_instance != null){
			_instance.Display();
		} else {
			Application.LoadLevelAdditive(levelName);
		}
	}
	
	void Awake () {
		// Registering in Awake means a later DisplayByLevelName reuses this scene instead of
		// loading the level again.
		_instance = this;
	}
	
	// Use this for initialization
	void Start () {
		Display();
	}
	
	void OnDestroy(){
		// Clearing the instance makes the next DisplayByLevelName load the level afresh.
		_instance = null;
	}
	
	public void Display(){
		sceneRoot.SetActive(true);
		
		if (_displayedCallback != null){
			_displayedCallback();
		}
		CustomDisplay();
	}
	
	public void Hide(){
		sceneRoot.SetActive(false);
		if (_hidCallback != null){
			_hidCallback();
		}
	}
	
	void CustomDisplay()
	{
		// Records whether any flag was cleared, so player data is saved only when something
		// actually changed.
		bool newGiftRefreshed = false;
		ReadOnlyCollection<ItemDataInstance> nonCurrencyGifts = PlayerData.instance.equipment.presentBoxes;
		if (nonCurrencyGifts != null)
		{
			foreach (ItemDataInstance item in nonCurrencyGifts)
			{
				if (item.isNewlyAdded)
				{
					newGiftRefreshed = true;
					item.isNewlyAdded = false;
				}
			}
		}
		
		if (PlayerData.instance.currencyPresents != null)
		{
			foreach (PresentBoxCurrencyGift currencyGift in PlayerData.instance.currencyPresents)
			{
				if (currencyGift.isNewlyAdded)
				{
					newGiftRefreshed = true;
					currencyGift.isNewlyAdded = false;
				}
			}
		}

		if (newGiftRefreshed)
		{
			PlayerData.instance.SavePlayerDataToPlayerPrefs();
		}

		RefreshList();
	}

	public void RefreshList()
	{
		ReadOnlyCollection<ItemDataInstance> nonCurrencyGifts = PlayerData.instance.equipment.presentBoxes; 
		ReadOnlyCollection<PresentBoxCurrencyGift> currencyGifts = PlayerData.instance.currencyPresents.AsReadOnly();
		presentScrollList.ClearList(true);	
		
		int currentIndex = 0;
		// Each pass fills one row with two gifts from a combined index: currency gifts first, then
		// the others. Example: 3 currency and 2 others give a total of 5. i=0 shows c0 and c1, i=2
		// shows c2 and n0, and i=4 shows n1, then finds the second index equal to 5.
		for (int i = 0; i < currencyGifts.Count + nonCurrencyGifts.Count; i += 2)
		{
			GameObject boxItemListOb = Instantiate(presentBoxItemPrefab) as GameObject;
			PresentBoxListItem presentItem = boxItemListOb.GetComponent<PresentBoxListItem>();

			currentIndex = i;
			if (currentIndex >= currencyGifts.Count)
			{
				// If item was lastly pulled from nonCurrencyGifts container, shift index by its container size.
				presentItem.DisplayInfo1(nonCurrencyGifts[currentIndex - currencyGifts.Count]);
			}
			else
			{
				presentItem.DisplayInfo1(currencyGifts[currentIndex]);
			}

			currentIndex = i + 1;
			// With an odd total the last row has only its first slot filled. It is added here
			// before the break, because the AddItem below is skipped.
			if (currentIndex >= currencyGifts.Count + nonCurrencyGifts.Count)
			{
				presentScrollList.AddItem(boxItemListOb);
				break;
			}
			
			if (currentIndex >= currencyGifts.Count)
			{
				// If item was lastly pulled from nonCurrencyGifts container, shift index by its container size.
				presentItem.DisplayInfo2(nonCurrencyGifts[currentIndex - currencyGifts.Count]);
			}
			else
			{
				presentItem.DisplayInfo2(currencyGifts[currentIndex]);
			}
			
			presentScrollList.AddItem(boxItemListOb);

		}
		
		int presentsCount = nonCurrencyGifts.Count + currencyGifts.Count;
		if (presentsCount == 0)
		{
			emptyDiscription.gameObject.SetActive(true);
		}
		else
		{
			emptyDiscription.gameObject.SetActive(false);
		}
	}

	public void TakeAllTapped(System.Object sender) {
		AudioManager.OneShot("GUIListSelect");
		foreach(ItemDataInstance itemData in PlayerData.instance.equipment.presentBoxes)
		{
			// Every boxed item stops being a present. Casino-coin items are also consumed by their
			// instance id.
			itemData.isPresent = false;
			if( ShopDataManager.isCasinoCoin(itemData) == true )
			{
				PlayerData.instance.equipment.Consume(itemData.instanceId);
			}
		}
		foreach(PresentBoxCurrencyGift currencyPresent in PlayerData.instance.currencyPresents)
		{
			// Each currency gift is accepted inside the loop, and the list is cleared only
			// afterwards. Removing from a List during foreach would throw.
			currencyPresent.AcceptPresent(false);
		}

		PlayerData.instance.currencyPresents.Clear();

		PlayerData.instance.delayPlayerPrefsSave = false;
		PlayerData.instance.SavePlayerDataToPlayerPrefs();
		
		RefreshList();
		// During the tutorial the box stays open after taking everything. Otherwise it hides.
		if (!PlayerData.instance.tutorialInProgress)
		{
			Hide();
		}
	}
	
	public void BackButtonTapped(System.Object sender)
	{
		AudioManager.OneShot("GUICancel");
		// The gift badge on MyPage is updated before the scene hides.
		MyPageManager.instance.UpdateGiftBadge();
		Hide();
	}
}
