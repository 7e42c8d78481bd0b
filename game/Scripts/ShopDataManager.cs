using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ShopDataManager : MonoBehaviour 
{
    #region Contstants

    public const string WorldUnlockPrepaidDataEntryIdentifierStr = "worldUnlockPrepaid";
    public const string ExchangeDataEntryIdentifierStr = "exchange_";
    public const string CasinoCoinDataEntryIdentifierStr = "casinocoin_";

    #endregion Constants

    #region Fields
    private bool dataDownloaded = false;
    private static ShopDataManager _instance;
    private ShopDataEntry[] shopEntriesData;
    private System.Action<bool> onDownloadFinished;
    private bool currentlyDownloading = false;

    #endregion Fields

    /// <summary>
    /// Entries whose data equals one of these keys count as world unlock prepaid; the first one is
    /// "exchange_worldUnlockPrepaid".
    /// </summary>
    public List<string> containWorldUnlockPrepaidDataEntries = new List<string>() { ShopDataManager.ExchangeDataEntryIdentifierStr + ShopDataManager.WorldUnlockPrepaidDataEntryIdentifierStr, "currencyWorldUnlockPrepaid"};

    #region RealMoney Products

    // ID must match with Google & Apple API
    /*https://developer.android.com/google/play/billing/index.html 
    * https://developer.apple.com/library/ios/documentation/NetworkingInternet/Conceptual/StoreKitGuide/AddingaStoreKitProducttoYourApp/AddingaStoreKitProducttoYourApp.html#//apple_ref/doc/uid/TP40008267-CH4-SW2
    * */
    public static string[] realMoneyProductIdentifiers = { "1tera_a", "6tera_a", "12tera_a", "20tera_a", "42tera_a", "80tera_a" };
    /// <summary>
    /// The amounts line up by index with realMoneyProductIdentifiers; a download replaces all three
    /// arrays together.
    /// </summary>
    public static int[] realMoneyProductTerraAmounts = { 1, 6, 12, 20, 42, 80 };
    /// <summary>
    /// Filled in by RefreshRealMoneyProductArrays; all stay zero until the first download succeeds.
    /// </summary>
    public static int[] realMoneyProductTerraBonus = new int[6];    //downloaded from server
    
    #endregion RealMoney Products

    private static string DATA_URL {
        get{ return "http://shopdata.example/ShopData.txt?nocache=" + System.DateTime.Now.Ticks.ToString();}
    }
	
	public bool IsDownloading(){
		return currentlyDownloading;
	}

    #region Properties

    public static ShopDataManager instance {
        get {
            // if we don't yet have an instance, create one
            if (_instance == null) {
                // Building the GameObject with the component type runs Awake during this call, and
                // Awake already sets _instance and starts a download.
                GameObject obj = new GameObject("ShopDataManager", new System.Type[] { typeof(ShopDataManager) });
                _instance = obj.GetComponent<ShopDataManager>();

                DontDestroyOnLoad(obj);

                // With the download from Awake in flight, this second request stops at the
                // currentlyDownloading check.
                _instance.DownloadData(null);
            }
            
            return _instance;
        }
    }

	public static void Initialize(){
		if(_instance == null){
			_instance = instance;
		}
	}
		
    #endregion Properties

    #region MonoBehaviour Methods

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        // The instance the getter creates can reach here already registered, so it must not
        // destroy itself.
        if (this == _instance) return;
        
        if(_instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);

            _instance.DownloadData(null);
        }
    }

    #endregion MonoBehaviour Methods

    public ShopDataEntry[] GetAllShopEntries(){
        // Null until the first download succeeds; after that, a failed refresh leaves the last
        // good data in place.
        return dataDownloaded ? shopEntriesData : null;
    }

    public bool HasData(){
        return dataDownloaded;
    }

    public void DownloadData(Action<bool> newDownloadFinishedDelegate = null){
        // Only one callback is kept; a later call replaces the earlier one, and that earlier
        // caller is never told the result.
        onDownloadFinished = newDownloadFinishedDelegate;
        StartCoroutine(DoDownloadData());
    }

    protected void RefreshRealMoneyProductArrays() {
        // fill in our products with all the product IAP identifiers
        ShopDataEntry.ShopEntryType aksIAPTerraType = ShopDataEntry.ShopEntryType.AndroidTerraSale;
        ShopDataEntry.ShopEntryType aksIAPBonusType = ShopDataEntry.ShopEntryType.AndroidIAPBonus;
        int iapCount = 0;
        foreach (ShopDataEntry entry in shopEntriesData) {
            // The first pass only counts sale entries so the three arrays can be given their exact
            // size.
            if (entry.shopEntryType == aksIAPTerraType) {
                iapCount++;
            }
        }

        realMoneyProductIdentifiers = new string[iapCount];	//resetting the size of the array to start empty
        realMoneyProductTerraAmounts = new int[iapCount];
        realMoneyProductTerraBonus = new int[iapCount];

        iapCount = 0;
        foreach (ShopDataEntry entry in shopEntriesData) {
            if (entry.shopEntryType == aksIAPTerraType) {
                realMoneyProductIdentifiers[iapCount] = entry.data;
                realMoneyProductTerraAmounts[iapCount] = entry.cost;
                foreach(ShopDataEntry itemEntry in shopEntriesData) {
                    if(itemEntry.shopEntryType == aksIAPBonusType) {
                        if(itemEntry.ikey == entry.ikey) {
                            // A bonus entry sharing the sale entry's ikey replaces the product id;
                            // if several match, the last one wins.
                            realMoneyProductIdentifiers[iapCount] = itemEntry.data;
                            // The bonus is the bonus entry's cost minus the base amount, never
                            // below 0: cost 12 with a bonus entry of 15 gives 3.
                            realMoneyProductTerraBonus[iapCount] = Mathf.Max(0, itemEntry.cost - entry.cost);
                        }
                    }
                }
                iapCount++;
            }
        }
    }

	protected IEnumerator DoDownloadData(){
		if(currentlyDownloading){
			yield break;
		}
		
		currentlyDownloading = true;
	    using (WWW www = new WWW(DATA_URL))
	    {
	        yield return www;	
		
	        // The flag clears before any callback, so a callback may start a new download.
	        currentlyDownloading = false;

	        if (!string.IsNullOrEmpty(www.error))
	        {
	            if (onDownloadFinished != null)
	            {
	                onDownloadFinished(false);
	            }

	            Debug.LogError("Network Error: " + www.error);
	        }
	        else
	        {
	            ShopDataEntry[] newdata = JsonMapper.ToObject<ShopDataEntry[]>(www.text);

	            if (newdata != null)
	            {
	                // The data is replaced only after a successful parse, so a failed parse leaves
	                // the previous catalogue intact.
	                shopEntriesData = new ShopDataEntry[newdata.Length];
	                newdata = ReplaceShopEntryDataForCasinoExchange(newdata);
	                newdata = AddShopEntryGenderType(newdata);
	                newdata.CopyTo(shopEntriesData, 0);

	                dataDownloaded = true;

	                // This must follow the copy into shopEntriesData, which the product arrays are
	                // built from.
	                RefreshRealMoneyProductArrays();

	                if (onDownloadFinished != null)
	                {
	                    onDownloadFinished(true);
	                }
	            }
	            else
	            {
	                if (onDownloadFinished != null)
	                {
	                    onDownloadFinished(false);
	                }
	            }
	        }
	    }
    }

    // workaround for how the server snyc process works...
    private ShopDataEntry[] ReplaceShopEntryDataForCasinoExchange(ShopDataEntry[] data) {
        string searchStr = ExchangeDataEntryIdentifierStr;
        int searchLength = searchStr.Length;
        string beginningStr = String.Empty;
        string searchStr2 = CasinoCoinDataEntryIdentifierStr;
        int searchLength2 = searchStr2.Length;
        string beginningStr2 = String.Empty;

        for(int i = 0; i < data.Length; i++) {
            // ignore if the key is smaller than the exchange key length
            if(data[i].ikey.Length < searchLength) {
                continue;
            }

            // ignore if the key is smaller than the casino coin key length
            if(data[i].ikey.Length < searchLength2) {
                continue;
            }

            beginningStr = data[i].ikey.Substring(0, searchLength);	//grab just the first nine chars in the ikey
            beginningStr2 = data[i].ikey.Substring(0, searchLength2);	//grab just the first eleven chars in the ikey

            if(searchStr == beginningStr) {
                data[i].costTypeIx = 2;	// convert the cost type to casino coins
                data[i].shopEntryTypeIx = 20;	// convert the shop entry type to casino coins
            }

            if(searchStr2 == beginningStr2) {
                // The casino coin check comes second, so it overrides the entry type set for the
                // exchange prefix.
                data[i].shopEntryTypeIx = 21;
            }
        }

        return data;
    }

    // workaround that all shop entries do not have a gender type that is set as that costs too much time to implement in 
    // the dashboard
    private ShopDataEntry[] AddShopEntryGenderType(ShopDataEntry[] data)
    {
        for (int i = 0; i < data.Length; i++)
        {
            // lookup the item in our database by iKey
            string[] processedData = ShopDataEntry.ProcessData(data[i].data);

            // Entries whose first data field is not in the item database keep their gender as it
            // is.
            if (ItemDatabase.Instance.GetItem(processedData[0]) == null)
                continue;

            ItemData itemData = ItemDatabase.Instance.GetItem(processedData[0]);

            // convert the item gender type to the shop entry gender type
            if (data[i].genderType == ShopEntryGenderType.Unset)
            {
                data[i].genderType = ConvertItemGenderType(itemData.gender);
            }
        }

        return data;
    }

    public ShopEntryGenderType ConvertItemGenderType(ItemGenderType itemGender)
    {
        ShopEntryGenderType genderType = ShopEntryGenderType.Unset;

        // Item genders not listed here map to Unset.
        switch (itemGender)
        {
            case ItemGenderType.Unisex:
                genderType = ShopEntryGenderType.Unisex;
                break;
            case ItemGenderType.Male:
                genderType = ShopEntryGenderType.Male;
                break;
            case ItemGenderType.Female:
                genderType = ShopEntryGenderType.Female;
                break;
        }

        return genderType;
    }

    public static bool isCasinoCoin(ItemData itemData){
        return isCasinoCoin(itemData.iKey);
	}

	public static bool isCasinoCoin(string iKeyStr){
        string searchStr = CasinoCoinDataEntryIdentifierStr;
		int searchLength = CasinoCoinDataEntryIdentifierStr.Length;
		string beginningStr = "No";
		
		// A key exactly equal to the prefix has no count after it, so it is not treated as a
		// casino coin.
		if(iKeyStr.Length <= searchLength){ // if property key length is shorter than the comparison key, we can skip!
			return false;
		}
		
        beginningStr = iKeyStr.Substring(0, searchLength);	//grab just the first 11 chars in the iKey
		if( searchStr != beginningStr ){	// no match found!
			return false;
		}
		
		return true;
	}

	public static int GetItemCountFromItemData(ItemData itemData, string identifierStr = CasinoCoinDataEntryIdentifierStr){
		return GetItemCountFromIkey(itemData.iKey, identifierStr);
	}

    public static int GetItemCountFromIkey(string ikey, string identifierStr = CasinoCoinDataEntryIdentifierStr)
    {
        int searchLength = identifierStr.Length;
        string numberStr = "No";
        int value = 0;
		
		// The text after the prefix is read as the count; if the key is too short or the rest is
		// not a number, the count is 0. "casinocoin_250" gives 250.
		if(ikey.Length > searchLength){ // if property key length is shorter than the comparison key, we can skip!
			numberStr = ikey.Substring(searchLength);
            try
            {
                value = int.Parse(numberStr);
            }
            catch
            {
            }
    	}
		return value;
	}

    public bool isWorldUnlockPrepaid(ShopDataEntry entryData)
    {
        return isWorldUnlockPrepaid(entryData.data);
    }

    public bool isWorldUnlockPrepaid(string keyStr)
    {
        // The match is a case-insensitive substring test, so the key may appear anywhere in the
        // string.
        if ( keyStr.ToLower().Contains(WorldUnlockPrepaidDataEntryIdentifierStr.ToLower()) )
        {
            return true;
        }

        return false;
    }
}
