/*
 * Keeps local game state and the server in step. A persistent singleton MonoBehaviour runs sync
 * coroutines that create or log in an account, check the server's database version, refresh the
 * local task and item databases when that version differs, apply queued admin commands, submit
 * leaderboard scores, process the server clock, and upload stats, attributes and inventory. Most
 * requests follow one pattern: the coroutine sets the shared _processing flag, issues the request,
 * and polls every 0.05 real seconds until the callback clears it, so awaited requests run one at a
 * time in a fixed order. Callbacks report results through private flags that the coroutine reads
 * after its wait.
 */
using UnityEngine;
using Roar;
using Roar.WebObjects.Items;
using Roar.WebObjects.User;
using Roar.WebObjects.Scripts;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SybeDor;
using System;
using System.Xml;
using Roar.DomainObjects;

public partial class SyncManager : MonoBehaviour
{
    /// <summary>
    /// Sent to the server both as the "app_ver" custom attribute and as the "ver" form field in
    /// SyncUserCustomProperties.
    /// </summary>
    public static string appVersion = "1.2.6";
    
    /// <summary>
    /// Upper bound on days played since the tutorial; isReceivableNewLoginBonus needs fewer than
    /// this many.
    /// </summary>
    const int newLoginBonusCount = 10;

    /// <summary>
    /// Persisted in PlayerPrefs. Only the key's presence counts, not its stored value. Setting true
    /// writes the key and setting false deletes it, and either way PlayerPrefs is saved at once.
    /// ProcessServerTime sets it on a new login day.
    /// </summary>
    public static bool isEligibleForLoginBonus
    {
        get
        {
            return PlayerPrefs.HasKey("eligibleForLB");
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("eligibleForLB", 1);
                PlayerPrefs.Save();
            }
            else
            {
                PlayerPrefs.DeleteKey("eligibleForLB");
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// Static, so the value is shared by every SyncManager instance, but it is not persisted and
    /// resets when the process restarts.
    /// </summary>
    static bool _isEligibleForNewLoginBonus;

    public bool isEligibleForNewLoginBonus
    {
        get
        {
            return _isEligibleForNewLoginBonus;
        }
        set
        {
            _isEligibleForNewLoginBonus = value;
        }
    }

    /// <summary>
    /// A window of 30 days, measured from the tutorial completion time.
    /// </summary>
    TimeSpan newLoginBonusTerm = new TimeSpan(30, 0, 0, 0);

    /// <summary>
    /// True only while both limits hold: at most 30 days of in-game time since the tutorial was
    /// done, and fewer than 10 daily logins since then. Example: 12 days after the tutorial with 9
    /// logins counted since then gives true; with 10 logins it gives false. Both values depend on
    /// currentDateTimeInGame, so the result is only meaningful after ProcessServerTime has set the
    /// base time.
    /// </summary>
    public bool isReceivableNewLoginBonus()
    {
        TimeSpan currentTerm = currentDateTimeInGame - PlayerData.instance.doneTutorialDateTime;
        int playDaysCount = PlayerData.instance.totalDailyLogin - PlayerData.instance.totalDailyLoginAtDoneTutorial;

        if ((currentTerm <= newLoginBonusTerm) && playDaysCount < newLoginBonusCount)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A fixed dotted version string in the same format that IsANewerThanB compares.
    /// </summary>
    public static string maxDatabaseVersionSupported
    {
        get
        {
            return "2.9.0.0.0";
        }
    }

    /// <summary>
    /// Result flags that the login and account-creation callbacks write and Sync reads once the
    /// _processing wait ends. Each one keeps its last value until a callback writes it again.
    /// </summary>
    bool _accountCreateSuccess;
    bool _loginSuccess;
    bool _authTokenValid;

    /// <summary>
    /// Shared busy flag. A caller sets it before an asynchronous request, and the request's
    /// callback clears it. The wait loops only end when it is false, so every awaited request must
    /// have a callback that clears it.
    /// </summary>
    bool _processing;
    bool _lastSyncSuccess;
    /// <summary>
    /// Set for the whole run of Sync or SyncDBOnly. The public entry points return without doing
    /// anything while it is true, so a second sync call made meanwhile is dropped, not queued.
    /// </summary>
    bool _isSyncing;

    public bool showCasinoSelectPanelFirst = false;

    /// <summary>
    /// Exposes _lastSyncSuccess. Only failure paths (login, account creation, task count reset)
    /// write it in this code.
    /// </summary>
    public bool lastSync
    {
        get
        {
            return _lastSyncSuccess;
        }
    }

    static SyncManager _singleton;
    /// <summary>
    /// Lazy accessor. If no instance exists yet, it instantiates the "DB/SyncManager" prefab from
    /// Resources. Awake on that new object already registers it, and the assignment here then
    /// stores the same component.
    /// </summary>
    public static SyncManager instance
    {
        get
        {
            if (_singleton == null)
            {
                var go = Instantiate(Resources.Load("DB/SyncManager")) as GameObject;
                _singleton = go.GetComponent<SyncManager>();
            }
            return _singleton;
        }
    }

    /// <summary>
    /// Keeps the first instance alive across scene loads and destroys any later duplicate, so the
    /// static accessor always resolves to one object.
    /// </summary>
    void Awake()
    {
        if (_singleton == this || _singleton == null)
        {
            _singleton = this;
            DontDestroyOnLoad(gameObject);

            // Tells Mono's XmlSerializer to use reflection rather than generating serializer code
            // at runtime. It is set once, when the surviving instance wakes.
            System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        }
        else
        {
            Destroy(gameObject);
        }
    }
    
    /// <summary>
    /// Callback for the leaderboard submission in SyncLeaderboards. It clears _processing whatever
    /// the status code is, which is what lets that coroutine move on.
    /// </summary>
    protected void OnIncreaseEventStageItemComplete(CallbackInfo<RunResponse> info)
    {
        _processing = false;

        var status = info.code;
        switch (status)
        {
            case 200:
                break;
            default:
                break;
        }
        
        _processing = false;
    }

    /// <summary>
    /// On status 200 the queued task is removed from PlayerData. Any other status marks the last
    /// sync as failed. _processing is cleared in both cases.
    /// </summary>
    protected void OnResetTaskCountComplete(CallbackInfo<RunResponse> info)
    {
        var status = info.code;
        switch (status)
        {
            case 200:
                PlayerData.instance.RemoveTaskInQueue();
                break;
            default:
                _lastSyncSuccess = false;
                break;
        }

        _processing = false;
    }

    /// <summary>
    /// Callback for the "CurrentVersionNoAuth" script used by SyncDBOnly. On success, the text of
    /// the first child node of the result becomes Game.DBVersion.
    /// </summary>
    protected void OnVersionCheckNoAuthScriptComplete(CallbackInfo<RunResponse> info)
    {
        var status = info.code;
        switch (status)
        {
            case 200:

                string resultString = string.Empty;
                try
                {
                    // Any exception while reading the node, such as a missing child, clears
                    // _processing and returns, leaving Game.DBVersion as it was.
                    resultString = ((XmlNode) info.data.result.resultNode).ChildNodes[0].InnerText as string;
                }
                catch
                {
                    _processing = false;
                    return;
                }

                if (!string.IsNullOrEmpty(resultString))
                    Game.DBVersion = resultString;

                break;
            default:

                break;
        }

        _processing = false;
    }

    /// <summary>
    /// Callback for the authenticated "CurrentVersion" script. Besides updating Game.DBVersion, it
    /// decides _authTokenValid, which Sync checks right after this request.
    /// </summary>
    protected void OnVersionCheckScriptComplete(CallbackInfo<RunResponse> info)
    {
        var status = info.code;
        switch (status)
        {
            case 200:

                // As in the no-auth check, an empty result leaves Game.DBVersion unchanged.
                XmlNode versionNode = ((XmlNode)info.data.result.resultNode).ChildNodes[0];

                if (versionNode != null)
                    Game.DBVersion = versionNode.InnerText;
                // The token counts as valid on any 200 response, even when no version node was
                // returned.
                _authTokenValid = true;

                break;
            // Status 1 means the auth token was rejected. The token is cleared in the Roar client,
            // in PlayerData and in PlayerPrefs, and the credentials are flagged invalid so other
            // code can react.
            case 1: // EERR_SCRIPT_INVALID_AUTH:
                _authTokenValid = false;
                // The stored user id is only wiped while the "Title" scene is loaded. In other
                // scenes the id is kept and only the token is cleared.
                if (Application.loadedLevelName == "Title")
                {
                    PlayerData.instance.db_User_id = string.Empty;
                    PlayerPrefs.SetString("db_user_id", string.Empty);
                }
                DefaultRoar.Instance.SetAuthToken(string.Empty);
                PlayerData.instance.db_Token = string.Empty;
                PlayerPrefs.SetString("auth_token", string.Empty);
                PlayerPrefs.Save();
                PlayerData.instance.db_credentials_invalid = true;

                break;
            // Other status codes are only logged. _authTokenValid keeps whatever value it held
            // before, and Sync then reads that value.
            default:
                Debug.Log(info.msg + " code=" + info.code);
                break;
        }

        _processing = false;
    }

    /// <summary>
    /// Compares dotted version strings part by part as integers. An empty or null B always makes A
    /// newer, even when A is also empty. An empty A with a non-empty B is never newer. Examples:
    /// "1.2.10" against "1.2.9" is true, because 10 &gt; 9. Equal strings give false. "1.2.1"
    /// against "1.2" is true, because the missing third part of B counts as 0. "1.2" against
    /// "1.2.1" is false.
    /// </summary>
    public static bool IsANewerThanB(string versionStringA, string versionStringB)
    {
        if (string.IsNullOrEmpty(versionStringB))
        {
            return true;
        }
        if (string.IsNullOrEmpty(versionStringA))
        {
            return false;
        }

        var A = versionStringA.Split('.');
        var B = versionStringB.Split('.');

        // Only A's parts are walked. B parts beyond A's length are never read, so they can't make
        // A newer, and the result for those cases is false.
        for (int i=0; i < A.Length; i++)
        {
            var numberA = 0;
            var numberB = 0;

            // A part that is not a number makes TryParse yield 0, so "1.x" compares as "1.0".
            int.TryParse(A[i], out numberA);
            if (i < B.Length)
            {
                int.TryParse(B[i], out numberB);
            }
            else
            {
                numberB = 0;
            }

            if (numberA > numberB)
            {
                return true;
            }
            else if (numberA < numberB)
            {
                return false;
            }
        }

        // Reached only when every compared part was equal. Both branches return false, so a tie is
        // never "newer".
        if (B.Length > A.Length)
        {
            return false;
        }

        return false;
    }

    /// <summary>
    /// Sets up the local item and task databases. Their dbVersion values are what the sync
    /// coroutines compare against Game.DBVersion.
    /// </summary>
    void Start()
    {
        ItemDatabase.Initialize();
        LocalTaskDatabase.Initialize();
    }

    /// <summary>
    /// Refreshes only the task and item databases, without login. The call is ignored while any
    /// sync is already running.
    /// </summary>
    public void SyncDatabasesOnly(Action<bool> onSyncCompleteDelegate)
    {
        if (_isSyncing)
        {
            return;
        }

        StartCoroutine(SyncDBOnly(onSyncCompleteDelegate));
    }

    /// <summary>
    /// Full sync entry point. newCharacter is only needed when no character exists yet. It is the
    /// data that triggers account creation. The call is ignored while another sync is running.
    /// </summary>
    public void SyncDataBetweenServerAndLocal(Action<bool> onSyncCompleteDelegate, NewCharacterData newCharacter = null)
    {
        if (_isSyncing)
        {
            return;
        }

        StartCoroutine(Sync(onSyncCompleteDelegate, newCharacter));
    }

    /// <summary>
    /// Common end-of-sync step. A failure shows the loading window's failure state. A success with
    /// a non-null token and user id records the access date on the custom database and remaps
    /// inventory items.
    /// </summary>
    void onSyncComplete(bool syncSuccess)
    {
        if (!syncSuccess)
        {
            LoadingWindow.instance.SyncFailed();
        }
        else
        {
            // only report login on successful server contact (account exists)
            if (DefaultRoar.Instance.AuthToken != null && PlayerData.instance.db_User_id != null)
            {
                CustomDB.Instance.LogAccessDate(DefaultRoar.Instance.AuthToken, PlayerData.instance.db_User_id, null);

                PlayerData.instance.equipment.RemapInventoryItem();
            }
        }
    }

    /// <summary>
    /// Version check and database refresh without an account. It always reports true to the
    /// delegate, even when a fetch did nothing, and it checks the delegate for null.
    /// </summary>
    IEnumerator SyncDBOnly(Action<bool> onSyncCompleteDelegate)
    {
        DefaultRoar.Instance.totalBytesUsed = 0;
        _isSyncing = true;
        LoadingWindow.instance.Enable(true);

        bool usingFakeAuthToken = false;
        // The no-auth script call is issued with a non-empty token. When none is set, the literal
        // "FakeAuth" is installed, and it is reset to null at the end of this coroutine.
        if (string.IsNullOrEmpty(DefaultRoar.Instance.AuthToken))
        {
            usingFakeAuthToken = true;
            DefaultRoar.Instance.SetAuthToken("FakeAuth");
        }

        // Get current version from server's Scripts window
        _processing = true;
        // Fills Game.DBVersion through OnVersionCheckNoAuthScriptComplete. If that request fails,
        // the previous Game.DBVersion is used in the comparisons below.
        var args = new RunArguments() { script = "CurrentVersionNoAuth", args = "[]" };
        DefaultRoar.Instance.WebAPI.scripts.run(args, new ScriptCallback(OnVersionCheckNoAuthScriptComplete));
        while (_processing) yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.05f));

        bool somethingWasNewer = false;
        // The tasks are refetched when the local task database has no version or a version
        // different from the server's. Any difference triggers this, not only a newer server
        // version.
        if (Game.DBVersion != null)
        {
            if (LocalTaskDatabase.Instance.dbVersion == null || Game.DBVersion != LocalTaskDatabase.Instance.dbVersion)
            {
                _processing = true;
                try
                {
                    // If Fetch throws synchronously, an error popup is shown and the fetch is
                    // tried once more. The wait loop below depends on OnRoarFetchTasksComplete
                    // clearing _processing.
                    DefaultRoar.Instance.Tasks.Fetch(OnRoarFetchTasksComplete);
                }
                catch (Exception ee)
                {
                    ShowErrorPopup(Language.Get("SyncTaskFetchError", "RoarMessages"));
                    DefaultRoar.Instance.Tasks.Fetch(OnRoarFetchTasksComplete);
                }
                while (_processing) yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.05f));
                somethingWasNewer = true;
            }
        }

        if (Game.DBVersion != null)
        {
            if (ItemDatabase.Instance.dbVersion == null || Game.DBVersion != ItemDatabase.Instance.dbVersion)
            {
                _processing = true;
                DefaultRoar.Instance.Inventory.ViewAll("[]", OnRoarViewAllComplete);
                while (_processing) yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.05f));
                somethingWasNewer = true;
            }
        }

        // When neither database needed a refresh, a short 0.03 second real-time wait still happens
        // before finishing.
        if (!somethingWasNewer)
        {
            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.03f));
        }

        // Only a token this coroutine installed is removed. A real token that existed before is
        // left in place.
        if (usingFakeAuthToken)
        {
            DefaultRoar.Instance.SetAuthToken(null);
        }

        _isSyncing = false;
        LoadingWindow.instance.Enable(false);

        // Reports success unconditionally once the steps have run.
        if (onSyncCompleteDelegate != null) onSyncCompleteDelegate(true);
    }

    /// <summary>
    /// Full sync pipeline. It runs account setup, login or token restore, data recovery commands,
    /// the version check, database refresh, the new-player starter pack, admin commands,
    /// leaderboards, server time, achievements and the uploads, in that order. Every early exit
    /// clears _isSyncing and then calls onSyncCompleteDelegate without a null check, so callers
    /// must pass a delegate.
    /// </summary>
    IEnumerator Sync(Action<bool> onSyncCompleteDelegate, NewCharacterData newCharacter = null)
    {
        DefaultRoar.Instance.totalBytesUsed = 0;

        _isSyncing = true;
        LoadingWindow.instance.ShowText(string.Empty);
        LoadingWindow.instance.Enable(true);

        bool newplayer = false;
        // Fails at once if the saved player data could not be read, before any network call is
        // made.
        if (!PlayerData.instance.isPlayerDataReadable)
        {
            _isSyncing = false;
            onSyncComplete(false);
            onSyncCompleteDelegate(false);
            yield break;
        }

        // With no saved character and no newCharacter there is nothing to sync or create, so this
        // is treated as a failure.
        if (!PlayerData.instance.characterMade && newCharacter == null)
        {
            _isSyncing = false;

            LoadingWindow.instance.SyncFailed();

            onSyncComplete(false);
            onSyncCompleteDelegate(false);
            yield break;
        }

        // An account is created only when no username is stored yet and a new character was
        // supplied.
        if (string.IsNullOrEmpty(PlayerData.instance.db_Username) && newCharacter != null)
        {
            // The username is the character name plus the first 8 characters of a GUID string, for
            // example name "Aki" plus "3f2a9c1b". The password is 8 further GUID characters. Both
            // are saved to PlayerData after creation succeeds.
            string tempUsername = newCharacter.CharacterName + Guid.NewGuid().ToString().Substring(0, 8);
            string tempPassword = Guid.NewGuid().ToString().Substring(0, 8);
            New_CreateNewDBUser(tempUsername, tempPassword);
            while (_processing) yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.05f));
            // _accountCreateSuccess is set by OnCreateNewAccount, which also clears _processing.
            // New_CreateNewDBUser sets _processing itself before this wait.
            if (!_accountCreateSuccess)
            {
                _lastSyncSuccess = false;
                _isSyncing = false;

                LoadingWindow.instance.SyncFailed();

                onSyncComplete(false);
                onSyncCompleteDelegate(false);
                yield break;
            }
            else
            {
                // do only on new player
                newplayer = true;
                // Credentials and character data are saved first. The PlayerPrefs flag
                // "new_player" is set so the starter pack is granted later in this sync, after the
                // databases are current. Player data is then reloaded from PlayerPrefs.
                PlayerData.instance.SetDbUserNameAndPassword(tempUsername, tempPassword);
                PlayerData.instance.SetNewCharacterData(
                    newCharacter.CharacterName,
                    newCharacter.Gender == CharacterMakingGenderSelection.Male,
                    newCharacter.Prefecture
                );
                PlayerData.instance.tutorialInProgress = true;
                PlayerData.instance.ResetTutorialFlags();
                PlayerData.instance.SavePlayerDataToPlayerPrefs();

                PlayerPrefs.SetInt("new_player", 1);
                PlayerPrefs.Save();

                PlayerData.instance.ReadPlayerDataFromPlayerPrefs();

                GoogleAnalytics.NewAccountCreated(PlayerData.instance.characterName);
            }
        }
        
        // Runs when either the token or the user id is missing from PlayerData. If PlayerPrefs
        // holds both, they are restored without contacting the server. Otherwise a full login is
        // done with the stored username and password.
        if (string.IsNullOrEmpty(PlayerData.instance.db_Token) || string.IsNullOrEmpty(PlayerData.instance.db_User_id))
        {
            var popupDataAuthToken = PlayerPrefs.GetString("auth_token", string.Empty);
            var popupDataDbUserId = PlayerPrefs.GetString("db_user_id", string.Empty);
            if (!string.IsNullOrEmpty(popupDataAuthToken) && !string.IsNullOrEmpty(popupDataDbUserId))
            {
                PlayerData.instance.db_Token = popupDataAuthToken;
                PlayerData.instance.db_User_id = popupDataDbUserId;
                DefaultRoar.Instance.SetAuthToken(popupDataAuthToken);
            }
            else
            {
                // OnLoginComplete sets _loginSuccess and, on success, stores the returned user id
                // and token.
                _processing = true;
                New_Login(PlayerData.instance.db_Username, PlayerData.instance.db_Password);
                while (_processing) yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.05f));
                if (!_loginSuccess)
                {
                    _isSyncing = false;

                    LoadingWindow.instance.SyncFailed();

                    onSyncComplete(false);
                    onSyncCompleteDelegate(false);
                    yield break;
                }

                // The creation date is logged only for an account made earlier in this same sync,
                // and only after a login has produced a token.
                if (newplayer)
                {
                    CustomDB.Instance.LogCreateDate(PlayerData.instance.db_Token, PlayerData.instance.db_User_id, null);
                }
            }
          
            _processing = true;
            // Fetches recovery commands as a '|' separated list and runs them through
            // ExecuteAdminCommand, the same way as ProcessAdminCommandsQueue. Unlike that method,
            // it does not clear a command queue afterwards.
            CustomDB.Instance.RequestDataRecovery(
                popupDataAuthToken,
                popupDataDbUserId,
                (PlayerData.instance.db_Username == null? string.Empty : PlayerData.instance.db_Username),
                (arg1, arg2)=>
                {
                    if (arg1)
                    {
                        if (!string.IsNullOrEmpty(arg2.return_value))
                        {
                            // An answer that is only whitespace clears _processing and returns
                            // without running any command or saving.
                            if (arg2.return_value.Trim() == string.Empty)
                            {
                                _processing = false;
                                return;
                            }

                            PlayerData.instance.delayPlayerPrefsSave = true;

                            // Example: "a|b||c" gives the tokens "a", "b", "" and "c". Empty
                            // tokens are skipped in both passes.
                            var tokens = arg2.return_value.Split(new[] { '|' });
                            for (int Pass = 0; Pass <= 1; Pass++) // Similar to Push the over-ride last
                            {
                                for (int i = 0; i < tokens.Length; i++)
                                {
                                    if (!string.IsNullOrEmpty(tokens[i]))
                                    {
                                        PlayerData.instance.delayPlayerPrefsSave = true;

                                        // A command that ExecuteAdminCommand reports as handled is
                                        // blanked, so a command handled in pass 0 is not offered
                                        // again in pass 1.
                                        if (ExecuteAdminCommand(tokens[i], Pass))
                                        {
                                            // if command is processed, do not repeat
                                            tokens[i] = string.Empty;
                                        }
                                    }
                                }
                            }

                            PlayerData.instance.delayPlayerPrefsSave = false;

                            PlayerData.instance.SavePlayerDataToPlayerPrefs();
                        }
                    }
                    _processing = false;
                });
            while (_processing) yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.05f));
        }
        
        // Get current version from server's Scripts window
        _processing = true;
        // Validates the token as well as reading the server version. See
        // OnVersionCheckScriptComplete for how _authTokenValid is decided.
        var args = new RunArguments() { script = "CurrentVersion", args = "[]" };
        DefaultRoar.Instance.WebAPI.scripts.run(args, new ScriptCallback(OnVersionCheckScriptComplete));
        while (_processing) yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.05f));
        
        // A rejected token ends the sync here, before any database or player data is changed.
        if (!_authTokenValid)
        {
            Debug.LogError("Token is invalid");
            _isSyncing = false;

            LoadingWindow.instance.SyncFailed();

            onSyncComplete(false);
            onSyncCompleteDelegate(false);
            yield break;
        }

        // Same refresh rule as SyncDBOnly: any mismatch or a missing local version triggers a
        // refetch. In this coroutine the mismatch is also logged as a warning.
        bool somethingWasNewer = false;
        if (Game.DBVersion != null)
        {
            if (LocalTaskDatabase.Instance.dbVersion == null || Game.DBVersion != LocalTaskDatabase.Instance.dbVersion)
            {
                _processing = true;
                Debug.LogWarning("Updating Task Database because current version is: " + (LocalTaskDatabase.Instance.dbVersion == null ? string.Empty : LocalTaskDatabase.Instance.dbVersion) + " and server is on " + Game.DBVersion);
                try
                {
                    DefaultRoar.Instance.Tasks.Fetch(OnRoarFetchTasksComplete);
                }
                catch (Exception ee)
                {
                    ShowErrorPopup(Language.Get("SyncTaskFetchError", "RoarMessages"));
                    DefaultRoar.Instance.Tasks.Fetch(OnRoarFetchTasksComplete);
                }
                while (_processing) yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.05f));
                somethingWasNewer = true;
            }
        }

        if (Game.DBVersion != null)
        {
            // Items are refetched by the same rule. OnRoarViewAllComplete rebuilds the item
            // database only when enough items arrive.
            if (ItemDatabase.Instance.dbVersion == null || Game.DBVersion != ItemDatabase.Instance.dbVersion)
            {
                _processing = true;
                DefaultRoar.Instance.Inventory.ViewAll("[]", OnRoarViewAllComplete);
                while (_processing) yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.05f));
                somethingWasNewer = true;
            }
        }
        
        if (!somethingWasNewer)
        {
            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.03f));
        }
        
        // This block runs once per new account. It executes the starter pack task for the
        // character's gender from the freshly synced task database, equips the first item of each
        // of the five clothing types, and then clears the flag.
        if (PlayerPrefs.GetInt("new_player", 0) == 1)
        {
            PlayerData.instance.delayPlayerPrefsSave = true;

            if (PlayerData.instance.characterIsMale)
            {
                LocalTaskDatabase.Instance.ExecuteTask("male_starterpack");
            }
            else
            {
                LocalTaskDatabase.Instance.ExecuteTask("female_starterpack");
            }
            // The equipment calls come after ExecuteTask, so the starter items are already in the
            // inventory when the first one of each type is picked.
            PlayerData.instance.equipment.EquipFirstItemInInventory(ItemType.Face);
            PlayerData.instance.equipment.EquipFirstItemInInventory(ItemType.Hair);
            PlayerData.instance.equipment.EquipFirstItemInInventory(ItemType.Shoes);
            PlayerData.instance.equipment.EquipFirstItemInInventory(ItemType.Tops);
            PlayerData.instance.equipment.EquipFirstItemInInventory(ItemType.Bottoms);

            PlayerPrefs.SetInt("new_player", 0);
            PlayerPrefs.Save();

            PlayerData.instance.delayPlayerPrefsSave = false;
            PlayerData.instance.SavePlayerDataToPlayerPrefs();
        }


        // GetAdminCommands sets _processing, and its callback clears it, so the wait below covers
        // fetching and running the queue.
        GetAdminCommands();

        while (_processing) yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.05f));

        // Waits for any pending request, submits stored leaderboard scores and waits for that
        // result.
        yield return StartCoroutine(SyncLeaderboards());
        // Not awaited. The server time and its login-day processing arrive later through
        // OnGetCurrentServerTime, possibly after this sync has reported completion.
        GetCurrentServerTime();

        // Runs before the uploads, so the unlock list saved here is part of the data sent below.
        CalculateNewAchievementsLocally();

        // The raw save file is uploaded only for linked accounts. SyncUserCustomProperties below
        // runs for everyone.
        if (PlayerData.instance.isAccountLinked)
        {
            UploadPlayerData();
        }

        {
            // upload a copy to our new customDB
            // sync luna terra inventory
            yield return StartCoroutine(SyncUserCustomProperties());
        }

        // Completion is reported only after the custom property upload has finished. Errors in
        // that upload are only logged and do not change the result.
        _isSyncing = false;

        LoadingWindow.instance.Enable(false);

        onSyncComplete(true);
        onSyncCompleteDelegate(true);
    }

    /// <summary>
    /// Sends the raw bytes of the ES2 "PlayerData" save to the custom database. It does nothing
    /// when that save does not exist, and the response callback ignores the outcome.
    /// </summary>
    public void UploadPlayerData()
    {
        if (!ES2.Exists("PlayerData", PlayerData.instance.GetES2Settings()))
        {
            return;
        }

        using (ES2Reader reader = ES2Reader.Create("PlayerData", PlayerData.instance.GetES2Settings()))
        {
            CustomDB.Instance.SaveUserData(reader.ReadRaw(),
                delegate(bool isSuccess, CustomDBResponse response)
                {
                });
        }
    }

    /// <summary>
    /// Submits stored leaderboard scores. It first waits out any request already in flight, because
    /// it reuses the shared _processing flag.
    /// </summary>
    IEnumerator SyncLeaderboards()
    {
        // =================================
        // increase event stage item started

        while (_processing) yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.05f));

        // SubmitScores returns true when it started a request. Only then is the wait entered,
        // ended by OnIncreaseEventStageItemComplete, and the stored currency cleared.
        if (LocalLeaderboard.instance.SubmitScores(new ScriptCallback(OnIncreaseEventStageItemComplete)))
        {
            _processing = true;
            while (_processing) yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.05f));

            // The stored currency is cleared after the callback returns, whatever status the
            // server sent.
            LocalLeaderboard.instance.ClearAllStoredCurrency();
        }
        // =========================
        // increase event point ends
    }

    /// <summary>
    /// Every achievement class adds its unlocked keys to one list. Keys not yet in
    /// achievementPopupsSeen are shown in a popup dialog. The seen list is then replaced with the
    /// full list and saved, so each unlock is shown once. Example: unlocked {A, B, C} and seen {A}
    /// gives a popup for B and C, and seen becomes {A, B, C}.
    /// </summary>
    void CalculateNewAchievementsLocally()
    {
        var allEarnedAchievementsIncludingSaved = new List<string>();

        foreach (var achievement in SpecialAchievement.GetAllAchievementClassInstances())
        {
            achievement.AddUnlockedAchievementsToArray(ref allEarnedAchievementsIncludingSaved); 
        }

        if (allEarnedAchievementsIncludingSaved.Count > 0)
        {
            var newAchievements = new List<string>();
            foreach (var completedAchievement in allEarnedAchievementsIncludingSaved)
            {
                // An empty seen list marks every unlock as new, which gives the same result as the
                // Contains check below.
                if (PlayerData.instance.achievementPopupsSeen.Count <= 0)
                {
                    newAchievements.Add(completedAchievement);
                }
                else if (!PlayerData.instance.achievementPopupsSeen.Contains(completedAchievement))
                {
                    newAchievements.Add(completedAchievement);
                }
            }

            if (newAchievements.Count > 0)
            {
                var prefabAsset = Resources.Load("GUI/AchievementPopup", typeof (GameObject)) as GameObject;
                var go = Instantiate(prefabAsset) as GameObject; // Clone.
                var notificationDialogManager = go.GetComponent<NewAchievementEarnedDialogManager>();
                notificationDialogManager.StartAchievementPopups(newAchievements);
            }
        }

        // Runs even when nothing is unlocked, in which case the seen list becomes empty.
        PlayerData.instance.achievementPopupsSeen = allEarnedAchievementsIncludingSaved;
        PlayerData.instance.SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Reads a Roar property as an int. Text that is missing or not numeric gives 0.
    /// </summary>
    int RoarGetIntProperties(string propName)
    {
        int returnValue = 0;
        if (int.TryParse(DefaultRoar.Instance.Properties.GetValue(propName), out returnValue))
        {
            return returnValue;
        }

        return 0;
    }

    /// <summary>
    /// Returns the value of the first property whose ikey matches, or null when none does.
    /// </summary>
    string GetProperties(IList<ItemArchetypeProperty> listProp, string propName)
    {
        foreach (var prop in listProp)
        {
            if (prop.ikey == propName)
            {
                return prop.value;
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike GetProperties, the last match wins. A missing or empty value gives false. Any other
    /// text goes to bool.Parse, which only accepts "true" or "false" in any letter case and throws
    /// on anything else.
    /// </summary>
    bool GetPropertiesBool(IList<ItemArchetypeProperty> listProp, string propName)
    {
        string val = null;
        foreach (var prop in listProp)
        {
            if (prop.ikey == propName)
            {
                val = prop.value;
            }
        }
        if (string.IsNullOrEmpty(val)) return false;

        return bool.Parse(val);
    }

    /// <summary>
    /// The last match wins. Only null maps to 0. An empty or non-numeric value reaches int.Parse,
    /// which throws a FormatException.
    /// </summary>
    int GetPropertiesInt(IList<ItemArchetypeProperty> listProp, string propName)
    {
        string val = null;
        foreach (var prop in listProp)
        {
            if (prop.ikey == propName)
            {
                val = prop.value;
            }
        }
        if (val == null) return 0;
        
        return int.Parse(val);
    }

    /// <summary>
    /// Converts every task in the Roar client's task list into a LocalTask. The callback argument
    /// itself is not read. The local database is rebuilt with Game.DBVersion as its version only
    /// when all five required keys are present. Otherwise nothing is rebuilt, so the version
    /// mismatch remains for the next sync.
    /// </summary>
    void OnRoarFetchTasksComplete(CallbackInfo<IDictionary<string, Roar.DomainObjects.Task>> data)
    {
        var tasksToStore = new List<LocalTask>();
        bool foundFemaleStarterPack = false;
        bool foundMaleStarterPack = false;
        bool foundGashaponBronze = false;
        bool foundGashaponSilver = false;
        bool foundTLExchange = false;
        foreach (var webTask in DefaultRoar.Instance.Tasks.List())
        {
            LocalTask localTask = LocalTask.CopyServerData(webTask);

            if (localTask.iKey == "gashaponbronze")
            {
                foundGashaponBronze = true;
            }
            else if (localTask.iKey == "gashaponsilver")
            {
                foundGashaponSilver = true;
            }
            else if (localTask.iKey == "terra_luna_exchange")
            {
                foundTLExchange = true;
            }
            else if (localTask.iKey == "female_starterpack")
            {
                foundFemaleStarterPack = true;
            }
            else if (localTask.iKey == "male_starterpack")
            {
                foundMaleStarterPack = true;
            }

            tasksToStore.Add(localTask);

        }

        // All five keys must be found: both starter packs, both gashapon tasks and the terra/luna
        // exchange. A list missing any one of them leaves the database unchanged.
        if (foundFemaleStarterPack && foundMaleStarterPack && foundGashaponBronze && foundGashaponSilver && foundTLExchange)
        {
            LocalTaskDatabase.Instance.BuildDictionary(tasksToStore.ToArray(), Game.DBVersion, true);
        }

        _processing = false;
    }

    /// <summary>
    /// Converts the items in the ViewAll response and rebuilds the item database with
    /// Game.DBVersion. It always clears _processing, even when nothing is rebuilt.
    /// </summary>
    void OnRoarViewAllComplete(CallbackInfo<ViewAllResponse> info)
    {
        var itemsToStore = new List<ItemData>();
        foreach (var webItem in info.data.items)
        {
            itemsToStore.Add(ItemData.CopyServerData(webItem));
        }

        // Exactly 30 items or fewer is not enough to rebuild. The local database and its version
        // then stay as they were.
        if (itemsToStore.Count > 30)
        {
            ItemDatabase.Instance.BuildDictionary(itemsToStore.ToArray(), Game.DBVersion, true);
        }

        _processing = false;
    }

    /// <summary>
    /// Creates the account through the Roar user API, with OnRoarAccountCreateComplete as its
    /// callback. Sync uses New_CreateNewDBUser instead.
    /// </summary>
    void CreateNewDBUser(string username, string password)
    {
        _processing = true;
        DefaultRoar.Instance.User.Create(username, password, OnRoarAccountCreateComplete);
    }

    /// <summary>
    /// Creates the account on the custom database. It sets _processing before the request, so the
    /// caller only has to wait.
    /// </summary>
    void New_CreateNewDBUser(string username, string password)
    {
        _processing = true;
        CustomDB.Instance.CreateUser(username, password, OnCreateNewAccount);
    }

    /// <summary>
    /// Logs in on the custom database. OnLoginComplete stores the returned id and token and clears
    /// _processing.
    /// </summary>
    void New_Login(string username, string password)
    {
        _processing = true;
        CustomDB.Instance.LoginUser(username, password, OnLoginComplete);
    }

    /// <summary>
    /// Same login as New_Login, but without setting _processing. OnLoginComplete still clears it
    /// when the answer arrives.
    /// </summary>
    public void Relogin()
    {
        CustomDB.Instance.LoginUser(PlayerData.instance.db_Username, PlayerData.instance.db_Password, OnLoginComplete);
    }

    /// <summary>
    /// Three outcomes. On success the credentials are marked valid and the id and token are stored.
    /// The "invalid_credentials" error flags the stored credentials as invalid. Any other failure
    /// keeps the credentials flagged as valid. Both failures mark the login and the last sync as
    /// failed.
    /// </summary>
    void OnLoginComplete(bool isSuccess, CustomDBResponse response)
    {
        if (isSuccess && string.IsNullOrEmpty(response.error))
        {
            _loginSuccess = true;
            // return_value is expected as "userId,token". For example "123,abc" gives the user id
            // "123" and the token "abc", and the token goes to PlayerData, PlayerPrefs and the
            // Roar client.
            var tokenDBIDPair = response.return_value.Split(',');
            PlayerData.instance.db_credentials_invalid = false;
            PlayerData.instance.db_User_id = tokenDBIDPair[0];
            PlayerData.instance.db_Token = tokenDBIDPair[1];
            PlayerPrefs.SetString("auth_token", tokenDBIDPair[1]);
            PlayerPrefs.SetString("db_user_id", tokenDBIDPair[0]);
            PlayerPrefs.Save();
            DefaultRoar.Instance.SetAuthToken(tokenDBIDPair[1]);
        }
        else if (!string.IsNullOrEmpty(response.error) && response.error == "invalid_credentials")
        {
            PlayerData.instance.db_credentials_invalid = true;
            _loginSuccess = false;
            _lastSyncSuccess = false;
        }
        else
        {
            // A network or server failure is not blamed on the credentials, so
            // db_credentials_invalid is cleared here.
            PlayerData.instance.db_credentials_invalid = false;
            _loginSuccess = false;
            _lastSyncSuccess = false;
        }
        _processing = false;
    }

    /// <summary>
    /// Records only the success flag. The account data itself is set up by Sync after this returns.
    /// </summary>
    void OnCreateNewAccount(bool isSuccess, CustomDBResponse response)
    {
        if (isSuccess)
        {
            _accountCreateSuccess = true;
        }
        else
        {
            _accountCreateSuccess = false;
        }

        _processing = false;
    }

    /// <summary>
    /// On a 200 status the task queue and the stored currency, item and ticket values are reset.
    /// The current values are then pushed back through their setters and the inventory is granted
    /// again, before everything is saved.
    /// </summary>
    void OnMigratingAccountCreateComplete(CallbackInfo<CreateResponse> info)
    {
        switch (info.code)
        {
            case 200:
                PlayerData.instance.taskQueue.Clear();
                PlayerData.instance.ResetGashaponTicket();
                PlayerData.instance.ResetStoredLunas();
                PlayerData.instance.ResetStoredLocalItems();
                PlayerData.instance.ResetStoredTerra();
                PlayerData.instance.ResetStoredTrypoints();
                // Each setter is given the value PlayerData already holds, so totals stay the same
                // after the stored values were reset above.
                PlayerData.instance.SetLuna(PlayerData.instance.luna);
                PlayerData.instance.SetTerra(PlayerData.instance.terra);
                PlayerData.instance.SetTrypoints(PlayerData.instance.trypoints);
                PlayerData.instance.SetClearStageNoGiveUpCounter(PlayerData.instance.stagesSucceeded);
                PlayerData.instance.SetDailyLogin(PlayerData.instance.totalDailyLogin);
                PlayerData.instance.ReGrantEverythingInInventory();
                PlayerData.instance.SavePlayerDataToPlayerPrefs();
                break;
            default:
                Debug.Log(info.msg);
                break;
        }

        // _loginSuccess is set false on every outcome, including success.
        _loginSuccess = false;
        _processing = false;

    }

    /// <summary>
    /// Maps a 200 status to success and any other status to failure, logging the message.
    /// </summary>
    void OnRoarAccountCreateComplete(CallbackInfo<CreateResponse> info)
    {
        switch (info.code)
        {
            case 200:
                _accountCreateSuccess = true;
                break;
            default:
                Debug.Log(info.msg);
                _accountCreateSuccess = false;
                break;
        }

        _processing = false;
    }

    /// <summary>
    /// Builds the named string attributes uploaded by SyncUserCustomProperties. Attributes listed
    /// unconditionally are always sent. The optional ones are included only when their value is
    /// non-empty.
    /// </summary>
    PBPlayerCustomAttribute[] GeneratePlayerCustomAttributesArray()
    {
        var output = new List<PBPlayerCustomAttribute>();

        var unlockString = string.Empty;
        var progressString = string.Empty;

        var achieves = SpecialAchievement.GetAllAchievementClassInstances();
        foreach (var achi in achieves)
        {
            unlockString += achi.GetUnlockString(";");
            // Progress entries are formatted "key#counter;". For example, keys "run" with counter
            // 3 and "jump" with counter 0 give "run#3;jump#0;".
            progressString += achi.Key + "#" + achi.Counter + ";";
        }
        // An empty unlock or progress string is sent as a single space, so these two attributes
        // never carry an empty value.
        output.Add(new PBPlayerCustomAttribute("achievement_unlocks", string.IsNullOrEmpty(unlockString) ? " " : unlockString));
        output.Add(new PBPlayerCustomAttribute("achievement_progress", string.IsNullOrEmpty(progressString) ? " " : progressString));

        output.Add(new PBPlayerCustomAttribute("player_name", PlayerData.instance.characterName));
        output.Add(new PBPlayerCustomAttribute("max_login_streak", PlayerData.instance.maxLoginStreak.ToString()));
        output.Add(new PBPlayerCustomAttribute("total_daily_logins", PlayerData.instance.totalDailyLogin.ToString()));
        output.Add(new PBPlayerCustomAttribute("stages_played", PlayerData.instance.stagesPlayed.ToString()));
        output.Add(new PBPlayerCustomAttribute("stages_succeeded", PlayerData.instance.stagesSucceeded.ToString()));
        output.Add(new PBPlayerCustomAttribute("total_missions_completed", PlayerData.instance.totalMissionCompleted.ToString()));
        output.Add(new PBPlayerCustomAttribute("ismale", PlayerData.instance.characterIsMale.ToString()));
        output.Add(new PBPlayerCustomAttribute("platinum_results", PlayerData.instance.platinumResults.ToString()));
        output.Add(new PBPlayerCustomAttribute("each_stage_results", PlayerData.instance.AllStagesUnlockedAndResultsString()));

        output.Add(new PBPlayerCustomAttribute("current_equipment", PlayerData.instance.equipment.CurrentlyEquipedItemIkeys()));
        output.Add(new PBPlayerCustomAttribute("lb_pos", PlayerData.instance.lastLoginBonusPos.ToString()));
        output.Add(new PBPlayerCustomAttribute("lb_month", PlayerData.instance.lastLoginBonusMonth.ToString()));

        // important for upsync consistency
        output.Add(new PBPlayerCustomAttribute("app_ver", appVersion));

        // since we allow for not putting anything in, we have to check for the existance
        if (!string.IsNullOrEmpty(PlayerData.instance.email))
        {
            output.Add(new PBPlayerCustomAttribute("email", PlayerData.instance.email));
        }
        if (!string.IsNullOrEmpty(PlayerData.instance.prefecture))
        {
            output.Add(new PBPlayerCustomAttribute("prefecture", PlayerData.instance.prefecture));
        }
        if (!string.IsNullOrEmpty(PlayerData.instance.currentTitle))
        {
            output.Add(new PBPlayerCustomAttribute("current_title", PlayerData.instance.currentTitle));
        }
        if (!string.IsNullOrEmpty(PlayerData.instance.recentlyAcquireTitleRaw))
        {
            output.Add(new PBPlayerCustomAttribute("recently_acquired_titles", PlayerData.instance.recentlyAcquireTitleRaw));
        }
        if (!string.IsNullOrEmpty(PlayerData.instance.highestClassReached))
        {
            output.Add(new PBPlayerCustomAttribute("highest_class_reached", PlayerData.instance.highestClassReached));
        }
        if (!string.IsNullOrEmpty(PlayerData.instance.highestMonthlyRank))
        {
            output.Add(new PBPlayerCustomAttribute("highest_monthly_rank", PlayerData.instance.highestMonthlyRank));
        }
        if (!string.IsNullOrEmpty(PlayerData.instance.highestChallengeRank))
        {
            output.Add(new PBPlayerCustomAttribute("highest_challenge_rank", PlayerData.instance.highestChallengeRank));
        }
        // Always sent, after all the optional attributes.
        output.Add(new PBPlayerCustomAttribute("currentLevel", PlayerData.instance.currentLevel.ToString()));

        return output.ToArray();
    }

    /// <summary>
    /// Collapses the inventory into stacks keyed by item key and present state, and skips removed
    /// items. equipped is set to !isPresent. Example: two non-present "hat" instances and one
    /// present "hat" give ("hat", equipped true, 2) and ("hat", equipped false, 1).
    /// </summary>
    PBItem[] GenerateInventoryArray()
    {
        var output = new List<PBItem>();
        foreach (var itemInstance in PlayerData.instance.equipment.inventoryRaw)
        {
            if (itemInstance.isRemoved) continue;

            var itemAlreadyIncluded = false;
            foreach (var itemInOutput in output)
            {
                // equipped was stored as !isPresent, so equipped != isPresent means the same
                // present state. Only an item with the same key and the same state joins an
                // existing stack.
                if ((itemInOutput.ikey == itemInstance.iKey) && (itemInOutput.equipped != itemInstance.isPresent))
                {
                    itemInOutput.stack_count++;
                    itemAlreadyIncluded = true;
                    break;
                }
            }
            if (!itemAlreadyIncluded)
            {
                var item = new PBItem(itemInstance.iKey, 1)
                {
                    equipped = !itemInstance.isPresent,
                };
                output.Add(item);
            }
        }

        return output.ToArray();
    }

    /// <summary>
    /// Each entry pairs a fixed numeric id with one PlayerData value. The ids are literal
    /// constants, and the upload sends exactly these fourteen entries.
    /// </summary>
    PBPlayerStatEntry[] GeneratePlayerStatsArray()
    {
        var output = new[]
        {
            new PBPlayerStatEntry(4539, PlayerData.instance.luna), 
            new PBPlayerStatEntry(4000, PlayerData.instance.terra),
            new PBPlayerStatEntry(4976, PlayerData.instance.terraGashaponPrepaidAmount), 
            new PBPlayerStatEntry(4784, PlayerData.instance.totalAcquiredLuna),
            new PBPlayerStatEntry(4001, PlayerData.instance.IAPTerraSinceV116),
            new PBPlayerStatEntry(4002, PlayerData.instance.NonIAPTerraSinceV116),
            new PBPlayerStatEntry(4003, PlayerData.instance.TerraUsedSinceV116),
            new PBPlayerStatEntry(4004, PlayerData.instance.coin),

            new PBPlayerStatEntry(3958, PlayerData.instance.speed),
            new PBPlayerStatEntry(3295, PlayerData.instance.stamina),
            new PBPlayerStatEntry(3961, PlayerData.instance.stealth),

            new PBPlayerStatEntry(4460, PlayerData.instance.trypoints),
            new PBPlayerStatEntry(5000, PlayerData.instance.sugorokuCleared),
            new PBPlayerStatEntry(5001, PlayerData.instance.sugorokuTotalCoin),
        };

        return output;
    }

    /// <summary>
    /// Serializes stats, attributes and inventory as protobuf bytes and posts them with the token,
    /// user id, language, version and currency totals to the custom sync endpoint. Failures are
    /// only logged, and nothing is reported back to the caller.
    /// </summary>
    IEnumerator SyncUserCustomProperties()
    {
        var playerStats = new SybeDor.PBPlayerStats();
        playerStats.stats = GeneratePlayerStatsArray();

        var playerCustomAttributes = new SybeDor.PBPlayerCustomAttributes();
        playerCustomAttributes.custom_attributes = GeneratePlayerCustomAttributesArray();

        var inventoryMemStreamBytes =
            RFMProtoLoader.serializeProtoObject<PBInventory>(new PBInventory() { item = this.GenerateInventoryArray() });

        var playerStatsStreamBytes = RFMProtoLoader.serializeProtoObject<PBPlayerStats>(playerStats);
        var playerCustomAttrStreamBytes =
            RFMProtoLoader.serializeProtoObject<PBPlayerCustomAttributes>(playerCustomAttributes);

        WWWForm form = new WWWForm();
        form.AddField("auth_token", DefaultRoar.Instance.AuthToken);
        form.AddField("id", PlayerData.instance.db_User_id);
        // Only Japanese maps to "JA". Every other language is sent as "EN".
        form.AddField("lang", Language.CurrentLanguage() == LanguageCode.JA ? "JA" : "EN");
        form.AddField("ver", appVersion);
        form.AddField("terra", PlayerData.instance.terra.ToString());
        form.AddField("luna", PlayerData.instance.luna.ToString());
        form.AddField("platform", "android");
        form.AddBinaryData("inventory_pb", inventoryMemStreamBytes, "inventory_pb", "application/octet-stream");
        form.AddBinaryData("playerCustomAttributes_pb", playerCustomAttrStreamBytes, "playerCustomAttributes_pb", "application/octet-stream");
        form.AddBinaryData("playerStats_pb", playerStatsStreamBytes, "playerStats_pb", "application/octet-stream");


        // Disposing the WWW after the yield releases the request once the response has been
        // handled.
        using (WWW www = new WWW(DefaultRoar.roarAPIUrl + "/customdb/sync_pb/index.php", form))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(www.error);
            }
            else
            {
                // A response that is not parseable JSON is swallowed silently. Only an "error"
                // field in a valid response is logged.
                try
                {
                    var response = LitJson.JsonMapper.ToObject<CustomDBResponse>(www.text, true);
                    if (!string.IsNullOrEmpty(response.error))
                    {
                        Debug.LogError(response.error);
                    }
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Requests the server clock. The result is handled in OnGetCurrentServerTime, which no caller
    /// waits for.
    /// </summary>
    public void GetCurrentServerTime()
    {
        var args = new RunArguments() { script = "get_server_datetime", args = "{}" };
        DefaultRoar.Instance.WebAPI.scripts.run(args, new ScriptCallback(OnGetCurrentServerTime));
    }

    /// <summary>
    /// On status 200 the first child node's text is passed to ProcessServerTime. Other statuses
    /// only log an error, and the login-day processing is then skipped for this call.
    /// </summary>
    public void OnGetCurrentServerTime(CallbackInfo<RunResponse> info)
    {
        var status = info.code;
        switch (status)
        {
            case 200:
                var serverTimeData = ((XmlNode)info.data.result.resultNode).ChildNodes[0].InnerText as string;
                ProcessServerTime(serverTimeData);
                break;
            default:
                Debug.LogError("Getting current server time fail");
                break;
        }
    }

    /// <summary>
    /// Server time captured by the first ProcessServerTime call. Until that happens it is
    /// DateTime.MinValue.
    /// </summary>
    static DateTime _baseDateTimeInGame;
    public static bool isDateTimeInGameSet = false;

    /// <summary>
    /// The captured base time plus the whole seconds of realtimeSinceStartup, with the fraction
    /// truncated. Example: a base of 10:00:00 and 75.8 seconds give 10:01:15.
    /// </summary>
    public static DateTime currentDateTimeInGame
    {
        get
        {
            return _baseDateTimeInGame.AddSeconds((int)(Time.realtimeSinceStartup));
        }
    }

    /// <summary>
    /// Handles one server timestamp. It sets the in-game base time once, then compares calendar
    /// dates with the stored "lastAccess". A new date updates the login streak, daily logins,
    /// gashapon tickets and bonus eligibility. Presents older than 30 days are then handled, and
    /// the timestamp is stored as the new "lastAccess".
    /// </summary>
    public void ProcessServerTime(string strServerTime)
    {
        // Expects exactly "yyyy-MM-dd HH:mm:ss", for example "2000-01-02 03:04:05". Any other
        // format makes ParseExact throw.
        var serverTime = DateTime.ParseExact(strServerTime, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

        // Later calls do not move the base time, so currentDateTimeInGame keeps counting from the
        // first server time received.
        if (isDateTimeInGameSet == false)
        {
            _baseDateTimeInGame = serverTime;
            isDateTimeInGameSet = true;
        }

        if (PlayerPrefs.HasKey("lastAccess"))
        {
            var lastAccessTime = DateTime.ParseExact(PlayerPrefs.GetString("lastAccess"), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            var serverDate = serverTime.Date;
            var lastAccessDate = lastAccessTime.Date;
            PlayerData.instance.delayPlayerPrefsSave = true;
            // Only dates are compared, not times of day, so 23:59 and 00:01 on the next day count
            // as consecutive days.
            if ((serverDate - lastAccessDate).TotalDays >= 1)
            {
                // A gap of exactly one day extends the login streak. A longer gap resets it to a
                // new streak of 1. A second access on the same day changes neither.
                if ((serverDate - lastAccessDate).TotalDays == 1)
                {
                    AchieveLoginConsecutively.Instance.IncreaseCounter(1);
                }
                else
                {
                    AchieveLoginConsecutively.Instance.ResetCounter();
                    AchieveLoginConsecutively.Instance.IncreaseCounter(1);
                }

                // These run once per new calendar day: ticket reset, daily login count, analytics
                // report and both login bonus flags.
                PlayerData.instance.ResetGashaponTicket();
                PlayerData.instance.IncDailyLogin(1);

                GoogleAnalytics.ReportLogins();

                isEligibleForLoginBonus = true;
                SyncManager.instance.isEligibleForNewLoginBonus = true;
            }

            // Rebuilt on every call with prior access. It ends as a comma-separated list of
            // present box instance ids older than 30 days, or empty when there are none.
            tempRemovingItems = string.Empty;

            foreach (var box in PlayerData.instance.equipment.presentBoxes)
            {
                if (box.presentTimeGiven.Length > 0)
                {
                    var giftTime = PlayerData.instance.ConvertDateTimeStringToRoarFormat(box.presentTimeGiven);
                    // Only boxes with a non-empty given time are checked. Strictly more than 30
                    // days counts, so a gift exactly 30 days old is kept.
                    if ((serverTime - giftTime).TotalDays > 30)
                    {
                        if (tempRemovingItems == string.Empty)
                        {
                            tempRemovingItems = box.instanceId;
                        }
                        else
                        {
                            tempRemovingItems = tempRemovingItems + "," + box.instanceId;
                        }
                    }
                }
            }
            
            // Iterates backwards so that RemoveAt does not shift the indexes still to be visited.
            for (int cp=PlayerData.instance.currencyPresents.Count-1; cp>=0; cp--)
            {
                var box = PlayerData.instance.currencyPresents[cp];
                if (box.presentTimeGiven.Length > 0)
                {
                    var giftTime = PlayerData.instance.ConvertDateTimeStringToRoarFormat(box.presentTimeGiven);
                    if ((serverTime - giftTime).TotalDays > 30)
                    {
                        PlayerData.instance.currencyPresents.RemoveAt(cp);
                    }
                }
            }

            PlayerData.instance.delayPlayerPrefsSave = false;
            PlayerData.instance.SavePlayerDataToPlayerPrefs();
        }
        else
        {
            // With no "lastAccess" stored, this counts as the first login day. The streak and
            // daily login count start, but the bonus flags and present expiry are skipped.
            PlayerData.instance.delayPlayerPrefsSave = true;
            PlayerData.instance.ResetGashaponTicket();
            AchieveLoginConsecutively.Instance.IncreaseCounter(1);
            PlayerData.instance.IncDailyLogin(1);
            PlayerData.instance.delayPlayerPrefsSave = false;
            PlayerData.instance.SavePlayerDataToPlayerPrefs();
        }

        // Stored as the raw server string, so the next call can parse it with the same format.
        PlayerPrefs.SetString("lastAccess", strServerTime);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Asks the server to reset a task's count. The key is inserted into the JSON argument text
    /// unchanged. OnResetTaskCountComplete removes the queued task on success.
    /// </summary>
    public void ResetTaskCount(string task_ikey)
    {
        var args = new RunArguments() { script = "reset_task_count", args = "{\"task_ikey\":\"" + task_ikey + "\"}" };
        DefaultRoar.Instance.WebAPI.scripts.run(args, new ScriptCallback(OnResetTaskCountComplete));
    }

    /// <summary>
    /// Starts the ping coroutine. The delegate receives one of three statuses: success,
    /// notReachable or maintenance.
    /// </summary>
    public void CheckInternetConnection(Action<RFMConnectStatus> onCheckingCompleteDelegate)
    {
        StartCoroutine(DoCheckInternetConnection(onCheckingCompleteDelegate));
    }

    /// <summary>
    /// True when no error popup is open. ShowErrorPopup uses it to allow only one popup at a time.
    /// </summary>
    bool _isErrorPopupClosed = true;

    public bool isErrorPopupClosed
    {
        get
        {
            return _isErrorPopupClosed;
        }
        set
        {
            _isErrorPopupClosed = value;
        }
    }

    /// <summary>
    /// Shows an error dialog with a single OK button, unless one is already open, in which case the
    /// message is dropped. The guard reopens when that dialog's button callback runs.
    /// </summary>
    public void ShowErrorPopup(string message)
    {
        if (!isErrorPopupClosed)
        {
            return;
        }

        // The loading window is hidden and input is unblocked so the dialog can be seen and
        // dismissed.
        LoadingWindow.instance.gameObject.SetActive(false);
        UIManager.instance.blockInput = false;

        isErrorPopupClosed = false;
        StartCoroutine(RunForMoneyDialogBox.instance.DoDialog(
            0f, 
            Language.Get("Error", "CommonStrings"), 
            message, 
            new string[] { Language.Get("Ok", "CommonStrings")}, 
            (obj) =>
            {
                isErrorPopupClosed = true;
            },
            SpriteText.Anchor_Pos.Middle_Center,
            SpriteText.Alignment_Type.Center,
            350,
            525
            ));
    }

    /// <summary>
    /// Pings the API's info endpoint. A transport error or a reply containing "error" is a failure.
    /// Success hides the loading window. Failure shows a popup and leaves the loading window to
    /// ShowErrorPopup.
    /// </summary>
    public IEnumerator DoCheckInternetConnection(Action<RFMConnectStatus> onCheckingCompleteDelegate)
    {
        LoadingWindow.instance.ShowText(Language.Get("CheckingInternetConnectionMsg", "CommonStrings"));
        string url = DefaultRoar.roarAPIUrl + "/info/ping/";
        WWW www = new WWW(url);
        yield return www;

        if (!string.IsNullOrEmpty(www.error) || www.text.Contains("error"))
        {
            // No network reachability or a transport error means no connection. A reply containing
            // "error" while the network is reachable is treated as server maintenance.
            if (!IsInternetConnectionPossible() || !string.IsNullOrEmpty(www.error))
            {
                ShowErrorPopup(Language.Get("NoInternetMsg", "CommonStrings"));
                onCheckingCompleteDelegate(RFMConnectStatus.notReachable);
            }
            else
            {
                ShowErrorPopup(Language.Get("ServerMaintenanceMsg", "CommonStrings"));
                onCheckingCompleteDelegate(RFMConnectStatus.maintenance);
            }
        }
        else
        {
            LoadingWindow.instance.Enable(false);
            onCheckingCompleteDelegate(RFMConnectStatus.success);
        }
    }

    /// <summary>
    /// True only for Wi-Fi/LAN or carrier data reachability.
    /// </summary>
    public bool IsInternetConnectionPossible()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Comma-separated instance ids of expired present boxes, built by ProcessServerTime.
    /// </summary>
    string tempRemovingItems = "";
    
    int tempNumberOfStats = 0;
    int tempNumberOfStatsUpdateSuccess = 0;

    /// <summary>
    /// Retry counter for ClearAdminCommands. It is reset to 0 each time a queue is processed.
    /// </summary>
    int tempCallingConfirmAdminCommand = 0;

    string _recentlyAcquireTitles = "";
    int _totalDailyLogin = 0;
    int _maxLoginStreak = 0;
    int _totalAcquiredLuna = 0;
    int _stagesPlayed = 0;
    int _stagesSucceeded = 0;
    string _highestClassReached = "";
    string _highestWeeklyRank = "";
    string _highestMonthlyRank = "";
    string _lastEventRank = "";
    string _currentEventRank = "";
    string _totalMissionCompleted = "";
    int _giveupBoxUsed = 0;
    int _friendInvites = 0;

    /// <summary>
    /// Public variant of the admin command sync. It does not touch _processing, and it reports
    /// success or failure through onComplete, which may be null.
    /// </summary>
    public void SyncAdminCommands(Action<bool> onComplete)
    {
        CustomDB.Instance.GetAdminCommands(delegate(bool isSuccess, CustomDBResponse response)
        {
            if (!isSuccess)
            {
                Debug.LogError("Sync admin commands failed");
                if (onComplete != null)
                {
                    onComplete(false);
                }
            }
            else
            {
                ProcessAdminCommandsQueue(response.return_value);
                if (onComplete != null)
                {
                    onComplete(true);
                }
            }
        });
    }

    /// <summary>
    /// The in-sync variant. It sets _processing, and the callback clears it after the queue is run.
    /// A failed fetch is only logged.
    /// </summary>
    void GetAdminCommands()
    {
        _processing = true;
        CustomDB.Instance.GetAdminCommands(delegate(bool isSuccess, CustomDBResponse response)
        {
            if (!isSuccess)
            {
                Debug.LogError("Get admin commands failed");
            }
            else
            {
                ProcessAdminCommandsQueue(response.return_value);
            }

            _processing = false;
        });
    }

    /// <summary>
    /// Runs a '|' separated queue of admin commands in two passes, then saves player data once and
    /// asks the server to clear the queue. A whitespace-only queue returns early, without saving or
    /// clearing.
    /// </summary>
    void ProcessAdminCommandsQueue(string adminQueue)
    {
        if (adminQueue.Trim() == string.Empty) return;

        PlayerData.instance.delayPlayerPrefsSave = true;

        var tokens = adminQueue.Split(new[] {'|'});
        for (int Pass = 0; Pass <= 1; Pass++) // Similar to Push the over-ride last
        {
            for (int i = 0; i < tokens.Length; i++)
            {
                if (!string.IsNullOrEmpty(tokens[i]))
                {
                    PlayerData.instance.delayPlayerPrefsSave = true;

                    if (ExecuteAdminCommand(tokens[i], Pass))
                    {
                        // if command is processed, do not repeat
                        tokens[i] = string.Empty;
                    }
                }
            }
        }   

        PlayerData.instance.delayPlayerPrefsSave = false;

        PlayerData.instance.SavePlayerDataToPlayerPrefs();

        // The retry counter restarts here, so each processed queue gets its own set of clear
        // retries.
        tempCallingConfirmAdminCommand = 0;
        CustomDB.Instance.ClearAdminCommands(OnClearAdminCommandsComplete);
    }

    /// <summary>
    /// A failed request or a non-empty error text triggers a new clear request while the counter
    /// stays at 5 or below. That gives up to five retries, six attempts in all, counting from the
    /// reset in ProcessAdminCommandsQueue.
    /// </summary>
    void OnClearAdminCommandsComplete(bool isSuccess, CustomDBResponse response)
    {
        if (!isSuccess)
        {
            tempCallingConfirmAdminCommand++;
            if (tempCallingConfirmAdminCommand <= 5)
            {
                CustomDB.Instance.ClearAdminCommands(OnClearAdminCommandsComplete);
            }
            Debug.LogError("Clear admin commands failed");

        }
        else if (response.error.Trim() != string.Empty)
        {
            tempCallingConfirmAdminCommand++;
            if (tempCallingConfirmAdminCommand <= 5)
            {
                CustomDB.Instance.ClearAdminCommands(OnClearAdminCommandsComplete);
            }
        }

        // Clears the shared busy flag after every clear attempt, whether or not a retry was sent.
        _processing = false;
    }
}
