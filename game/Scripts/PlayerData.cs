/*
 * Holds the player's whole save state in one lazily created singleton and moves it between memory
 * and Unity PlayerPrefs. Construction checks for a stored name, then either reads the save or
 * applies LoadDefaults; ReadPlayerDataFromPlayerPrefs picks the encrypted ES2 record when the
 * Encryption key exists and the older plain keys otherwise. Many mutators change a field and then
 * call SavePlayerDataToPlayerPrefs, which writes the full encrypted record unless
 * delayPlayerPrefsSave is set. Currency balances live in IntCryptValue wrappers; a CryptException
 * on access drops the singleton and loads the Title scene. A serialized copy of key values stored
 * beside them lets the reader detect edited values and restore them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using System.Xml.Serialization;
using System.IO;
using SybeDor;
using System.Globalization;

/// <summary>
/// PlayerData for saving and loading purposes.
/// Global static variables that exists throughout the transitions between scenes.
/// </summary>
public class PlayerData
{
    /// <summary>
    /// Cumulative trypoint thresholds indexed by level, filled by CreateLevelSections. Being
    /// static, it survives ClearPlayerData and is built once per run. SetCurrentLevel finds the
    /// range that holds the trypoints, which works as a lookup only if the values rise with the
    /// index.
    /// </summary>
    public static int[] LevelSections;
    /// <summary>
    /// Highest level. It also sizes LevelSections to maxLevel + 1 entries, indices 0 to 360, so
    /// changing it changes how many LevelUpTable keys are read.
    /// </summary>
    public int maxLevel = 360;
    /// <summary>
    /// Holds the equipped items and both inventories. SetNewCharacterData replaces it with a fresh
    /// instance, and the read methods fill it from the save.
    /// </summary>
    private CharacterEquipment _equipment = new CharacterEquipment();
    /// <summary>
    /// ReadPlayerDataFromPlayerPrefs_ES2 sets this false when its version probe throws, and that
    /// read then stops before loading any field.
    /// </summary>
    private bool _isPlayerDataReadable = true;
    /// <summary>
    /// SetCurrentLevel sets this true when trypoints reach a higher level. Nothing in this class
    /// resets it, so callers must clear it after reacting.
    /// </summary>
    public bool isPlayerLevelUp = false;
    /// <summary>
    /// Progress within the current level as computed by SetCurrentLevel: the trypoints above the
    /// level's threshold, and the width of the level's range. Both are 1 at the maximum level.
    /// </summary>
    private int _currentTrypointInSections = 0;
    private int _requiredTrypointToLevelup = 0;
    /// <summary>
    /// Level from the last SetCurrentLevel call or from the save. The ES2 read also checks it
    /// against the ccs116 copy.
    /// </summary>
    private int _currentLevel = 0;
    /// <summary>
    /// Level held before the latest level-up that SetCurrentLevel detected.
    /// </summary>
    private int _beforeLevelUpValue = 0;
    /// <summary>
    /// Static, so it outlives ClearPlayerData. SetCurrentLevel sets it to the in-game time on each
    /// level-up, and every read of a save overwrites it.
    /// </summary>
    private static DateTime _fullRecoveryLifeDateTime;

    /// <summary>
    /// The name and password are written to the ES2 record and mirrored in the ccs116 copy. The
    /// token and user id are only kept in memory.
    /// </summary>
    private string _db_username = string.Empty;
    private string _db_password = string.Empty;
    private string _db_token = string.Empty;
    private string _db_user_id = string.Empty;

    /// <summary>
    /// Quota for a certain amount of time
    /// </summary>
    public static int _recoveryLifePointPerUnitTime = 0;

    /// <summary>
    /// Stores what particular IAP the user purchased and they can only purchase it
    /// A certain number of times within the app lifetime.
    /// In the form Dictionary{iKey,amountPurchased}
    private Dictionary<string, int> shopPurchaseHistory = null;

    /// <summary>
    /// In-App Purchases would need verification while connected to internet, this is
    /// a queue for pending entries.
    /// </summary>
    private List<IAPPendingEntry> pendingIAPEntries;

    /// <summary>
    /// Stores the world traveled.
    /// </summary>
    public List<string> worldUnlockedStats = null;

    /// <summary>
    /// Stores the most optimal results of each played stage.
    /// </summary>
    private Dictionary<string, StageProgressData> stagesClearedStats = null;

    /// <summary>
    /// Best results kept for each cleared stage in stagesClearedStats. As a struct it is copied
    /// when read out of the dictionary, so OnPlayerClearedStage builds a new value and stores it
    /// back instead of editing in place. It is serializable so the whole dictionary can be passed
    /// to PlayerPrefsExtend for base64 storage.
    /// </summary>
    [Serializable]
    public struct StageProgressData
    {
        public int lunasWon;
        public int tryPointsGained;
        /// <summary>
        /// Compared by integer value when results are merged, so a higher enum value counts as the
        /// better result.
        /// </summary>
        public StageResultLevel resultLevel;
        /// <summary>
        /// UnlockAllStages and UnlockStages record 0.01 here.
        /// </summary>
        public float percentTimeCompleted;
        /// <summary>
        /// boxesOpened and boxesTotal are always kept as a pair taken from the same run.
        /// </summary>
        public int boxesOpened;
        public int boxesTotal;
    }

    // Player Character Name Validity
    private bool _characterMade = false;
    /// <summary>
    /// Only GrantExp adds to it, and SetNewCharacterData resets it to 0.
    /// </summary>
    private float _exp = 0.0f;
    /// <summary>
    /// Also written to plain PlayerPrefs on every save. The constructor uses the presence of that
    /// 'name' key to decide whether any save exists.
    /// </summary>
    private string _name = null;
    private bool _isMale = true;
    /// <summary>
    /// Set when the ES2 read finds stored values that differ from the ccs116 copy. It is written
    /// back into that copy, so once set it carries over to every later load.
    /// </summary>
    private bool _saveTampering = false;
    private bool _db_credentials_invalid = false;
    /// <summary>
    /// Saved both in the ES2 record and as a plain PlayerPrefs key, and the reader prefers the ES2
    /// value.
    /// </summary>
    private string _parentalLockVal = null;

    // Character Attributes
    private int _speed = 0;
    private int _stealth = 0;
    private int _stamina = 0;

    // INTERNAL STATISTIC COUNTER
    private int _IAPTerraSinceV116 = 0;

    /// <summary>
    /// Together with _IAPTerraSinceV116, these are running totals kept by IncreaseTerra: positive
    /// grants not from IAP, and the absolute amount spent. All three are checked against the ccs116
    /// copy on read.
    /// </summary>
    private int _NonIAPTerraSinceV116 = 0;
    private int _TerraUsedSinceV116 = 0;

    // Values
    private IntCryptValue _lunaCrypt;

    /// <summary>
    /// Currency balances wrapped in IntCryptValue. Reading .value can throw CryptException, which
    /// the accessors below handle by dropping the singleton and returning to the Title scene. The
    /// read methods or LoadDefaults create these wrappers, not field initializers.
    /// </summary>
    private IntCryptValue _terraCrypt;
    private IntCryptValue _trypointsCrypt;
    private IntCryptValue _coinCrypt;

    // Life
    private int _maxLifePoint = 5;

    /// <summary>
    /// Life points still missing; currentLifePoint is derived from this and _maxLifePoint.
    /// </summary>
    private int _remainingLifePointToFullRecover = 0;
    /// <summary>
    /// The currentLifePoint property computes its value and does not read this field.
    /// </summary>
    private int _currentLifePoint = 0;

    /// <summary>
    /// Saved on every assignment through its property.
    /// </summary>
    private int _continueTickets = 0;
    private int _worldUnlockTickets = 0;
    private float _remainingSecondsToFullRecovery = 0.0f;
    /// <summary>
    /// Stored as any int, but loginBonusTickets exposes it only as 0 or 1.
    /// </summary>
    private int _loginBonusTickets = 0;

    // Reward
    private int _lastLoginBonusMonth = 0;
    /// <summary>
    /// Read from the save. A stored month of 0 is replaced by the current month, with the position
    /// reset to 0.
    /// </summary>
    private int _lastLoginBonusPos = 0;

    /// <summary>
    /// Stored as DateTime.ToBinary text and parsed back with DateTime.FromBinary; the readers have
    /// no fallback when it is missing.
    /// </summary>
    private DateTime _lastDailyAwardDateTime;

    // Date time checker
    private DateTime _maxDateTimeSeen;

    /// <summary>
    /// Backing field for instance. ClearPlayerData sets it to null so the next access rebuilds the
    /// object from storage.
    /// </summary>
    private static PlayerData _singleton = null;

    /// <summary>
    /// Not part of the save, so it starts true on every construction.
    /// </summary>
    private bool _dailyBonusShown = true;

    //neverworld
    private bool _doneTutorial = false;
    /// <summary>
    /// Decides whether the tutorial flags are read back from the save.
    /// </summary>
    private bool _tutorialInProgress = false;
    private DateTime _doneTutorialDateTime;
    /// <summary>
    /// Stored in the save and checked against the ccs116 copy on read.
    /// </summary>
    public int _totalDailyLoginAtDoneTutorial = 0;
    /// <summary>
    /// Holds lower-case flag names. Every save writes them, but they are read back only while a
    /// tutorial is in progress.
    /// </summary>
    private List<string> _tutorialFlags = new List<string>();

    // Achievement
    private string _currentTitle = string.Empty;
    /// <summary>
    /// Up to three achievement keys separated by ';', newest last, kept by
    /// AddRecentlyAcquireAchievementKey.
    /// </summary>
    private string _recentlyAcquireAchievementKeys = string.Empty;
    private int _totalDailyLogin = 0;
    private int _maxLoginStreak = 0;
    private int _totalAcquiredLuna = 0;
    private int _stagesPlayed = 0;
    private int _stagesSucceeded = 0;
    /// <summary>
    /// Class letter stored as text; currentClass maps it to PlayerClass.
    /// </summary>
    private string _highestClassReached = string.Empty;
    private string _highestWeeklyRank = string.Empty;
    private string _highestMonthlyRank = string.Empty;
    private string _highestChallengeRank = string.Empty;
    private int _totalMissionCompleted = 0;
    private int _platinumResults = 0;

    /// <summary>
    /// These starting values match the ones ResetGashaponTicket restores.
    /// </summary>
    private int _freeGashaponTicket = 1;
    private int _lunaGashaponTicket = 10;

    /// <summary>
    /// GrantCurrency raises it, and its setter saves.
    /// </summary>
    private int _lunaGashaponPrepaidAmount = 0;

    /// <summary>
    /// GrantCurrency raises it, and its setter saves.
    /// </summary>
    private int _terraGashaponPrepaidAmount = 0;

    /// <summary>
    /// Starts at int.MaxValue and is not part of the save.
    /// </summary>
    private int _challengeRank = int.MaxValue;
    /// <summary>
    /// While true, SavePlayerDataToPlayerPrefs returns without writing anything. Whoever sets it
    /// must clear it and save afterwards if the changes need to persist.
    /// </summary>
    public bool delayPlayerPrefsSave = false;
    /// <summary>
    /// Entries are consumed from the front by RemoveTaskInQueue and saved as a string array.
    /// </summary>
    public List<string> taskQueue = new List<string>();

    /* SPECIAL ACHIEVEMENT */
    public List<string> achievementPopupsSeen = new List<string>();

    /* OTHER */
    public List<PresentBoxCurrencyGift> currencyPresents = new List<PresentBoxCurrencyGift>();

    /// <summary>
    /// Written to the save only when not empty; otherwise the reader keeps this empty default.
    /// </summary>
    private string _prefecture = String.Empty;
    /// <summary>
    /// Saved under durabilityDegradeNeeded as '1' or '0'. The reader still prefers the
    /// isFinishedStage key when a record has it.
    /// </summary>
    private bool _durabilityDegradeNeeded = false;
    /// <summary>
    /// The three sugoroku values are checked against the ccs116 copy on read.
    /// </summary>
    private int _sugorokuCleared = 0;
    private int _sugorokuTotalCoin = 0;
    private bool _isFirstSugorokuGame = true;

    /// <summary>
    /// Any non-empty value makes isAccountLinked true.
    /// </summary>
    private string _email = string.Empty;

    /// <summary>
    /// Built once by GetES2Settings and reused by every read and write.
    /// </summary>
    private ES2Settings es2settings = null;

    /// <summary>
    /// Private, so instance is the only way to get an object. Every save writes the plain 'name'
    /// key, so its presence means some save exists; ReadPlayerDataFromPlayerPrefs then decides
    /// which format to read.
    /// </summary>
    private PlayerData()
    {
        if (PlayerPrefs.HasKey("name"))
        {
            ReadPlayerDataFromPlayerPrefs();
        }
        else
        {
            LoadDefaults();
        }
    }

    /// <summary>
    /// Fixed at 180 and multiplied by recoveryLifePoint in recoveryLifePointPerUnitTime.
    /// </summary>
    public static int unitTime
    {
        get { return 180; }
    }

    /// <summary>
    /// Names of the 47 Japanese prefectures in the usual north-to-south order, from Hokkaido to
    /// Okinawa.
    /// </summary>
    public static string[] PREFECTURE_LIST = { "北海道", "青森県", "岩手県", "宮城県", "秋田県", "山形県", "福島県", "茨城県", "栃木県", "群馬県", "埼玉県", "千葉県", "東京都", "神奈川県", "新潟県", "富山県", "石川県", "福井県", "山梨県", "長野県", "岐阜県", "静岡県", "愛知県", "三重県", "滋賀県", "京都府", "大阪府", "兵庫県", "奈良県", "和歌山県", "鳥取県", "島根県", "岡山県", "広島県", "山口県", "徳島県", "香川県", "愛媛県", "高知県", "福岡県", "佐賀県", "長崎県", "熊本県", "大分県", "宮崎県", "鹿児島県", "沖縄県" };

    /// <summary>
    /// Fills LevelSections with maxLevel + 1 thresholds by looking up each level number as a key in
    /// the LevelUpTable language sheet. Convert.ToInt32 turns null text into 0 and throws
    /// FormatException for text that isn't a number, so the sheet needs a numeric entry for every
    /// key from 0 to maxLevel.
    /// </summary>
    public void CreateLevelSections()
    {
        LevelSections = new int[maxLevel + 1];
        for (int i = 0; i < LevelSections.Count(); i++)
        {
            LevelSections[i] = Convert.ToInt32(Language.Get(i.ToString(), "LevelUpTable"));
        }
    }

    public int currentTrypointInSection
    {
        get { return _currentTrypointInSections; }
        set { _currentTrypointInSections = value; }
    }

    public int requiredTrypointToLevelup
    {
        get { return _requiredTrypointToLevelup; }
        set { _requiredTrypointToLevelup = value; }
    }

    /// <summary>
    /// Derives the level and progress counters from trypoints using LevelSections, building the
    /// table first if needed. Each pass first checks whether trypoints reach the top threshold,
    /// which pins the level at maxLevel and returns; otherwise it tests the range LevelSections[i]
    /// to LevelSections[i + 1]. Example: thresholds 0, 100 and 250 with 180 trypoints match i = 1,
    /// giving level 1, 80 in the section and 150 required. Trypoints below LevelSections[0] match
    /// no range and leave every value unchanged.
    /// </summary>
    public void SetCurrentLevel()
    {
        if (LevelSections == null)
        {
            CreateLevelSections();
        }
        // The loop stops at Count - 2 so that i + 1 stays inside the array.
        for (int i = 0; i < LevelSections.Count() - 1; i++)
        {
            if (LevelSections[maxLevel] <= trypoints)
            {
                // A level-up is flagged only when the new level is higher; an equal or lower
                // result just overwrites the level without the flag.
                if (_currentLevel < maxLevel)
                {
                    isPlayerLevelUp = true;
                    _beforeLevelUpValue = _currentLevel;
                    _fullRecoveryLifeDateTime = SyncManager.currentDateTimeInGame;
                }
                _currentLevel = maxLevel;
                // At the top level there is no next range, so both counters are set to 1, giving a
                // ratio of one instead of a zero width.
                _currentTrypointInSections = 1;
                _requiredTrypointToLevelup = 1;
                return;
            }
            else if (LevelSections[i] <= trypoints && trypoints < LevelSections[i + 1])
            {
                if (_currentLevel < i)
                {
                    isPlayerLevelUp = true;
                    _beforeLevelUpValue = _currentLevel;
                    _fullRecoveryLifeDateTime = SyncManager.currentDateTimeInGame;
                }
                _currentLevel = i;
                _currentTrypointInSections = trypoints - LevelSections[i];
                _requiredTrypointToLevelup = LevelSections[i + 1] - LevelSections[i];
            }
        }
    }

    /// <summary>
    /// Looks up the current level in the LifePointTable, so call it after SetCurrentLevel for the
    /// cap to follow the new level. The same Convert.ToInt32 rules apply as in CreateLevelSections.
    /// </summary>
    public void SetMaxLifePoint()
    {
        _maxLifePoint = Convert.ToInt32(Language.Get(this.currentLevel.ToString(), "LifePointTable"));
    }


    public int currentLevel
    {
        get { return _currentLevel; }
        set { _currentLevel = value; }
    }

    public int beforeLevelUpValue
    {
        get { return _beforeLevelUpValue; }
        set { _beforeLevelUpValue = value; }
    }

    public static DateTime fullRecoveryLifeDateTime
    {
        get { return _fullRecoveryLifeDateTime; }
        set { _fullRecoveryLifeDateTime = value; }
    }

    /// <summary>
    /// Fixed at 1.
    /// </summary>
    public static int recoveryLifePoint
    {
        get
        {
            return 1;
        }
    }

    public static int recoveryLifePointPerUnitTime
    {
        // With the current fixed values this is 180 × 1 = 180.
        get { return PlayerData.unitTime * PlayerData.recoveryLifePoint; }
    }

    public bool isPlayerDataReadable
    {
        get { return _isPlayerDataReadable; }
        set { _isPlayerDataReadable = value; }
    }

    public string parentalLockVal
    {
        get { return _parentalLockVal; }
        set { _parentalLockVal = value; }
    }


    /// <summary>
    /// Only SetNewCharacterData and the read methods change it.
    /// </summary>
    public bool characterMade
    {
        get { return _characterMade; }
    }

    public float exp
    {
        get { return _exp; }
    }

    public string characterName
    {
        get { return _name; }
    }

    public bool characterIsMale
    {
        get { return _isMale; }
    }

    public string db_Username
    {
        get
        {
            return _db_username;
        }
    }
    public string db_Password
    {
        get { return _db_password; }
       
    }
    public string db_Token
    {
        get { return _db_token; }
        set { _db_token = value; }
    }
    public string db_User_id
    {
        get { return _db_user_id; }
        set { _db_user_id = value; }
    }
    public bool db_credentials_invalid
    {
        get { return _db_credentials_invalid; }
        set { _db_credentials_invalid = value; }
    }

    public bool saveTampering
    {
        get { return _saveTampering; }
    }

    public CharacterEquipment equipment { get { return _equipment; } }

    /// <summary>
    /// Saves immediately, unlike SetNewCharacterData.
    /// </summary>
    public void SetNewCharacterName(string newName)
    {
        _name = newName;
        SavePlayerDataToPlayerPrefs();
    }

    public void SetNewCharacterGender(bool newIsMale)
    {
        _isMale = newIsMale;
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Not saved here; the cleared list reaches storage with the next save.
    /// </summary>
    public void ResetTutorialFlags()
    {
        _tutorialFlags = new List<string>();
    }

    /// <summary>
    /// Replaces equipment with a new empty instance, which discards the current inventory, and
    /// resets exp to 0. Nothing is saved until a later save call.
    /// </summary>
    public void SetNewCharacterData(string newName, bool isMale, string prefecture)
    {
        _characterMade = true;
        _name = newName;
        _prefecture = prefecture;
        _equipment = new CharacterEquipment();
        _isMale = isMale;
        _exp = 0.0f;
    }

    public int speed
    {
        get { return _speed; }
        set { _speed = value; }
    }

    public int stealth
    {
        get { return _stealth; }
        set { _stealth = value; }
    }

    public int stamina
    {
        get { return _stamina; }
        set { _stamina = value; }
    }

    public int IAPTerraSinceV116
    {
        get
        {
            return _IAPTerraSinceV116;
        }
        // Assigning directly skips IncreaseTerra's bookkeeping and does not save.
        set
        {
            _IAPTerraSinceV116 = value;
        }
    }

    public int NonIAPTerraSinceV116
    {
        get
        {
            return _NonIAPTerraSinceV116;
        }
        set
        {
            _NonIAPTerraSinceV116 = value;
        }
    }

    public int TerraUsedSinceV116
    {
        get
        {
            return _TerraUsedSinceV116;
        }
        set
        {
            _TerraUsedSinceV116 = value;
        }
    }

    /// <summary>
    /// Note that this function now actually REDUCES the amount of luna if number is negative.
    /// </summary>
    /// <param name="number"></param>
    public void IncreaseLunaFromStage(int number, StageData stagedata)
    {
        // Only gains count toward the lifetime total; losses leave it unchanged.
        if (number > 0)
        {
            _totalAcquiredLuna += number;
        }
        // The second argument repeats the amount for challenge stages and is 0 otherwise. A null
        // stagedata throws here, before any balance changes.
        LocalLeaderboard.instance.IncreaseStoredCurrency(number, stagedata.IsChallengeStage() ? number : 0);
        // Adds or subtracts the amount and saves. The leaderboard has already been updated, even
        // if this step hits a CryptException.
        IncreaseLuna(number);

    }

    public int luna
    {
        get
        {
            // The read inside try only probes the IntCryptValue. On CryptException the singleton
            // is dropped, the Title scene is loaded and 0 is returned; when the probe passes, the
            // value is read a second time for the result.
            try
            {
                int v = this._lunaCrypt.value;
            }
            catch (CryptException ce)
            {
                PlayerData.ClearPlayerData();
                Application.LoadLevel("Title");
                return 0;
            }
            return this._lunaCrypt.value;
        }
        // The setter has no CryptException handling and does not save.
        set
        {
            this._lunaCrypt.value = value;
        }
    }

    public int lunaValue
    {
        get
        {
            // Uses valueForDisplay without the exception handling of luna.
            return this._lunaCrypt.valueForDisplay;
        }
    }

    public int terra
    {
        // Same probe pattern as luna. There is no setter, so changes go through SetTerra,
        // IncreaseTerra or DecreaseTerra.
        get
        {
            try
            {
                int v = this._terraCrypt.value;
            }
            catch (CryptException ce)
            {
                PlayerData.ClearPlayerData();
                Application.LoadLevel("Title");
                return 0;
            }
            return this._terraCrypt.value;
        }
    }

    public int terraValue
    {
        get
        {
            return this._terraCrypt.valueForDisplay;
        }
    }

    public int trypoints
    {
        // Same probe pattern as luna. SetCurrentLevel reads this on every loop pass.
        get
        {
            try
            {
                int v = this._trypointsCrypt.value;
            }
            catch (CryptException ce)
            {
                PlayerData.ClearPlayerData();
                Application.LoadLevel("Title");
                return 0;
            }
            return this._trypointsCrypt.value;
        }

        set
        {
            this._trypointsCrypt.value = value;
        }
    }
    public int trypointsValue
    {
        get
        {
            return this._trypointsCrypt.valueForDisplay;
        }
    }
    public int coin
    {
        // Same probe pattern as luna; the setter neither handles CryptException nor saves.
        get
        {
            try
            {
                int v = this._coinCrypt.value;
            }
            catch (CryptException ce)
            {
                PlayerData.ClearPlayerData();
                Application.LoadLevel("Title");
                return 0;
            }
            return this._coinCrypt.value;
        }
        set
        {
            this._coinCrypt.value = value;
        }
    }
    public int coinValue
    {
        get
        {
            return this._coinCrypt.valueForDisplay;
        }
    }

    /// <summary>
    /// Starts at 5 until SetMaxLifePoint reads the table; assignments here are not saved.
    /// </summary>
    public int maxLifePoint
    {
        get { return _maxLifePoint; }
        set { _maxLifePoint = value; }
    }

    public int remainingLifePointToFullRecover
    {
        get { return _remainingLifePointToFullRecover; }
        set { _remainingLifePointToFullRecover = value; }
    }

    /// <summary>
    /// Computed as the maximum minus the missing points. Assigning treats the value as an amount to
    /// add: with a maximum of 5 and 3 missing (current 2), assigning 1 leaves 2 missing, so current
    /// becomes 3.
    /// </summary>
    public int currentLifePoint
    {
        get { return _maxLifePoint - _remainingLifePointToFullRecover; }
        set { _remainingLifePointToFullRecover -= value; }
    }

    public int continueTickets
    {
        get { return _continueTickets; }
        set
        {
            _continueTickets = value;
            SavePlayerDataToPlayerPrefs();
        }
    }

    /// <summary>
    /// Values at or below zero are stored as 0, then the save is written.
    /// </summary>
    public int worldUnlockTickets
    {
        get { return _worldUnlockTickets; }
        set
        {
            _worldUnlockTickets = value;
            if (_worldUnlockTickets <= 0)
            {
                _worldUnlockTickets = 0;
            }
            SavePlayerDataToPlayerPrefs();
        }
    }

    /// <summary>
    /// Collapses any count to 0 or 1 in both directions: assigning 5 stores 1, and assigning -2
    /// stores 0.
    /// </summary>
    public int loginBonusTickets
    {
        get { return _loginBonusTickets < 1 ? 0 : 1; }
        set { _loginBonusTickets = value < 1 ? 0 : 1; }
    }

    public bool dailyBonusShown
    {
        get
        {
            return _dailyBonusShown;
        }
        set
        {
            _dailyBonusShown = value;
        }
    }
    public DateTime doneTutorialDateTime
    {
        get
        {
            return _doneTutorialDateTime;
        }
        set
        {
            _doneTutorialDateTime = value;
        }
    }

    public int totalDailyLoginAtDoneTutorial
    {
        get
        {
            return _totalDailyLoginAtDoneTutorial;
        }
        set
        {
            _totalDailyLoginAtDoneTutorial = value;
        }
    }


    public bool doneTutorial
    {
        get
        {
            return _doneTutorial;
        }
        set
        {
            _doneTutorial = value;
        }
    }

    /// <summary>
    /// Reads the same field as tutorialInProgress.
    /// </summary>
    public bool doingTutorial
    {
        get
        {
            return _tutorialInProgress;
        }
    }

    public bool tutorialInProgress
    {
        get { return _tutorialInProgress; }
        set { _tutorialInProgress = value; }
    }

    public bool durabilityDegradeNeeded
    {
        get { return _durabilityDegradeNeeded; }
        set { _durabilityDegradeNeeded = value; }
    }

    public bool isFirstSugorokuGame
    {
        get { return _isFirstSugorokuGame; }
        set { _isFirstSugorokuGame = value; }
    }

    public int sugorokuCleared
    {
        get { return _sugorokuCleared; }
        set { _sugorokuCleared = value; }
    }

    public int sugorokuTotalCoin
    {
        get { return _sugorokuTotalCoin; }
        set { _sugorokuTotalCoin = value; }
    }

    /// <summary>
    /// True as soon as email holds any text.
    /// </summary>
    public bool isAccountLinked
    {
        get
        {
            return !string.IsNullOrEmpty(_email);
        }
    }

    public string email
    {
		get
		{
			return _email;
		}
        set { _email = value; }
    }

    /// <summary>
    /// Saves on every assignment, so GrantCurrency's += writes the save once.
    /// </summary>
    public int lunaGashaponPrepaidAmount
    {
        get
        {
            return _lunaGashaponPrepaidAmount;
        }
        set
        {
            _lunaGashaponPrepaidAmount = value;
            SavePlayerDataToPlayerPrefs();
        }
    }

    public int terraGashaponPrepaidAmount
    {
        get
        {
            return _terraGashaponPrepaidAmount;
        }
        set
        {
            _terraGashaponPrepaidAmount = value;
            SavePlayerDataToPlayerPrefs();
        }
    }

    public int lastLoginBonusMonth
    {
        get { return _lastLoginBonusMonth; }
        set
        {
            _lastLoginBonusMonth = value;
            SavePlayerDataToPlayerPrefs();
        }
    }

    public int lastLoginBonusPos
    {
        get { return _lastLoginBonusPos; }
        set
        {
            _lastLoginBonusPos = value;
            SavePlayerDataToPlayerPrefs();
        }
    }

    public int freeGashaponTicket
    {
        get { return _freeGashaponTicket; }
        set { _freeGashaponTicket = value; SavePlayerDataToPlayerPrefs(); }
    }

    public int lunaGashaponTicket
    {
        get { return _lunaGashaponTicket; }
        set { _lunaGashaponTicket = value; SavePlayerDataToPlayerPrefs(); }
    }

    public string prefecture
    {
        get { return _prefecture; }
        set { _prefecture = value; SavePlayerDataToPlayerPrefs(); }
    }

    public int platinumResults
    {
        get { return _platinumResults; }
        set { _platinumResults = value; }
    }

    public int totalMissionCompleted
    {
        get { return _totalMissionCompleted; }
        set { _totalMissionCompleted = value; }
    }

    public string highestChallengeRank
    {
        get
        {
            return _highestChallengeRank;
        }
        set
        {
            _highestChallengeRank = value;
            SavePlayerDataToPlayerPrefs();
        }
    }

    public string highestMonthlyRank
    {
        get
        {
            return _highestMonthlyRank;
        }
        set
        {
            _highestMonthlyRank = value;
            SavePlayerDataToPlayerPrefs();
        }
    }

    public string highestWeeklyRank
    {
        get
        {
            return _highestWeeklyRank;
        }
        set
        {
            _highestWeeklyRank = value;
            SavePlayerDataToPlayerPrefs();
        }
    }

    /// <summary>
    /// Maps the stored class letter to PlayerClass. An empty or unknown string falls back to F, the
    /// same as 'F'.
    /// </summary>
    public PlayerClass currentClass
    {
        get
        {
            switch (highestClassReached)
            {
                case "F":
                    return PlayerClass.F;
                case "E":
                    return PlayerClass.E;
                case "D":
                    return PlayerClass.D;
                case "C":
                    return PlayerClass.C;
                case "B":
                    return PlayerClass.B;
                case "A":
                    return PlayerClass.A;
                case "S":
                    return PlayerClass.S;
                default:
                    return PlayerClass.F;
            }
        }
    }

    public string highestClassReached
    {
        get
        {
            return _highestClassReached;
        }
        set
        {
            _highestClassReached = value;
            SavePlayerDataToPlayerPrefs();
        }
    }

    public int challengeRank
    {
        get
        {
            return _challengeRank;
        }
        set
        {
            _challengeRank = value;
        }
    }

    public int stagesSucceeded
    {
        get
        {
            return _stagesSucceeded;
        }
        set
        {
            _stagesSucceeded = value;
        }
    }

    public int stagesPlayed
    {
        get
        {
            return _stagesPlayed;
        }
        set
        {
            _stagesPlayed = value;
        }
    }

    public int totalAcquiredLuna
    {
        get
        {
            return _totalAcquiredLuna;
        }
        set
        {
            _totalAcquiredLuna = value;
        }
    }

    public int maxLoginStreak
    {
        get
        {
            return _maxLoginStreak;
        }
        set
        {
            _maxLoginStreak = value;
            SavePlayerDataToPlayerPrefs();
        }
    }

    public int totalDailyLogin
    {
        get
        {
            return _totalDailyLogin;
        }
        set
        {
            _totalDailyLogin = value;
        }
    }

    /// <summary>
    /// Returns null rather than an empty array when nothing is stored, and
    /// AddRecentlyAcquireAchievementKey relies on that.
    /// </summary>
    private string[] recentlyAcquireAchievementKeys
    {
        get
        {
            if (!string.IsNullOrEmpty(_recentlyAcquireAchievementKeys))
                return _recentlyAcquireAchievementKeys.Split(new char[] { ';' });
            return null;
        }
    }

    /// <summary>
    /// Looks up each stored key in the PlayerTitleNames sheet, keeping the stored order; returns
    /// null when there are none.
    /// </summary>
    public string[] recentlyAcquireTitles
    {
        get
        {
            if (!string.IsNullOrEmpty(_recentlyAcquireAchievementKeys))
            {
                List<string> titles = new List<string>();
                foreach (string ach in _recentlyAcquireAchievementKeys.Split(new char[] { ';' }))
                    titles.Add(Language.Get(ach, "PlayerTitleNames"));
                return titles.ToArray();
            }
            return null;
        }
    }

    /// <summary>
    /// Assigning here bypasses the three-key cap and does not save.
    /// </summary>
    public string recentlyAcquireTitleRaw
    {
        get { return _recentlyAcquireAchievementKeys; }
        set { _recentlyAcquireAchievementKeys = value; }
    }

    public string currentTitle
    {
        get
        {
            return _currentTitle;
        }
        set
        {
            _currentTitle = value;
            SavePlayerDataToPlayerPrefs();
        }
    }

    /// <summary>
    /// Builds the single PlayerData on first access, and that construction reads the save right
    /// away.
    /// </summary>
    public static PlayerData instance
    {
        get
        {
            if (_singleton == null)
                _singleton = new PlayerData();
            return _singleton;
        }
    }

    /// <summary>
    /// Only drops the reference; nothing is written or deleted. The static LevelSections and
    /// fullRecoveryLifeDateTime keep their values, and the next instance access reads from storage
    /// again.
    /// </summary>
    public static void ClearPlayerData()
    {
        _singleton = null;
    }

    /// <summary>
    /// Restores the starting values 1 and 10, then saves.
    /// </summary>
    public void ResetGashaponTicket()
    {
        _freeGashaponTicket = 1;
        _lunaGashaponTicket = 10;
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Not saved here; the values reach storage with the next save.
    /// </summary>
    public void SetDbUserNameAndPassword(string username, string password)
    {
        _db_username = username;
        _db_password = password;
    }

    public void SetDbPassword(string password)
    {
        _db_password = password;
    }

    /// <summary>
    /// This should be run at the start of every session.
    /// </summary>
    /// <param name="instance"></param>
    public void MigratingItem(ItemDataInstance instance)
    {
        // Marks the item as not synced, then saves. ReGrantEverythingInInventory calls this once
        // per item, so it saves once per item.
        instance.SetIsSync(false);
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Routes an amount to the matching balance. Terra granted this way is counted as not from IAP.
    /// Currency types without a case are ignored and nothing is saved.
    /// </summary>
    public void GrantCurrency(CurrencyType currency, int intData)
    {
        switch (currency)
        {
            case CurrencyType.Luna:
                IncreaseLuna(intData);
                break;
            case CurrencyType.Terra:
                IncreaseTerra(intData, false);
                break;
            case CurrencyType.CasinoCoin:
                IncreaseCoin(intData);
                break;
            case CurrencyType.LunaGachaPrepaid:
                lunaGashaponPrepaidAmount += intData;
                break;
            case CurrencyType.TerraGachaPrepaid:
                terraGashaponPrepaidAmount += intData;
                break;
        }
    }

    /// <summary>
    /// Removes every inventory item whose iKey matches. Walking from the last index down keeps the
    /// indices still to visit valid if each removal shrinks inventoryRaw. Nothing is saved here.
    /// </summary>
    public void DeleteItemsByIkey(string ikey)
    {
        ReadOnlyCollection<ItemDataInstance> inv = equipment.inventoryRaw;
        for (int i = inv.Count - 1; i >= 0; i--)
        {
            ItemDataInstance item = inv[i];
            if (item.iKey == ikey)
            {
                equipment.RemoveItemFromInventory(item);
            }
        }
    }

    /// <summary>
    /// Returns null and changes nothing when no instance can be created for the key; otherwise it
    /// adds the instance to the inventory and saves.
    /// </summary>
    public ItemDataInstance GrantItem(string ikey)
    {
        ItemDataInstance instance = ItemDataInstance.CreateItemInstance(ikey);
        if (instance != null)
        {
            equipment.AddItemToInventory(instance);
            SavePlayerDataToPlayerPrefs();
        }
        return instance;
    }

    public ItemDataInstance GrantItem(ItemData itemData)
    {
        ItemDataInstance instance = ItemDataInstance.CreateItemInstance(itemData);
        if (instance != null)
        {
            equipment.AddItemToInventory(instance);
            SavePlayerDataToPlayerPrefs();
        }
        return instance;
    }

    /// <summary>
    /// Hours and minutes are not zero-padded, so 9:05 becomes '9:5'. Formatting uses the current
    /// culture, while ConvertDateTimeStringToRoarFormat parses with the invariant culture.
    /// </summary>
    public string GetTimeStringInRoarFormat(DateTime dateTime)
    {
        return dateTime.ToString("yyyy-MM-dd H:m");
    }

    /// <summary>
    /// Parses the exact pattern GetTimeStringInRoarFormat writes. Text that does not match,
    /// including null, returns the current local time instead of failing.
    /// </summary>
    public DateTime ConvertDateTimeStringToRoarFormat(string strDateTime)
    {
        DateTime dt = new DateTime();
        if (!DateTime.TryParseExact(strDateTime, "yyyy-MM-dd H:m", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
        {
            return DateTime.Now;
        }
        return dt;
    }

    /// <summary>
    /// Queues a currency gift instead of adding to the balance. Amounts of zero or less are dropped
    /// without saving, and an empty time is stamped with the current time in the same format.
    /// </summary>
    public void GrantPresentBoxCurrency(CurrencyType cType, int amountInt, string reason, string time = null)
    {
        if (amountInt <= 0)
        {
            return;
        }

        if (string.IsNullOrEmpty(time))
        {
            time = GetTimeStringInRoarFormat(System.DateTime.Now);
        }

        PresentBoxCurrencyGift pb = new PresentBoxCurrencyGift();
        pb.presentCurrencyType = cType;
        pb.presentIntData = amountInt;
        pb.presentReason = reason;
        pb.presentTimeGiven = time;
        currencyPresents.Add(pb);

        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Text that does not parse as an int becomes 0 and is dropped like any other non-positive
    /// amount.
    /// </summary>
    public void GrantPresentBoxCurrency(CurrencyType cType, string amount, string reason, string time = null)
    {
        int amountInt = 0;
        int.TryParse(amount, out amountInt);

        if (amountInt <= 0)
        {
            return;
        }

        GrantPresentBoxCurrency(cType, amountInt, reason, time);
    }

    public void GrantPresentBoxCurrency(CurrencyType cType, ItemData itemData, string reason, string time = null)
    {
        string keyIkey = itemData.iKey;
        int amountInt = 0;
        //Only getting item count of casinocoin now. other item categories have differnet ikey format
        //eg. luna_parboiledegg20s_s;

        if (cType == CurrencyType.CasinoCoin)
        {
            // The amount is derived from the item key only for CasinoCoin, using the 'casinocoin_'
            // prefix. For every other type it stays 0, so the int overload drops the gift.
            amountInt = ShopDataManager.GetItemCountFromIkey(itemData.iKey, "casinocoin_");
        }


        GrantPresentBoxCurrency(cType, amountInt, reason, time);
    }
    public ItemDataInstance GrantPresentBox(string itemiKey, string reason, string time = null)
    {
        // Resolves the key through ItemDatabase; an unknown key returns null without granting
        // anything.
        ItemData itemData = ItemDatabase.Instance.GetItem(itemiKey);
        if (itemData != null)
        {
            return GrantPresentBox(itemData, reason, string.IsNullOrEmpty(time) ? GetTimeStringInRoarFormat(System.DateTime.Now) : time);
        }

        return null;
    }

    public ItemDataInstance GrantPresentBox(ItemData itemData, string reason)
    {
        return GrantPresentBox(itemData, reason, GetTimeStringInRoarFormat(System.DateTime.Now));
    }

    /// <summary>
    /// Adds the instance to the inventory, marks it as a new present with its reason and time, then
    /// saves. Returns null, with nothing granted, when no instance can be created.
    /// </summary>
    public ItemDataInstance GrantPresentBox(ItemData itemData, string reason, string time)
    {
        if (string.IsNullOrEmpty(time))
        {
            time = GetTimeStringInRoarFormat(System.DateTime.Now);
        }

        ItemDataInstance instance = ItemDataInstance.CreateItemInstance(itemData);
        if (instance != null)
        {
            equipment.AddItemToInventory(instance);
            instance.isNewlyAdded = true;
            instance.isPresent = true;
            instance.presentReason = reason;
            instance.presentTimeGiven = time;
            SavePlayerDataToPlayerPrefs();
        }

        return instance;
    }

    /// <summary>
    /// Forwards the amount to the achievement's counter and saves; no field of this class changes.
    /// </summary>
    public void IncFriendInvitesCounter(int counter)
    {
        AchieveInviteFriends.Instance.IncreaseCounter(counter);
        SavePlayerDataToPlayerPrefs();
    }

    public void IncGiveupBoxUsedCounter(int counter)
    {
        AchieveClearStageGiveUp.Instance.IncreaseCounter(counter);
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// The Set variants reset the achievement counter and then add the value, which leaves it at
    /// exactly that value.
    /// </summary>
    public void SetGiveupBoxUsedCounter(int counter)
    {
        AchieveClearStageGiveUp.Instance.ResetCounter();
        AchieveClearStageGiveUp.Instance.IncreaseCounter(counter);
        SavePlayerDataToPlayerPrefs();
    }

    public void IncMissionCompleteCounter(int counter)
    {
        _totalMissionCompleted += counter;
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Raises the achievement counter and stagesSucceeded together.
    /// </summary>
    public void IncClearStageNoGiveUpCounter(int counter)
    {
        AchieveClearStage.Instance.IncreaseCounter(counter);
        _stagesSucceeded += counter;
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Sets both the achievement counter and stagesSucceeded to the given value.
    /// </summary>
    public void SetClearStageNoGiveUpCounter(int counter)
    {
        AchieveClearStage.Instance.ResetCounter();
        AchieveClearStage.Instance.IncreaseCounter(counter);
        _stagesSucceeded = counter;
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Counts every play; stagesSucceeded is raised separately by IncClearStageNoGiveUpCounter.
    /// </summary>
    public void IncStagePlayedCounter(int counter)
    {
        _stagesPlayed += counter;
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Raises the login-days achievement and totalDailyLogin together.
    /// </summary>
    public void IncDailyLogin(int counter)
    {
        AchieveLoginDays.Instance.IncreaseCounter(counter);
        _totalDailyLogin += counter;
        SavePlayerDataToPlayerPrefs();
    }

    public void SetDailyLogin(int counter)
    {
        AchieveLoginDays.Instance.ResetCounter();
        AchieveLoginDays.Instance.IncreaseCounter(counter);
        _totalDailyLogin = counter;
        SavePlayerDataToPlayerPrefs();
    }

    public void IncClearStageNoDashCounter(int counter)
    {
        AchieveClearStageNoDash.Instance.IncreaseCounter(counter);
        SavePlayerDataToPlayerPrefs();
    }

    public void SetClearStageNoDashCounter(int counter)
    {
        AchieveClearStageNoDash.Instance.ResetCounter();
        AchieveClearStageNoDash.Instance.IncreaseCounter(counter);
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Adds newCounter to the existing count; ForceSetEscapeHunterCounter is the variant that
    /// resets first.
    /// </summary>
    public void SetEscapeHunterCounter(int newCounter)
    {
        AchieveEscapeHunters.Instance.IncreaseCounter(newCounter);
        SavePlayerDataToPlayerPrefs();
    }

    public void ForceSetEscapeHunterCounter(int newCounter)
    {
        AchieveEscapeHunters.Instance.ResetCounter();
        AchieveEscapeHunters.Instance.IncreaseCounter(newCounter);
        SavePlayerDataToPlayerPrefs();
    }

    public void IncClearStageNoHidingCounter(int counter)
    {
        AchieveClearStageNoHiding.Instance.IncreaseCounter(counter);
        SavePlayerDataToPlayerPrefs();
    }

    public void SetClearStageNoHidingCounter(int counter)
    {
        AchieveClearStageNoHiding.Instance.ResetCounter();
        AchieveClearStageNoHiding.Instance.IncreaseCounter(counter);
        SavePlayerDataToPlayerPrefs();
    }

    public void IncClearStageNoItemCounter(int counter)
    {
        AchieveClearStageNoItems.Instance.IncreaseCounter(counter);
        SavePlayerDataToPlayerPrefs();
    }

    public void SetClearStageNoItemCounter(int counter)
    {
        AchieveClearStageNoItems.Instance.ResetCounter();
        AchieveClearStageNoItems.Instance.IncreaseCounter(counter);
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Only raises the total kept in this class; no achievement is touched.
    /// </summary>
    public void IncPlatinumResultCounter(int counter)
    {
        _platinumResults += counter;
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Negative numbers subtract. On CryptException it drops the singleton, loads Title and returns
    /// before saving; otherwise it saves.
    /// </summary>
    public void IncreaseLuna(int number)
    {
        try
        {
            this._lunaCrypt.value += number;
        }
        catch (CryptException ce)
        {
            PlayerData.ClearPlayerData();
            Application.LoadLevel("Title");
            return;
        }
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Overwrites the balance without saving, unlike IncreaseLuna. The same CryptException handling
    /// applies.
    /// </summary>
    public void SetLuna(int number)
    {
        try
        {
            this._lunaCrypt.value = number;
        }
        catch (CryptException ce)
        {
            PlayerData.ClearPlayerData();
            Application.LoadLevel("Title");
        }
    }

    /// <summary>
    /// Does not call SetCurrentLevel, so callers must recompute the level themselves.
    /// </summary>
    public void IncreaseTrypoints(int number)
    {
        try
        {
            this._trypointsCrypt.value += number;
        }
        catch (CryptException ce)
        {
            PlayerData.ClearPlayerData();
            Application.LoadLevel("Title");
            return;
        }
        SavePlayerDataToPlayerPrefs();
    }

    public void SetTrypoints(int number)
    {
        try
        {
            this._trypointsCrypt.value = number;
        }
        catch (CryptException ce)
        {
            PlayerData.ClearPlayerData();
            Application.LoadLevel("Title");
        }
    }

    /// <summary>
    /// Skips the counters IncreaseTerra keeps and does not save.
    /// </summary>
    public void SetTerra(int number)
    {
        try
        {
            this._terraCrypt.value = number;
        }
        catch (CryptException ce)
        {
            PlayerData.ClearPlayerData();
            Application.LoadLevel("Title");
        }
    }

    /// <summary>
    /// Passes the argument through unchanged, so it must already be negative. A positive number
    /// would add terra and count it as not from IAP.
    /// </summary>
    public void DecreaseTerra(int negativeNumber)
    {
        IncreaseTerra(negativeNumber, false);
    }

    /// <summary>
    /// Zero returns before any save. After the balance changes, a gain is added to the IAP or
    /// non-IAP counter according to isFromIAP, and spending adds its absolute size to the used
    /// counter: -30 adds 30 to _TerraUsedSinceV116. A CryptException returns before any counter
    /// changes.
    /// </summary>
    public void IncreaseTerra(int number, bool isFromIAP)
    {
        if (number == 0)
        {
            return;
        }
        try
        {
            this._terraCrypt.value += number;
        }
        catch (CryptException ce)
        {
            PlayerData.ClearPlayerData();
            Application.LoadLevel("Title");
            return;
        }
        if (number > 0)
        {
            if (isFromIAP)
            {
                this._IAPTerraSinceV116 += number;
            }
            else
            {
                this._NonIAPTerraSinceV116 += number;
            }
        }
        else if (number < 0)
        {
            this._TerraUsedSinceV116 += number * -1;
        }
        SavePlayerDataToPlayerPrefs();
    }

    public void SetCoin(int number)
    {
        try
        {
            this._coinCrypt.value = number;
        }
        catch (CryptException ce)
        {
            PlayerData.ClearPlayerData();
            Application.LoadLevel("Title");
        }
    }

    /// <summary>
    /// Passes the argument through unchanged, so it must already be negative to reduce coins.
    /// </summary>
    public void DecreaseCoin(int negativeNumber)
    {
        IncreaseCoin(negativeNumber);
    }

    /// <summary>
    /// Same pattern as IncreaseTerra without the counters; zero returns without saving.
    /// </summary>
    public void IncreaseCoin(int number)
    {
        if (number == 0)
        {
            return;
        }
        try
        {
            this._coinCrypt.value += number;
        }
        catch (CryptException ce)
        {
            PlayerData.ClearPlayerData();
            Application.LoadLevel("Title");
            return;
        }
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Only triggers a save; no stored value is cleared.
    /// </summary>
    public void ResetStoredLocalItems()
    {
        SavePlayerDataToPlayerPrefs();
    }

    public void ResetStoredLunas()
    {
        SavePlayerDataToPlayerPrefs();
    }

    public void ResetStoredTerra()
    {
        SavePlayerDataToPlayerPrefs();
    }

    public void ResetStoredTrypoints()
    {
        SavePlayerDataToPlayerPrefs();
    }

    #region "Player Items"
    /// <summary>
    /// Runs MigratingItem on every item in equipment.inventory, which saves once per item.
    /// </summary>
    public void ReGrantEverythingInInventory()
    {
        foreach (ItemDataInstance itemInstance in equipment.inventory)
        {
            MigratingItem(itemInstance);
        }
    }
    #endregion

    /// <summary>
    /// Keeps at most the three newest keys: with 'a;b;c' stored, adding 'd' gives 'b;c;d'. A
    /// shorter list gets the key appended, and an empty one starts with it. If more than three keys
    /// were stored by other means, only the second and third survive alongside the new key.
    /// </summary>
    public void AddRecentlyAcquireAchievementKey(string achievementKey)
    {
        string[] recentlyUnlocks = this.recentlyAcquireAchievementKeys;
        if (recentlyUnlocks != null && recentlyUnlocks.Length >= 3)
            _recentlyAcquireAchievementKeys = string.Join(";", new string[] { recentlyUnlocks[1], recentlyUnlocks[2], achievementKey });
        else if (recentlyUnlocks != null)
            _recentlyAcquireAchievementKeys += ";" + achievementKey;
        else if (recentlyUnlocks == null)
            _recentlyAcquireAchievementKeys = achievementKey;

        SavePlayerDataToPlayerPrefs();
    }


    /// <summary>
    /// Returns a default StageProgressData, with every number zero and resultLevel at the enum's
    /// zero value, for a null stage or one with no entry under stageData.id.
    /// </summary>
    public StageProgressData GetStageClearData(StageData stageData)
    {
        if (stageData == null)
        {
            return new StageProgressData();
        }

        if (stagesClearedStats.ContainsKey(stageData.id) == false)
        {
            return new StageProgressData();
        }

        return stagesClearedStats[stageData.id];
    }

    /// <summary>
    /// Relocks all currently unlocked stages
    /// </summary>
    public void LockAllStages()
    {
        // Replaces the table instead of clearing it; nothing is saved here.
        stagesClearedStats = new Dictionary<string, StageProgressData>();
    }

    /// <summary>
    /// Locks stages
    /// </summary>
    public void LockStages(string[] stageIDs)
    {
        // Null, empty and unknown ids are skipped; nothing is saved here.
        if (stageIDs != null && stageIDs.Length > 0)
        {
            foreach (string id in stageIDs)
            {
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
				if (stagesClearedStats.ContainsKey(id))
					stagesClearedStats.Remove(id);
            }
        }
    }
    /// <summary>
    /// Unlocks all
    /// </summary>
    public void UnlockAllStages(StageResultLevel resultLevel = StageResultLevel.bronze)
    {
        // Records every stage in the database through OnPlayerClearedStage with zero rewards, so
        // its max merge keeps any better results already stored. Challenge stages always get
        // challengeclear, whatever resultLevel is. Each call saves, so this writes once per stage.
        foreach (StageData data in StagesDatabase.Instance.Stages)
        {
            if (data.IsChallengeStage()) {
                PlayerData.instance.OnPlayerClearedStage(data, 0, 0, 0, 0, StageResultLevel.challengeclear, 0.01f);
            } else {
                PlayerData.instance.OnPlayerClearedStage(data, 0, 0, 0, 0, resultLevel, 0.01f);
            }
        }
    }

    /// <summary>
    /// Each entry is either a stage id or 'id,result'. The result is matched case-insensitively
    /// against silver, gold, platinum, incomplete and locked; anything else, including a missing
    /// part, means bronze, and 'locked' removes the stage instead. An entry with more than one
    /// comma is taken whole as the id, so 'a,b,c' looks for a stage with id 'a,b,c' at bronze.
    /// </summary>
    public void UnlockStages(string[] stageIDs)
    {
        if (stageIDs != null && stageIDs.Length > 0)
        {
            foreach (string id in stageIDs)
            {
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                string[] bits = id.Split(',');
                string stageId = bits.Length == 2 ? bits[0] : id;
                string resultStr = bits.Length == 2 ? bits[1] : "bronze";
                StageResultLevel resultLevel = StageResultLevel.bronze;

                if (resultStr.ToLower() == "silver")
                {
                    resultLevel = StageResultLevel.silver;
                }
                else if (resultStr.ToLower() == "gold")
                {
                    resultLevel = StageResultLevel.gold;
                }
                else if (resultStr.ToLower() == "platinum")
                {
                    resultLevel = StageResultLevel.platnium;
                }
                else if (resultStr.ToLower() == "incomplete")
                {
                    resultLevel = StageResultLevel.incomplete;
                }
                else if (resultStr.ToLower() == "locked")
                {
                    LockStages(new string[] { stageId });
                    continue;
                }

                // Every stage in the database whose id matches is recorded; an id with no match
                // does nothing.
                foreach (StageData data in StagesDatabase.Instance.Stages)
                {
                    if (data.id == stageId)
                    {
                        if (data.IsChallengeStage())
                        {
                            PlayerData.instance.OnPlayerClearedStage(data, 0, 0, 0, 0, StageResultLevel.challengeclear, 0.01f);
                        }
                        else {
                            PlayerData.instance.OnPlayerClearedStage(data, 0, 0, 0, 0, resultLevel, 0.01f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lists stages in database order as 'id,result;' for each one with an entry under its id, such
    /// as 's1,gold;s2,bronze;'. incomplete adds nothing after the comma, and results without a
    /// case, such as challengeclear, are written as 'clear'. When these entries are fed back to
    /// UnlockStages, both 'clear' and an empty result become bronze for non-challenge stages.
    /// </summary>
    public string AllStagesUnlockedAndResultsString()
    {
        string curStagesUnlocked = string.Empty;
        foreach (StageData data in StagesDatabase.Instance.Stages)
        {
            if (stagesClearedStats.ContainsKey(data.id))
            {
                curStagesUnlocked += data.id + ",";
                switch (stagesClearedStats[data.id].resultLevel)
                {
                    case StageResultLevel.incomplete:
                        // should not be here
                        break;
                    case StageResultLevel.bronze:
                        curStagesUnlocked += "bronze";
                        break;
                    case StageResultLevel.silver:
                        curStagesUnlocked += "silver";
                        break;
                    case StageResultLevel.gold:
                        curStagesUnlocked += "gold";
                        break;
                    case StageResultLevel.platnium:
                        curStagesUnlocked += "platinum";
                        break;
                    default:
                        curStagesUnlocked += "clear";
                        break;
                }
                curStagesUnlocked += ";";
            }
        }

        return curStagesUnlocked;
    }

    /// <summary>
    /// Both needWorldUnlockTicket and req is needed
    /// </summary>
    public bool HasPlayerUnlockedWorld(StageData stageData)
    {
        if (stageData == null)
        {
            return false;
        }

        // Stages that need no ticket count as unlocked without checking the world list.
        if (stageData.needWorldUnlockTicket == false)
        {
            return true;
        }

        // The world is matched by its enum name, the same text OnPlayerUnlockWorld stores.
        if (!worldUnlockedStats.Contains(stageData.world.ToString()))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True only when every required stage id has an entry in stagesClearedStats; an empty
    /// requirement list means unlocked.
    /// </summary>
    public bool HasPlayerUnlockedStage(StageData stageData)
    {
        if (stageData == null)
        {
            return false;
        }

        foreach (string id in stageData.requiredStages)
        {
            if (stagesClearedStats.ContainsKey(id) == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Any entry counts as cleared, whatever its result level.
    /// </summary>
    public bool HasPlayerClearedStage(string stageID)
    {
        if (string.IsNullOrEmpty(stageID))
        {
            return false;
        }

        if (stagesClearedStats.ContainsKey(stageID))
        {
            return true;
        }

        return false;
    }

    public bool HasPlayerClearedStage(StageData stageData)
    {
        if (stageData == null)
        {
            return false;
        }

        // Builds the key from unityLevelName + stageObjectName, the same key OnPlayerClearedStage
        // writes under.
        return HasPlayerClearedStage(stageData.unityLevelName + stageData.stageObjectName);
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by the caller alter the pending queue but
    /// are not saved until the next save.
    /// </summary>
    public List<IAPPendingEntry> GetPendingIAPEntries()
    {
        return pendingIAPEntries;
    }

    /// <summary>
    /// Appends the entry and saves right away, so the pending purchase is in storage before
    /// verification.
    /// </summary>
    public void AddPendingIAPEntry(IAPPendingEntry entry)
    {
        pendingIAPEntries.Add(entry);
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Removes the entry only when remove is true and the list contains it; the save happens either
    /// way.
    /// </summary>
    public void OnIAPInvalid(IAPPendingEntry entry, bool remove = false)
    {
        if (remove && pendingIAPEntries.Contains(entry))
        {
            pendingIAPEntries.Remove(entry);
        }

        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Same handling as OnIAPInvalid.
    /// </summary>
    public void OnIAPVerified(IAPPendingEntry entry, bool remove = false)
    {
        if (remove && pendingIAPEntries.Contains(entry))
        {
            pendingIAPEntries.Remove(entry);
        }
        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Returns a purchase count, not a flag. For a world-unlock prepaid key the count is summed
    /// across every such entry ShopDataManager lists, so buying any of them counts toward each.
    /// Other keys return their own count, and unknown or empty keys return 0.
    /// </summary>
    public int HasPlayerPurchasedShopEntryBefore(string entryIkey)
    {
        if (string.IsNullOrEmpty(entryIkey))
        {
            return 0;
        }

        if (ShopDataManager.instance.isWorldUnlockPrepaid(entryIkey))
        {
            int purchasedCounter = 0;
            foreach (string unlockableWorldEntryIkey in ShopDataManager.instance.containWorldUnlockPrepaidDataEntries)
            {
                if (shopPurchaseHistory.ContainsKey(unlockableWorldEntryIkey))
                {
                    purchasedCounter += shopPurchaseHistory[unlockableWorldEntryIkey];
                }
            }
            return purchasedCounter;
        }
        else
        {
            if (shopPurchaseHistory.ContainsKey(entryIkey))
            {
                return shopPurchaseHistory[entryIkey];
            }
        }

        return 0;
    }

    /// <summary>
    /// The first purchase stores 1 and later ones increment the count; then it saves.
    /// </summary>
    public void OnPlayerPurchasedShopEntry(string entryIkey)
    {
        if (string.IsNullOrEmpty(entryIkey))
        {
            return;
        }

        if (shopPurchaseHistory.ContainsKey(entryIkey))
        {
            shopPurchaseHistory[entryIkey]++;
        }
        else
        {
            shopPurchaseHistory.Add(entryIkey, 1);
        }

        SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Records a stage result under unityLevelName + stageObjectName. A new stage stores the values
    /// as given. An existing entry keeps the best of each field: result level by enum value, and
    /// luna, trypoints and time by Mathf.Max, while the box counts move together from whichever run
    /// opened strictly more boxes. Example: stored silver with 3 of 5 boxes plus new gold with 2 of
    /// 5 gives gold with 3 of 5. Returns false only for a null stage; otherwise it saves and
    /// returns true.
    /// </summary>
    public bool OnPlayerClearedStage(StageData stageData,
        int openedBoxes, int totalBoxes, int lunasWon, int tryPointsGained, StageResultLevel resultLevel, float percentTimeCompleted)
    {
        if (stageData == null)
        {
            return false;
        }

        string realStageId = stageData.unityLevelName + stageData.stageObjectName;
        if (stagesClearedStats.ContainsKey(realStageId))
        {
            StageProgressData spd = new StageProgressData();
            spd.resultLevel = (StageResultLevel)Mathf.Max((int)stagesClearedStats[realStageId].resultLevel, (int)resultLevel);
            spd.lunasWon = Mathf.Max(stagesClearedStats[realStageId].lunasWon, lunasWon);
            spd.tryPointsGained = Mathf.Max(stagesClearedStats[realStageId].tryPointsGained, tryPointsGained);
            spd.percentTimeCompleted = Mathf.Max(stagesClearedStats[realStageId].percentTimeCompleted, percentTimeCompleted);

            if (openedBoxes > stagesClearedStats[realStageId].boxesOpened)
            {
                spd.boxesOpened = openedBoxes;
                spd.boxesTotal = totalBoxes;
            }
            else
            {
                spd.boxesOpened = stagesClearedStats[realStageId].boxesOpened;
                spd.boxesTotal = stagesClearedStats[realStageId].boxesTotal;
            }

            stagesClearedStats[realStageId] = spd;
        }
        else
        {
            StageProgressData spd = new StageProgressData();
            spd.lunasWon = lunasWon;
            spd.tryPointsGained = tryPointsGained;
            spd.resultLevel = resultLevel;
            spd.percentTimeCompleted = percentTimeCompleted;
            spd.boxesOpened = openedBoxes;
            spd.boxesTotal = totalBoxes;
            stagesClearedStats.Add(realStageId, spd);
        }

        SavePlayerDataToPlayerPrefs();
        return true;
    }

    /// <summary>
    /// Adds the world name only once, saves even when it was already there, and always returns
    /// true.
    /// </summary>
    public bool OnPlayerUnlockWorld(World worldName)
    {
        if (worldUnlockedStats.Contains(worldName.ToString()))
        {
        }
        else
        {
            worldUnlockedStats.Add(worldName.ToString());
        }

        SavePlayerDataToPlayerPrefs();
        return true;
    }

    /// <summary>
    /// Calculates which effects will change if you decide to change your current equipement
    /// to the other one provided.
    /// </summary>
    public void CalculateEquipDifference(ItemData itemToEquip, out int speedDifference, out int stealthDifference, out int staminaDifference)
    {
        string equipTarget = string.Empty;
        // Picks the key of the item equipped in the slot the new item would fill; for other item
        // types equipTarget stays empty.
        switch (itemToEquip.type)
        {
            case ItemType.Bottoms: equipTarget = equipment.bottom; break;
            case ItemType.Tops: equipTarget = equipment.top; break;
            case ItemType.Face: equipTarget = equipment.face; break;
            case ItemType.Hair: equipTarget = equipment.hair; break;
            case ItemType.Shoes: equipTarget = equipment.shoes; break;
        }
        ItemDataInstance itemCurrentlyEquipped = equipment.GetItemInstance(equipTarget);

        // Impossible to occur...
        if (itemToEquip == null || itemCurrentlyEquipped == null || itemToEquip.equipEffect == null || itemCurrentlyEquipped.equipEffect == null)
        {
            // If either item or either effect is missing, all three differences are reported as 0.
            speedDifference = 0;
            stealthDifference = 0;
            staminaDifference = 0;
        }
        else
        {
            // A positive difference means the new item raises that stat: a new speed of 5 against
            // a current 2 gives +3.
            speedDifference = itemToEquip.equipEffect.speed - itemCurrentlyEquipped.equipEffect.speed;
            stealthDifference = itemToEquip.equipEffect.stealth - itemCurrentlyEquipped.equipEffect.stealth;
            staminaDifference = itemToEquip.equipEffect.stamina - itemCurrentlyEquipped.equipEffect.stamina;
        }
    }


    /// <summary>
    /// Adds one item's effect to the running totals; a null instance, such as an empty slot, adds
    /// nothing.
    /// </summary>
    private void CalculateEquipStats_Helper(ItemDataInstance itemInstance, ref int sta, ref int spd, ref int stth)
    {
        if (itemInstance != null)
        {
            sta += itemInstance.equipEffect.stamina;
            spd += itemInstance.equipEffect.speed;
            stth += itemInstance.equipEffect.stealth;
        }
    }

    /// <summary>
    /// Calculate the total stats caused by all other equipments.
    /// This is run every time the player equipment's has changed.
    /// </summary>
    public void CalculateEquipStats()
    {
        // Totals the effects of the five equipped slots and stores them as stamina, speed and
        // stealth; empty slots contribute 0.
        ItemDataInstance hairItem = equipment.GetItemInstance(equipment.hair);
        ItemDataInstance faceItem = equipment.GetItemInstance(equipment.face);
        ItemDataInstance topItem = equipment.GetItemInstance(equipment.top);
        ItemDataInstance bottomItem = equipment.GetItemInstance(equipment.bottom);
        ItemDataInstance shoesItem = equipment.GetItemInstance(equipment.shoes);

        int sta = 0, spd = 0, stth = 0;
        CalculateEquipStats_Helper(hairItem, ref sta, ref spd, ref stth);
        CalculateEquipStats_Helper(faceItem, ref sta, ref spd, ref stth);
        CalculateEquipStats_Helper(topItem, ref sta, ref spd, ref stth);
        CalculateEquipStats_Helper(bottomItem, ref sta, ref spd, ref stth);
        CalculateEquipStats_Helper(shoesItem, ref sta, ref spd, ref stth);

        // Saves are suppressed while the three stats are assigned, and the flag is cleared
        // afterwards. No save is issued here, so the totals reach storage with the next save.
        delayPlayerPrefsSave = true;
        stamina = sta;
        speed = spd;
        stealth = stth;
        delayPlayerPrefsSave = false;
    }

    /// <summary>
    /// Settings of the encrypted player data save file.
    /// </summary>
    public ES2Settings GetES2Settings()
    {
        // Reads and writes share this cached object: PlayerPrefs storage under the name
        // 'PlayerData' with encryption on.
        if (es2settings == null)
        {
            es2settings = new ES2Settings();
            es2settings.name = "PlayerData";
            es2settings.optimizeMode = ES2Settings.OptimizeMode.Fast;
            es2settings.saveLocation = ES2Settings.SaveLocation.PlayerPrefs;
            es2settings.encrypt = true;
            es2settings.encryptionPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";
        }
        return es2settings;
    }


    #region "Reading of data in playerPrefs during GAME START"
    /// <summary>
    /// OLD but works way to read player data.
    /// </summary>
    public void ReadPlayerDataFromPlayerPrefs()
    {
        // Every save sets the Encryption key, so its presence selects the ES2 record; without it
        // the older plain keys are read.
        if (PlayerPrefs.HasKey("Encryption")) {
            ReadPlayerDataFromPlayerPrefs_ES2();
        } else {
            ReadPlayerDataFromPlayerPrefs_Retro();
        }
    }

    /// <summary>
    /// Reads the older unencrypted keys. isMale and the date strings have no default, so a save
    /// missing them makes bool.Parse or long.Parse throw. Continue and world-unlock tickets are not
    /// read in this format and keep their starting values.
    /// </summary>
    private void ReadPlayerDataFromPlayerPrefs_Retro()
    {
        this._doneTutorial = bool.Parse(PlayerPrefs.GetString("doneTutorial", "False"));
        this._characterMade = bool.Parse(PlayerPrefs.GetString("characterMade", "False"));
        this._name = PlayerPrefs.GetString("name");
        this._exp = PlayerPrefs.GetFloat("exp");
        this._isMale = bool.Parse(PlayerPrefs.GetString("isMale"));

        this._prefecture = PlayerPrefs.GetString("prefecture");

        int lunasInInt = PlayerPrefs.GetInt("lunas");
        int terraInInt = PlayerPrefs.GetInt("teras");
        int coinInInt = PlayerPrefs.GetInt("coins");

        int trypointInInt = PlayerPrefs.GetInt("trypoints");
        this._currentLevel = PlayerPrefs.GetInt("currentLevel");
        
        _fullRecoveryLifeDateTime = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("fullRecoveryLifeDate")));
        this._doneTutorialDateTime = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("doneTutorialDateTime")));
        this._totalDailyLoginAtDoneTutorial = PlayerPrefs.GetInt("totalDailyLoginAtDoneTutorial");

        // The crypt wrappers are built from the plain values once all of them have been read.
        this._lunaCrypt = new IntCryptValue(lunasInInt);
        this._terraCrypt = new IntCryptValue(terraInInt);
        this._trypointsCrypt = new IntCryptValue(trypointInInt);
        this._coinCrypt = new IntCryptValue(coinInInt);

        this._stamina = PlayerPrefs.GetInt("stamina");
        this._speed = PlayerPrefs.GetInt("speed");
        this._stealth = PlayerPrefs.GetInt("stealth");
        this._loginBonusTickets = PlayerPrefs.GetInt("loginBonusTickets");
        this._lastDailyAwardDateTime = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("lastDailyAwardDateTime")));

        this._maxDateTimeSeen = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("maxDateTimeSeen")));

        this._sugorokuCleared = PlayerPrefs.GetInt("sugorokuCleared");
        this._sugorokuTotalCoin = PlayerPrefs.GetInt("sugorokuTotalCoin");

        this._isFirstSugorokuGame = bool.Parse(PlayerPrefs.GetString("isFirstSugorokuGame", "True"));

        this._db_username = PlayerPrefs.GetString("db_username");
        this._db_password = PlayerPrefs.GetString("db_password");
        if (PlayerPrefs.HasKey("characterEquipment"))
        {
            this._equipment.FromJSON(PlayerPrefs.GetString("characterEquipment"));
        }

        if (PlayerPrefs.HasKey("characterInventory"))
        {
            // This format loads the inventory through PlayerPrefsExtend.Load, while the ES2 path
            // decodes base64 text taken from the record.
            this._equipment.AssignInventoryData(PlayerPrefsExtend.Load<ItemDataInstance[]>("characterInventory").ToList());
        }
        else
        {
            this._equipment.AssignInventoryData(new List<ItemDataInstance>());
        }

        List<ItemDataInstance> inGameInventory = null;
        if (PlayerPrefs.HasKey("inGameInventory"))
        {
            string inventory_data_v2 = PlayerPrefs.GetString("inGameInventory");
            if (inventory_data_v2 != string.Empty)
            {
                inGameInventory = PlayerPrefsExtend.LoadFromBase64String<ItemDataInstance[]>(inventory_data_v2).ToList();
            }
        }

        if (inGameInventory == null)
        {
            inGameInventory = new List<ItemDataInstance>();
        }
        this._equipment.AssignIngameInventoryData(inGameInventory);

        if (PlayerPrefs.HasKey("taskQueue"))
        {
            // taskQueue keeps its empty starting list when the key is absent.
            this.taskQueue = PlayerPrefsExtend.Load<string[]>("taskQueue").ToList();
        }

        if (PlayerPrefs.HasKey("clearedStageStats"))
        {
            stagesClearedStats = PlayerPrefsExtend.Load<Dictionary<string, StageProgressData>>("clearedStageStats");
        }
        else
        {
            stagesClearedStats = new Dictionary<string, StageProgressData>();
        }

        if (PlayerPrefs.HasKey("worldsUnlockedStats"))
        {
            worldUnlockedStats = PlayerPrefsExtend.Load<List<string>>("worldsUnlockedStats");
        }
        else
        {
            worldUnlockedStats = new List<string>();
        }

        // This format has no purchase history or pending purchases, so both start empty.
        shopPurchaseHistory = new Dictionary<string, int>();
        pendingIAPEntries = new List<IAPPendingEntry>();

        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("platinumResults")))
        {
            this._platinumResults = int.Parse(PlayerPrefs.GetString("platinumResults"));
        }
        else
        {
            this._platinumResults = 0;
        }

        this._currentTitle = PlayerPrefs.GetString("currentTitle");
        this._recentlyAcquireAchievementKeys = PlayerPrefs.GetString("recentlyAcquireAchievementKeys");
        this._totalDailyLogin = PlayerPrefs.GetInt("totalDailyLogin");
        this._maxLoginStreak = PlayerPrefs.GetInt("maxLoginStreak");
        this._totalAcquiredLuna = PlayerPrefs.GetInt("totalAcquiredLuna");
        this._stagesPlayed = PlayerPrefs.GetInt("stagesPlayed");
        this._stagesSucceeded = PlayerPrefs.GetInt("stagesSucceeded");
        this._highestClassReached = PlayerPrefs.GetString("highestClassReached");
        this._highestWeeklyRank = PlayerPrefs.GetString("highestWeeklyRank");
        this._highestMonthlyRank = PlayerPrefs.GetString("highestMonthlyRank");
        this._highestChallengeRank = PlayerPrefs.GetString("highestChallengeRank");
        // '1' means true; any other text, including a missing key, means false.
        this._durabilityDegradeNeeded = PlayerPrefs.GetString("isFinishedStage", "0") == "1" ? true : false;

        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("totalMissionCompleted")))
        {
            this._totalMissionCompleted = int.Parse(PlayerPrefs.GetString("totalMissionCompleted"));
        }

        if (PlayerPrefs.HasKey("listUnlockedAchievements"))
        {
            // A comma-separated list, matching how the save joins achievementPopupsSeen.
            this.achievementPopupsSeen = PlayerPrefs.GetString("listUnlockedAchievements").Split(new char[] { ',' }).ToList();
        }

        if (PlayerPrefs.HasKey("currencyPresents"))
        {
            currencyPresents = PlayerPrefsExtend.Load<PresentBoxCurrencyGift[]>("currencyPresents").ToList();
            foreach (PresentBoxCurrencyGift pg in currencyPresents)
            {
                // Each loaded gift gets OnDeserialized before use.
                pg.OnDeserialized();
            }
        }

        if (PlayerPrefs.HasKey("freeGashaponTickets"))
        {
            this._freeGashaponTicket = PlayerPrefs.GetInt("freeGashaponTickets");
        }

        if (PlayerPrefs.HasKey("lunaGashaponTickets"))
        {
            this._lunaGashaponTicket = PlayerPrefs.GetInt("lunaGashaponTickets");
        }
    }

    private void ReadPlayerDataFromPlayerPrefs_ES2()
    {
        // With no record present it returns at once, leaving fields at their initializer values
        // without calling LoadDefaults.
        if (!ES2.Exists("PlayerData", this.GetES2Settings()))
            return; // empty save file.

        using (ES2Reader reader = ES2Reader.Create("PlayerData", this.GetES2Settings()))
        {
            #region "Sanity checks to make sure save file is readable"
            try 
            {
				// Reading the version is only a probe: any exception marks the data unreadable and
				// stops before any field is assigned.
				reader.GetInt("playerSaveDataVersion", 0);
            }
            catch (Exception e)
            {
                this.isPlayerDataReadable = false;
                return;
            }
            #endregion

            this._doneTutorial = bool.Parse(reader.GetString("doneTutorial", "False"));
            this._tutorialInProgress = bool.Parse(reader.GetString("tutorialInProgress", "False"));
            // Flags are read back only while a tutorial is in progress, although every save writes
            // them.
            if (this._tutorialInProgress)
            {
                this._tutorialFlags = reader.ReadArray<string>("tutorialFlags").ToList();
            }
            this._characterMade = bool.Parse(reader.GetString("characterMade", "False"));
            this._name = reader.GetString("name", string.Empty);
            this._exp = reader.GetFloat("exp", 0.0f);

            if (reader.HasKey ("prefecture"))
            {
                this._prefecture = reader.GetString ("prefecture", string.Empty);
            }

            // The ES2 value wins. The plain PlayerPrefs copy, which every save also writes, is the
            // fallback, and an empty string is the last resort.
            if (reader.TagExists("parentalLock"))
            {
                this._parentalLockVal = reader.GetString("parentalLock", string.Empty);
            }
            else if (PlayerPrefs.HasKey("parentalLock"))
            {
                this._parentalLockVal = PlayerPrefs.GetString("parentalLock");
            }
            else
            {
                this._parentalLockVal = string.Empty;
            }


            // Values checked against ccs116 are read into locals first, so a mismatch can be
            // corrected before the wrappers and fields are set.
            int _trypointInInt      =   reader.GetInt   ("trypoints", 0);
            int _terraInInt         =   reader.GetInt   ("teras", 0);
            int _lunaInInt          =   reader.GetInt   ("lunas", 0);
            int _coinInInt          =   reader.GetInt   ("coins", 0);

            _IAPTerraSinceV116      =   reader.GetInt   ("its116", 0);
            _NonIAPTerraSinceV116   =   reader.GetInt   ("nits116", 0);
            _TerraUsedSinceV116     =   reader.GetInt   ("tus116", 0);

            // isMale defaults to an empty string, so a record without it makes bool.Parse throw.
            this._isMale                =       bool.Parse  (reader.GetString   ("isMale", string.Empty));
            this._email                 =                   reader.GetString   ("email", string.Empty);
            this._db_username           =                   reader.GetString   ("db_username", string.Empty);
            this._db_password           =                   reader.GetString   ("db_password", string.Empty);
            int _sugorokuCleared        =                   reader.GetInt      ("sugorokuCleared", 0);
            int _sugorokuTotalCoin      =                   reader.GetInt      ("sugorokuTotalCoin", 0);
            bool _isFirstSugorokuGame   = bool.Parse        (reader.GetString   ("isFirstSugorokuGame", "True"));

            this._currentLevel = reader.GetInt("currentLevel", 0);

            // A missing or empty date is replaced by a fixed sentinel DateTime instead of being
            // parsed.
            if (!reader.HasKey("fullRecoveryLifeDate") || string.IsNullOrEmpty(reader.GetString("fullRecoveryLifeDate", string.Empty)))
            {
                _fullRecoveryLifeDateTime = new DateTime(1, 1, 1, 1, 1, 1);
            }
            else
            {
                _fullRecoveryLifeDateTime           =   DateTime.FromBinary(long.Parse(reader.GetString ("fullRecoveryLifeDate", string.Empty)));
            }

            if (!reader.HasKey("doneTutorialDateTime") || string.IsNullOrEmpty(reader.GetString("doneTutorialDateTime", string.Empty)))
            {
                this._doneTutorialDateTime = new DateTime(1, 1, 1, 1, 1, 1);
            }
            else
            {
                this._doneTutorialDateTime          =   DateTime.FromBinary(long.Parse(reader.GetString ("doneTutorialDateTime", string.Empty)));
            }

            if (reader.HasKey("totalDailyLoginAtDoneTutorial"))
            {
                this._totalDailyLoginAtDoneTutorial =   reader.GetInt   ("totalDailyLoginAtDoneTutorial", 0);
            }

            // ccs116 holds a serialized copy of key values written by each save. When it is
            // present, each stored value that differs from the copy sets _saveTampering and is
            // replaced by the copy's value. Without the copy, the stored values stand as read.
            string encryptedCriticalData = reader.GetString("ccs116", string.Empty);
            if (string.IsNullOrEmpty(encryptedCriticalData))
            {
                // good.
            }
            else
            {
                // these validation data should be sanitized.
                BasicPlayerInfoSerializable116 bpis = PlayerPrefsExtend.LoadFromBase64String<BasicPlayerInfoSerializable116>(encryptedCriticalData);
                if (bpis.trypoints != _trypointInInt)
                {
                    this._saveTampering = true;
                    _trypointInInt = bpis.trypoints;
                }
                if (bpis.terra != _terraInInt)
                {
                    this._saveTampering = true;
                    _terraInInt = bpis.terra;
                }
                if (bpis.luna != _lunaInInt)
                {
                    this._saveTampering = true;
                    _lunaInInt = bpis.luna;
                }
                if (bpis.coin != _coinInInt)
                {
                    this._saveTampering = true;
                    _coinInInt = bpis.coin;
                }
                if (bpis.sugorokuCleared != _sugorokuCleared)
                {
                    this._saveTampering = true;
                    _sugorokuCleared = bpis.sugorokuCleared;
                }
                if (bpis.sugorokuTotalCoin != _sugorokuTotalCoin)
                {
                    this._saveTampering = true;
                    _sugorokuTotalCoin = bpis.sugorokuTotalCoin;
                }
                if (bpis.isFirstSugorokuGame != _isFirstSugorokuGame)
                {
                    this._saveTampering = true;
                    _isFirstSugorokuGame = bpis.isFirstSugorokuGame;
                }
                if (bpis.currentLevel != _currentLevel)
                {
                    this._saveTampering = true;
                    _currentLevel = bpis.currentLevel;
                }
                if (bpis.fullRecoveryLifeDate != _fullRecoveryLifeDateTime)
                {
                    this._saveTampering = true;
                    _fullRecoveryLifeDateTime = bpis.fullRecoveryLifeDate;
                }
                if (bpis.doneTutorialDateTime != _doneTutorialDateTime)
                {
                    this._saveTampering = true;
                    _doneTutorialDateTime = bpis.doneTutorialDateTime;
                }
                if (bpis.totalDailyLoginAtDoneTutorial != _totalDailyLoginAtDoneTutorial)
                {
                    this._saveTampering = true;
                    _totalDailyLoginAtDoneTutorial = bpis.totalDailyLoginAtDoneTutorial;
                }
                if (bpis.IAPTerraSinceV116 != _IAPTerraSinceV116)
                {
                    this._saveTampering = true;
                    _IAPTerraSinceV116 = bpis.IAPTerraSinceV116;
                }
                if (bpis.NonIAPTerraSinceV116 != _NonIAPTerraSinceV116)
                {
                    this._saveTampering = true;
                    _NonIAPTerraSinceV116 = bpis.NonIAPTerraSinceV116;
                }
                if (bpis.TerraUsedSinceV116 != _TerraUsedSinceV116)
                {
                    this._saveTampering = true;
                    _TerraUsedSinceV116 = bpis.TerraUsedSinceV116;
                }
                if (bpis.isMale != _isMale)
                {
                    this._saveTampering = true;
                    _isMale = bpis.isMale;
                }
                if (bpis.email != _email)
                {
                    this._saveTampering = true;
                    _email = bpis.email;
                }
                if (bpis.db_username != _db_username)
                {
                    this._saveTampering = true;
                    _db_username = bpis.db_username;
                }
                if (bpis.db_password != _db_password)
                {
                    this._saveTampering = true;
                    _db_password = bpis.db_password;
                }
                // A flag already stored in the copy stays set, so tampering, once detected,
                // persists through every later save.
                this._saveTampering = bpis.saveFileTampering || this._saveTampering;
            }

            // The wrappers are built only now, from the values after any correction.
            this._lunaCrypt = new IntCryptValue(_lunaInInt);
            this._terraCrypt = new IntCryptValue(_terraInInt);
            this._trypointsCrypt = new IntCryptValue(_trypointInInt);
            this._coinCrypt = new IntCryptValue(_coinInInt);

            this._stamina               =       reader.GetInt   ("stamina", 0);
            this._speed                 =       reader.GetInt   ("speed", 0);
            this._stealth               =       reader.GetInt   ("stealth", 0);
            this._lastLoginBonusPos     =       reader.GetInt   ("lastLoginBonusPos", 0);
            this._lastLoginBonusMonth   =       reader.GetInt   ("lastLoginBonusMonth", 0);
            // A month of 0, as in a record without the key, restarts the login bonus at the
            // current month from position 0.
            if (this._lastLoginBonusMonth == 0)
            {
                this._lastLoginBonusMonth = DateTime.Now.Month;
                this._lastLoginBonusPos = 0;
            }
            this._loginBonusTickets     =       reader.GetInt   ("loginBonusTickets", 0);
            this._continueTickets       =       reader.GetInt   ("continueTickets", 0);
            this._worldUnlockTickets    =       reader.GetInt   ("worldUnlockTickets", 0);
            // These two dates default to an empty string, so a record without them makes
            // long.Parse throw.
            this._lastDailyAwardDateTime=       DateTime.FromBinary(long.Parse(reader.GetString ("lastDailyAwardDateTime", string.Empty)));
            this._maxDateTimeSeen       =       DateTime.FromBinary(long.Parse(reader.GetString ("maxDateTimeSeen", string.Empty)));

            // The sugoroku locals are copied in only after the ccs116 check may have corrected
            // them.
            this._sugorokuCleared       = _sugorokuCleared;
            this._sugorokuTotalCoin     = _sugorokuTotalCoin;
            this._isFirstSugorokuGame   = _isFirstSugorokuGame;

            if (reader.HasKey("characterEquipment"))
            {
                this._equipment.FromJSON(reader.GetString("characterEquipment", string.Empty));
            }

            if (reader.HasKey("characterInventory"))
            {
                string inventoryData = reader.Read<string>("characterInventory");
                // The inventory is stored as base64 text and decoded back into an item array.
                this._equipment.AssignInventoryData(PlayerPrefsExtend.LoadFromBase64String<ItemDataInstance[]>(inventoryData).ToList());
            }
            else
            {
                this._equipment.AssignInventoryData(new List<ItemDataInstance>());
            }

            List<ItemDataInstance> inGameInventory = null;
            if (reader.HasKey("inGameInventory"))
            {
                string inventory_data_v2 = reader.GetString("inGameInventory", string.Empty);
                // An empty string, which the save writes when there is no in-game inventory, gives
                // an empty list.
                if (inventory_data_v2 != string.Empty)
                {
                    inGameInventory = PlayerPrefsExtend.LoadFromBase64String<ItemDataInstance[]>(inventory_data_v2).ToList();
                }
            }

            if (inGameInventory == null)
            {
                inGameInventory = new List<ItemDataInstance>();
            }
            this._equipment.AssignIngameInventoryData(inGameInventory);

            if (reader.HasKey("taskQueue"))
            {
                this.taskQueue = reader.ReadArray<string>("taskQueue").ToList();
            }

            if (reader.HasKey("clearedStageStats"))
            {
                stagesClearedStats = PlayerPrefsExtend.LoadFromBase64String<Dictionary<string, StageProgressData>>(reader.Read<string>("clearedStageStats"));
            }
            else
            {
                stagesClearedStats = new Dictionary<string, StageProgressData>();
            }

            if (reader.HasKey("worldsUnlockedStats"))
            {
                worldUnlockedStats = PlayerPrefsExtend.LoadFromBase64String<List<string>>(reader.Read<string>("worldsUnlockedStats"));
            }
            else
            {
                worldUnlockedStats = new List<string>();
            }

            if (reader.HasKey("shopPurchaseHistory"))
            {
                shopPurchaseHistory = PlayerPrefsExtend.LoadFromBase64String<Dictionary<string, int>>(reader.Read<string>("shopPurchaseHistory"));
            }
            else
            {
                shopPurchaseHistory = new Dictionary<string, int>();
            }

            if (reader.HasKey("pendingIAPEntries"))
            {
                pendingIAPEntries = PlayerPrefsExtend.LoadFromBase64String<List<IAPPendingEntry>>(reader.Read<string>("pendingIAPEntries"));
            }
            else
            {
                pendingIAPEntries = new List<IAPPendingEntry>();
            }
            
            if (!string.IsNullOrEmpty(reader.GetString("platinumResults", string.Empty)))
            {
                this._platinumResults = int.Parse(reader.GetString("platinumResults", string.Empty));
            }
            else
            {
                this._platinumResults = 0;
            }
            this._currentTitle = reader.GetString("currentTitle", string.Empty);
            this._recentlyAcquireAchievementKeys = reader.GetString("recentlyAcquireAchievementKeys", string.Empty);
            this._totalDailyLogin = reader.GetInt("totalDailyLogin", 0);
            this._maxLoginStreak = reader.GetInt("maxLoginStreak", 0);
            this._totalAcquiredLuna = reader.GetInt("totalAcquiredLuna", 0);
            this._stagesPlayed = reader.GetInt("stagesPlayed", 0);
            this._stagesSucceeded = reader.GetInt("stagesSucceeded", 0);
            this._highestClassReached = reader.GetString("highestClassReached", string.Empty);
            this._highestWeeklyRank = reader.GetString("highestWeeklyRank", string.Empty);
            this._highestMonthlyRank = reader.GetString("highestMonthlyRank", string.Empty);
            this._highestChallengeRank = reader.GetString("highestChallengeRank", string.Empty);

            // The isFinishedStage key takes priority when present; saves only write
            // durabilityDegradeNeeded.
            if (reader.HasKey("isFinishedStage"))
            {
                this._durabilityDegradeNeeded = reader.GetString("isFinishedStage", "0") == "1" ? true : false;
            }
            else
            {
                this._durabilityDegradeNeeded = reader.GetString("durabilityDegradeNeeded", "0") == "1" ? true : false;
            }
            

            if (!string.IsNullOrEmpty(reader.GetString("totalMissionCompleted", string.Empty)))
            {
                this._totalMissionCompleted = int.Parse(reader.GetString("totalMissionCompleted", string.Empty));
            }

            if (reader.HasKey("listUnlockedAchievements"))
            {
                this.achievementPopupsSeen = reader.GetString("listUnlockedAchievements", string.Empty).Split(new char[] { ',' }).ToList();
            }


            // Each special achievement reads its own tags from the same reader, mirroring
            // SavePlayerDataToPlayerPrefs_WriteAchievementData.
            foreach (SpecialAchievement specialAchievement in SpecialAchievement.GetAllAchievementClassInstances())
            {
                specialAchievement.ReadData(reader);
            }

            if (reader.HasKey("currencyPresents"))
            {
                currencyPresents = PlayerPrefsExtend.LoadFromBase64String<PresentBoxCurrencyGift[]>(reader.Read<string>("currencyPresents")).ToList();
                foreach (PresentBoxCurrencyGift pg in currencyPresents)
                {
                    pg.OnDeserialized();
                }
            }

            if (reader.HasKey("freeGashaponTickets"))
            {
                this._freeGashaponTicket = reader.GetInt("freeGashaponTickets", 0);
            }

            if (reader.HasKey("lunaGashaponTickets"))
            {
                this._lunaGashaponTicket = reader.GetInt("lunaGashaponTickets", 0);
            }

            // The prepaid amounts keep their starting 0 when a key is absent.
            if (reader.HasKey("lunaGashaponPrepaidAmount"))
            {
                this._lunaGashaponPrepaidAmount = reader.GetInt("lunaGashaponPrepaidAmount", 0);
            }
            if (reader.HasKey("terraGashaponPrepaidAmount"))
            {
                this._terraGashaponPrepaidAmount = reader.GetInt("terraGashaponPrepaidAmount", 0);
            }
        }
    }
    #endregion

    #region "Writing of data to playerPrefs during GAME STATUS CHANGE"

    #region "Obslete way of saving, but still exists to accomodate existing data"

    /// <summary>
    /// A copy of key values serialized into the ccs116 tag on each save and compared on read
    /// against the values stored separately.
    /// </summary>
    [System.Serializable]
    private class BasicPlayerInfoSerializable116
    {
        public int trypoints;
        public int terra;
        public int luna;
        public int IAPTerraSinceV116;
        public int NonIAPTerraSinceV116;
        public int TerraUsedSinceV116;
        public int currentLevel;
        public int continueTickets;
        public int totalDailyLoginAtDoneTutorial;
        public int worldUnlockTickets;
        public int coin;
        public int sugorokuCleared;
        public int sugorokuTotalCoin;
        public bool isMale;
        public string email;
        public string db_username;
        public string db_password;
        public bool saveFileTampering;
        public DateTime fullRecoveryLifeDate;
        public DateTime doneTutorialDateTime;
        public bool isFirstSugorokuGame;
    }
    #endregion

    /// <summary>
    /// Production way to save player data.
    /// </summary>
    public void SavePlayerDataToPlayerPrefs()
    {
        // Returns without writing anything while delayPlayerPrefsSave is set.
        if (this.delayPlayerPrefsSave == true)
        {
            return;
        }

        // Until the first encrypted save, the older plain keys are deleted. Setting Encryption
        // right after means this block runs only until that key exists.
        if (PlayerPrefs.HasKey("Encryption") == false)
        {
            #region "Deleting old other non-encrypted keys"
            PlayerPrefs.DeleteKey("doneTutorial");
            PlayerPrefs.DeleteKey("characterMade");
            PlayerPrefs.DeleteKey("exp");
            PlayerPrefs.DeleteKey("prefecture");
            PlayerPrefs.DeleteKey("isMale");
            PlayerPrefs.DeleteKey("lunas");
            PlayerPrefs.DeleteKey("teras");
            PlayerPrefs.DeleteKey("trypoints");
            PlayerPrefs.DeleteKey("storedGrantItems");
            PlayerPrefs.DeleteKey("stamina");
            PlayerPrefs.DeleteKey("speed");
            PlayerPrefs.DeleteKey("stealth");
            PlayerPrefs.DeleteKey("loginBonusTickets");
            PlayerPrefs.DeleteKey("lastDailyAwardDateTime");
            PlayerPrefs.DeleteKey("maxDateTimeSeen");
            PlayerPrefs.DeleteKey("freeGashaponTickets");
            PlayerPrefs.DeleteKey("lunaGashaponTickets");
            PlayerPrefs.DeleteKey("characterEquipment");
            PlayerPrefs.DeleteKey("taskQueue");
            PlayerPrefs.DeleteKey("clearedStageStats");
            PlayerPrefs.DeleteKey("consumeQueue");
            PlayerPrefs.DeleteKey("destroyedQueue");
            PlayerPrefs.DeleteKey("currentTitle");
            PlayerPrefs.DeleteKey("recentlyAcquireAchievementKeys");
            PlayerPrefs.DeleteKey("totalDailyLogin");
            PlayerPrefs.DeleteKey("maxLoginStreak");
            PlayerPrefs.DeleteKey("totalAcquiredLuna");
            PlayerPrefs.DeleteKey("stagesPlayed");
            PlayerPrefs.DeleteKey("stagesSucceeded");
            PlayerPrefs.DeleteKey("highestClassReached");
            PlayerPrefs.DeleteKey("highestWeeklyRank");
            PlayerPrefs.DeleteKey("highestMonthlyRank");
            PlayerPrefs.DeleteKey("highestChallengeRank");
            PlayerPrefs.DeleteKey("totalMissionCompleted");
            PlayerPrefs.DeleteKey("platinumResults");
            PlayerPrefs.DeleteKey("isFinishedStage");
            PlayerPrefs.DeleteKey("listUnlockedAchievements");
            PlayerPrefs.DeleteKey("currencyPresents");
            PlayerPrefs.DeleteKey("characterInventory");
            PlayerPrefs.DeleteKey("db_username");
            PlayerPrefs.DeleteKey("db_password");
            PlayerPrefs.DeleteKey("currentLevel");
            PlayerPrefs.DeleteKey("fullRecoveryLifeDate");
            #endregion
        }

        PlayerPrefs.SetInt("Encryption", 1);

        // The plain name key is what the constructor checks to decide whether a save exists.
        // parentalLock is also kept in plain form as a fallback for the reader.
        PlayerPrefs.SetString("name", this._name);
        PlayerPrefs.SetString("parentalLock", this.parentalLockVal);

        using (ES2Writer writer = ES2Writer.Create("PlayerData", this.GetES2Settings()))
        {
            writer.SetString("parentalLock", this.parentalLockVal);
            // The reader only checks that this tag can be read; it does not compare the value.
            writer.SetInt("playerSaveDataVersion", 2);

            writer.SetString("doneTutorial", this._doneTutorial.ToString());
            writer.SetString("tutorialInProgress", this._tutorialInProgress.ToString());
            writer.Write<string>(this._tutorialFlags.ToArray(), "tutorialFlags");
            writer.SetString("characterMade", this._characterMade.ToString());
            writer.SetString("name", this._name);
            writer.SetFloat("exp", this.exp);

            // An empty prefecture is not written, so the reader keeps its empty default.
            if (string.IsNullOrEmpty(this._prefecture) == false)
            {
                writer.SetString("prefecture", this._prefecture);
            }

            writer.SetString("isMale", this._isMale.ToString());

            writer.SetInt("lunas", this._lunaCrypt.value);
            writer.SetInt("teras", this._terraCrypt.value);
            writer.SetInt("coins", this._coinCrypt.value);

            writer.SetInt("its116", this._IAPTerraSinceV116);
            writer.SetInt("nits116", this._NonIAPTerraSinceV116);
            writer.SetInt("tus116", this._TerraUsedSinceV116);

            writer.SetInt("trypoints", this._trypointsCrypt.value);

            writer.SetInt("stamina", this._stamina);
            writer.SetInt("speed", this._speed);
            writer.SetInt("stealth", this._stealth);

            // Written under this key only; the reader still prefers isFinishedStage if a record
            // has it.
            writer.SetString("durabilityDegradeNeeded", this._durabilityDegradeNeeded ? "1" : "0");

            writer.SetInt("lastLoginBonusPos", this._lastLoginBonusPos);
            writer.SetInt("lastLoginBonusMonth", this._lastLoginBonusMonth);
            writer.SetInt("loginBonusTickets", this._loginBonusTickets);
            writer.SetInt("continueTickets", this._continueTickets);
            writer.SetInt("worldUnlockTickets", this._worldUnlockTickets);
            writer.SetString("lastDailyAwardDateTime", this._lastDailyAwardDateTime.ToBinary().ToString());
            writer.SetString("maxDateTimeSeen", this._maxDateTimeSeen.ToBinary().ToString());

            writer.SetInt("freeGashaponTickets", this._freeGashaponTicket);
            writer.SetInt("lunaGashaponTickets", this._lunaGashaponTicket);

            writer.SetInt("lunaGashaponPrepaidAmount", this._lunaGashaponPrepaidAmount);
            writer.SetInt("terraGashaponPrepaidAmount", this._terraGashaponPrepaidAmount);

            writer.SetInt("currentLevel", this._currentLevel);
            writer.SetString("fullRecoveryLifeDate", _fullRecoveryLifeDateTime.ToBinary().ToString());
            writer.SetString("doneTutorialDateTime", this._doneTutorialDateTime.ToBinary().ToString());
            writer.SetInt("totalDailyLoginAtDoneTutorial", this._totalDailyLoginAtDoneTutorial);
            writer.SetInt("sugorokuCleared", this._sugorokuCleared);
            writer.SetInt("sugorokuTotalCoin", this._sugorokuTotalCoin);
            writer.SetString("isFirstSugorokuGame", this._isFirstSugorokuGame.ToString());
            // The ccs116 copy is built from the same values written above. Keep the two in step
            // when adding a checked field, or every load will report tampering.
            BasicPlayerInfoSerializable116 bpis = new BasicPlayerInfoSerializable116();
            bpis.trypoints = this._trypointsCrypt.value;
            bpis.terra = this._terraCrypt.value;
            bpis.luna = this._lunaCrypt.value;
            bpis.coin = this._coinCrypt.value;
            bpis.IAPTerraSinceV116 = this._IAPTerraSinceV116;
            bpis.NonIAPTerraSinceV116 = this._NonIAPTerraSinceV116;
            bpis.TerraUsedSinceV116 = this._TerraUsedSinceV116;
            bpis.isMale = this._isMale;
            bpis.email = this._email;
            bpis.db_username = this._db_username;
            bpis.db_password = this._db_password;
            bpis.saveFileTampering = this._saveTampering;
            bpis.sugorokuCleared = this._sugorokuCleared;
            bpis.sugorokuTotalCoin = this._sugorokuTotalCoin;
            bpis.isFirstSugorokuGame = this._isFirstSugorokuGame;
            bpis.currentLevel = this._currentLevel;
            bpis.fullRecoveryLifeDate = _fullRecoveryLifeDateTime;
            bpis.doneTutorialDateTime = this._doneTutorialDateTime;
            bpis.totalDailyLoginAtDoneTutorial = this._totalDailyLoginAtDoneTutorial;
            writer.SetString("ccs116", PlayerPrefsExtend.SaveToBase64String(bpis));

            writer.SetString("currentTitle", this._currentTitle);
            writer.SetString("recentlyAcquireAchievementKeys", this._recentlyAcquireAchievementKeys);
            writer.SetInt("totalDailyLogin", this._totalDailyLogin);
            writer.SetInt("maxLoginStreak", this._maxLoginStreak);
            writer.SetInt("totalAcquiredLuna", this._totalAcquiredLuna);
            writer.SetInt("stagesPlayed", this._stagesPlayed);
            writer.SetInt("stagesSucceeded", this._stagesSucceeded);
            writer.SetString("highestClassReached", this._highestClassReached);
            writer.SetString("highestWeeklyRank", this._highestWeeklyRank);
            writer.SetString("highestMonthlyRank", this._highestMonthlyRank);
            writer.SetString("highestChallengeRank", this._highestChallengeRank);
            writer.SetString("totalMissionCompleted", this._totalMissionCompleted.ToString());
            writer.SetString("platinumResults", this._platinumResults.ToString());
            writer.Write<string>(this.taskQueue.ToArray(), "taskQueue");
            // The stage and world tables are written only when they have entries.
            if (this.stagesClearedStats != null && this.stagesClearedStats.Count > 0)
            {
                writer.Write<string>(PlayerPrefsExtend.SaveToBase64String(this.stagesClearedStats), "clearedStageStats");
            }
            if (this.worldUnlockedStats != null && this.worldUnlockedStats.Count > 0)
            {
                writer.Write<string>(PlayerPrefsExtend.SaveToBase64String(this.worldUnlockedStats), "worldsUnlockedStats");
            }
            writer.SetString("db_username", this._db_username);
            writer.SetString("db_password", this._db_password);
            writer.SetString("email", this._email);

            // Achievements and inventory go through the same writer before the single writer.Save
            // call.
            SavePlayerDataToPlayerPrefs_WriteAchievementData(writer);
            SavePlayerDataToPlayerPrefs_WriteInventoryData(writer);

            if (this.shopPurchaseHistory != null && this.shopPurchaseHistory.Count > 0)
            {
                writer.Write<string>(PlayerPrefsExtend.SaveToBase64String(this.shopPurchaseHistory), "shopPurchaseHistory");
            }
            // Pending IAP entries are always written, even when the list is empty.
            writer.Write<string>(PlayerPrefsExtend.SaveToBase64String(this.pendingIAPEntries), "pendingIAPEntries");

            writer.Save();
        }

        // Flushes PlayerPrefs, which holds the plain Encryption, name and parentalLock keys and,
        // with this save location, the ES2 record too.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes the gifts, the equipped items as JSON and both inventories as base64. A null in-game
    /// inventory is stored as an empty string, which the reader turns into an empty list.
    /// </summary>
    private void SavePlayerDataToPlayerPrefs_WriteInventoryData(ES2Writer writer)
    {
        writer.Write<string>(PlayerPrefsExtend.SaveToBase64String(this.currencyPresents.ToArray()), "currencyPresents");
        writer.SetString("characterEquipment", this._equipment.ToJSON());
        string inventoryData = PlayerPrefsExtend.SaveToBase64String(this.equipment.inventoryRaw.ToArray());
        writer.SetString("characterInventory", inventoryData);

        ReadOnlyCollection<ItemDataInstance> iigInventory = this.equipment.inventoryIngameRaw;
        string inventoryIingData = iigInventory != null ? PlayerPrefsExtend.SaveToBase64String(iigInventory.ToArray()) : string.Empty;
        writer.SetString("inGameInventory", inventoryIingData);
    }

    /// <summary>
    /// Each special achievement writes its own tags. The seen-popup list is written comma-joined,
    /// and only when it is not empty.
    /// </summary>
    private void SavePlayerDataToPlayerPrefs_WriteAchievementData(ES2Writer writer)
    {
        foreach (SpecialAchievement specialAchievement in SpecialAchievement.GetAllAchievementClassInstances())
        {
            specialAchievement.WriteData(writer);
        }
        if (this.achievementPopupsSeen.Count > 0)
        {
            writer.SetString("listUnlockedAchievements", string.Join(",", this.achievementPopupsSeen.ToArray()));
        }
    }

    #endregion

    /// <summary>
    /// Starting state when the device has no save: an empty stage table, purchase history and
    /// pending-purchase list, both dates at the current local time, one login bonus ticket and all
    /// four currencies at 0. Other fields keep their initializers.
    /// </summary>
    public void LoadDefaults()
    {
        this._characterMade = false;
        this.stagesClearedStats = new Dictionary<string, StageProgressData>();
        shopPurchaseHistory = new Dictionary<string, int>();
        this.pendingIAPEntries = new List<IAPPendingEntry>();
        this._lastDailyAwardDateTime = DateTime.Now;
        this._maxDateTimeSeen = DateTime.Now;
        this._loginBonusTickets = 1;

        this._lunaCrypt = new IntCryptValue(0);
        this._terraCrypt = new IntCryptValue(0);
        this._trypointsCrypt = new IntCryptValue(0);
        this._coinCrypt = new IntCryptValue(0);
    }

    #region "For Concurrency and online checking"
    /// <summary>
    /// Used when something is crucial (like a continuation, exchanging item) and shouldn't be
    /// dependant on offline mode
    /// and needs a tick in Database.
    /// 
    /// exchangeastral, buycontinue, etc..
    /// 
    /// must come in this format :
    /// "COMMAND|data1|data2"
    /// </summary>
    /// <param name="ikey"></param>
    public void QueueTask(string ikey)
    {
        // Appends to the back; nothing is saved here.
        this.taskQueue.Add(ikey);
    }

    public void RemoveTaskInQueue()
    {
        // Removes the oldest entry; calling it on an empty queue throws
        // ArgumentOutOfRangeException.
        this.taskQueue.RemoveAt(0);
    }
    #endregion

    /// <summary>
    /// Adds exp in memory only; it is stored with the next save.
    /// </summary>
    public void GrantExp(float exp)
    {
        this._exp += exp;
    }


    /// <summary>
    /// Flags are stored lower-case so HaveTutorialFlag can match regardless of case. Empty flags
    /// are ignored, duplicates are allowed and nothing is saved.
    /// </summary>
    public void SetTutorialFlag(string flag)
    {
        if (string.IsNullOrEmpty(flag))
        {
            return;
        }

        this._tutorialFlags.Add(flag.ToLower());
    }

    /// <summary>
    /// A leading ':' turns the check into a stage-cleared test on the rest of the string:
    /// ':stage01' asks HasPlayerClearedStage about 'stage01'. Otherwise the flag is lower-cased and
    /// looked up among the tutorial flags.
    /// </summary>
    public bool HaveTutorialFlag(string flag)
    {
        if (string.IsNullOrEmpty(flag))
        {
            return false;
        }

        if (flag.StartsWith(":"))
        {
            flag = flag.Substring(1, flag.Length - 1);
            return HasPlayerClearedStage(flag);
        }

        return this._tutorialFlags.Contains(flag.ToLower());
    }
}
