/*
 * Holds one serialized shop listing and handles its purchase. The listing carries a key, an entry
 * type, an optional sale window, a cost type and amount, and comma-separated contents in the same
 * token format as the login bonus lists: "type:amount" currency gifts, casino coin keys, or item
 * keys, with slash alternatives resolved randomly by character gender. Its methods answer
 * availability, purchase-limit and affordability checks, produce localized name, description and
 * contents text, charge the player and grant the contents to the inventory. The contents are
 * parsed once and cached in _shopEntries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[Serializable]
public class ShopDataEntry
{
    /// <summary>
    /// The numbers are explicit because shopEntryTypeIx is cast straight to this enum.
    /// </summary>
    public enum ShopEntryType                   { ItemNormalSale = 0, TBD1 = 10, TBD2= 11, TBD3=12, Casino_Item = 20, Casino_Coin = 21, iOSTerraSale = 50, AndroidTerraSale = 51, iOSTerraIAPBonus = 60, AndroidIAPBonus = 61 }

    public string             ikey;
    public int                shopEntryTypeIx;
    /// <summary>
    /// mindate and maxdate are parsed with the format "yyyy-MM-dd H:m" in InTimeRange.
    /// </summary>
    public string             mindate;
    public string             maxdate;
    public int                costTypeIx;
    public int                cost;
    /// <summary>
    /// Comma-separated content tokens with optional '/' alternatives, resolved by ProcessData.
    /// </summary>
    public string             data;
    public string             thumbnailIkey;
    public string             nameEN;
    public string             descEN;
    public string             nameJA;
    public string             descJA;
    /// <summary>
    /// 0 or less means unlimited; see PlayerPastPurchaseLimit.
    /// </summary>
    public int                purchaseLimit;
    public ShopEntryGenderType genderType;

    [NonSerialized]
    string[]                    _shopEntries;

    public ShopEntryType shopEntryType
    {
        get
        {
            return (ShopEntryType)shopEntryTypeIx;
        }
    }

    public CurrencyType costType
    {
        get
        {
            return (CurrencyType)costTypeIx;
        }
    }

    /// <summary>
    /// Two empty bounds mean always available. A bound that fails to parse is ignored as if absent.
    /// The minimum is inclusive and the maximum exclusive, both compared with local DateTime.Now,
    /// so a max of hour 12 minute 0 closes the entry from that minute on.
    /// </summary>
    public bool InTimeRange()
    {
        if ( string.IsNullOrEmpty(mindate) &&
            string.IsNullOrEmpty(maxdate) )
        {
            return true;
        }

        bool hasMin = false;
        bool hasMax = false;

        DateTime minTime;
        if (DateTime.TryParseExact(mindate, "yyyy-MM-dd H:m", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out minTime))
        {
            hasMin = true;
        }

        DateTime maxTime;
        if (DateTime.TryParseExact(maxdate, "yyyy-MM-dd H:m", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out maxTime))
        {
            hasMax = true;
        }


        if ( hasMin &&
            System.DateTime.Now < minTime)
        {
            return false;
        }

        if ( hasMax &&
             System.DateTime.Now >= maxTime)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True for the four platform Terra sale and IAP bonus types only.
    /// </summary>
    public bool IsTerraPurchaseType()
    {
        switch (shopEntryType)
        {
            case ShopEntryType.iOSTerraSale:
            case ShopEntryType.AndroidTerraSale:
            case ShopEntryType.iOSTerraIAPBonus:
            case ShopEntryType.AndroidIAPBonus:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// A non-empty nameJA or nameEN wins. Otherwise the Terra purchase types look up ikey + "_Name"
    /// in the "ShopUI" table and all other types look it up in "ItemStrings".
    /// </summary>
    public string GetLocalizedName()
    {
        switch (shopEntryType)
        {
            case ShopEntryType.iOSTerraSale:
            case ShopEntryType.AndroidTerraSale:
            case ShopEntryType.iOSTerraIAPBonus:
            case ShopEntryType.AndroidIAPBonus:
                {
                    if (Language.CurrentLanguage() == LanguageCode.JA)
                    {
                        return string.IsNullOrEmpty(nameJA) ? Language.Get(ikey + "_Name", "ShopUI") : nameJA;
                    }
                    else
                    {
                        return string.IsNullOrEmpty(nameEN) ? Language.Get(ikey + "_Name", "ShopUI") : nameEN;
                    }
                }
            default:
                {
                    if (Language.CurrentLanguage() == LanguageCode.JA)
                    {
                        return string.IsNullOrEmpty(nameJA) ? Language.Get(ikey + "_Name", "ItemStrings") : nameJA;
                    }
                    else
                    {
                        return string.IsNullOrEmpty(nameEN) ? Language.Get(ikey + "_Name", "ItemStrings") : nameEN;
                    }
                }
                

        }
    }

    /// <summary>
    /// Same fallback order as GetLocalizedName, but the key suffix differs by table: "_Description"
    /// in "ShopUI" and "_Desc" in "ItemStrings".
    /// </summary>
    public string GetLocalizedDesc()
    {
        switch (shopEntryType)
        {
            case ShopEntryType.iOSTerraSale:
            case ShopEntryType.AndroidTerraSale:
            case ShopEntryType.iOSTerraIAPBonus:
            case ShopEntryType.AndroidIAPBonus:
                {
                    if (Language.CurrentLanguage() == LanguageCode.JA)
                    {
                        return string.IsNullOrEmpty(descJA) ? Language.Get(ikey + "_Description", "ShopUI") : descJA;
                    }
                    else
                    {
                        return string.IsNullOrEmpty(descEN) ? Language.Get(ikey + "_Description", "ShopUI") : descEN;
                    }
                }
            default:
                {
                    if (Language.CurrentLanguage() == LanguageCode.JA)
                    {
                        return string.IsNullOrEmpty(descJA) ? Language.Get(ikey + "_Desc", "ItemStrings") : descJA;
                    }
                    else
                    {
                        return string.IsNullOrEmpty(descEN) ? Language.Get(ikey + "_Desc", "ItemStrings") : descEN;
                    }
                }
                

        }
    }

    /// <summary>
    /// With a limit of 3, a third past purchase already returns true; a limit of 0 or less never
    /// blocks.
    /// </summary>
    public bool PlayerPastPurchaseLimit()
    {
        if (purchaseLimit > 0 &&
            PlayerData.instance.HasPlayerPurchasedShopEntryBefore(ikey) >= purchaseLimit)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Compares the matching balance with cost; any cost type not listed falls through to false.
    /// </summary>
    public bool PlayerHasEnoughCurrency()
    {
        switch (costType)
        {
            case CurrencyType.Luna:
                if (PlayerData.instance.luna >= cost)
                {
                    return true;
                }

                break;
            case CurrencyType.Terra:
                if (PlayerData.instance.terra >= cost)
                {
                    return true;
                }
                break;
            case CurrencyType.CasinoCoin:
                if (PlayerData.instance.coin >= cost)
                {
                    return true;
                }
                break;
            case CurrencyType.LunaGachaPrepaid:
                if (PlayerData.instance.lunaGashaponPrepaidAmount >= cost)
                {
                    return true;
                }
                break;
            case CurrencyType.TerraGachaPrepaid:
                if (PlayerData.instance.terraGashaponPrepaidAmount >= cost)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Joins the display text of every content token, using "、" for JA and ", " otherwise, in the
    /// same way as the login bonus list text.
    /// </summary>
    public string GetLocalizedShopData()
    {
        if (_shopEntries == null)
        {
            GetShopEntriesList();
        }

        string result = string.Empty;
        for (int i = 0; i < _shopEntries.Length; i++)
        {

            ItemData entryData             = null;

            CurrencyType currencyPresentType = CurrencyType.unknown;
            int currencyPresentValue = 0;

            GetEntryDetails(i, out entryData, out currencyPresentType, out currencyPresentValue);

            if (entryData == null &&
                currencyPresentValue > 0 &&
                currencyPresentType != CurrencyType.unknown)
            {
                result += PresentBoxCurrencyGift.GetLocalizedCurrencyGiftText(currencyPresentType, currencyPresentValue);
                if (i < _shopEntries.Length - 1)
                {
                    result += (Language.CurrentLanguage() == LanguageCode.JA ? "、" : ", ");
                }
            }
            else if (entryData != null)
            {
                result += entryData.localizedItemName;
                if (i < _shopEntries.Length - 1)
                {
                    result += (Language.CurrentLanguage() == LanguageCode.JA ? "、" : ", ");
                }
            }
        }

        return result;
    }

    /// <summary>
    /// ix must be between 0 and GetShopEntriesCount() - 1. For a token such as "X:500" the amount
    /// is 500 and "X" is the type name; casino coin keys give their embedded count, and anything
    /// else is looked up as an item.
    /// </summary>
    public void GetEntryDetails(int ix, out ItemData itemdata, out CurrencyType currencyPresentType, out int currencyPresentValue)
    {
        if (_shopEntries == null)
        {
            GetShopEntriesList();
        }

        if ( _shopEntries[ix].Contains(":"))
        {
            int ixOfColon = _shopEntries[ix].LastIndexOf(':');
            int result = 0;
            int.TryParse(_shopEntries[ix].Substring(ixOfColon + 1, _shopEntries[ix].Length - (ixOfColon + 1)), out result);
            currencyPresentValue = result;
            currencyPresentType = PresentBoxCurrencyGift.PresentTypeFromString(_shopEntries[ix].Substring(0,ixOfColon));
            itemdata = null;
        }
        else if(ShopDataManager.isCasinoCoin( _shopEntries[ix] ))
        {
            currencyPresentValue = ShopDataManager.GetItemCountFromIkey(_shopEntries[ix], "casinocoin_");
            currencyPresentType = CurrencyType.CasinoCoin;
            itemdata = null;
        }
        else
        {
            itemdata            = ItemDatabase.Instance.GetItem(_shopEntries[ix]);
            currencyPresentType = CurrencyType.unknown;
            currencyPresentValue = 0;
        }
    }

    /// <summary>
    /// Charges cost in the currency named by costType; only the same five types checked by
    /// PlayerHasEnoughCurrency are handled, and any other type charges nothing.
    /// </summary>
    public void DoCostToPlayer()
    {
        switch (costType)
        {
            case CurrencyType.Luna:
                PlayerData.instance.IncreaseLuna(-1 *cost);
                break;
            case CurrencyType.Terra:
                PlayerData.instance.DecreaseTerra(-1 * cost);
                break;
            case CurrencyType.CasinoCoin:
                PlayerData.instance.DecreaseCoin(-1 * cost);
                break;
            case CurrencyType.LunaGachaPrepaid:
                PlayerData.instance.lunaGashaponPrepaidAmount -= cost;
                break;
            case CurrencyType.TerraGachaPrepaid:
                PlayerData.instance.terraGashaponPrepaidAmount -= cost;
                break;
        }

    }

    /// <summary>
    /// Grants every parsed content entry in order through DoEntryToInventory.
    /// </summary>
    public void DoAllEntriesToInventory()
    {
        if (_shopEntries == null)
        {
            GetShopEntriesList();
        }

        for (int i = 0; i < _shopEntries.Length; i++)
        {
            DoEntryToInventory(i);
        }
    }

    /// <summary>
    /// Unlike the login bonus, contents go straight to the player through GrantCurrency or
    /// GrantItem rather than to the present box; a token resolving to nothing grants nothing.
    /// </summary>
    public void DoEntryToInventory(int ix)
    {
        if (_shopEntries == null)
        {
            GetShopEntriesList();
        }

        ItemData itemData = null;

        CurrencyType currencyType = CurrencyType.unknown;
        int currencyPresentValue = 0;

        GetEntryDetails(ix, out itemData, out currencyType, out currencyPresentValue);

        if (itemData == null &&
            currencyPresentValue > 0 &&
            currencyType != CurrencyType.unknown)
        {
            PlayerData.instance.GrantCurrency(currencyType, currencyPresentValue);
        }
        else if (itemData != null)
        {
            PlayerData.instance.GrantItem(itemData);
        }

    }

    public int GetShopEntriesCount()
    {
        if (_shopEntries == null)
        {
            GetShopEntriesList();
        }

        return _shopEntries.Length;
    }

    /// <summary>
    /// The first call fixes the random alternative picks for this instance; the cache is
    /// NonSerialized, so a reloaded entry picks again.
    /// </summary>
    public string[] GetShopEntriesList()
    {
       
        if (_shopEntries == null)
        {
            _shopEntries = ProcessData(data);
        }

        return _shopEntries;
    }

    /// <summary>
    /// Splits on ',' and replaces each '/' group with a random alternative that is not culled for
    /// the player's gender. If every alternative is culled, the first one listed is used. For
    /// "a/b", where b is culled, the result is always a.
    /// </summary>
    public static string[] ProcessData(string sourceData)
    {
        string[] entries = sourceData.Split(',');

        for (int i = 0; i < entries.Length; i++)
        {
            string entry = entries[i];

            if (entry.Contains("/"))
            {
                List<string> splitList = new List<string>(entry.Split('/'));

                // Iterates from the end so removals do not skip the element that shifts into a
                // removed slot.
                for (int j = splitList.Count - 1; j >= 0; --j)
                {
                    if (ShouldCullRandomizedValue(splitList[j]))
                    {
                        splitList.RemoveAt(j);
                    }
                }
                

                if (splitList.Count <= 0)
                {
                    entries[i] = entry.Split('/')[0];
                }
                else
                {
                    // The integer Random.Range excludes its maximum, so the index is always within
                    // splitList.
                    entries[i] = splitList[UnityEngine.Random.Range(0, splitList.Count)];
                }


            }
        }


        return entries;
    }

    /// <summary>
    /// True only for a known, non-consumable item whose gender is the opposite of the player's
    /// character; unknown keys and currency tokens are kept.
    /// </summary>
    static bool ShouldCullRandomizedValue(string value)
    {
        ItemData itemData = ItemDatabase.Instance.GetItem(value);
        if (itemData != null)
        {
            if (itemData.isConsumable ||
               itemData.gender == ItemGenderType.anyGender ||
               (itemData.gender == ItemGenderType.Male && PlayerData.instance.characterIsMale) ||
                (itemData.gender == ItemGenderType.Female && !PlayerData.instance.characterIsMale)
               )
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        return false;
    }
}
