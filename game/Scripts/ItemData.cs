/*
 * Describes an item both as a catalogue definition and as an owned copy, and turns a server item
 * archetype into that form. CopyServerData reads the archetype's named properties, stats and price
 * entries into a new ItemData, replacing missing values with empty strings, zero or Unisex.
 * ItemDataInstance copies a definition's fields into a per-player object with its own GUID,
 * durability and state flags. ItemEffect carries stat deltas that Equip, UnEquip and Consume add
 * to or subtract from the shared PlayerData.instance. The asset-bundle helpers derive a download
 * URL, a cache file under the persistent data path and a history name from assetLocation, and feed
 * them to a lazily built RemoteFile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Roar.DomainObjects;
using UnityEngine;

/// <summary>
/// Holds one item definition as public fields, so CopyServerData and the itemDefinition setter of
/// ItemDataInstance can fill it field by field.
/// </summary>
[Serializable]
public class ItemData
{
    public ItemData()
    {

    }
    /// <summary>
    /// Server item key used for ItemDatabase lookups and the casino coin check; name, not this key,
    /// is the base for localized string keys.
    /// </summary>
    public string iKey;
    public string name;
    public string description;
    /// <summary>
    /// Set from the Gender property; Unisex when the property is missing or is not an integer.
    /// </summary>
    public ItemGenderType gender;

    public ItemType type;
    public TicketType ticketType;

    /// <summary>
    /// Zero when the durability property is missing or does not parse, because the -1 sentinel is
    /// replaced.
    /// </summary>
    public int durabilityMax;
    /// <summary>
    /// Filled from an integer property, so it only holds whole values; a missing or unparsable
    /// value becomes 0.
    /// </summary>
    public float rarity;

    //consumable
    public int count;
    public bool isConsumable;
    /// <summary>
    /// Null when the server item has no stats at all; Equip and UnEquip skip a null effect.
    /// </summary>
    public ItemEffect equipEffect;
    /// <summary>
    /// Null when the server item has no stats; Consume skips a null effect.
    /// </summary>
    public ItemEffect consumeEffect;

    public string meshName;
    /// <summary>
    /// Null or empty means the item has no asset bundle: the path helpers return null and
    /// HaveCachedAssetBundle reports true.
    /// </summary>
    public string assetLocation;

    public bool sellable;
    /// <summary>
    /// Set from the price list; a later entry in the same currency overwrites an earlier one, and
    /// the value stays 0 if there is none.
    /// </summary>
    public int priceLuna;
    public int priceTerra;

    /// <summary>
    /// Each covers flag is true when its property has any non-empty value; Covers reads only the
    /// first five.
    /// </summary>
    public bool coversHair;
    public bool coversFace;
    public bool coversBottom;
    public bool coversTop;
    public bool coversShoes;
    public bool coversBaseHandsModel;
    public bool coversBaseHeadModel;


    //Built-in locales
    public string builtinLocalizedNameJA;
    public string builtinLocalizedNameEN;
    public string builtinLocalizedDescJA;
    public string builtinLocalizedDescEN;

    /// <summary>
    /// Not serialized, so a deserialized item starts with null here and rebuilds the RemoteFile on
    /// first access.
    /// </summary>
    [NonSerialized]
    private RemoteFile _remoteFile = null;


    /// <summary>
    /// Looks up "&lt;name&gt;_Name" in the ItemStrings table first, e.g. name "Cap" gives
    /// "Cap_Name". If the table lacks it, falls back to the built-in Japanese name when the current
    /// language is Japanese, and to the English one for every other language.
    /// </summary>
    public string localizedItemName
    {
        get
        {
			//Item name should have suffix "_Name", description "_Desc"
			// to avoid confusion with other language entries
			if (Language.Has(name + "_Name", "ItemStrings")) {
				return Language.Get(name + "_Name", "ItemStrings");
			} else {
				if (Language.CurrentLanguage() == LanguageCode.JA) {
					return builtinLocalizedNameJA;
				} else {
					return builtinLocalizedNameEN;
				}
			}
		}
    }

    /// <summary>
    /// Same lookup as localizedItemName, using the "_Desc" suffix and the built-in description
    /// fields.
    /// </summary>
    public string localizedItemDescription
    {
        get
        {
			if (Language.Has(name + "_Desc", "ItemStrings")) {
				return Language.Get(name + "_Desc", "ItemStrings");
			} else {
				if (Language.CurrentLanguage() == LanguageCode.JA) {
					return builtinLocalizedDescJA;
				} else {
					return builtinLocalizedDescEN;
				}
			}
        }
    }
    
	/// <summary>
	/// Reports whether wearing this item hides slots of the given type. Only Face, Hair, Tops,
	/// Bottoms and Shoes are checked, so any other type gives false, and the base hands and head
	/// flags are never consulted.
	/// </summary>
	public bool Covers(ItemType itype)
    {
        if (itype == ItemType.Face && coversFace == true) return true;
        if (itype == ItemType.Hair && coversHair == true) return true;
        if (itype == ItemType.Tops && coversTop == true) return true;
        if (itype == ItemType.Bottoms && coversBottom == true) return true;
        if (itype == ItemType.Shoes && coversShoes == true) return true;
        return false;
    }

    /// <summary>
    /// Built once on first access from the three path helpers, so the paths are fixed at that
    /// moment; changing assetLocation later does not update this RemoteFile. With an empty
    /// assetLocation all three arguments are null.
    /// </summary>
    public RemoteFile remoteFile
    {
        get
        {
            if (_remoteFile == null)
            {
                _remoteFile = new RemoteFile(this.GetAssetBundleRemotePath(), this.GetAssetBundleCachePath(), this.GetAssetBundleDownloadHistoryFileName(), false);
            }

            return _remoteFile;
        }
    }

    /// <summary>
    /// True either when there is nothing to download (no assetLocation) or when the cache file
    /// exists and RemoteFile does not report it as a partial download.
    /// </summary>
    public bool HaveCachedAssetBundle()
    {
        if (string.IsNullOrEmpty(this.assetLocation))
        {
            return true;
        }

        // Reading remoteFile here creates it if needed; File.Exists is checked first, so the
        // partial-file check only runs when a file is present.
        if (System.IO.File.Exists(this.GetAssetBundleCachePath()) && !this.remoteFile.IsDownloadedFilePartialFile())
            return true;

        return false;
    }

    /// <summary>
    /// Returns the bundle URL formed by inserting assetLocation into the Android player-parts
    /// template, or null when assetLocation is null or empty.
    /// </summary>
    public string GetAssetBundleRemotePath()
    {
		string bundleUrl = string.Format("https://assets.example/playerParts_Android/{0}.unity3d", assetLocation);

        if (string.IsNullOrEmpty(assetLocation))
        {
            return null;
        }

        return bundleUrl;
    }

    /// <summary>
    /// Returns the absolute cache file, e.g. assetLocation "hat01" gives persistentDataPath +
    /// "/PlayerParts/hat01.unity3d". As a side effect it creates the PlayerParts folder, so that
    /// folder exists once a path is returned.
    /// </summary>
    public string GetAssetBundleCachePath()
    {
        if (string.IsNullOrEmpty(this.assetLocation))
        {
            return null;
        }
        // Make dir.
        if (!System.IO.Directory.Exists(Application.persistentDataPath + "/PlayerParts"))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/PlayerParts");

        string localFile = Application.persistentDataPath + "/PlayerParts/" + assetLocation + ".unity3d";

        return localFile;
    }

    /// <summary>
    /// Unlike the cache path, this name is relative and has no extension, e.g.
    /// "PlayerParts/hat01DownloadHistory". It also ensures the PlayerParts folder exists.
    /// </summary>
    public string GetAssetBundleDownloadHistoryFileName()
    {
        if (string.IsNullOrEmpty(this.assetLocation))
        {
            return null;
        }

        // Make dir.
        if (!System.IO.Directory.Exists(Application.persistentDataPath + "/PlayerParts"))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/PlayerParts");

        string localFile = "PlayerParts/" + assetLocation + "DownloadHistory";

        return localFile;
    }

    /// <summary>
    /// Builds a definition from a server archetype. Named properties are found by exact ikey match
    /// among serverItem.properties; string properties default to empty and integer ones to -1,
    /// which is then mapped to a neutral value. Throws when the server type, an equip stat key or a
    /// price currency is not one of the handled values.
    /// </summary>
    public static ItemData CopyServerData(ItemArchetype serverItem)
    {

        ItemData newData = new ItemData();

        newData.builtinLocalizedNameJA = GetCustomPropertiesByKey(serverItem.properties, DBField.BUILTINNAMEJA);
        newData.builtinLocalizedNameEN = GetCustomPropertiesByKey(serverItem.properties, DBField.BUILTINNAMEEN);
        newData.builtinLocalizedDescJA = GetCustomPropertiesByKey(serverItem.properties, DBField.BUILTINDESCJA);
        newData.builtinLocalizedDescEN = GetCustomPropertiesByKey(serverItem.properties, DBField.BUILTINDESCEN);
        // Missing keys already come back as empty, so these guards only catch a property whose
        // value itself is null.
        if (newData.builtinLocalizedNameJA == null) newData.builtinLocalizedNameJA = string.Empty;
        if (newData.builtinLocalizedNameEN == null) newData.builtinLocalizedNameEN = string.Empty;
        if (newData.builtinLocalizedDescJA == null) newData.builtinLocalizedDescJA = string.Empty;
        if (newData.builtinLocalizedDescEN == null) newData.builtinLocalizedDescEN = string.Empty;

        newData.iKey = serverItem.ikey;
        newData.name = serverItem.label;
        newData.description = serverItem.description;
        newData.meshName = GetCustomPropertiesByKey(serverItem.properties, DBField.MESH_NAME1);
        // Flag properties are true for any non-empty value, whatever its text.
        newData.coversFace = GetBoolCustomPropertiesByKey(serverItem.properties, DBField.COVERS_FACE);
        newData.coversHair = GetBoolCustomPropertiesByKey(serverItem.properties, DBField.COVERS_HAIR);
        newData.coversBottom = GetBoolCustomPropertiesByKey(serverItem.properties, DBField.COVERS_BOTTOMS);
        newData.coversTop = GetBoolCustomPropertiesByKey(serverItem.properties, DBField.COVERS_TOPS);
        newData.coversShoes = GetBoolCustomPropertiesByKey(serverItem.properties, DBField.COVERS_SHOES);
        newData.coversBaseHandsModel = GetBoolCustomPropertiesByKey(serverItem.properties, DBField.COVERS_HANDS);
        newData.coversBaseHeadModel = GetBoolCustomPropertiesByKey(serverItem.properties, DBField.COVERS_HEAD);
        // Throws for any type string outside the eight handled cases, so one unknown item aborts
        // the copy.
        newData.type = ConvertServerTypeToItemType(serverItem.type);
        // Unlike the item type, an unknown or missing ticket type quietly becomes None.
        newData.ticketType = ConvertServerTypeToTicketType(serverItem.ticketType);
        newData.isConsumable = serverItem.consumable;
        // Assigns an int to the float field, e.g. "3" gives 3f, while a missing or non-numeric
        // value gives -1, which is reset to 0 below.
        newData.rarity = GetIntCustomPropertiesByKey(serverItem.properties, DBField.RARITY);
        newData.durabilityMax = GetIntCustomPropertiesByKey(serverItem.properties, DBField.DURABILITY);
        newData.assetLocation = GetCustomPropertiesByKey(serverItem.properties, DBField.ASSETLOCATION);
        newData.sellable = serverItem.sellable;

        //Gender
        int tempGender = GetIntCustomPropertiesByKey(serverItem.properties, DBField.GENDER);
        // -1 stands for a missing or unparsable property; any other integer is cast to
        // ItemGenderType unchanged.
        if (tempGender != -1)
        {
            newData.gender = (ItemGenderType)tempGender;
        }
        else
        {
            newData.gender = ItemGenderType.Unisex;
        }

        // Because -1 is the sentinel, a property explicitly set to -1 cannot be told apart from a
        // missing one and also becomes 0.
        if (newData.rarity == -1)
            newData.rarity = 0f;

        if (newData.durabilityMax == -1)
            newData.durabilityMax = 0;

        //Dealing with effects
        if (serverItem.stats.Count > 0)
        {
            newData.equipEffect = new ItemEffect();
            newData.consumeEffect = new ItemEffect();

            foreach (var stat in serverItem.stats)
            {
                //Equip stats
                if (stat.GetType() == typeof(ItemStats.EquipAttribute))
                {
                    // Values add up, so two stamina entries of 2 and 3 give an equip stamina of 5.
                    switch (stat.ikey)
                    {
                        case DBField.STAT_STAMINA:
                            newData.equipEffect.stamina += stat.value;
                            break;
                        case DBField.STAT_SPEED:
                            newData.equipEffect.speed += stat.value;
                            break;
                        case DBField.STAT_STEALTH:
                            newData.equipEffect.stealth += stat.value;
                            break;
                        case DBField.STAT_LUNA:
                            newData.equipEffect.lunas += stat.value;
                            break;
                        case DBField.STAT_TERRA:
                            newData.equipEffect.terra += stat.value;
                            break;
                        case DBField.STAT_LUNAGACHAPREPAID:
                            newData.equipEffect.lunaGachaPrepaid += stat.value;
                            break;
                        case DBField.STAT_TERRAGACHAPREPAID:
                            newData.equipEffect.terraGachaPrepaid += stat.value;
                            break;
                        default:
                            // An equip stat with any other key aborts the whole copy.
                            throw new NotImplementedException("This type of equip effect {" + stat.ikey + "} is not implemented yet.");
                    }
                }
                //Consume stats
                else if (stat.GetType() == typeof(ItemStats.GrantStat))
                {
                    // Consume stats with unknown keys, including stealth, fall to default and are
                    // ignored rather than throwing.
                    switch (stat.ikey)
                    {
                        case DBField.STAT_STAMINA:
                            newData.consumeEffect.stamina += stat.value;
                            break;
                        case DBField.STAT_SPEED:
                            newData.consumeEffect.speed += stat.value;
                            break;
                        case DBField.STAT_LUNA:
                            newData.consumeEffect.lunas += stat.value;
                            break;
                        case DBField.STAT_TERRA:
                            newData.consumeEffect.terra += stat.value;
                            break;
                        case DBField.STAT_LUNAGACHAPREPAID:
                            newData.consumeEffect.lunaGachaPrepaid += stat.value;
                            break;
                        case DBField.STAT_TERRAGACHAPREPAID:
                            newData.consumeEffect.terraGachaPrepaid += stat.value;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        if (serverItem.price.Count > 0)
        {
            foreach (var mod in serverItem.price)
            {
                // Only GrantStat modifiers set a price; entries of other types are ignored.
                if (mod.GetType() == typeof(Modifiers.GrantStat))
                {
                    Modifiers.GrantStat gs = (Modifiers.GrantStat)mod;
                    switch (gs.ikey)
                    {
                        case DBField.STAT_LUNA:
                            // Plain assignment, so with two luna entries the later one wins.
                            newData.priceLuna = gs.value;
                            break;
                        case DBField.STAT_TERRA:
                            newData.priceTerra = gs.value;
                            break;
                        default:
                            // A GrantStat price in any other currency aborts the copy.
                            throw new NotImplementedException("This type of currency {" + gs.ikey + "} is not implemented yet.");
                    }
                }
            }
        }

        return newData;
    }

    /// <summary>
    /// Any non-empty string, even "0", counts as true; only a missing property, which comes back
    /// empty, gives false.
    /// </summary>
    private static bool GetBoolCustomPropertiesByKey(IList<ItemArchetypeProperty> list, string ikey)
    {
        string ret = GetCustomPropertiesByKey(list, ikey);

        if (ret != string.Empty)
            return true;
        return false;
    }

    /// <summary>
    /// Returns the parsed value, or -1 when the property is missing or not a valid int, e.g. "12"
    /// gives 12 and "1.5" gives -1.
    /// </summary>
    private static int GetIntCustomPropertiesByKey(IList<ItemArchetypeProperty> list, string ikey)
    {
        string ret = GetCustomPropertiesByKey(list, ikey);
        if (ret != string.Empty)
        {
            int value;
            if (int.TryParse(ret, out value))
            {
                return value;
            }
            else
            {
                return -1;
            }
        }
        return -1;
    }

    /// <summary>
    /// Linear scan that returns the first property whose ikey equals the key exactly, case
    /// included, or empty if none matches; duplicate keys after the first are never seen.
    /// </summary>
    private static string GetCustomPropertiesByKey(IList<ItemArchetypeProperty> list, string ikey)
    {
        foreach (var prop in list)
        {
            if (prop.ikey == ikey)
            {
                return prop.value;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Maps the server's type strings to ItemType; the comparison is case sensitive, so "Hair"
    /// would throw.
    /// </summary>
    private static ItemType ConvertServerTypeToItemType(string type)
    {
        switch (type)
        {
            case "item":
                return ItemType.Item;
            case "hair":
                return ItemType.Hair;
            case "face":
                return ItemType.Face;
            case "tops":
                return ItemType.Tops;
            case "bottoms":
                return ItemType.Bottoms;
            case "shoes":
                return ItemType.Shoes;
            case "propMainHand":
                return ItemType.PropMainHand;
            case "ticket":
                return ItemType.Ticket;
            default:
                throw new System.Exception("No local type implemented for this server type: " + type);
        }
    }

    /// <summary>
    /// Only "gamecontinue" and "worldunlock" map to a ticket type; anything else, including null,
    /// gives None.
    /// </summary>
    private static TicketType ConvertServerTypeToTicketType(string ticketType)
    {
        switch (ticketType)
        {
            case "gamecontinue":
                return TicketType.GameContinue;
            case "worldunlock":
                return TicketType.WorldUnlock;
            default:
                return TicketType.None;
        }
    }
}

/// <summary>
/// Stat deltas an item applies to the player when equipped or consumed.
/// </summary>
[Serializable]
public class ItemEffect
{
    public int stamina;
    public int stealth;
    public int speed;

    public int terra;
    public int lunas;

    public int dailyLoginTicketMax;
    public int dailyLoginTicketRegen;
    public int dailyLoginTicket;

    public int terraGachaPrepaid;
    public int lunaGachaPrepaid;

    /// <summary>
    /// Adds stamina, stealth, speed and daily login tickets to the player; the currency, gacha and
    /// ticket max/regen fields are not applied here. If no save is already being delayed, it raises
    /// the flag around the changes and saves once itself; if a caller has already raised the flag,
    /// it only changes the values and leaves the save to that caller.
    /// </summary>
    public void Activate(PlayerData player)
    {
        if (!player.delayPlayerPrefsSave)
        {
            player.delayPlayerPrefsSave = true;
            player.stamina += this.stamina;
            player.stealth += this.stealth;
            player.speed += this.speed;
            player.loginBonusTickets += this.dailyLoginTicket;
            player.delayPlayerPrefsSave = false;
            player.SavePlayerDataToPlayerPrefs();
        }
        else
        {
            player.stamina += this.stamina;
            player.stealth += this.stealth;
            player.speed += this.speed;
            player.loginBonusTickets += this.dailyLoginTicket;
        }
    }

    /// <summary>
    /// Mirrors Activate with subtraction, so an Activate followed by DeActivate on the same player
    /// leaves those four values where they were.
    /// </summary>
    public void DeActivate(PlayerData player)
    {
        if (!player.delayPlayerPrefsSave)
        {
            player.delayPlayerPrefsSave = true;
            player.stamina -= this.stamina;
            player.stealth -= this.stealth;
            player.speed -= this.speed;
            player.loginBonusTickets -= this.dailyLoginTicket;
            player.delayPlayerPrefsSave = false;
            player.SavePlayerDataToPlayerPrefs();
        }
        else
        {
            player.stamina -= this.stamina;
            player.stealth -= this.stealth;
            player.speed -= this.speed;
            player.loginBonusTickets -= this.dailyLoginTicket;
        }
    }

    public ItemEffect()
    {

    }
}

/// <summary>
/// One owned copy of an item: it inherits the definition fields, adds per-copy state and an
/// instance id, and is created through CreateItemInstance because the constructor is private.
/// </summary>
[Serializable]
public class ItemDataInstance : ItemData
{

    /// <summary>
    /// Set by Sync or SetIsSync; false for a freshly created instance.
    /// </summary>
    private bool _isSynced;

    private bool _isEquipped;


    #region SaveableField

    /// <summary>
    /// Per-copy durability; nothing in this class sets it from durabilityMax.
    /// </summary>
    public int durability;
    public bool isPresent;
    public string presentReason;
    public string presentTimeGiven;

    public DateTime? durabilityRegenTime;

    public int flags;

    /// <summary>
    /// Consume sets this instead of deleting the instance; removing it from any collection is left
    /// to the owner.
    /// </summary>
    public bool isRemoved = false;

    public bool isNewlyAdded = false;

    #endregion


    public bool isSynced
    {
        get { return _isSynced; }
    }

    public bool isEquipped
    {
        get { return _isEquipped; }
    }

    public void SetIsSync(bool isSync)
    {
        _isSynced = isSync;
    }

    private string _instanceId;

    public string instanceId
    {
        get { return _instanceId; }
    }

    [NonSerialized]
    private ItemData _itemDefinition = null;

    /// <summary>
    /// On first read the getter looks the definition up in ItemDatabase by iKey and caches it. If
    /// the database has no such key it returns this instance itself, so callers never get null, and
    /// the lookup repeats on later reads until one succeeds.
    /// </summary>
    public ItemData itemDefinition
    {
        get { 
            if (_itemDefinition == null)
                _itemDefinition = ItemDatabase.Instance.GetItem(this.iKey);
            return _itemDefinition == null ? this : _itemDefinition; 
        }
        // Caches the definition and copies its display, effect, cover, asset and stat fields into
        // this instance; iKey, ticketType, count and both prices are not copied. Setting null only
        // clears the cache.
        set { 
            _itemDefinition = value;
            if(value != null)
            {
                this.builtinLocalizedDescEN =   value.builtinLocalizedDescEN;
                this.builtinLocalizedDescJA =   value.builtinLocalizedDescJA;
                this.builtinLocalizedNameEN =   value.builtinLocalizedNameEN;
                this.builtinLocalizedNameJA =   value.builtinLocalizedNameJA;
                // Effects are class references, so the instance shares the definition's ItemEffect
                // objects rather than holding its own.
                this.consumeEffect =   value.consumeEffect;
                this.description =   value.description;
                this.equipEffect =   value.equipEffect;
                this.sellable =   value.sellable;
                this.isConsumable =   value.isConsumable;
                this.coversFace =   value.coversFace;
                this.coversHair =   value.coversHair;
                this.coversBottom =   value.coversBottom;
                this.coversTop =   value.coversTop;
                this.coversShoes =   value.coversShoes;
                this.coversBaseHandsModel =   value.coversBaseHandsModel;
                this.coversBaseHeadModel =   value.coversBaseHeadModel;
                this.meshName =   value.meshName;
                this.assetLocation =   value.assetLocation;
                this.name = value.name;
                this.gender = value.gender;
                this.type = value.type;
                this.rarity = value.rarity;
                this.durabilityMax = value.durabilityMax;
        }
        }
    }

    private ItemDataInstance()
    {

    }

    /// <summary>
    /// Returns null and logs an error when ItemDatabase has no item with this key.
    /// </summary>
    public static ItemDataInstance CreateItemInstance(string ikey)
    {
        ItemData item = ItemDatabase.Instance.GetItem(ikey);
        if (item == null)
        {
            Debug.LogError("There is no item with this ikey: " + ikey);
            return null;
        }

        return CreateItemInstance(item);
    }

    /// <summary>
    /// Gives the new copy a fresh GUID and sets iKey separately, because the itemDefinition setter
    /// does not copy iKey.
    /// </summary>
    public static ItemDataInstance CreateItemInstance(ItemData itemDefinition)
    {
        ItemDataInstance instance = new ItemDataInstance();
        instance.NewInstanceId();

        instance.iKey = itemDefinition.iKey;
        instance.itemDefinition = itemDefinition;

        return instance;
    }

    /// <summary>
    /// Replaces any existing id, including one set by Sync, without clearing isSynced.
    /// </summary>
    public void NewInstanceId()
    {
        _instanceId = System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Applies the consume effect to the shared player and marks this copy removed. For casino coin
    /// items it adds the coin count that ShopDataManager derives from the iKey with the
    /// "casinocoin_" prefix, then saves player data.
    /// </summary>
    public void Consume()
    {
        if (this.consumeEffect != null)
        {
            this.consumeEffect.Activate(PlayerData.instance);
        }

        isRemoved = true;

        if (ShopDataManager.isCasinoCoin(this.iKey)) {
            int count = ShopDataManager.GetItemCountFromIkey(this.iKey, "casinocoin_");
            PlayerData.instance.IncreaseCoin(count);
        }

        // Saves even when Activate has already saved, so changes made after the effect, such as
        // the coin increase, are followed by a save.
        PlayerData.instance.SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Sets the flag and applies the equip effect without checking whether the copy is already
    /// equipped, so each Equip must be paired with one UnEquip or the stats are added twice.
    /// </summary>
    public void Equip()
    {
        _isEquipped = true;
        if (this.equipEffect != null)
        {
            this.equipEffect.Activate(PlayerData.instance);
        }
    }

    /// <summary>
    /// Subtracts the same equip effect; it runs even if the copy was not equipped.
    /// </summary>
    public void UnEquip()
    {
        _isEquipped = false;
        if (this.equipEffect != null)
        {
            this.equipEffect.DeActivate(PlayerData.instance);
        }
    }

    //I don't love this but we need to be able to set the instance's id
    //Ex: When we create a new instance on the server we assume a Guid will be created, when it's returned we need to sync that by setting our unique Id to match the instance id used in DB
    public void Sync(string id)
    {
        // isSynced reads true from here on unless SetIsSync clears it.
        _instanceId = id;
        _isSynced = true;
    }
}

/// <summary>
/// String keys as they appear in server item properties, stats and price entries. They are matched
/// exactly, so the capitalized "Rarity" and "Gender" must stay as they are.
/// </summary>
public class DBField
{
    public const string STAT_STAMINA                = "stamina";
    public const string STAT_SPEED                  = "speed";
    public const string STAT_STEALTH                = "stealth";
    public const string STAT_TOTAL_DAILY_LOGIN      = "total_daily_logins";
    /// <summary>
    /// Premium currency stat key, read into the terra effect fields and priceTerra.
    /// </summary>
    public const string STAT_TERRA                  = "premium_currency";
    public const string STAT_LUNA                   = "luna";
    public const string STAT_LUNAGACHAPREPAID       = "luna_gacha_prepaid";
    public const string STAT_TERRAGACHAPREPAID      = "terra_gacha_prepaid";

    public const string PROP_TRYPOINTS              = "trypoints";
    public const string PROP_HIGHEST_CLASS_REACHED  = "highest_class_reached";

    public const string MESH_NAME1                  = "meshName1";
    public const string COVERS_FACE                 = "coversFace";
    public const string COVERS_HAIR                 = "coversHair";
    public const string COVERS_TOPS                 = "coversTops";
    public const string COVERS_BOTTOMS              = "coversBottoms";
    public const string COVERS_SHOES                = "coversShoes";
    public const string COVERS_HEAD                 = "coversBaseHeadModel";
    public const string COVERS_HANDS                = "coversBaseHandsModel";

    public const string RARITY                      = "Rarity";
    public const string DURABILITY                  = "durability";

    public const string ASSETLOCATION               = "assetLocation";

    public const string BUILTINNAMEJA               = "nameJA";
    public const string BUILTINNAMEEN               = "nameEN";
    public const string BUILTINDESCJA               = "descJA";
    public const string BUILTINDESCEN               = "descEN";

    public const string IS_PRESENT                  = "isPresent";
    public const string PRESENT_REASON              = "presentReason";
    public const string PRESENT_TIME_GIVEN          = "presentTime";
    public const string GENDER                      = "Gender";
}
