/*
 * Serializable data for currency gifts in the present box and for the player's item inventory and
 * equipped slots. PresentBoxCurrencyGift maps a currency type to a thumbnail prefab, display text
 * and server string forms. Accepting a gift grants the currency through the PlayerData singleton,
 * then removes the gift from PlayerData's currencyPresents and saves. CharacterEquipment keeps one
 * master item list, plus the instance ids held in five clothing slots and a weapon slot, where
 * "default" marks an empty slot. During a stage the filtered inventory view reads a separate
 * in-game list instead: MakeIngameInventory builds it, UpdateIngameInventory refreshes it, and
 * UnmakeIngameInventory merges it back and drops it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using System.Runtime.Serialization.Formatters.Binary;


[Serializable]
public class PresentBoxCurrencyGift
{
    private enum PresentType
    {
        Terra,
        Luna
    }

    /// <summary>
    /// Marked NonSerialized, so the serializer does not write it; only OnDeserialized reads it.
    /// </summary>
    [NonSerializedAttribute] private PresentType presentType;

    public CurrencyType presentCurrencyType;
    public int presentIntData;
    public string presentReason;
    public string presentTimeGiven;
	/// <summary>
	/// Every new gift starts flagged as new; the shown code never clears the flag.
	/// </summary>
	public bool isNewlyAdded = true;


    /// <summary>
    /// Each listed currency loads a prefab under ItemThumbnail/. Any other type, such as
    /// CurrencyType.unknown, returns null, so callers must handle a null prefab.
    /// </summary>
    public static GameObject GetResourceForCurrency(CurrencyType pType)
    {
        switch (pType)
        {
            case CurrencyType.Terra:
                return Resources.Load<GameObject>("ItemThumbnail/currencyTerra");

            case CurrencyType.Luna:
                return Resources.Load<GameObject>("ItemThumbnail/currencyLuna");
			
			case CurrencyType.TerraGachaPrepaid:
				return Resources.Load<GameObject>("ItemThumbnail/currencyTerraGachaPrepaid");

			case CurrencyType.LunaGachaPrepaid:
				return Resources.Load<GameObject>("ItemThumbnail/currencyLunaGachaPrepaid");
			
			case CurrencyType.CasinoCoin:
				return Resources.Load<GameObject>("ItemThumbnail/casinocoin");

            case CurrencyType.ContinuePrepaid:
                return Resources.Load<GameObject>("ItemThumbnail/currencyContinuePrepaid");

            case CurrencyType.worldUnlockPrepaid:
                return Resources.Load<GameObject>("ItemThumbnail/currencyWorldUnlockPrepaid");
                    
            default:
                return null;
        }
    }
	
	/// <summary>
	/// Most types render as the amount in "N0" format followed by the localized currency name, e.g.
	/// 12345 Terra gives "12,345 Terra" under an English culture. CasinoCoin instead passes the
	/// amount as {0} into a localized format string. ContinuePrepaid, worldUnlockPrepaid and other
	/// unlisted types return only the formatted number.
	/// </summary>
	public static string GetLocalizedCurrencyGiftText (CurrencyType pType, int pIntData)
	{
		switch (pType)
		{
			case CurrencyType.Terra:
				return pIntData.ToString("N0") + " " + Language.Get("Terra", "CommonStrings");
				
			case CurrencyType.Luna:
				return pIntData.ToString("N0") + " " + Language.Get("Luna", "CommonStrings");

			case CurrencyType.CasinoCoin:
				return String.Format(Language.Get("CasinoCoinPriceTag", "CommonStrings"), pIntData);
			
			case CurrencyType.TerraGachaPrepaid:
				return pIntData.ToString("N0") + " " + Language.Get("TerraGachaPrepaid", "CommonStrings");
			
			case CurrencyType.LunaGachaPrepaid:
				return pIntData.ToString("N0") + " " + Language.Get("LunaGachaPrepaid", "CommonStrings");
			
			default:
				return pIntData.ToString("N0");
		}
	}
	
	/// <summary>
	/// Recomputed on every read from the current type and amount.
	/// </summary>
	public string localizedItemName => GetLocalizedCurrencyGiftText(presentCurrencyType, presentIntData);


    /// <summary>
    /// Matching lowercases the input first, so case is ignored. Several spellings map to one type,
    /// e.g. "premium_currency" and "TERRA" both give Terra, and "continue_prepaid" and
    /// "ContinuePrepaid" both give ContinuePrepaid. Any other text gives CurrencyType.unknown. A
    /// null string throws at ToLower.
    /// </summary>
    public static CurrencyType PresentTypeFromString(string str)
    {
            if (str.ToLower() == "terra")
                return CurrencyType.Terra;
            else if (str.ToLower() == "premium_currency")
                return CurrencyType.Terra;

            else if (str.ToLower() == "luna")
                return CurrencyType.Luna;

            else if (str.ToLower() == "casinocoin_")
                return CurrencyType.CasinoCoin;
			
			else if (str.ToLower() == "terra_gacha_prepaid")
                return CurrencyType.TerraGachaPrepaid;
			
			else if (str.ToLower() == "luna_gacha_prepaid")
                return CurrencyType.LunaGachaPrepaid;
			
			else if (str.ToLower() == "terragachaprepaid")
                return CurrencyType.TerraGachaPrepaid;
			
			else if (str.ToLower() == "lunagachaprepaid")
                return CurrencyType.LunaGachaPrepaid;

            else if (str.ToLower() == "continueprepaid")
                return CurrencyType.ContinuePrepaid;

            else if (str.ToLower() == "worldunlockprepaid")
                return CurrencyType.worldUnlockPrepaid;

            else if (str.ToLower() == "continue_prepaid")
                return CurrencyType.ContinuePrepaid;
            
            else if (str.ToLower() == "worldunlock_prepaid")
                return CurrencyType.worldUnlockPrepaid;

            else
                return CurrencyType.unknown;
    }


    public void OnDeserialized()
    {
        // Only a gift whose currency type still holds the enum's zero value is touched; any other
        // stored type is kept as is.
        if (presentCurrencyType == default(CurrencyType))
        {
            // attempt to convert old enum class to new dictionary-based currency class
            if (presentType == PresentType.Luna)
            {
                presentCurrencyType = CurrencyType.Luna;
            }
        }
    }


    // presentBox specific functions

    public void AcceptPresent(bool autoDelete = true)
    {
        // The currency is granted before deletion, so with autoDelete false the gift stays in
        // currencyPresents and the caller must remove it.
        PlayerData.instance.GrantCurrency(presentCurrencyType, presentIntData);
        if (autoDelete == true)
        {
            DeletePresent();
        }
    }

    public void DeletePresent()
    {
        PlayerData.instance.currencyPresents.Remove(this);
        // The flag is set to false immediately before the save call, so the save sees it cleared.
        PlayerData.instance.delayPlayerPrefsSave = false;
        PlayerData.instance.SavePlayerDataToPlayerPrefs();
    }
}

[Serializable]
public class CharacterEquipment
{
	/// <summary>
	/// Sentinel for an empty slot. Equip, IsAnyEquipmentCover and EquipFirstItemInInventory compare
	/// slot values against it.
	/// </summary>
	private const string defaultItemString = "default";

	/// <summary>
	/// Null outside a stage. MakeIngameInventory fills it with the same ItemDataInstance objects
	/// held in _inventory, so flag changes on an item show in both lists. UnmakeIngameInventory
	/// sets it back to null.
	/// </summary>
	List<ItemDataInstance> _inventoryIngame;
	/// <summary>
	/// Chooses which list the inventory property filters.
	/// </summary>
	bool _ingameMode = false;
	
	/// <summary>
	/// Master list. It also holds present boxes and removed items; the properties below filter them
	/// out.
	/// </summary>
	List<ItemDataInstance> _inventory = new List<ItemDataInstance>();
	/// <summary>
	/// Slot fields hold item instance ids, not iKeys.
	/// </summary>
	public string hair;
	public string face;
	public string top;
	public string bottom;
	public string shoes;

	/// <summary>
	/// Only Equip and IsEquip touch the weapon slot. The JSON, iKey and sync methods cover the five
	/// clothing slots only.
	/// </summary>
	public string weapon;
	
	public CharacterEquipment()
	{
		hair = defaultItemString;
		face = defaultItemString;
		top = defaultItemString;
		bottom = defaultItemString;
		shoes = defaultItemString;
		
		weapon = defaultItemString;
	}
	
	public bool ingameMode { get { return _ingameMode; } }
    /// <summary>
    /// AsReadOnly wraps the live list, so later adds and removes show through the wrapper.
    /// </summary>
    public ReadOnlyCollection<ItemDataInstance> inventoryRaw { get { return _inventory.AsReadOnly(); } }
    public ReadOnlyCollection<ItemDataInstance> inventoryIngameRaw { get { return _inventoryIngame?.AsReadOnly(); } }

	//output this entire inventory without present boxes
    public ReadOnlyCollection<ItemDataInstance> inventory
    {
    	get {
			// In-game mode with a null in-game list makes Where throw, so MakeIngameInventory must
			// run before EnterIngame, and ExitIngame must run before or with
			// UnmakeIngameInventory.
			List<ItemDataInstance> working = _ingameMode ? _inventoryIngame : _inventory;
    		// ToList takes a snapshot, so later list changes do not appear in a collection already
    		// returned.
    		return working.Where(p => !p.isPresent && !p.isRemoved).ToList().AsReadOnly();
		}
    }
	/// <summary>
	/// The present-box and recycle-bin views always read the master list, whatever the mode.
	/// </summary>
	public ReadOnlyCollection<ItemDataInstance> newlyAddedPresentBoxes 
	{
		get { return _inventory.Where(p => p.isPresent && !p.isRemoved && p.isNewlyAdded).ToList().AsReadOnly(); }
	}
    public ReadOnlyCollection<ItemDataInstance> presentBoxes 
	{ 
		get { return _inventory.Where(p => p.isPresent && !p.isRemoved).ToList().AsReadOnly(); }
	}
    public ReadOnlyCollection<ItemDataInstance> recyclesBin 
	{ 
		get { return _inventory.Where(p => p.isRemoved).ToList().AsReadOnly(); }
	}

	/// <summary>
	/// Linear search of the master list, presents and removed items included; the first match wins.
	/// A slot holding "default" matches no instance and yields an empty string.
	/// </summary>
	public string GetItemInstanceiKey(string id)
	{
		foreach (ItemDataInstance idi in _inventory) 
		{
			if (idi.instanceId == id) return idi.iKey;
		}
		return string.Empty;
	}
	
	public ItemDataInstance GetItemInstance(string id)
	{
		foreach (ItemDataInstance idi in _inventory) 
		{
			if (idi.instanceId == id) return idi;
		}
		return null;
	}
	
    /// <summary>
    /// The delimiter is returned even when no instance matches, so every slot keeps its position in
    /// the joined string.
    /// </summary>
    private string CurrentlyEquipedItemIkeys_Helper(string itemId, string delimiter)
    {
        ItemDataInstance is_ = GetItemInstance(itemId);
        if (is_ != null)
        {
            return is_.iKey + delimiter;
        }
        return delimiter;
    }
    /// <summary>
    /// Order is hair, face, top, bottom, shoes, with "" for a slot that has no matching instance.
    /// </summary>
    public string[] CurrentlyEquipedItemIkeysArr()
    {
            string[] eq = new string[5];
            eq[0] = GetItemInstanceiKey(hair);
            eq[1] = GetItemInstanceiKey(face);
            eq[2] = GetItemInstanceiKey(top);
            eq[3] = GetItemInstanceiKey(bottom);
            eq[4] = GetItemInstanceiKey(shoes);
            return eq;
    }
    /// <summary>
    /// Example: all slots empty gives ",,,," (four commas, none trailing). Only hair set to an item
    /// with iKey "h1" gives "h1,,,,".
    /// </summary>
    public string CurrentlyEquipedItemIkeys() {
            string ret = "";
            ret += CurrentlyEquipedItemIkeys_Helper(hair, ",");
            ret += CurrentlyEquipedItemIkeys_Helper(face, ",");
            ret += CurrentlyEquipedItemIkeys_Helper(top, ",");
            ret += CurrentlyEquipedItemIkeys_Helper(bottom, ",");
            ret += CurrentlyEquipedItemIkeys_Helper(shoes, "");
            return ret;
    }
	
	//call from play store purchase item from server, to equip soon-bought items
    public void EquipByIkeys(string[] ikeys)
    {
        if (ikeys.Length <= 0) return;
        foreach (string ikey in ikeys)
        {
            if (string.IsNullOrEmpty(ikey)) continue;
            foreach (ItemDataInstance is_ in _inventory)
            {
                if (is_.iKey == ikey)
                {
                    Equip(is_, is_.type);
                    break;
                }
            }
        }
    }

	
	//FOR INVENTORY SETUP
	public void AddItemToInventory(ItemDataInstance item)
	{
		_inventory.Add(item);
	}
	
	/// <summary>
	/// If the removed item filled a slot, the first remaining visible item of that type is equipped
	/// there, or the slot becomes "default". Slots are checked in the order face, top, hair,
	/// bottom, shoes, and only the first matching slot is reset. The result reports only whether
	/// the list removal succeeded.
	/// </summary>
	public bool RemoveItemFromInventory(ItemDataInstance item)
	{
		bool success = _inventory.Remove(item);
		
		if(this.face == item.instanceId)
		{
			EquipFirstItemInInventory(ItemType.Face);
		}
		else if(this.top == item.instanceId)
		{
			EquipFirstItemInInventory(ItemType.Tops);
		}
		else if(this.hair == item.instanceId)
		{
			EquipFirstItemInInventory(ItemType.Hair);
		}
		else if(this.bottom == item.instanceId)
		{
			EquipFirstItemInInventory(ItemType.Bottoms);
		}
		else if(this.shoes == item.instanceId)
		{
			EquipFirstItemInInventory(ItemType.Shoes);
		}
		
		return success;
	}
	
	public void RemovePresentBox(string id)
	{
		ItemDataInstance item = GetItemInstance(id);
		// Only items flagged as presents are removed. Equipment slots are left alone and nothing
		// is saved.
		if (item != null && item.isPresent)
			_inventory.Remove(item);
	}

	public void AssignInventoryData(List<ItemDataInstance> inventoryData)
	{
			// Stores the caller's list itself, so later changes through either reference affect
			// both.
			_inventory = inventoryData;
	}
	public void AssignIngameInventoryData(List<ItemDataInstance> inventoryData)
	{
			_inventoryIngame = inventoryData;
	}
	
	public void InventorySynced()
	{
	}

	public void ForceInventoryToSync()
	{
	}
		
	//is this item within the current equipment?
	public bool IsEquip(string id)
	{
		// Passing "default" returns true whenever any slot is empty.
		if(id == hair || id == face || id == top || id == bottom || id == shoes || id == weapon)
			return true; 
		else
			return false;
	}

	//FOR SAVING DATA ONLY!
	public string ToJSON()
	{
            // Example output: {"hair": "default", "face": "default", ...}. The weapon slot is not
            // written.
            return "{" + string.Format("\"hair\": \"{0}\", \"face\": \"{1}\", \"top\": \"{2}\", \"bottom\": \"{3}\", \"shoes\": \"{4}\"",
			     hair,face,top,bottom,shoes)+ "}";
	}
	
	//FOR DEFAULT INITIAL ONLY!
	public void FromJSON(string jsonString)
	{
        // Only the five clothing slots are read, each trimmed; weapon keeps its value.
        var e = JSON.ParseJSON(jsonString);
        hair = e["hair"].ToString().Trim();
        face = e["face"].ToString().Trim();
        top = e["top"].ToString().Trim();
        bottom = e["bottom"].ToString().Trim();
        shoes = e["shoes"].ToString().Trim();
	}

	//FOR ITEM CONSUMPTION ONLY -- WILL BE REMAPPED UPON EQUIPMENT SYNC
	public bool Consume(string instanceId)
	{
		// Searches the visible view, which is the in-game list in in-game mode. Only the first
		// match is consumed and saved; false means no match.
		var ipi = inventory;
		foreach (var i in ipi)
		{
			if (i.instanceId == instanceId) 
			{
				i.Consume();
				PlayerData.instance.SavePlayerDataToPlayerPrefs();
				return true;
			}
		}
		return false;
	}
	
	public string GetTicketInstanceIdString(TicketType ticketType)
	{
		string ret = string.Empty;
		string ticketIKeyString = GetTicketNameString(ticketType);
		// Returns the instance id of the first visible item whose iKey equals the ticket name. If
		// there is none, or the ticket type has no name, it returns an empty string.
		foreach (ItemDataInstance idi in inventory)
		{
			if (idi.iKey == ticketIKeyString) 
			{
				ret = idi.instanceId;
				return ret;
			}
		}
		ret = string.Empty;
		return ret;
	}
	
	public string GetTicketNameString(TicketType ticketType)
	{
		string ticketNameString = string.Empty;
		// Ticket types not listed leave the name empty, so no iKey matches later.
		switch (ticketType)
		{
			case TicketType.GameContinue: ticketNameString = "continuePrepaid"; break;
			case TicketType.WorldUnlock: ticketNameString = "worldUnlockPrepaid"; break;
			
		}
		return ticketNameString;
	}
	
	/// <summary>
	/// For the slot type asked about, each other clothing slot that is not "default" is asked
	/// whether its item covers that type. If a slot id has no instance, GetItemInstance returns
	/// null and the property access throws. The catch then returns false and the remaining slots
	/// are not checked.
	/// </summary>
	public bool IsAnyEquipmentCover(ItemType typeToCover)
	{
        try
        {
            switch (typeToCover)
            {
                case ItemType.Hair:
                    if (face != defaultItemString && GetItemInstance(face).coversHair) return true;
                    if (top != defaultItemString && GetItemInstance(top).coversHair) return true;
                    if (bottom != defaultItemString && GetItemInstance(bottom).coversHair) return true;
                    if (shoes != defaultItemString && GetItemInstance(shoes).coversHair) return true;
                    break;
                case ItemType.Face:
                    if (hair != defaultItemString && GetItemInstance(hair).coversFace) return true;
                    if (top != defaultItemString && GetItemInstance(top).coversFace) return true;
                    if (bottom != defaultItemString && GetItemInstance(bottom).coversFace) return true;
                    if (shoes != defaultItemString && GetItemInstance(shoes).coversFace) return true;
                    break;
                case ItemType.Tops:
                    if (hair != defaultItemString && GetItemInstance(hair).coversTop) return true;
                    if (face != defaultItemString && GetItemInstance(face).coversTop) return true;
                    if (bottom != defaultItemString && GetItemInstance(bottom).coversTop) return true;
                    if (shoes != defaultItemString && GetItemInstance(shoes).coversTop) return true;
                    break;
                case ItemType.Bottoms:
                    if (hair != defaultItemString && GetItemInstance(hair).coversBottom) return true;
                    if (face != defaultItemString && GetItemInstance(face).coversBottom) return true;
                    if (top != defaultItemString && GetItemInstance(top).coversBottom) return true;
                    if (shoes != defaultItemString && GetItemInstance(shoes).coversBottom) return true;
                    break;
                case ItemType.Shoes:
                    if (hair != defaultItemString && GetItemInstance(hair).coversShoes) return true;
                    if (face != defaultItemString && GetItemInstance(face).coversShoes) return true;
                    if (top != defaultItemString && GetItemInstance(top).coversShoes) return true;
                    if (bottom != defaultItemString && GetItemInstance(bottom).coversShoes) return true;
                    break;
            }
        }
        catch (Exception)
        {
            return false;
        }
		
		return false;
	}
	
	
	
	//extension of inventory calls remapping
	//from instanceid (local) to instanceid (server)
	//used because server's id and client's id is not sync with
	//purchasing items when offline or simply not syncing with server
	public void EquipmentSync( string id, string serverId)
	{
		// Each clothing slot is checked on its own, so every slot holding the old id is rewritten.
		// The weapon slot is not remapped.
		if(face == id)
		{
			face = serverId;
		}
		
		if(top == id)
		{
			top = serverId;
		}
		
		if(bottom == id)
		{
			bottom = serverId;
		}
		
		if(hair == id)
		{
			hair = serverId;
		}
		
		if(shoes == id)
		{
			shoes = serverId;
		}	
	}
	
	/// <summary>
	/// Uses the first visible item of the type. The slot changes without calling the item's Equip
	/// and without saving. It returns null when the slot falls back to "default"; other types
	/// assign no slot but still return the item found.
	/// </summary>
	public ItemDataInstance EquipFirstItemInInventory(ItemType type)
	{
		string id = string.Empty;
		
		ItemDataInstance idi = inventory.FirstOrDefault(p => p.type == type);
		
		if(idi == null)
		{
			id = defaultItemString; //keep it simple in syncinc string here.
		}
		else
		{
			id = idi.instanceId;
		}
		
		if(id != string.Empty)
		{
			switch(type)
			{
				case ItemType.Hair: 
				hair = id;
				break;
				
				case ItemType.Face: 
				face = id;
				break;
				
				case ItemType.Tops: 
				top = id;
				break;
				
				case ItemType.Bottoms:
				bottom = id;
				break;	
				
				case ItemType.Shoes:
				shoes = id;
				break;			
			}
		}
		
		if(id == string.Empty || id == defaultItemString)
			return null;
		else
			return idi;
	}
	
	/// <summary>
	/// First the slot's current instance is cleared and UnEquip is called on it. Then the new id is
	/// stored, item.Equip is called and player data is saved. An exception in the first phase, such
	/// as a slot id with no instance, is swallowed, so the new item still gets equipped. For an
	/// unlisted type no slot changes, but item.Equip and the save still run.
	/// </summary>
	public void Equip(ItemDataInstance item, ItemType type)
	{
		try
		{
			string lastToUnEquip = defaultItemString;
			switch(type)
			{
				case ItemType.Hair: 
					// The value is trimmed before comparing, so " default" also counts as empty.
					if(hair.Trim() != defaultItemString)
					{
						lastToUnEquip = hair;
						hair = defaultItemString;
					}
					break;
				case ItemType.Face: 
					if(face.Trim() != defaultItemString)
					{
						lastToUnEquip = face;
						face = defaultItemString;
					}
					break;
				case ItemType.Tops: 
					if(top.Trim() != defaultItemString)
					{
						lastToUnEquip = top;
						top = defaultItemString;
					}
					break;
				case ItemType.Bottoms:
					if(bottom.Trim() != defaultItemString)
					{
						lastToUnEquip = bottom;
						bottom = defaultItemString;
					}
					break;	
				case ItemType.PropMainHand:
					if(weapon.Trim() != defaultItemString)
					{
						lastToUnEquip = weapon;
						weapon = defaultItemString;
					}
					break;
				case ItemType.Shoes:
					if(shoes.Trim() != defaultItemString)
					{
					    lastToUnEquip = shoes;
					    shoes = defaultItemString;
					}
					break;
			}
			
			if(lastToUnEquip != defaultItemString)
			{
				ItemDataInstance i = GetItemInstance(lastToUnEquip);
				i.UnEquip();
			}
				
		}
		catch
		{
		}
		
		// A null item only leaves the slot at "default".
		if( item == null )
		{
			switch(type)
			{
				case ItemType.Hair: hair = defaultItemString; break;
				case ItemType.Face: face = defaultItemString; break;
				case ItemType.Tops: top = defaultItemString; break;
				case ItemType.Bottoms: bottom = defaultItemString; break;
				case ItemType.Shoes: shoes = defaultItemString; break;
				case ItemType.PropMainHand: weapon = defaultItemString; break;
			}
		}
		else
		{
			switch(type)
			{
				case ItemType.Hair: hair = item.instanceId; break;
				case ItemType.Face: face = item.instanceId; break;
				case ItemType.Tops: top = item.instanceId; break;
				case ItemType.Bottoms: bottom = item.instanceId; break;
				case ItemType.Shoes: shoes = item.instanceId; break;
				case ItemType.PropMainHand: weapon = item.instanceId; break;
			}
			
			item.Equip();
		}
		PlayerData.instance.SavePlayerDataToPlayerPrefs();
	}
	
	//called while reconstructing data from player prefs
	public void RemapInventoryItem()
	{
		// Looks up each item's iKey in ItemDatabase, presents and removed items included, so
		// itemDefinition matches the database entry.
		foreach( ItemDataInstance idi in _inventory)
		{
			ItemData id = ItemDatabase.Instance.GetItem(idi.iKey);
			idi.itemDefinition = id;
		}
	}
	
	
	//returns a data for creating initial item for new user, playerdata.instance.createavatar
	public List<ItemData> InventoryByType()
	{
		List<ItemData> rt = new List<ItemData>();
		//first get the data from our current inventory
		string prevIKey = string.Empty;
		foreach( ItemDataInstance i in inventory.OrderBy( p => p.iKey ))
		{
			if(prevIKey != i.iKey)
			{
				prevIKey = i.iKey;
				rt.Add( i.itemDefinition ); //add that definition to the list
			}
		}
		return rt;
	}
	
	//use in pass in the game canvas only
	public int GetNumberOfItemNotConsumeInStageByIKey(string iKey)
	{
		try
		{
			return 0;
		}
		catch
		{
			return 0;
		}
	}
	
	public int GetNumberOfItemByIKey(string iKey)
	{
		try
		{
			// Counts in the visible view; any exception is logged and gives 0.
			return inventory.Count( p => p.iKey == iKey );
		}
		catch
		{
			Debug.Log ("GetNumberOfItemByIKey:error");
			return 0;
		}
	}
	
	public ItemDataInstance GetAnInstanceInInventoryByType(string iKey)
	{
		try
		{
			// First throws when nothing matches; the catch turns that into null.
			return inventory.Where( p => p.iKey == iKey ).First();
		}
		catch
		{
			return null;
		}
	}
	public void EnterIngame()
	{
		_ingameMode = true;
	}
	public void ExitIngame()
	{
		_ingameMode = false;
	}
	public bool MakeIngameInventory( Stage stage)
	{
		// Always starts a new list. Both branches add the same object references, not copies.
		_inventoryIngame = new List<ItemDataInstance>();
        // Normal stage: items that are equipped or consumable and not removed. notBringItem stage:
        // only non-removed items whose iKey is the continue ticket name.
        if (stage.notBringItem == false)
        {
            foreach (var i in _inventory)
            {
                if (!i.isEquipped && !i.isConsumable)
                    continue;
                if (!i.isRemoved)
                {
                    _inventoryIngame.Add(i);
                }
            }
        }
        else
        {
            foreach (var i in _inventory)
            {
                if (i.iKey != GetTicketNameString(TicketType.GameContinue))
                    continue;
                if (!i.isRemoved)
                {
                    _inventoryIngame.Add(i);
                }
            }
        }
		return true;
	}
	
	public bool UpdateIngameInventory( Stage stage)
	{
        // Items that became equipped or consumable are appended unless their instanceId is already
        // present. Items already in the list are kept even if flagged removed. A notBringItem
        // stage changes nothing. A null in-game list makes Any throw.
        if (stage.notBringItem == false)
        {
            foreach (var i in _inventory)
            {
                ItemDataInstance idiSrc = i;
                if (!idiSrc.isEquipped && !idiSrc.isConsumable)
                    continue;
                if (!idiSrc.isRemoved)
                {
                    if (!_inventoryIngame.Any(p => p.instanceId == idiSrc.instanceId))
                    {
                        _inventoryIngame.Add(idiSrc);
                    }
                }
            }
            #region - remove excess item from loadout-modification during a stage -
            // Drops entries that are now neither equipped nor consumable, e.g. gear unequipped
            // during the stage.
            _inventoryIngame.RemoveAll(p => !p.isEquipped && !p.isConsumable);
            #endregion
        }
		return true;
	}
	
	public bool UnmakeIngameInventory(Stage stage)
	{
        // Both stage kinds run the same steps. A missing in-game list skips the merge, and the
        // list is always reset to null.
        if (stage.notBringItem == false)
        {
            var list = _inventory.Where(p => p.isRemoved).ToList().AsReadOnly();
            foreach (var i in list)
            {
                ItemDataInstance idiIg = i;
                var item = _inventory.First(p => p.instanceId == idiIg.instanceId);
                if (item != null)
                    item.isRemoved = true;
            }
            if (_inventoryIngame != null)
                foreach (var i in _inventoryIngame)
                {
                    ItemDataInstance idi = i;
                    // Any in-game entry whose instanceId has no match in the master list is
                    // appended, so entries found only in the in-game list remain after the stage.
                    if (!_inventory.Any(p => p.instanceId == idi.instanceId))
                    {
                        _inventory.Add(idi);
                    }
                }
        }
        else
        {
            var list = _inventory.Where(p => p.isRemoved).ToList().AsReadOnly();
            foreach (var i in list)
            {
                ItemDataInstance idiIg = i;
                var item = _inventory.First(p => p.instanceId == idiIg.instanceId);
                if (item != null)
                    item.isRemoved = true;
            }
            if (_inventoryIngame != null)
                foreach (var i in _inventoryIngame)
                {
                    ItemDataInstance idi = i;
                    if (!_inventory.Any(p => p.instanceId == idi.instanceId))
                    {
                        _inventory.Add(idi);
                    }
                }
        }
        _inventoryIngame = null;
        return true;
	}
}
