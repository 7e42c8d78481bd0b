/*
 * Holds one day's login bonus, parsed from serialized fields: a hyphen-separated date, a type
 * index, and two comma-separated reward lists, one in data and one in dokiDokiData. Each reward
 * list is parsed lazily by ProcessData on first use and cached in a non-serialized array.
 * Slash-separated alternatives are reduced to one random pick, so every later call sees the same
 * rewards. GetBonusDetails sorts one parsed token into a "type:amount" currency gift, a casino
 * coin key or an item key. The localized text builders and the present-box granting methods all
 * rely on it. The date accessors parse on demand and return 0 or DateTime.MinValue when parsing
 * fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LoginBonusEntry
{
    /// <summary>
    /// Read as year, month and day fields separated by '-', in that order; the date accessors below
    /// index the split result 0, 1 and 2.
    /// </summary>
    public string date;
    // ReSharper disable once InconsistentNaming
    public int    typeIx;
    /// <summary>
    /// Comma-separated reward tokens; a token holding '/' lists alternatives from which ProcessData
    /// keeps one.
    /// </summary>
    public string data;
    /// <summary>
    /// Same token format as data, but parsed into the separate _dokidokiRewards cache.
    /// </summary>
    public string dokiDokiData;

    // ReSharper disable once InconsistentNaming
    [NonSerialized]
    int _dateMonth;

    // ReSharper disable once InconsistentNaming
    [NonSerialized]
    int _dateDay;

    // ReSharper disable once InconsistentNaming
    [NonSerialized]
    bool _dateTimeSet;

    // ReSharper disable once InconsistentNaming
    [NonSerialized]
    DateTime _dateTime;

    // ReSharper disable once InconsistentNaming
    [NonSerialized]
    string[] _normalRewards;

    // ReSharper disable once InconsistentNaming
    [NonSerialized]
    string[] _dokidokiRewards;

    public int dateYear
    {
        get
        {
            try
            {
                // Not cached, so the string is split on every call; a null date, missing field or
                // non-numeric text all land in the catch and give 0.
                return int.Parse(date.Split('-')[0]);
            }
            catch
            {
                return 0;
            }
        }
    }

    public int dateMonth
    {
        get
        {
            try
            {
                // Zero doubles as the "not parsed yet" marker, so a failed or zero parse is simply
                // retried on the next call.
                if (_dateMonth == 0)
                {
                    _dateMonth = int.Parse(date.Split('-')[1]);
                }

                return _dateMonth;
            }
            catch
            {
                return 0;
            }
        }
    }

    public int dateDay
    {
        get
        {
            try
            {
                if (_dateDay == 0)
                {
                    _dateDay = int.Parse(date.Split('-')[2]);
                }

                return _dateDay;
            }
            catch
            {
                return 0;
            }
        }
    }

    public DateTime dateTime
    {
        get
        {
            try
            {
                // A separate flag marks the cache because an exception thrown before the flag is
                // set leaves it false, so the next call tries again.
                if (!_dateTimeSet)
                {
                    var dateSplit = date.Split('-');
                    // The DateTime constructor throws for out-of-range parts such as month 13 or
                    // day 32, which the catch turns into DateTime.MinValue.
                    _dateTime    = new DateTime(int.Parse(dateSplit[0]), int.Parse(dateSplit[1]), int.Parse(dateSplit[2]));
                    _dateTimeSet = true;
                }

                return _dateTime;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
    }

    public LoginBonusTypes bonusType
    {
        get { return (LoginBonusTypes) typeIx; }
    }

    /// <summary>
    /// Returns the display text for reward ix of the dokiDokiData list. Currency tokens give the
    /// gift text, item keys give the item name, and anything else, including an index past the end,
    /// gives an empty string.
    /// </summary>
    public string GetLocalizedDokiDokiGame(int ix)
    {
        if (_dokidokiRewards == null)
        {
            GetDokiDokiBonusesList();
        }


        ItemData itemData = null;

        CurrencyType currencyType = CurrencyType.unknown;
        int currencyPresentValue = 0;

        GetBonusDetails(ix, false, out itemData, out currencyType, out currencyPresentValue);

        // The gift branch needs a positive amount and a recognized type; a token whose amount
        // parses to 0 falls through and, with no item, yields an empty string.
        if (itemData == null &&
            currencyPresentValue > 0 &&
            currencyType != CurrencyType.unknown)
        {
            return PresentBoxCurrencyGift.GetLocalizedCurrencyGiftText(currencyType, currencyPresentValue);
        }

        if (itemData != null)
        {
            return itemData.localizedItemName;
        }

        return string.Empty;
    }
    
    /// <summary>
    /// Builds one display string from every reward in data, joined with "、" when the current
    /// language is JA and ", " otherwise.
    /// </summary>
    public string GetLocalizedMyPageBonusList()
    {
        if (_normalRewards == null)
        {
            GetMyPageBonusesList();
        }

        string result = string.Empty;
        for (int i = 0; i < _normalRewards.Length; i++)
        {

            ItemData itemData = null;

            CurrencyType currencyType = CurrencyType.unknown;
            int currencyPresentValue = 0;

            GetBonusDetails(i, true, out itemData, out currencyType, out currencyPresentValue);

            if (itemData == null &&
                currencyPresentValue > 0 &&
                currencyType != CurrencyType.unknown)
            {
                result += PresentBoxCurrencyGift.GetLocalizedCurrencyGiftText(currencyType, currencyPresentValue);
				if (i < _normalRewards.Length - 1)
				{
					result += (Language.CurrentLanguage() == LanguageCode.JA ? "、" : ", ");
				}
			}
            else if (itemData != null)
            {
                result += itemData.localizedItemName;
                if (i < _normalRewards.Length - 1)
                {
                    result += (Language.CurrentLanguage() == LanguageCode.JA ? "、" : ", ");
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Resolves one parsed token to either an item or a currency amount. The currency outputs are
    /// always CurrencyType.unknown and 0 when an item is returned, and itemdata is always null when
    /// a currency is returned. Callers test itemdata for null first.
    /// </summary>
    public void GetBonusDetails(int ix, bool myPageBonusData, out ItemData itemdata, out CurrencyType currencyPresentType, out int currencyPresentValue)
    {
        string[] bonuses = myPageBonusData ? GetMyPageBonusesList() : GetDokiDokiBonusesList();

        // An index at or past the end yields null, unknown and 0, which every caller treats as
        // "nothing to show or grant".
        if (bonuses == null || ix >= bonuses.Length)
        {
            itemdata             = null;
            currencyPresentType  = CurrencyType.unknown;
            currencyPresentValue = 0;
            return;
        }

        // For a token such as "X:500", lastColonIx is 1, the amount parses from "500", and "X" is
        // passed as the type name. Because LastIndexOf is used, any earlier colons stay in the
        // type part. A non-numeric amount leaves 0.
        if (bonuses[ix].Contains(":"))
        {
            int lastColonIx = bonuses[ix].LastIndexOf(':');
            int result      = 0;
            int.TryParse(bonuses[ix].Substring(lastColonIx + 1, bonuses[ix].Length - (lastColonIx + 1)), out result);
            currencyPresentValue = result;
            currencyPresentType  = PresentBoxCurrencyGift.PresentTypeFromString(bonuses[ix].Substring(0, lastColonIx));
            itemdata             = null;
        }
        else if (ShopDataManager.isCasinoCoin(bonuses[ix]))
        {
            currencyPresentValue = ShopDataManager.GetItemCountFromIkey(bonuses[ix], "casinocoin_");
            currencyPresentType  = CurrencyType.CasinoCoin;
            itemdata             = null;
        }
        else
        {
            // Any other token is looked up as an item key; callers treat a null result as an empty
            // reward.
            itemdata             = ItemDatabase.Instance.GetItem(bonuses[ix]);
            currencyPresentType  = CurrencyType.unknown;
            currencyPresentValue = 0;
        }
    }

    /// <summary>
    /// Grants every reward of one list to the present box, using the data list by default and
    /// dokiDokiData when false.
    /// </summary>
    public void DoAllBonusesToPresentBox(bool myPageBonusData = true)
    {
        var bonuses = myPageBonusData ? GetMyPageBonusesList() : GetDokiDokiBonusesList();

        for (int i = 0; i < bonuses.Length; i++)
        {
            if (myPageBonusData)
            {
                DoMyPageBonusToPresentBox(i);
            }
            else
            {
                DoDokiDokiBonusToPresentBox(i);
            }
        }
    }

    /// <summary>
    /// Sends reward ix of the data list to the player's present box with the source tag
    /// "LoginBonusPresent"; a token resolving to nothing grants nothing.
    /// </summary>
    public void DoMyPageBonusToPresentBox(int ix)
    {
        if (_normalRewards == null)
        {
            GetMyPageBonusesList();
        }

        ItemData itemData = null;

        CurrencyType currencyType = CurrencyType.unknown;
        int currencyPresentValue = 0;

        GetBonusDetails(ix, true, out itemData, out currencyType, out currencyPresentValue);

        if (itemData == null &&
            currencyPresentValue > 0 &&
            currencyType != CurrencyType.unknown)
        {
            PlayerData.instance.GrantPresentBoxCurrency(currencyType, currencyPresentValue, "LoginBonusPresent", null);
        }
        else if (itemData != null)
        {
            PlayerData.instance.GrantPresentBox(itemData, "LoginBonusPresent");
        }
    }

    /// <summary>
    /// Same as DoMyPageBonusToPresentBox but reads from the dokiDokiData list.
    /// </summary>
    public void DoDokiDokiBonusToPresentBox(int ix)
    {
        if (_dokidokiRewards == null)
        {
            GetDokiDokiBonusesList();
        }

        ItemData itemData = null;

        CurrencyType currencyType = CurrencyType.unknown;
        int currencyPresentValue = 0;

        GetBonusDetails(ix, false, out itemData, out currencyType, out currencyPresentValue);

        if (itemData == null &&
            currencyPresentValue > 0 &&
            currencyType != CurrencyType.unknown)
        {
            PlayerData.instance.GrantPresentBoxCurrency(currencyType, currencyPresentValue, "LoginBonusPresent", null);
        }
        else if (itemData != null)
        {
            PlayerData.instance.GrantPresentBox(itemData, "LoginBonusPresent");
        }
    }

    /// <summary>
    /// Triggers the lazy parse, so the count matches the indexes GetBonusDetails accepts.
    /// </summary>
    public int GetDokiDokiBonusesCount()
    {
        if (_dokidokiRewards == null)
        {
            GetDokiDokiBonusesList();
        }

        return _dokidokiRewards.Length;
    }

    public int GetMyPageBonusesCount()
    {
        if (_normalRewards == null)
        {
            GetMyPageBonusesList();
        }

        return _normalRewards.Length;
    }

    /// <summary>
    /// The first call fixes the random picks; because the cache is NonSerialized, a freshly
    /// deserialized instance rolls them again.
    /// </summary>
    public string[] GetDokiDokiBonusesList()
    {
        if (_dokidokiRewards == null)
        {
            _dokidokiRewards = ProcessData(dokiDokiData);
        }

        return _dokidokiRewards;
    }

    public string[] GetMyPageBonusesList()
    {
        if (_normalRewards == null)
        {
            _normalRewards = ProcessData(data);
        }

        return _normalRewards;
    }

    /// <summary>
    /// Splits on ',' and replaces each token holding '/' with one surviving alternative. For
    /// "a/b/c" where b is culled for the current character, a or c is picked. If every alternative
    /// is culled, the first one listed is kept anyway. An empty token list is not possible because
    /// Split always returns at least one element.
    /// </summary>
    string[] ProcessData(string sourceData)
    {
        string[] entries = sourceData.Split(',');

        for (int i = 0; i < entries.Length; i++)
        {
            var entry = entries[i];

            if (entry.Contains("/"))
            {
                var splitList = new List<string>(entry.Split('/'));

                // Walks backwards so RemoveAt does not shift the indexes still to be visited.
                for (var j = splitList.Count - 1; j >= 0; --j)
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
                    // The integer overload of Random.Range excludes the upper bound, so the pick
                    // is always a valid index.
                    entries[i] = splitList[UnityEngine.Random.Range(0, splitList.Count)];
                }
            }
        }


        return entries;
    }

    /// <summary>
    /// Returns true only for a known, non-consumable item locked to the other gender than the
    /// player's character. Unknown keys, such as currency tokens, are never culled.
    /// </summary>
    bool ShouldCullRandomizedValue(string value)
    {
        var itemData = ItemDatabase.Instance.GetItem(value);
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
