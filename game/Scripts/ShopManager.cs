/*
 * Runs the shop scene. On start it checks the connection, downloads shop data through
 * ShopDataManager, and fills a UIScrollList with rows built from prefabs. Tab and category
 * handlers each call PopulateScrollist with a type number and a ShopMode, and the last type shown
 * is kept so that rebuilding the same list restores its scroll position. Purchases pass through
 * ShowPurchaseDialog before PurchaseShopEntryLocally charges the player and adds items. Sales pass
 * a Hashtable of chosen rows to SellShopEntryLocally and then rebuild the sell list. Connection or
 * download failures open a Cancel/Retry dialog, and SyncManager.isErrorPopupClosed stops a second
 * one from opening while one is showing.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene singleton: Awake stores the instance and OnDestroy clears it, so instance is null before
/// Awake and after the object is destroyed.
/// </summary>
public class ShopManager : MonoBehaviour
{

	public enum ShopMode
	{
		Shop,
		CasinoExchange
	};

	public ShopMode shopMode = ShopMode.Shop;

	public const int selectableItemCount = 8;

	/// <summary>
	/// Filter for the sell tab. All lists every sellable item ordered by type, and each other value
	/// maps onto the ItemType of the same name through ConvertSellItemType.
	/// </summary>
	public enum SellItemType
	{
		Hair,
		Face,
		Tops,
		Bottoms,
		Shoes,
		All
	};

	//Singelton
	private static ShopManager _instance;

	protected bool beingDestroyed = false;

	/// <summary>
	/// Type number of the list last built by PopulateScrollist. It starts at -1, so the first build
	/// never counts as a repeat and never restores a scroll position.
	/// </summary>
	private int lastScrollType = -1;

	//Local managagers
	public UIScrollList scrollList;
	public ShopPopup shopPopup;
	public RunForMoneyDialogBox dialogBox;
	public GameObject listRowPrefab_Buy;
	public GameObject listRowPrefab_Sell;
	public GameObject listRowPrefab_Repair;
	/// <summary>
	/// Rows picked for multiple selling. Values are cast to ShopListItem_SellTab when totalled or
	/// sold, so every value added here must be one. The table is cleared whenever the sell list is
	/// rebuilt.
	/// </summary>
	public Hashtable selectedSellItems = new Hashtable();

	//UI Screen Tabs
	public UIRadioBtn tab01, tab02, tab03;

	//UI Shop Tabs
	public GameObject categoryTabsObject;
	public UIRadioBtn[] categoryTabs;

	//Sell Category Tabs
	public GameObject sellCategoryTabsObject;
	public UIRadioBtn[] sellCategoryTabs;
	/// <summary>
	/// Filter read when PopulateScrollist builds type 1. Tab02 resets it to All, and each sell
	/// category handler sets one type.
	/// </summary>
	public SellItemType sellItemType = SellItemType.All;

	public GameObject sellItemConfirmButtonObject;

	// header status
	public SpriteText lunaValue, terraValue, coinValue;

	// empty description
	public SpriteText emptyDescriptionLabel;

	// rearrange
	public GameObject shopBackGroundObject;
	public GameObject shopBackGroundAnchorObject;

	/// <summary>
	/// When false, the sell confirmation button stays hidden even while the sell category tabs are
	/// shown.
	/// </summary>
	public bool isMultipleSellingMode;

	private bool didSync = false; //used to track if our online item list has been acquired

	/// <summary>
	/// Taken at the start of each PopulateScrollist, before the list is cleared, so ReScrollList
	/// can return to it after a rebuild of the same type.
	/// </summary>
	private float lastScrollPos;

	public static ShopManager instance
	{
		get
		{
			return _instance;
		}
	}

	void OnDestroy()
	{
		beingDestroyed = true;
		_instance = null;
	}

	private ShopDataManager dataManager
	{
		get
		{
			return ShopDataManager.instance;
		}
	}


	#region Static display methods



	/// <summary>
	/// Luna takes precedence: an item with both prices set shows only the Luna tag, and one with
	/// neither price above zero shows the Free string. For example, priceLuna 0 and priceTerra 50
	/// gives the Terra tag formatted with 50.
	/// </summary>
	public static string PriceString(ItemData item)
	{
		if (item == null)
			return string.Empty;

		if (item.priceLuna > 0)
			return string.Format(Language.Get("LunaPriceTag", "CommonStrings"), item.priceLuna);
		else if (item.priceTerra > 0)
			return string.Format(Language.Get("TerraPriceTag", "CommonStrings"), item.priceTerra);
		else
			return Language.Get("Free", "CommonStrings");
	}

	/// <summary>
	/// Currency code sent to the shop log for purchases. It is 1 only for a Terra entry with a
	/// positive cost. It is 0 for Luna, for null, for zero cost, and for any other currency such as
	/// CasinoCoin.
	/// </summary>
	public static int PriceType(ShopDataEntry shopEntry)
	{
		if (shopEntry == null)
			return 0;

		if (shopEntry.cost > 0)
		{
			if (shopEntry.costType == CurrencyType.Luna)
				return 0;
			else if (shopEntry.costType == CurrencyType.Terra)
				return 1;
		}
		return 0;
	}

	/// <summary>
	/// A null entry counts as costing 0, matching PriceType's null case, so a logged purchase never
	/// fails on these two values.
	/// </summary>
	public static int Price(ShopDataEntry shopEntry)
	{
		if (shopEntry == null)
			return 0;

		return shopEntry.cost;
	}

	/// <summary>
	/// Cost is formatted with N0 group separators; under an English culture 12000 becomes 12,000. A
	/// currency type other than the three listed yields an empty string.
	/// </summary>
	public static string PriceString(ShopDataEntry shopEntry)
	{
		if (shopEntry == null)
			return string.Empty;

		switch (shopEntry.costType)
		{
			case CurrencyType.Terra:
				return string.Format(Language.Get("TerraPriceTag", "CommonStrings"), shopEntry.cost.ToString("N0"));
			case CurrencyType.Luna:
				return string.Format(Language.Get("LunaPriceTag", "CommonStrings"), shopEntry.cost.ToString("N0"));
			case CurrencyType.CasinoCoin:
				return string.Format(Language.Get("CasinoCoinPriceTag", "CommonStrings"), shopEntry.cost.ToString("N0"));
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Always uses the Terra tag and inserts the number without N0 grouping, unlike the
	/// ShopDataEntry overload.
	/// </summary>
	public static string SellPriceString(int sellPrice)
	{
		return string.Format(Language.Get("TerraPriceTag", "CommonStrings"), sellPrice);
	}

	#endregion

	#region Unity Methods

	/// <summary>
	/// Sets the singleton in Awake so that the Start methods of other scene objects can already
	/// reach ShopManager.instance.
	/// </summary>
	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Resets the tabs to the first buy category and hides the empty label. It then either starts
	/// the connection check and download chain, or, during the tutorial, builds the buy list at
	/// once from the data ShopDataManager already holds.
	/// </summary>
	void Start()
	{
		shopBackGroundObject.transform.position = shopBackGroundAnchorObject.transform.position;
		tab01.Value = true;
		categoryTabs[0].Value = true;
		sellCategoryTabs[0].Value = true;
		UpdateCurrencyText();

		emptyDescriptionLabel.gameObject.SetActive(false);

		if(!PlayerData.instance.doingTutorial)
			TryToCheckInternetConnection();
		else
			PopulateScrollist(0, ShopMode.Shop);
	}

	#endregion

	/// <summary>
	/// On success the download starts after 0.1 seconds; otherwise the loading window is hidden and
	/// the error dialog opens after one second. These methods are invoked by name, so renaming
	/// TryToGetShopXML or OnNoInternetConnection breaks the calls without a compile error.
	/// </summary>
	private void TryToCheckInternetConnection()
	{
		StartCoroutine(SyncManager.instance.DoCheckInternetConnection((status) =>
		{
			UIManager.instance.blockInput = false;
			if (status == RFMConnectStatus.success)
			{
				Invoke("TryToGetShopXML", 0.1f);
			}
			else
			{
				LoadingWindow.instance.gameObject.SetActive(false);
				Invoke("OnNoInternetConnection", 1.0f);
			}
		}));
	}

	/// <summary>
	/// Blocks input and shows the loading window while the download runs. OnFetchShopComplete
	/// undoes both whatever the result.
	/// </summary>
	private void TryToGetShopXML()
	{
		UIManager.instance.blockInput = true;
		LoadingWindow.instance.Enable(true);
		dataManager.DownloadData(OnFetchShopComplete);
	}

	/// <summary>
	/// Returns at once while another error dialog is open, and clears the flag itself while its own
	/// dialog shows. Cancel (button 0) leaves for MyPage; Retry restores the flag and restarts the
	/// connection check after 0.25 seconds.
	/// </summary>
	private void OnNoInternetConnection()
	{
		if (!SyncManager.instance.isErrorPopupClosed)
			return;

		UIManager.instance.blockInput = false;
		SyncManager.instance.isErrorPopupClosed = false;
		StartCoroutine(dialogBox.DoDialog(0, Language.Get("Error", "CommonStrings"), Language.Get("SyncFailed", "RoarMessages"),
			new string[] { Language.Get("Cancel", "CommonStrings"), Language.Get("Retry", "CommonStrings") },
			delegate(int obj)
			{
				if (obj == 0)
				{
					SyncManager.instance.isErrorPopupClosed = true;
					LevelLoader.LoadLevel("MyPage");
				}
				else
				{
					UIManager.instance.blockInput = false;
					SyncManager.instance.isErrorPopupClosed = true;
					Invoke("TryToCheckInternetConnection", 0.25f);
				}
			}));
	}

	/// <summary>
	/// On failure it shows the same Cancel/Retry dialog as a lost connection, but Retry blocks
	/// input and goes straight back to the download rather than to the connection check. On success
	/// it builds the buy list.
	/// </summary>
	private void OnFetchShopComplete(bool success)
	{
		UIManager.instance.blockInput = false;
		LoadingWindow.instance.Enable(false);

		if (!success)
		{
			if (!SyncManager.instance.isErrorPopupClosed)
				return;

			SyncManager.instance.isErrorPopupClosed = false;
			
			StartCoroutine(dialogBox.DoDialog(0, Language.Get("Error", "CommonStrings"), Language.Get("SyncFailed", "RoarMessages"),
				new string[] { Language.Get("Cancel", "CommonStrings"), Language.Get("Retry", "CommonStrings") },
				delegate(int obj)
				{
					if (obj == 0)
					{
						SyncManager.instance.isErrorPopupClosed = true;
						LevelLoader.LoadLevel("MyPage");
					}
					else
					{
						UIManager.instance.blockInput = true;
						SyncManager.instance.isErrorPopupClosed = true;
						Invoke("TryToGetShopXML", 0.25f);
					}
				}));
		}
		else
			PopulateScrollist(0, ShopMode.Shop);
	}

	/// <summary>
	/// Luna and Terra use N0 grouping, while the coin count is shown without separators.
	/// </summary>
	public void UpdateCurrencyText()
	{
		lunaValue.Text = PlayerData.instance.lunaValue.ToString("N0");
		terraValue.Text = PlayerData.instance.terraValue.ToString("N0");
		coinValue.Text = PlayerData.instance.coinValue.ToString();
	}


	/// <summary>
	/// The key is lowercased before comparing, so it only matches items whose GetiKey returns
	/// lowercase text, and a null key throws at ToLower. Rows are scanned in order, and items
	/// within each row. The method scrolls to the first row holding a match and returns that item,
	/// or returns null when nothing matches.
	/// </summary>
	public MonoBehaviour ScrollToItemInScrollList(string ikey)
	{
		ikey = ikey.ToLower();

		for (int i = 0; i < scrollList.Count; i++)
		{
			MonoBehaviour muLine = scrollList.GetItem(i) as MonoBehaviour;
			ShopListItemRowManager line = muLine.GetComponent<ShopListItemRowManager>();

			for (int j = 0; j < line.Items.Length; j++)
			{
				IShopListItem item = line.GetItemAtIx(j);
				if (item != null && item.GetiKey() == ikey)
				{
					scrollList.ScrollToItem(scrollList.GetItem(i), 0.1f);
					return line.Items[j];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// All, and any value without its own case, falls through to ItemType.Hair. PopulateScrollist
	/// calls this only when the filter is not All.
	/// </summary>
	public ItemType ConvertSellItemType(SellItemType showSellItem)
	{
		// ConvertSellItemType
		ItemType sellItemParamType = ItemType.Hair;
		switch (showSellItem)
		{
			case (SellItemType.Hair):
				sellItemParamType = ItemType.Hair;
				break;
			case (SellItemType.Face):
				sellItemParamType = ItemType.Face;
				break;
			case (SellItemType.Tops):
				sellItemParamType = ItemType.Tops;
				break;
			case (SellItemType.Bottoms):
				sellItemParamType = ItemType.Bottoms;
				break;
			case (SellItemType.Shoes):
				sellItemParamType = ItemType.Shoes;
				break;
			default:
				break;
		}
		return sellItemParamType;
	}

	/// <summary>
	/// Rebuilds the list from scratch. In Shop mode, type 0 is the buy list, 1 the sell list and 3
	/// Terra sale entries; in CasinoExchange mode, 0 is casino items and 1 casino coins. If shop
	/// data is null, a buy or casino branch returns before the scroll restore and the final
	/// LoadingWindow.Enable(false).
	/// </summary>
	private void PopulateScrollist(int type, ShopMode mode)
	{
		lastScrollPos = scrollList.ScrollPosition;
		if (!PlayerData.instance.doingTutorial)
			LoadingWindow.instance.ShowText(string.Empty);
		else
			LoadingWindow.instance.Enable(false);
		scrollList.ClearList(true);

		if (mode == ShopMode.Shop)
		{
			if (type == 0)
			{
				//Buy tab
				IAPManager.instance.FetchAppStoreProducts();
				if (dataManager.GetAllShopEntries() == null)
					return;

				var lineObj = Instantiate(listRowPrefab_Buy) as GameObject;
				ShopListItemRowManager line = lineObj.GetComponent<ShopListItemRowManager>();

				// populate rows of listitems
				foreach (ShopDataEntry shopEntry in dataManager.GetAllShopEntries())
				{
					// The buy list keeps only normal sales and coin entries, and only while they
					// are inside their time range.
					if (shopEntry.shopEntryType != ShopDataEntry.ShopEntryType.ItemNormalSale && shopEntry.shopEntryType != ShopDataEntry.ShopEntryType.Casino_Coin)
						continue;

					if (!shopEntry.InTimeRange())
						continue;

					if (shopEntry.shopEntryType == ShopDataEntry.ShopEntryType.Casino_Item)
						continue;

					// Each row is filled until IsLineFull, then added, and a fresh prefab is
					// started. If a row held four, ten entries would give rows of 4, 4 and 2. The
					// last row is always added, even when empty.
					if (line.IsLineFull)
					{
						scrollList.AddItem(line.gameObject);
						lineObj = Instantiate(listRowPrefab_Buy) as GameObject;
						line = lineObj.GetComponent<ShopListItemRowManager>();
					}

					line.Add(shopEntry);
				}

				scrollList.AddItem(line.gameObject);
			}
			else if (type == 1)
			{
				//Sell tab
				selectedSellItems.Clear();
				var lineObj = Instantiate(listRowPrefab_Sell) as GameObject;
				ShopListItemRowManager line = lineObj.GetComponent<ShopListItemRowManager>();
				int displayedItems = 0;
				// Any exception while building the sell list is caught and ignored. The rows
				// already added stay in the list, and the empty label keeps its previous state.
				try
				{
					IEnumerable<ItemDataInstance> itemTypeList;
					// All orders the whole inventory by item type. A specific filter keeps only
					// that type, in inventory order.
					if (sellItemType == SellItemType.All)
					{
						//set order by item type
						itemTypeList = (from p in PlayerData.instance.equipment.inventory orderby p.itemDefinition.type select p);
					}
					else
						itemTypeList = from p in PlayerData.instance.equipment.inventory where p.itemDefinition.type == ConvertSellItemType(sellItemType) select p;

					foreach (ItemDataInstance item in itemTypeList)
					{
						// Items that are not sellable, are removed or are presents are skipped and
						// not counted. Equipped items are listed, and ShowSellDialog rejects them
						// when tapped.
						if (!item.sellable)
							continue;


						if (item.isRemoved)
							continue;

						if (item.isPresent)
							continue;

						displayedItems++;

						if (line.IsLineFull)
						{
							scrollList.AddItem(line.gameObject);
							lineObj = Instantiate(listRowPrefab_Sell) as GameObject;
							line = lineObj.GetComponent<ShopListItemRowManager>();
						}

						line.Add(item);
					}

					scrollList.AddItem(line.gameObject);
					// The label shows only when no item passed the filters, although one empty row
					// has still been added.
					emptyDescriptionLabel.gameObject.SetActive(displayedItems == 0);
				}
				catch { }
			}
			else if (type == 2)
			{
				try
				{
				}
				catch { }
			}
			else if (type == 3)
			{
				//Terra sale entries only
				IAPManager.instance.FetchAppStoreProducts();
				if (dataManager.GetAllShopEntries() == null)
					return;

				var lineObj = Instantiate(listRowPrefab_Buy) as GameObject;
				ShopListItemRowManager line = lineObj.GetComponent<ShopListItemRowManager>();

				ShopDataEntry.ShopEntryType requestedSaleType = ShopDataEntry.ShopEntryType.AndroidTerraSale;

				// populate rows of listitems
				foreach (ShopDataEntry shopEntry in dataManager.GetAllShopEntries())
				{
					// For each AndroidTerraSale entry, any other entry with the same ikey that
					// IsTerraPurchaseType takes its slot, and with several matches the last in the
					// data wins. For example, A (AndroidTerraSale, key x) and B (key x, Terra
					// purchase type) show B where A would be.
					if (shopEntry.shopEntryType == requestedSaleType)
					{
						ShopDataEntry bestShopEntry = shopEntry;

						foreach (ShopDataEntry shopEntry2 in dataManager.GetAllShopEntries())
						{
							if (shopEntry2.ikey == shopEntry.ikey && shopEntry2 != shopEntry && shopEntry2.IsTerraPurchaseType())
								bestShopEntry = shopEntry2;
						}

						if (line.IsLineFull)
						{
							scrollList.AddItem(line.gameObject);
							lineObj = Instantiate(listRowPrefab_Buy) as GameObject;
							line = lineObj.GetComponent<ShopListItemRowManager>();
						}

						line.Add(bestShopEntry);
					}
				}

				scrollList.AddItem(line.gameObject);
			}
		}
		else if (mode == ShopMode.CasinoExchange)
		{
			if (type == 0)
			{
				if (dataManager.GetAllShopEntries() == null)
					return;

				var lineObj = Instantiate(listRowPrefab_Buy) as GameObject;
				ShopListItemRowManager line = lineObj.GetComponent<ShopListItemRowManager>();

				// populate rows of listitems
				foreach (ShopDataEntry shopEntry in dataManager.GetAllShopEntries())
				{
					if (!shopEntry.InTimeRange())
						continue;

					if (shopEntry.shopEntryType != ShopDataEntry.ShopEntryType.Casino_Item)
						continue;

					if (shopEntry.shopEntryType == ShopDataEntry.ShopEntryType.Casino_Coin)
						continue;

					if (line.IsLineFull)
					{
						scrollList.AddItem(line.gameObject);
						lineObj = Instantiate(listRowPrefab_Buy) as GameObject;
						line = lineObj.GetComponent<ShopListItemRowManager>();
					}

					line.Add(shopEntry);
				}

				scrollList.AddItem(line.gameObject);
			}

			if (type == 1)
			{
				if (dataManager.GetAllShopEntries() == null)
					return;

				var lineObj = Instantiate(listRowPrefab_Buy) as GameObject;
				ShopListItemRowManager line = lineObj.GetComponent<ShopListItemRowManager>();

				// populate rows of listitems
				foreach (ShopDataEntry shopEntry in dataManager.GetAllShopEntries())
				{
					if (!shopEntry.InTimeRange())
						continue;

					if (shopEntry.shopEntryType == ShopDataEntry.ShopEntryType.Casino_Item)
						continue;

					if (shopEntry.shopEntryType != ShopDataEntry.ShopEntryType.Casino_Coin)
						continue;

					if (line.IsLineFull)
					{
						scrollList.AddItem(line.gameObject);
						lineObj = Instantiate(listRowPrefab_Buy) as GameObject;
						line = lineObj.GetComponent<ShopListItemRowManager>();
					}

					line.Add(shopEntry);
				}

				scrollList.AddItem(line.gameObject);
			}
		}

		// ReClipItems is invoked by name on the list after 0.1 seconds; the scroll restore, if
		// any, runs later at 0.15 seconds.
		scrollList.Invoke("ReClipItems", 0.1f);

		// Only the type number is compared, not the mode, so Shop type 0 followed by
		// CasinoExchange type 0 also restores the old position.
		if (type == lastScrollType)
			Invoke("ReScrollList", 0.15f);

		lastScrollType = type;

		LoadingWindow.instance.Enable(false);
	}

	private void ReScrollList()
	{
		scrollList.ScrollListTo(lastScrollPos);
	}

	/// <summary>
	/// Equipped items only play a warning sound. Otherwise a Yes/No dialog shows the Luna-first
	/// price. Yes (button 1) wraps this one row in a new Hashtable and follows the multiple-sell
	/// path, which saves and rebuilds the list.
	/// </summary>
	public void ShowSellDialog(ShopListItem_SellTab sender)
	{
		if (PlayerData.instance.equipment.IsEquip(sender.item.instanceId))
		{
			AudioManager.OneShot("GUIWarning");
			return;
		}

		StartCoroutine(shopPopup.DoDialog(0,
				Language.Get("ReallySellDlgTitle", "ShopUI"),
				string.Format(Language.Get("ReallySellDlgMsg", "ShopUI"), sender.item.localizedItemName, PriceString(sender.item.itemDefinition)),
				sender.item,
				sender.item.itemDefinition,
				new string[] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") },
				delegate(int obj)
				{
					if (obj == 1)
					{
						Hashtable temp = new Hashtable();
						temp.Add(sender, sender);
						SellShopEntryLocallyByHasTable(temp);
					}
					else
					{
						AudioManager.OneShot("GUICancel");
					}
				}));
	}

	/// <summary>
	/// Yes passes selectedSellItems itself, so every chosen row is sold and the rebuild clears the
	/// table.
	/// </summary>
	private void ShowComfirmItemSellingPopup(int totalAmount)
	{
		StartCoroutine(RunForMoneyDialogBox.instance.DoDialog(0f,
			Language.Get("ComfirmItemSellingDlgTitle", "ShopUI"),
			string.Format(Language.Get("ComfirmItemSellingDlgMsg", "ShopUI"), SellPriceString(totalAmount)),
			new string[] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") },
			delegate(int j)
			{
				if (j == 1)
				{
					AudioManager.OneShot("GUIButtonPress");
					SellShopEntryLocallyByHasTable(selectedSellItems);
				}
				else
				{
					AudioManager.OneShot("GUICancel");
				}
			}));
	}

	private void ShowNoItemSelectedAlertPopup()
	{
		StartCoroutine(RunForMoneyDialogBox.instance.DoDialog(0f,
			Language.Get("NoItemSelectedAlertDlgTitle", "ShopUI"),
			Language.Get("NoItemSelectedAlertDlgMsg", "ShopUI"),
			new string[] { Language.Get("Yes", "CommonStrings") },
			delegate(int j)
			{
				if (j == 1)
				{
					AudioManager.OneShot("GUIButtonPress");
				}
			}));
	}

	/// <summary>
	/// Terra purchase type entries skip every check and go to the app store purchase by item key.
	/// For other entries the limit is checked first, then gender, then currency, so a player over
	/// the limit and short of money sees only the limit message. Gender passes unless the entry is
	/// marked for the opposite sex.
	/// </summary>
	public void ShowPurchaseDialog(ShopListItem_BuyTab sender)
	{
		if (!sender.item.IsTerraPurchaseType())
		{
			ShopDataEntry entry = sender.item;
			bool bPlayerHasEnoughCurrency = entry.PlayerHasEnoughCurrency();
			bool bPlayerPastPurchaseLimit = entry.PlayerPastPurchaseLimit();
			bool bPurchaseGender;

			if (PlayerData.instance.characterIsMale)
				bPurchaseGender = (entry.genderType != ShopEntryGenderType.Female);
			else
				bPurchaseGender = (entry.genderType != ShopEntryGenderType.Male);

			if (!bPlayerPastPurchaseLimit && bPlayerHasEnoughCurrency && bPurchaseGender)
			{
				StartCoroutine(dialogBox.DoDialog(0,
					Language.Get("ReallyPurchaseDlgTitle", "ShopUI"),
					string.Format(Language.Get("ReallyPurchaseDlgMsg", "ShopUI"), sender.itemName, PriceString(sender.item)),
					new string[] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") },
					delegate(int obj)
					{
						if (obj == 1)
						{
							PurchaseShopEntryLocally(sender.item);
						}
						else
						{
							AudioManager.OneShot("GUICancel");
						}
					}));
			}
			else if (bPlayerPastPurchaseLimit)
			{
				AudioManager.OneShot("GUIWarning");
				StartCoroutine(dialogBox.DoDialog(0,
					Language.Get("PastPurchaseLimitDlgTitle", "ShopUI"),
					string.Format(Language.Get("PastPurchaseLimitDlgMsg", "ShopUI"), entry.purchaseLimit),
					new string[] { Language.Get("Ok", "CommonStrings") },
					null));
			}
			else if (!bPurchaseGender)
			{
				// The text key is built from the lowercased enum name, so each gender type that
				// can fail here needs a matching NotMatchGenderDigMsg_ string in ShopUI.
				string genderKey = "NotMatchGenderDigMsg_" + entry.genderType.ToString().ToLower();

				AudioManager.OneShot("GUIWarning");
				StartCoroutine(dialogBox.DoDialog(0,
					Language.Get("NotMatchGenderDigTitle", "ShopUI"),
					Language.Get(genderKey, "ShopUI"),
					new string[] { Language.Get("Ok", "CommonStrings") },
					null));
			}
			else if (!bPlayerHasEnoughCurrency)
			{
				AudioManager.OneShot("GUIWarning");
				StartCoroutine(dialogBox.DoDialog(0,
					Language.Get("NotEnoughMoneyDlgTitle", "ShopUI"),
					Language.Get("NotEnoughMoneyDlgMsg", "ShopUI"),
					new string[] { Language.Get("Ok", "CommonStrings") },
					null));
			}
		}
		else
		{
			//Terra build for app store (comsume item sale)
			AudioManager.OneShot("GUIListSelect");
			IAPManager.instance.BuyAppStoreProduct(sender.itemiKey);
		}
	}

	/// <summary>
	/// Sells each row, then saves player data once and rebuilds the sell list. When the argument is
	/// selectedSellItems, the rebuild has already emptied it before the final Clear.
	/// </summary>
	public void SellShopEntryLocallyByHasTable(Hashtable selectedItems)
	{
		foreach (DictionaryEntry eachItem in selectedItems)
		{
			ShopListItem_SellTab senderObj = (ShopListItem_SellTab)(eachItem.Value);
			SellShopEntryLocally(senderObj.item);
		}


		PlayerData.instance.SavePlayerDataToPlayerPrefs();
		PopulateScrollist(1, ShopMode.Shop);
		selectedItems.Clear();
	}

	/// <summary>
	/// Payment and logging happen only when RemoveItemFromInventory reports success. The log sends
	/// action 1, a currency flag of 1 when priceLuna is above zero and 0 otherwise, and the Luna
	/// price if positive, else the Terra price.
	/// </summary>
	private void SellShopEntryLocally(ItemDataInstance sellingItem)
	{
		if (PlayerData.instance.equipment.RemoveItemFromInventory(sellingItem))
		{
			AudioManager.OneShot("GUIPay");
			// Both the Luna and Terra prices are credited in full. This is the same priceTerra
			// value that SellItemConfirmButtonTapped adds up for its confirmation total.
			PlayerData.instance.luna += sellingItem.itemDefinition.priceLuna;
			PlayerData.instance.IncreaseTerra(sellingItem.itemDefinition.priceTerra, false);
			UpdateCurrencyText();
			GoogleAnalytics.ReportItemSold(sellingItem.itemDefinition.iKey);

			CustomDB.Instance.LogShopAction(PlayerData.instance.db_Username, 1,
				long.Parse(PlayerData.instance.db_User_id),
				sellingItem.iKey,
				sellingItem.itemDefinition.priceLuna > 0 ? 1 : 0,
				sellingItem.itemDefinition.priceLuna > 0 ? sellingItem.itemDefinition.priceLuna : sellingItem.itemDefinition.priceTerra,
				OnLogShopActionComplete);
		}
	}

	/// <summary>
	/// Charges the player, adds the entry's items, records and logs the purchase with action 0,
	/// redraws every buy row and shows a success dialog. The wording depends on how many copies of
	/// the first listed item were gained.
	/// </summary>
	private void PurchaseShopEntryLocally(ShopDataEntry buyingItem)
	{
		//must make sure we download our saved data before all else
		Game.instance.needSync = true;

		AudioManager.OneShot("GUIPay");


		String[] printItems = buyingItem.GetShopEntriesList();
		bool isMultiplePrintItems = false;

		String checkItemConfirm = printItems[0];

		// The flag turns true once any key differs from the first. For example, keys {a, a} leave
		// it false, and {a, b} set it true.
		foreach (String eachItem in printItems)
		{
			if (eachItem != checkItemConfirm)
				isMultiplePrintItems = true;//Because the set of items is various, so we treat it as multiple items
			else
				checkItemConfirm = eachItem;
		}


		//Check total items before add new inventory
		int totalItemsBeforePurchase = PlayerData.instance.equipment.GetNumberOfItemByIKey(printItems[0]);

		// The cost and inventory changes run between the two counts of the first item, so the
		// difference is exactly what this purchase added.
		buyingItem.DoCostToPlayer();
		buyingItem.DoAllEntriesToInventory();
		PlayerData.instance.OnPlayerPurchasedShopEntry(buyingItem.ikey);
		GoogleAnalytics.ReportItemPurchase(buyingItem.ikey);

		//Check total items after add new inventory
		int totalItemsAfterPurchase = PlayerData.instance.equipment.GetNumberOfItemByIKey(printItems[0]);

		//Cal remainning of item
		int printDifItemNumber = totalItemsAfterPurchase - totalItemsBeforePurchase;

		//log to server
		CustomDB.Instance.LogShopAction(PlayerData.instance.db_Username, 0,
			long.Parse(PlayerData.instance.db_User_id),
			buyingItem.ikey, PriceType(buyingItem), Price(buyingItem),
			OnLogShopActionComplete);

		UpdateCurrencyText();

		// refresh displayed shop items
		for (int i = 0; i < scrollList.Count; i++)
		{
			IUIListObject line = scrollList.GetItem(i);
			if (line != null)
			{
				ShopListItemRowManager manager = line.gameObject.GetComponent<ShopListItemRowManager>();
				if (manager != null && manager.Items != null)
				{
					foreach (MonoBehaviour item in manager.Items)
					{
						ShopListItem_BuyTab buyItem = item.GetComponent<ShopListItem_BuyTab>();
						if (buyItem != null)
							buyItem.UpdateDisplay();
					}
				}
			}
		}

		string customMessages;
		// A single distinct item with a gain shows the name and the before and after counts, such
		// as 2 and 3. A mixed set shows only the name. No gain in the first item's count gives the
		// plain success text.
		if (printDifItemNumber > 0)
		{
			if (!isMultiplePrintItems)
			{
				string[] customMessagesDetail = { buyingItem.GetLocalizedName(),
			                              totalItemsBeforePurchase.ToString(), totalItemsAfterPurchase.ToString() };

				customMessages = string.Format(Language.Get("PurchaseSuccessDlgDetailMsg2", "ShopUI"), customMessagesDetail);
			}
			else
				customMessages = string.Format(Language.Get("PurchaseSuccessDlgDetailMsg", "ShopUI"), buyingItem.GetLocalizedName());
		}
		else
			customMessages = Language.Get("PurchaseSuccessDlgMsg", "ShopUI");

		StartCoroutine(dialogBox.DoDialog(0f,
			Language.Get("PurchaseSuccessDlgTitle", "ShopUI"),
			customMessages,
			new string[] { Language.Get("Ok", "CommonStrings") },
			null));
	}

	/// <summary>
	/// Only writes to the debug log. A failed call leaves the local purchase or sale in place.
	/// </summary>
	private void OnLogShopActionComplete(bool callSuccess, CustomDBResponse response)
	{
		if (callSuccess)
		{
			if (response.error != System.String.Empty)
			{
				Debug.Log("LogShopAction: " + response.error);
			}
		}
		else
		{
			Debug.Log("Error in logging shop action");
		}
	}

	//event handlers
	public void BackButtonTapped(object sender)
	{
		LevelLoader.LoadLevel("MyPage");
	}

	#region Switch Tabs

	/// <summary>
	/// Sets the three screen tabs directly instead of through their handlers, then builds list type
	/// 2.
	/// </summary>
	public void SwitchToTab3_Tutorial()
	{
		tab01.Value = false;
		tab02.Value = false;
		tab03.Value = true;

		PopulateScrollist(2, ShopMode.Shop);
		UpdateCurrencyText();
	}

	public void Tab01()
	{
		ShowCategoryTabs(true);
		ShowSellCategoryTabs(false);

		PopulateScrollist(0, ShopMode.Shop);
	}

	/// <summary>
	/// Resets the filter to All before the rebuild, after ShowSellCategoryTabs has deselected every
	/// sell category button.
	/// </summary>
	public void Tab02()
	{
		ShowCategoryTabs(false);
		ShowSellCategoryTabs(true);
		sellItemType = SellItemType.All;

		PopulateScrollist(1, ShopMode.Shop);

	}

	public void Tab03()
	{

	}
	#endregion

	#region Switch Category Tabs

	public void CategoryTab01()
	{
		PopulateScrollist(0, ShopMode.Shop);
	}

	/// <summary>
	/// Any non-empty parental lock value ignores the press and keeps the Terra sale list from being
	/// built.
	/// </summary>
	public void CategoryTab02()
	{
		string parentalLockVal = PlayerData.instance.parentalLockVal;
		bool isAlreadyLocked = !string.IsNullOrEmpty(parentalLockVal);

		if (!string.IsNullOrEmpty(parentalLockVal))
		{
			return;
		}

		PopulateScrollist(3, ShopMode.Shop);
	}

	public void CategoryTab03()
	{

	}

	/// <summary>
	/// Reselecting the first category and hiding the empty label matter because only the sell list
	/// turns that label on.
	/// </summary>
	public void ShowCategoryTabs(bool isShowed)
	{
		categoryTabsObject.SetActive(isShowed);

		if (isShowed)
		{
			categoryTabs[0].Value = true;
			emptyDescriptionLabel.gameObject.SetActive(false);
		}
	}
	#endregion

	#region Switch Casino Category Tabs

	public void CasinoCategoryTab01()
	{
		PopulateScrollist(0, ShopMode.CasinoExchange);
	}

	public void CasinoCategoryTab02()
	{
		PopulateScrollist(1, ShopMode.CasinoExchange);
	}
	#endregion

	#region Switch Sell Category Tabs

	public void SellItemCategoryTab01()
	{
		sellItemType = SellItemType.Hair;
		PopulateScrollist(1, ShopMode.Shop);
	}

	public void SellItemCategoryTab02()
	{
		sellItemType = SellItemType.Face;
		PopulateScrollist(1, ShopMode.Shop);
	}

	public void SellItemCategoryTab03()
	{
		sellItemType = SellItemType.Tops;
		PopulateScrollist(1, ShopMode.Shop);
	}

	public void SellItemCategoryTab04()
	{
		sellItemType = SellItemType.Bottoms;
		PopulateScrollist(1, ShopMode.Shop);
	}

	public void SellItemCategoryTab05()
	{
		sellItemType = SellItemType.Shoes;
		PopulateScrollist(1, ShopMode.Shop);
	}
	#endregion

	#region Multiple Sell Confirmation 

	public void SellItemConfirmButtonTapped()
	{
		int totalAmount = 0;

		// Only priceTerra is summed, matching the Terra price tag used in the confirmation total.
		foreach (DictionaryEntry eachItem in selectedSellItems)
		{
			ShopListItem_SellTab senderObj = (ShopListItem_SellTab)(eachItem.Value);
			totalAmount += senderObj.item.itemDefinition.priceTerra;
		}

		// An empty selection opens the alert instead of the confirmation, whatever the total.
		if (selectedSellItems.Count > 0)
			ShowComfirmItemSellingPopup(totalAmount);
		else
			ShowNoItemSelectedAlertPopup();
	}
	#endregion

	#region Lokdown Sell Category Tabs

	/// <summary>
	/// Showing the sell tabs deselects every category button, while sellItemType keeps whatever the
	/// caller set.
	/// </summary>
	public void ShowSellCategoryTabs(bool isShowed)
	{
		sellCategoryTabsObject.SetActive(isShowed);
		if (isShowed)
		{
			for (int i = 0; i < sellCategoryTabs.Length; i++)
				sellCategoryTabs[i].Value = false;

			emptyDescriptionLabel.gameObject.SetActive(false);
		}

		if (isMultipleSellingMode)
			sellItemConfirmButtonObject.SetActive(isShowed);
		else
			sellItemConfirmButtonObject.SetActive(false);
	}
	#endregion

}
