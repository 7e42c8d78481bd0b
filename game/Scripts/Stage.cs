/*
 * Runs one stage of a chase game: the run timer, per-second money, missions, items the player
 * picks up, the bonus-box count and the try-point score, with Update driving the HUD and alerts
 * each frame. Start either sets up a fresh run or, when LoadGameData has already restored a save,
 * keeps the loaded state. SaveGame and LoadGameData use the same PlayerPrefs keys through ES2, and
 * restored missions and items are found again by GUID. Retiring and both clear paths finish
 * through OnStageOverCommon, which charges the pending luna or terra cost. The clear paths then
 * report money, try points and counters to PlayerData.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Other code reaches this component through the static instance property, which returns
/// StageManager's current stage object rather than a field of this class.
/// </summary>
public class Stage : MonoBehaviour {

    /// <summary>
    /// When non-empty, this name replaces the active Unity level name in the map resource paths
    /// built by GetMapResourcePath.
    /// </summary>
    public string mapTextureNameOverride = string.Empty;
    private StageData _stageData;
    public bool show20SecHunterSpawnWarning = true;
    public float secondsUntilStageStart = 8.0f;
    /// <summary>
    /// With the defaults, the 20-second hunter warning is scheduled 8 + 15 - 20 = 3 seconds after
    /// Start on a fresh run.
    /// </summary>
    public float secondsCountdownAfterPlayerSpawn = 15;
    /// <summary>
    /// Added to _moneyAwardFlat once for each whole second the run timer counts down in Update;
    /// saved and restored with the game.
    /// </summary>
    public float moneyAwardPerSecond = 100;
    /// <summary>
    /// Base of the money total: per-second awards and AwardMoney add to it, and
    /// GetCurrentTotalMoneyReward adds the awards of player-completed missions on top.
    /// </summary>
    private float _moneyAwardFlat;
    /// <summary>
    /// Maps each runtime-instantiated entity to the string it was registered with; SaveGame writes
    /// the keys' GUIDs and the values as two parallel lists so LoadGameData can create them again.
    /// </summary>
    public Dictionary<Entity, string> entitiesInstantiated = new Dictionary<Entity, string>(100);
    /// <summary>
    /// Set to true by LoadGameData and to false by ActivateLevel; Start reads it through
    /// isLoadingFromSave to choose between fresh setup and restored state.
    /// </summary>
    private bool _hasSaveData;
    public StageMapImage stageMapImage;
    /// <summary>
    /// Stage length in minutes, taken from the stage data, or 10 when no stage data is found.
    /// </summary>
    private float _minutesToRun;
    public HUDElements[] disableHUDElements = new HUDElements[0];
    private Transform minimapLowerRight;
    private Transform minimapUpperLeft;
    public GameObject stageStartPreSpawnCamera;
    public GameObject stageStartHunterCutsceneCamera;
    /// <summary>
    /// Keeps the one-time setup in Start from running twice; the HUD setup and the music loop above
    /// it still run on every call.
    /// </summary>
    private bool started;
    private int _totalHuntersSpawned;
    /// <summary>
    /// Seconds the yellow target arrow stays visible; AddMissionArrowTime adds to it and Update
    /// counts it down by frame time.
    /// </summary>
    private float _missionArrowTime;
    private bool _isTutorial;
    private float _lastRandomTickerEntryTime;
    private float _lastUpdateMaterialForApplyLight;

    public EntityRunnerCage stageRunnerCage;

    public EntityGraph_InfluenceMap influenceMap;

    public EntityPlatnumContainerSystem platnumBoxSystem;
    private int _openedBoxCount;

    public bool notBringItem;

    public bool isLoadingFromSave {
        get { return _hasSaveData; }
    }

    public float stageStartTime {
        get { return _stageStartTime; }
    }

    public bool isTutorial {
        get { return _isTutorial; }
    }

    public static Stage instance {
        get { return StageManager.instance.currentStageObject; }
    }

    [HideInInspector]
    public StageResultLevel stageResultLevel;

    [HideInInspector]
    public bool didPlayerUseItem = false;
    [HideInInspector]
    public bool didPlayerSprint = false;
    [HideInInspector]
    public bool didPlayerHide = false;
    [HideInInspector]
    public int playerEscapedCaptureTimes = 0;
    
    [HideInInspector]
    public AgentPlayer playerAgent;

    [HideInInspector]
    public bool errorLoadEntity = false;

    private int _tryPointsFlat = 0;
    private int _tryPointsMissionSuccessMod = 0;
    private int _tryPointsHuntersSpawnedMod = 0;

    /// <summary>
    /// Pending stage cost that has not yet been taken from PlayerData;
    /// ApplyLunaTerraUsedDuringStage charges it and resets it to zero.
    /// </summary>
    [HideInInspector]
    public int terraConsumedButNotYetSaved = 0;
    [HideInInspector]
    public int lunaConsumedButNotYetSaved = 0;

    /// <summary>
    /// Scene entities that are saved and loaded in array order, with null slots skipped in both
    /// directions; LoadGameData also searches this array by GUID for missions and acquired objects.
    /// </summary>
    public Entity[] entitiesToSaveAndLoad;

    /// <summary>
    /// Number of enabled member containers, or 0 when there is no box system; a count of 0 turns
    /// off the box bonus in GetTryPoints.
    /// </summary>
    private int _totalBoxCount {
        get {
            if (platnumBoxSystem == null) {
                return 0;
            }
            else {
                return platnumBoxSystem.GetNumEnabledContainers();
            }
        }
    }
    public Action[] onStageStarted;
    public Action[] onStageSuccess;
    public Action[] onStageFailure;

    public HUDElements[] hideHUDElements;

    private bool _stageActive;
    /// <summary>
    /// Created disabled; Start or LoadGameData gives it its duration, and StartRunForMoneyMainTimer
    /// enables it so that time begins to count.
    /// </summary>
    private Timer _minutesToRunTimer = new Timer(false);
    /// <summary>
    /// Stays -1 until Start; a fresh run sets it secondsUntilStageStart ahead of the current time,
    /// and a loaded run sets it to 0.
    /// </summary>
    private float _stageStartTime = -1;
    /// <summary>
    /// -1 means no warning is pending; Update shows the warning once Time.time reaches this value
    /// and then resets it to -1.
    /// </summary>
    private float _hunter20SecWarningTime = -1.0f;
    /// <summary>
    /// Missions in the order they started; the last entry is the active-or-last mission, and the
    /// count is the mission number.
    /// </summary>
    private List<EntityMission> missionsDoingOrDone = new List<EntityMission>(10);
    
    [HideInInspector]
    public List<EntityAcquirableObject> playerAcquiredObjects = new List<EntityAcquirableObject>();

    public int navMeshWalkableMask = 1;
    [HideInInspector]
    public PlayerGameCameras playerCameraGroup;

    float _tryPoints2ndMultiplier = 1.0f;

    /// <summary>
    /// 999999 means no second has been paid yet; Update replaces it with the current whole seconds
    /// remaining on the first payment and then steps it down by one per payment.
    /// </summary>
    int lastSecondMoneyAwarded = 999999;
    int lastSecondShown = 999999;

    /// <summary>
    /// One flag per scene index from OnTimerElapsedWholeDigit; a flag is set the first time that
    /// scene starts, and indexes beyond the 20 slots are ignored.
    /// </summary>
    bool[] sceneNotifications = new bool[20];

    /// <summary>
    /// These flags cascade: showing a shorter time-left alert also marks every longer one as shown,
    /// so a longer alert never pops up after a shorter one.
    /// </summary>
    bool shown5MinRemaining = false;
    bool shown3MinRemaining = false;
    bool shown1MinRemaining = false;
    bool shown30SecRemaining = false;
    bool shown10SecRemaining = false;

    /// <summary>
    /// True while DoHunterCountdownAndCutscene runs; StartHunterCountdownAndCutscene ignores calls
    /// while it is set.
    /// </summary>
    bool doingHunterCountdownCoroutine = false;

    void Awake() {
        _stageActive = false;
    }

    /// <summary>
    /// Sets up the HUD and music, then does the one-time run setup. On a fresh run it builds the
    /// in-game inventory, records the pending cost, schedules the start time and warning, and fires
    /// the onStageStarted actions. On a loaded run it only refreshes the inventory.
    /// </summary>
    void Start() {
        var sd = GetStageData();
        _stageData = sd;
        // GetStageData may return null, for example when the database has no entry for the level
        // and stage names; the 10-minute fallback keeps the timer usable in that case.
        _minutesToRun = sd == null ? 10.0f : sd.runTimeMinutes;

        // Tutorial mode needs both the tutorial level name and the player's tutorial flag; either
        // one alone leaves the normal HUD.
        _isTutorial = (Game.instance.activeUnityLevelName == "Shibuya1Tutorial" && PlayerData.instance.doingTutorial);
        if (GameUI.instance != null) {
            // Tutorial stages other than Stage_03 get the operation buttons and no skip button;
            // every other stage, and any non-tutorial run, gets the reverse.
            if (_isTutorial && Game.instance.activeStageName != "Stage_03") {
                //show hud operation button & hide skip button
                GameUI.instance.hud.hudTargetArrow.enableArrow = true;
                GameUI.instance.DisableHUDSkipButton();
                GameUI.instance.EnableHudOperationButtons();

                GameUI.instance.UpdateHiddenHUDElements();
                GameUI.instance.UpdateDisabledHUDElements();
            }
            else {
                GameUI.instance.EnableHUDSkipButton();
                GameUI.instance.DisableHudOperationButtons();
            }
        }

        MusicManager.Loop(StageManager.instance.musicAudioKey);
        
        if (started)
            return;
        else
            started = true;

        PlayerData.instance.equipment.EnterIngame();

        // Checked through the static instance, so it reads the flag of the stage StageManager
        // currently holds; LoadGameData must already have run for a save to take the loaded
        // branch.
        if (!instance.isLoadingFromSave) {
            PlayerData.instance.equipment.MakeIngameInventory(this);

            // Only one cost is recorded: terra when the stage has a terra cost above zero,
            // otherwise the luna cost, which may itself be zero.
            if (_stageData.terraCost > 0) {
                terraConsumedButNotYetSaved = _stageData.terraCost;
            }
            else {
                lunaConsumedButNotYetSaved = _stageData.lunaCost;
            }

            _stageStartTime = Time.time + secondsUntilStageStart;
            _hunter20SecWarningTime = show20SecHunterSpawnWarning //
                ? (_stageStartTime + secondsCountdownAfterPlayerSpawn - 20)
                : -1.0f;
            
            _openedBoxCount = 0;
            // The duration is set now, but the timer stays disabled, so no time is counted until
            // StartRunForMoneyMainTimer enables it.
            _minutesToRunTimer.Start(_minutesToRun * 60);
            _minutesToRunTimer.enabled = false;

            // onStageStarted must be non-null here, because a null array would throw before the
            // rate label is updated.
            foreach (var act in onStageStarted) {
                act.Act();
            }
        }
        else {
            // A loaded run keeps its restored timer and counters; the start time of 0 is already
            // in the past, and the hunter warning is switched off.
            PlayerData.instance.equipment.UpdateIngameInventory(this);

            _hunter20SecWarningTime = -1;
            _stageStartTime = 0;
        }

        // update rate label
        GameUI.instance.UpdateMoneyRateLabel(Mathf.RoundToInt(moneyAwardPerSecond));
    }

    /// <summary>
    /// Builds a Resources path under MapFull from the level name or its override: for example,
    /// level "X" gives "MapFull/X_Small", or "MapFull/X_Big_JA" or "MapFull/X_Big_EN" for the big
    /// map, depending on the current language.
    /// </summary>
    public string GetMapResourcePath(bool getBigMapResource = false) {
        var levelName = string.IsNullOrEmpty(mapTextureNameOverride) ? Game.instance.activeUnityLevelName : mapTextureNameOverride;

        if (!getBigMapResource) {
            return "MapFull/" + levelName + "_Small";
        } else {
            if (Language.CurrentLanguage() == LanguageCode.JA) {
                return "MapFull/" + levelName + "_Big_JA";
            }
            else {
                return "MapFull/" + levelName + "_Big_EN";
            }
        }

    }

    /// <summary>
    /// Removes a used item from the acquired list and from the instantiated-entity map, so it is
    /// neither saved nor granted at clear, and then refreshes the weapon panel.
    /// </summary>
    public void OnConsumeAcquiredItem(EntityAcquirableObject item) {
        playerAcquiredObjects.Remove(item);
        
        if (entitiesInstantiated.ContainsKey(item)) {
            entitiesInstantiated.Remove(item);
        }
        
        GameUI.instance.hud.UpdateWeaponPanelScrollList();
    }


    /// <summary>
    /// Every item is added to the list, but only items with a non-empty key are reported to
    /// analytics and trigger a weapon-panel refresh.
    /// </summary>
    public void OnAcquiredItem(EntityAcquirableObject item) {
        playerAcquiredObjects.Add(item);
        if (!string.IsNullOrEmpty(item.iKey)) {
            GoogleAnalytics.ReportObtainedItemInStage(_stageData.unityLevelName, _stageData.stageObjectName, item.iKey);

            GameUI.instance.hud.UpdateWeaponPanelScrollList();
        }
    }

    /// <summary>
    /// Counts matches by exact key comparison, so duplicates are counted separately; an unknown key
    /// gives 0.
    /// </summary>
    public int GetNumberOfAcquiredItemByIKey(string iKey)
    {
        int count = 0;
        foreach (EntityAcquirableObject eachItem in playerAcquiredObjects)
        {
            if (eachItem.iKey == iKey)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Adds to the remaining arrow time rather than replacing it, so two calls of 5 seconds give
    /// 10.
    /// </summary>
    public void AddMissionArrowTime(float t) {
        _missionArrowTime = _missionArrowTime + t;
    }

    /// <summary>
    /// Items whose key has no database entry are skipped, so the result can be shorter than
    /// playerAcquiredObjects.
    /// </summary>
    public List<ItemData> GetPlayerAcquiredItemsItemData() {
        List<ItemData> items = new List<ItemData>();
        foreach (var eachItem in playerAcquiredObjects) {
            var itemData = ItemDatabase.Instance.GetItem(eachItem.iKey);
            if (itemData != null) {
                items.Add(itemData);
            }
        }
        return items;
    }

    /// <summary>
    /// layer is a bit mask that is cleared from the shared walkable mask: a mask of 7 with layer 2
    /// becomes 5. Each agent that has a nav agent gets the new mask and is notified.
    /// </summary>
    public void DisableNavmeshLayer(int layer) {
        navMeshWalkableMask &= ~layer;
        foreach (Agent eachAgent in Agent.GetAllAgents()) {
            if (eachAgent.navAgent != null) {
                eachAgent.navAgent.walkableMask = navMeshWalkableMask;
                eachAgent.OnNavmeshLayerDisabled();
            }
        }
    }

    /// <summary>
    /// Sets the layer's bits back into the shared mask (5 with layer 2 gives 7) and copies the mask
    /// to every agent that has a nav agent.
    /// </summary>
    public void EnableNavmeshLayer(int layer) {
        navMeshWalkableMask |= layer;
        foreach (Agent eachAgent in Agent.GetAllAgents()) {
            if (eachAgent.navAgent != null) {
                eachAgent.navAgent.walkableMask = navMeshWalkableMask;
            }
        }
    }

    /// <summary>
    /// Linear scan that skips null slots and returns the first entity whose GUID matches, or null
    /// when there is none.
    /// </summary>
    Entity FindEntityWithGUID(ref Entity[] entityArray, string guid) {
        foreach (Entity e in entityArray) {
            if (e == null)
                continue;
            if (e.GUID == guid) {
                return e;
            }
        }
        return null;

    }

    /// <summary>
    /// Restores a stage from an ES2 save by reading back the keys SaveGame writes, then creates the
    /// saved runtime entities and has every entity load its own data. Any exception is logged by
    /// message only, and the rest of the loading is abandoned.
    /// </summary>
    public void LoadGameData(string saveFilename, ES2Settings settings) {
        try {
            _hasSaveData = true;

            ES2Reader er = ES2Reader.Create(saveFilename, settings);
            
            var sd = GetStageData();
            float minutes = sd == null ? 10.0f : sd.runTimeMinutes;
            // The timer is rebuilt with the full stage length and then advanced by the saved
            // elapsed time: a 10-minute stage saved at 125 seconds resumes with 475 seconds left.
            _minutesToRunTimer = new Timer(false);
            _minutesToRunTimer.Start(minutes * 60.0f);
            _minutesToRunTimer.AdvanceSeconds(er.Read<float>("ElapsedSeconds"));
            _minutesToRunTimer.enabled = true;
            _moneyAwardFlat = er.Read<float>("CurrentFlatMoneyAward");
            moneyAwardPerSecond = er.Read<float>("MoneyPerSecond");
            lastSecondMoneyAwarded = er.Read<int>("lastSecondMoneyAwarded");
            _totalHuntersSpawned = er.Read<int>("totalHuntersSpawned");

            _tryPointsFlat = er.Read<int>("tryPointsFlat");
            // This key is optional; when it is missing, the multiplier keeps its current value,
            // which starts at 1.0.
            if (ES2PlayerPrefsReaderExt.HasKey(er, "tryPoints2ndMultiplier")) {
                _tryPoints2ndMultiplier = er.Read<float>("tryPoints2ndMultiplier");
            }
            
            _tryPointsHuntersSpawnedMod = er.Read<int>("tryPointsHuntersSpawnedMod");
            _tryPointsMissionSuccessMod = er.Read<int>("tryPointsMissionSuccessMod");

            _missionArrowTime = er.Read<float>("missionArrowTime");

            lastSecondShown = er.Read<int>("lastSecondShown");
            navMeshWalkableMask = er.Read<int>("navMeshWalkableMask");
            didPlayerUseItem = er.Read<bool>("didPlayerUseItem");
            // The sprint flag is stored under the key "didPlayerDash", and SaveGame must keep
            // using that same key.
            didPlayerSprint = er.Read<bool>("didPlayerDash");
            didPlayerHide = er.Read<bool>("didPlayerHide");
            playerEscapedCaptureTimes = er.Read<int>("playerEscapedCaptureTimes");
            
            stageResultLevel = (StageResultLevel)er.Read<int>("stageResultLevel");

            _openedBoxCount = er.Read<int>("openedBoxCount");

            // The saved flags are copied into the existing 20-slot array; any failure in reading
            // or copying is swallowed and leaves the current flags as they are.
            if (er.TagExists("sceneNotifications")) {
                try {
                    var sns = er.ReadArray<bool>("sceneNotifications");
                    sns.CopyTo(this.sceneNotifications, 0);
                }
                catch { }
            }
            

            // camera data load
            StageManager.instance.playerCameras.LoadGameData(er); // load cam. here!


            // entity: load instantiated entities
            var entIDKeys = er.ReadList<string>("EntitiesInstantiatedDictKeys");
            // Keys and values are parallel lists written together by SaveGame; each index pair is
            // passed to Entity.Instantiate, and the object it creates is deactivated.
            var entIDValues = er.ReadList<string>("EntitiesInstantiatedDictValues");
            for (int i = 0; i < entIDKeys.Count; i++) {
                var prefabName = entIDKeys[i];
                var id = entIDValues[i];
                var ent = Entity.Instantiate(id, prefabName);
                if (ent) {
                    ent.gameObject.SetActive(false);
                }
            }

            // Loads data for whatever entitiesInstantiated holds at this point, so the entities
            // created above only get their data if creating them registered them through
            // OnEntityInstantiatedRuntime.
            foreach(var kvp in entitiesInstantiated) {
                kvp.Key.LoadGameData(er);
            }


            // entity: load the entities in scene
            foreach (Entity e in entitiesToSaveAndLoad) {
                if (e != null) {
                    e.LoadGameData(er);
                    // If an entity sets errorLoadEntity while loading, the level name is recorded
                    // for a reload and loading stops at once, leaving later entities, the missions
                    // and the items unrestored.
                    if (errorLoadEntity) {
                        StageManager.instance._sceneNameForReloadLevel = Game.instance.activeUnityLevelName;
                        return;
                    }
                }
                else {
                    continue;
                }
            }

            if (playerAgent != null) {
                playerAgent.controller3rdPerson.LoadGameData(er);
            }
            else {
                Debug.LogError("PlayerAgent is null in Stage.cs LoadGameData.");
            }

            // Missions are looked up by GUID in saved order and appended to missionsDoingOrDone; a
            // GUID with no match is logged and skipped.
            string[] missionList = er.ReadArray<string>("MissionsDoneOrDoing");
            for (int i = 0; i < missionList.Length; i++) {
                EntityMission mission = FindEntityWithGUID(ref entitiesToSaveAndLoad, missionList[i]) as EntityMission;
                if (mission != null) {
                    missionsDoingOrDone.Add(mission);
                }
                else {
                    Debug.LogError("While loading missionsDoingOrDone property of Stage, a mission with GUID: " + missionList[i] + " was not found. Did the GUID change?");
                }
            }

            string[] playerAcquiredObjectsList = er.ReadArray<string>("playerAcquiredObjects");
            for (int i = 0; i < playerAcquiredObjectsList.Length; i++) {
                // Looks the GUID up globally first, then falls back to the scene array and takes
                // that entity's EntityAcquirableObject component.
                EntityAcquirableObject obj = Entity.EntityWithGUID(playerAcquiredObjectsList[i]) as EntityAcquirableObject;
                if (obj == null) {
                    Entity e = FindEntityWithGUID(ref entitiesToSaveAndLoad, playerAcquiredObjectsList[i]);
                    if (e != null) {
                        obj = e.GetComponent<EntityAcquirableObject>();
                    }
                }
                if (obj != null)
                    playerAcquiredObjects.Add(obj);
                else
                    Debug.LogError("While loading playerAcquiredObjects property of Stage, an object with GUID: " + playerAcquiredObjectsList[i] + " was not found. Did the GUID change?");
            }

            // HUD element lists are stored as ints; SaveGame writes this key only for a non-empty
            // list, so a missing key means an empty list.
            if (ES2PlayerPrefsReaderExt.HasKey(er, "HideHUDElements")) {
                int[] hides = er.ReadArray<int>("HideHUDElements");
                hideHUDElements = new HUDElements[hides.Length];
                for (int i = 0; i < hides.Length; ++i) {

                    int hui = hides[i];
                    hideHUDElements[i] = (HUDElements)hui;

                }
            }
            else {
                hideHUDElements = new HUDElements[0];
            }

            // When this key is present, the saved enabled state overrides the enabled state set
            // above.
            if (ES2PlayerPrefsReaderExt.HasKey(er, "MinutesToRunTimerEnabled")) {
                _minutesToRunTimer.enabled = er.Read<bool>("MinutesToRunTimerEnabled");
            }

            if (ES2PlayerPrefsReaderExt.HasKey(er, "DisableHUDElements")) {
                int[] disables = er.ReadArray<int>("DisableHUDElements");
                disableHUDElements = new HUDElements[disables.Length];
                for (int i = 0; i < disables.Length; ++i) {

                    int hui = disables[i];
                    disableHUDElements[i] = (HUDElements)hui;

                }
            }
            else {
                disableHUDElements = new HUDElements[0];
            }


            er.Dispose();
        }
        catch (Exception e) {
            Debug.LogError(e.Message);
        }
    }

    /// <summary>
    /// Looks up the stage data by the concatenated level and stage names and caches the result; a
    /// null result is looked up again on the next call.
    /// </summary>
    public StageData GetStageData() {
        if(_stageData == null) {
            _stageData = StagesDatabase.Instance.GetEntity(Game.instance.activeUnityLevelName + Game.instance.activeStageName);
        }

        return _stageData;

    }

    /// <summary>
    /// Uses the same level-plus-stage name as SaveGame, so it removes exactly this stage's save
    /// from PlayerPrefs.
    /// </summary>
    public void DeleteSaveGame() {
        var settings = new ES2Settings {
            saveLocation = ES2Settings.SaveLocation.PlayerPrefs,
        };

        var saveFilename = Game.instance.activeUnityLevelName + Game.instance.activeStageName;
        if (ES2.Exists(saveFilename, settings)) {
            ES2.Delete(saveFilename, settings);
        }
    }

    /// <summary>
    /// Charges the pending costs and resets each one to zero, so a later call, such as
    /// OnStageOverCommon after an autosave, does not charge them again.
    /// </summary>
    private void ApplyLunaTerraUsedDuringStage() {
        if (lunaConsumedButNotYetSaved > 0) {
            PlayerData.instance.IncreaseLuna(-lunaConsumedButNotYetSaved);
            lunaConsumedButNotYetSaved = 0;
        }

        if (terraConsumedButNotYetSaved > 0) {
            GoogleAnalytics.ReportSpentTerraOnContinues(terraConsumedButNotYetSaved);
            PlayerData.instance.DecreaseTerra(-terraConsumedButNotYetSaved);
            terraConsumedButNotYetSaved = 0;
        }
    }
    /// <summary>
    /// Only one save is kept across all stages: a save left by a different stage, as recorded in
    /// LastSavedGameFile, is deleted first. This stage's save is then deleted and written again
    /// from scratch.
    /// </summary>
    public void SaveGame() {
        // The pending cost is charged before the save is written, so a saved game never still owes
        // its entry cost.
        ApplyLunaTerraUsedDuringStage();

        ES2Settings settings = new ES2Settings();
        settings.saveLocation = ES2Settings.SaveLocation.PlayerPrefs;
        string saveFilename = Game.instance.activeUnityLevelName + Game.instance.activeStageName;

        string lastSavedGameFile = PlayerPrefs.GetString("LastSavedGameFile", string.Empty);
        if (!string.IsNullOrEmpty(lastSavedGameFile) &&
            lastSavedGameFile != saveFilename &&
            ES2.Exists(lastSavedGameFile, settings)) {
            ES2.Delete(lastSavedGameFile, settings);
        }
        PlayerPrefs.SetString("LastSavedGameFile", saveFilename);
        PlayerPrefs.Save();

        if (ES2.Exists(saveFilename, settings)) {
            ES2.Delete(saveFilename, settings);
        }

        ES2Writer ew = ES2Writer.Create(saveFilename, settings);

        // Every value is written under a string tag, and LoadGameData reads it back by the same
        // tag, so renaming a tag here breaks loading of older saves.
        ew.Write<float>(_moneyAwardFlat, "CurrentFlatMoneyAward");
        ew.Write<float>(moneyAwardPerSecond, "MoneyPerSecond");
        ew.Write<float>(_minutesToRunTimer.elapsedTime, "ElapsedSeconds");
        ew.Write<int>(lastSecondMoneyAwarded, "lastSecondMoneyAwarded");
        ew.Write<int>(_totalHuntersSpawned, "totalHuntersSpawned");

        ew.Write<int>(_tryPointsFlat, "tryPointsFlat");
        ew.Write<float>(_tryPoints2ndMultiplier, "tryPoints2ndMultiplier");

        ew.Write<int>(_tryPointsHuntersSpawnedMod, "tryPointsHuntersSpawnedMod");
        ew.Write<int>(_tryPointsMissionSuccessMod, "tryPointsMissionSuccessMod");
        
        ew.Write<float>(_missionArrowTime, "missionArrowTime");

        ew.Write<int>(lastSecondShown, "lastSecondShown");

        ew.Write<int>(navMeshWalkableMask, "navMeshWalkableMask");
        ew.Write<bool>(didPlayerUseItem, "didPlayerUseItem");
        ew.Write<bool>(didPlayerSprint, "didPlayerDash");
        ew.Write<bool>(didPlayerHide, "didPlayerHide");
        ew.Write<int>(playerEscapedCaptureTimes, "playerEscapedCaptureTimes");
        
        ew.Write<int>((int)stageResultLevel, "stageResultLevel");

        ew.Write<int>(_openedBoxCount, "openedBoxCount");

        ew.Write<bool>(sceneNotifications, "sceneNotifications");

        ew.Write<bool>(shown5MinRemaining, "shown5MinRemaining");
        ew.Write<bool>(shown3MinRemaining, "shown3MinRemaining");
        ew.Write<bool>(shown1MinRemaining, "shown1MinRemaining");
        ew.Write<bool>(shown30SecRemaining, "shown30SecRemaining");
        ew.Write<bool>(shown10SecRemaining, "shown10SecRemaining");

        // playerAgent is set by OnPlayerEntitySpawned and is used here without a null check, so
        // that call must happen before any save.
        playerAgent.controller3rdPerson.SaveGameData(ew);

        StageManager.instance.playerCameras.SaveGameData(ew);// save cam here

        string[] missionList = new string[missionsDoingOrDone.Count];
        for (int i = 0; i < missionsDoingOrDone.Count; i++) {
            missionList[i] = missionsDoingOrDone[i].GUID;
        }
        ew.Write<string>(missionList, "MissionsDoneOrDoing");

        // The same variable is reused to hold the GUIDs of the acquired objects.
        missionList = new string[playerAcquiredObjects.Count];
        for (int i = 0; i < playerAcquiredObjects.Count; i++) {
            missionList[i] = playerAcquiredObjects[i].GUID;
        }
        ew.Write<string>(missionList, "playerAcquiredObjects");

        var idkeys = new List<string>();
        var idvals = new List<string>();
        // Keys are written as GUIDs and values as the registered strings, with index i of each
        // list belonging together.
        foreach (var kvp in entitiesInstantiated) {
            idkeys.Add(kvp.Key.GUID);
            idvals.Add(kvp.Value);
        }
        ew.Write<string>(idkeys, "EntitiesInstantiatedDictKeys");
        ew.Write<string>(idvals, "EntitiesInstantiatedDictValues");

        foreach (var kvp in entitiesInstantiated) {
            var e = kvp.Key;
                e.SaveGameData(ew);
        }

        // Entities are saved in the same array order in which LoadGameData reads them, with null
        // slots skipped.
        foreach (Entity e in entitiesToSaveAndLoad) {
            if (e != null) {
                e.SaveGameData(ew);
            }
            else {
                continue;
            }
        }



        // Written only when the list is non-empty; LoadGameData treats a missing key as an empty
        // list.
        if (hideHUDElements != null && hideHUDElements.Length > 0) {
            int[] hides = new int[hideHUDElements.Length];
            for (int i = 0; i < hides.Length; ++i) {

                var hui = hideHUDElements[i];
                hides[i] = (int)hui;

            }

            ew.Write<int>(hides, "HideHUDElements");
        }


        ew.Write(_minutesToRunTimer.enabled, "MinutesToRunTimerEnabled");


        if (disableHUDElements != null && disableHUDElements.Length > 0) {
            int[] disables = new int[disableHUDElements.Length];
            for (int i = 0; i < disables.Length; ++i) {

                var hui = disableHUDElements[i];
                disables[i] = (int)hui;

            }

            ew.Write<int>(disables, "DisableHUDElements");
        }

        // The writer has to be saved before it is disposed, or nothing is stored.
        ew.Save();
        ew.Dispose();
    }



    /// <summary>
    /// Removes only entities that were registered; other entities are ignored.
    /// </summary>
    public void OnEntityDestroyedRuntime(Entity e) {
        if (this.entitiesInstantiated.ContainsKey(e)) {
            this.entitiesInstantiated.Remove(e);
        }
    }

    /// <summary>
    /// Dictionary.Add throws if the entity is already registered, so each entity may register only
    /// once.
    /// </summary>
    public void OnEntityInstantiatedRuntime(Entity e, string fromPath) {
        this.entitiesInstantiated.Add(e, fromPath);
    }

    

    /// <summary>
    /// Marks the stage as a fresh, active run. The first random ticker entry becomes possible 60
    /// seconds from now, because the timestamp is set 30 seconds ahead and Update waits for more
    /// than 30 seconds past it.
    /// </summary>
    public void ActivateLevel(GameUI gameUI) {
        _hasSaveData = false;
        _lastRandomTickerEntryTime = Time.realtimeSinceStartup + 30.0f;
        this._stageActive = true;
    }

    public void SetMiniMapProperties(Transform upperLeft, Transform lowerRight) {
        minimapLowerRight = lowerRight;
        minimapUpperLeft = upperLeft;
    }

    /// <summary>
    /// SetMiniMapProperties must have been called first, because both transforms are dereferenced
    /// here.
    /// </summary>
    public void GetMiniMapProperties(out Vector3 upperLeft, out Vector3 lowerRight) {
        upperLeft = minimapUpperLeft.position;
        lowerRight = minimapLowerRight.position;
    }

    /// <summary>
    /// Either replaces the multiplier or adds to it, and returns the new value: from 1.0, adding
    /// 0.5 gives 1.5, and setting 2 gives 2.
    /// </summary>
    public float AffectSecondaryTPMultiplier(float change, bool setInsteadOfAdding) {
        if (setInsteadOfAdding) {
            _tryPoints2ndMultiplier = change;
        }
        else {
            _tryPoints2ndMultiplier += change;
        }

        return _tryPoints2ndMultiplier;
    }

    /// <summary>
    /// Each change is added to a running total that SaveGame stores; negative values lower it.
    /// </summary>
    public void AffectTryPoints(int flatChange, int missionsSucceededChange, int huntersSpawnedChange) {
        _tryPointsFlat += flatChange;
        _tryPointsMissionSuccessMod += missionsSucceededChange;
        _tryPointsHuntersSpawnedMod += huntersSpawnedChange;
    }

    /// <summary>
    /// Total money divided by 100, so 12,345 money gives 123.45.
    /// </summary>
    public float GetTryPoints_LunaPart() {
        return GetCurrentTotalMoneyReward() / 100.0f;
    }

    /// <summary>
    /// Each successful mission, plus the bonus count, adds 5%: 3 missions with a bonus of 1 give
    /// 1.2.
    /// </summary>
    public float GetTryPoints_MissionMult() {
        float result = (1.0f + 0.05f * (GetMissionsSucceededCount() + _tryPointsMissionSuccessMod));
        return result;
    }

    /// <summary>
    /// Bronze and challengeclear give 1.0, silver 1.05, gold 1.1 and platnium 1.2; any other value
    /// keeps 1.0.
    /// </summary>
    public float GetTryPoints_ScenarioMult() {
        float result = 1.0f;
        switch (stageResultLevel) {
            case StageResultLevel.bronze:
                result = 1.0f;
                break;
            case StageResultLevel.silver:
                result = 1.05f;
                break;
            case StageResultLevel.gold:
                result = 1.1f;
                break;
            case StageResultLevel.platnium:
                result = 1.2f;
                break;
            case StageResultLevel.challengeclear:
                result = 1.0f;
                break;
        }
        return result;
    }

    /// <summary>
    /// The part of the try points that does not come from the money-mission-result product, which
    /// covers the box bonus, the flat points and both outer multipliers.
    /// </summary>
    public float GetTryPoints_MiscParts() {        
        return GetTryPoints() - Mathf.FloorToInt(GetTryPoints_LunaPart() * GetTryPoints_MissionMult() * GetTryPoints_ScenarioMult());
    }

    /// <summary>
    /// Worked example: 12,000 money gives 120, two missions give 1.1 and silver gives 1.05, so
    /// 138.6. All boxes opened multiplies by 1.2 to 166.32, floored to 166. Adding 10 flat points
    /// gives 176. Multipliers of 1.0 and 1.5 then give 264. _stageData must be non-null.
    /// </summary>
    public int GetTryPoints() { // TryPointsFormula
        float part1 = GetTryPoints_LunaPart();
        float part2 = GetTryPoints_MissionMult();
        float part3 = GetTryPoints_ScenarioMult();


        float platnumBoxBonus = 1.0f;
        // The 1.2 box bonus needs at least one enabled container and every one of them opened.
        if (_totalBoxCount > 0 && _openedBoxCount >= _totalBoxCount) {
            platnumBoxBonus = 1.2f;
        }
        
        float retVal = (Mathf.FloorToInt(part1 * part2 *
            part3 * platnumBoxBonus) + _tryPointsFlat);

        return Mathf.FloorToInt(_tryPoints2ndMultiplier * _stageData.tryPointMultiplier * retVal);
    }

    /// <summary>
    /// The localisation key is "StageResultLevel" followed by the result's integer value.
    /// </summary>
    public string GetStageResultLevelLocalized() {
        return Language.Get("StageResultLevel" + (int)stageResultLevel, "InGameGUI");
    }

    /// <summary>
    /// Counts only missions that succeeded and were completed by this stage's player agent.
    /// </summary>
    public int GetMissionsSucceededCount() {
        int count = 0;
        foreach (EntityMission m in missionsDoingOrDone) {
            if (m.IsMissionSuccess() && m.GetCompletingAgent() == playerAgent) {
                count++;
            }
        }
        return count;
    }



    public void OnHunterAgentReleased(Agent hunter) {
        this._totalHuntersSpawned += 1;
        GameUI.instance.PopinHuntersReleased();
    }

    /// <summary>
    /// Hooks the spawned player to the stage cameras, places the camera group where the pre-spawn
    /// camera was (or on the player for a loaded game), enables control and runners, and removes
    /// the start cameras.
    /// </summary>
    public void OnPlayerEntitySpawned(AgentPlayer player) {
        playerAgent = player;
        playerCameraGroup = StageManager.instance.playerCameras;

        playerAgent.viewFrustumCamera = playerCameraGroup.mainCamera;

        // move the game camera over to the player to start the level, accoridng the the angle/pos of the camera when preview pre-spawn is playing
        Camera preSpawnCam = stageStartPreSpawnCamera != null ? stageStartPreSpawnCamera.GetComponentsInChildren<Camera>(true)[0] : null;
        if (preSpawnCam != null) {
            playerCameraGroup.transform.position = preSpawnCam.transform.position;
            playerCameraGroup.transform.rotation = preSpawnCam.transform.rotation;
        }

        // A loaded game moves the camera group onto the player, after the pre-spawn copy above, so
        // the position from the save wins.
        if (isLoadingFromSave) {
            playerCameraGroup.transform.position = playerAgent.transform.position;
        }

        // The type is compared exactly, so subclasses of PlayerGameCamerasOrbitCam do not get this
        // angle.
        if (preSpawnCam != null && playerCameraGroup.GetType() == typeof(PlayerGameCamerasOrbitCam)) {
            KGFOrbitCam gc = playerCameraGroup.GetComponent<KGFOrbitCam>();
            // Signed horizontal angle of the pre-spawn camera position, measured from the
            // forward axis.
            float lr = Mathf.Atan2(preSpawnCam.transform.position.x, preSpawnCam.transform.position.z) * Mathf.Rad2Deg;
            // The angle is set as target, current and start rotation so all three agree; a
            // pre-spawn camera at x = 1, z = 1 gives 45 degrees.
            gc.SetTargetRotationLeftRight(lr);
            gc.SetRotationLeftRight(lr);
            gc.SetStartRotationLeftRight(lr);
        }
        
        playerAgent.controller3rdPerson.controlEnabled = true;

        // unpause all runners
        foreach (Agent runner in Agent.GetAllAgents()) {
            if (runner.agentType == Agent.AgentType.Runner) {
                runner.on = true;
            }
        }

        if (stageStartHunterCutsceneCamera != null) {
            stageStartHunterCutsceneCamera.gameObject.SetActive(false);
        }

        if (stageStartPreSpawnCamera != null) {
            // The audio listener is switched off at once, while the object itself is destroyed
            // half a second later.
            var al = stageStartPreSpawnCamera.GetComponent<AudioListener>();
            if (al != null) {
                al.enabled = false;
            }

            Destroy(stageStartPreSpawnCamera, 0.5f);
        }
    }

    /// <summary>
    /// Returns 0 while the timer is disabled, even if it already holds elapsed time from a save.
    /// </summary>
    public float GetRunTimerElapsed() {
        if (!IsTimerActive()) {
            return 0.0f;
        }
        return _minutesToRunTimer.elapsedTime;
    }

    /// <summary>
    /// While the timer is disabled, this returns the full stage length from the stage data, so
    /// _stageData must exist.
    /// </summary>
    public float GetRunTimerRemaining() {
        if (!IsTimerActive()) {
            return _stageData.runTimeMinutes * 60;
        }
        return _minutesToRunTimer.duration - _minutesToRunTimer.elapsedTime;
    }

    public bool IsTimerActive() {
        return _minutesToRunTimer != null && _minutesToRunTimer.enabled;
    }

    public void StartRunForMoneyMainTimer() {
        _minutesToRunTimer.enabled = true;
    }

    /// <summary>
    /// Only one countdown runs at a time, and calls made while it runs are ignored. Without an
    /// override, the cutscene camera's transform is the target, which then must not be null.
    /// </summary>
    public void StartHunterCountdownAndCutscene(float secondsCountdown, bool showReleaseInterstitial, Transform camTargetOverride = null) {
        if (this.doingHunterCountdownCoroutine) {
            return;
        }
        this.doingHunterCountdownCoroutine = true;
        StartCoroutine(this.DoHunterCountdownAndCutscene(secondsCountdown, showReleaseInterstitial, (camTargetOverride == null ? this.stageStartHunterCutsceneCamera.transform : camTargetOverride)));
    }

    /// <summary>
    /// Checks every 0.1 seconds and acts only when the whole seconds remaining drop, so each second
    /// is handled at most once.
    /// </summary>
    private IEnumerator DoHunterCountdownAndCutscene(float secondsCountdown, bool showReleaseInterstitial, Transform camTarget) {
        bool shownTitle = false;

        var tmpTimer = new Timer(true);
        tmpTimer.Start(secondsCountdown);

        float plastSecondShown = 99999.0f;
        while(true) {
            // For a 15-second countdown: 15 to 12 do nothing; the first value of 11 or less shows
            // the title and nothing else. Later seconds show images with a tick for 9 to 4 and the
            // end sound for 3 and 2. At 1 the cutscene starts, and at 0 it ends.
            if (Mathf.FloorToInt(tmpTimer.duration - tmpTimer.elapsedTime) < plastSecondShown) {
                plastSecondShown = Mathf.FloorToInt(tmpTimer.duration - tmpTimer.elapsedTime);

                if (plastSecondShown >= 12) {
                    // do nothing
                }
                else if (plastSecondShown <= 11 && !shownTitle) {
                    // Set on the first value of 11 or less, even when the title itself is not
                    // shown, so that second only marks the title as done.
                    shownTitle = true;

                    if (showReleaseInterstitial && secondsCountdown > 1.0f) { // 몇 초 남지 않은 시점에는 위에 보여지는 타이틀 인식이 싫음, 화면을 가림, 거세게 등장함
                        GameUI.instance.PopinHunterReleaseCountdownTitle();
                    }
                }
                else {
                    // do nothing
                    if (plastSecondShown == 0) {
                        if (showReleaseInterstitial) {
                            GameUI.instance.PopinHuntersReleased();
                        }

                        break;
                    }
                    else if (InGameCountdownView.DisplayCountdownImage(plastSecondShown.ToString())) {
                        if (plastSecondShown >= 4) {
                            AudioManager.OneShot("CountdownTimerTick");
                        }
                        else if (plastSecondShown >= 2) {
                            AudioManager.OneShot("CountdownTimerEnd");
                        }
                        // 1초가 남았을 때 추격자가 풀리는 카메라 커스씬 보여줌.
                        // 0초가 아니라 1초일 때 커스씬이 시작되도록 하는게, 계산도 필요 없고 NavMesh도 위치가 반영돼서 편함
                        // 계산 하려 해도, 회전 문제도 있고 Runner의 이동도 있고 NavMesh도 제대로 적용되지 않아서
                        else if (plastSecondShown == 1) { // 최소 한 번 보장
                            AudioManager.OneShot("CountdownTimerEnd");

                            CutsceneController.NewCustscene<HuntersReleasedCutsceneController>().Do(camTarget);
                        }
                    }
                }
            }

            yield return new WaitForSeconds(0.1f);
        }

        // Cleared after the loop ends at 0, which allows a new countdown to start.
        doingHunterCountdownCoroutine = false;
    }
    
    /// <summary>
    /// Containers that belong neither to the box system nor to its platinum box are ignored.
    /// Opening the platinum box is counted too and shown against the member total plus one.
    /// </summary>
    public void OnPlayerOpenedBox(EntityContainer container) {
        if (platnumBoxSystem != null) {
            if (platnumBoxSystem.platnumContainer == container) {
                _openedBoxCount++;
                GameUI.instance.hudTicker.AddString(string.Format(Language.Get("Ticker_ItemBoxesCount", "InGameGUI"), _openedBoxCount, _totalBoxCount + 1), "[#ffffff]");

                platnumBoxSystem.UpdateDisplay();
            }
            else if (platnumBoxSystem.IsMemberContainer(container)) {
                _openedBoxCount++;
                GameUI.instance.hudTicker.AddString(string.Format(Language.Get("Ticker_ItemBoxesCount", "InGameGUI"), _openedBoxCount, _totalBoxCount), "[#ffffff]");
                // Reaching the member total enables the platinum container; before that, the alert
                // shows how many are opened and how many remain, for example 2 and 3 out of 5.
                if (_openedBoxCount == _totalBoxCount) {
                    if (!container.suppressPlatinumSystemInterstitial) {
                        InGameFormattedAlertView.Display("BonusBoxTitle2", new string[0], destroyTime: 6);
                    }

                    platnumBoxSystem.EnablePlatinumContainer();
                } else {
                    if (!container.suppressPlatinumSystemInterstitial) {
                        InGameFormattedAlertView.Display("BonusBoxTitle1", new string[] { _openedBoxCount.ToString(), (_totalBoxCount - _openedBoxCount).ToString() }, destroyTime: 6); // localized ID BonusBoxTitle1 5個のうちの1個を獲得しよう！ (あと○個)
                    }
                }
                platnumBoxSystem.UpdateDisplay();
            }
        }
    }

    public void OnRunnerCaptured(AgentRunner agent) {
        // Vibration is on unless the VibrateFX preference is set to something other than 1.
        if (PlayerPrefs.GetInt("VibrateFX", 1) == 1) {
            Handheld.Vibrate();
        }
        AudioManager.OneShot("Ring");

        int numKOed = 0;
        int runnersTotal = 0;
        // The ticker shows the number of runners that are not dead at this moment.
        foreach(Agent a in Agent.GetAllAgents(Agent.AgentType.Runner)) {
            if (a.IsDead) {
                numKOed++;
            }
            runnersTotal++;
        }

        GameUI.instance.hud.FlashTickerBG();
        GameUI.instance.hudTicker.AddString(string.Format(Language.Get("Ticker_RunnerCaptured", "InGameGUI"), agent.characterName, (runnersTotal-numKOed)), "[#ffffff]");
        
        // Without a cage, the captured runner is simply deactivated; with one, the cage keeps it,
        // and GetCapturedRunners can return it.
        if(stageRunnerCage == null) {
            agent.gameObject.SetActive(false);
        }
        else {
            stageRunnerCage.Add(agent);
        }
    }

    public Agent[] GetCapturedRunners() {
        if (stageRunnerCage == null) {
            return new Agent[0];
        }
        return stageRunnerCage.GetCapturedRunners().ToArray();
    }

    /// <summary>
    /// Mission clear and mission failure both autosave right after their alert.
    /// </summary>
    public void OnMissionCleared(EntityMission mission, Agent byAgent) {

        AudioManager.OneShot("MissionClear");

        GameUI.instance.StartMissionSuccessAlert(mission);
        GameUI.instance.hudTicker.AddString(Language.Get("Ticker_AutoSave", "InGameGUI"), "[#ffffff]");

        this.SaveGame();
    }

    public void OnMissionFailed(EntityMission mission, Agent byAgent) {
        AudioManager.OneShot("MissionFail");

        GameUI.instance.StartMissionFailureAlert(mission);
        GameUI.instance.hudTicker.AddString(Language.Get("Ticker_AutoSave", "InGameGUI"), "[#ffffff]");

        this.SaveGame();
    }

    /// <summary>
    /// Only missions are tracked; non-missions get an alert but no entry in missionsDoingOrDone.
    /// </summary>
    public void OnMissionStarted(EntityMission mission) {
        missionsDoingOrDone.Add(mission);

        GameUI.instance.StartNewMissionAlert(mission);
    }

    public void OnNonMissionStarted(EntityNonMission mission) {
        GameUI.instance.StartNewNonMissionAlert(mission);
    }

    public void AwardMoney(float money) {
        _moneyAwardFlat += money;
    }

    
    /// <summary>
    /// Counts every mission that has started, finished or not.
    /// </summary>
    public int GetActiveOrLastMissionNumber() {
        return missionsDoingOrDone.Count;
    }

    public EntityMission GetActiveOrLastMission() {
        if(missionsDoingOrDone.Count == 0) {
            return null;
        }
        return missionsDoingOrDone[missionsDoingOrDone.Count-1];
    }

    /// <summary>
    /// Returns the first mission in start order that is not over, or null.
    /// </summary>
    public EntityMission GetActiveMission() {
        foreach(EntityMission m in missionsDoingOrDone) {
            if(!m.IsMissionOver()) {
                return m;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts hunters that were released from a spawner and whose game object is active.
    /// </summary>
    public int GetActiveHunterCount() {
        int activeHunters = 0;
        foreach(AgentHunter a in Agent.GetAllAgents(Agent.AgentType.Hunter)) {
            if (a.wasReleasedFromSpawner && a.gameObject.GetActive()) {
                activeHunters++;
            }
        }
        return activeHunters;
    }

    /// <summary>
    /// Adds the current award of every mission whose completing agent is of player type, without
    /// checking IsMissionSuccess; GetTryPoints_LunaPart depends on this total.
    /// </summary>
    public float GetCurrentTotalMoneyReward() {
        float retVal = _moneyAwardFlat;
        foreach (EntityMission m in missionsDoingOrDone) {
            if (m.GetCompletingAgent() != null && m.GetCompletingAgent().agentType == Agent.AgentType.Player) {
                retVal += m.currentMoneyAward;
            }
        }
        return retVal;
    }

    /// <summary>
    /// Also updates the rate label, which a direct write to moneyAwardPerSecond does not do.
    /// </summary>
    public void ChangeMoneyAwardPerSecond(float newAward) {
        moneyAwardPerSecond = newAward;
        GameUI.instance.UpdateMoneyRateLabel(Mathf.RoundToInt(newAward));
    }
            
    /// <summary>
    /// Does nothing until ActivateLevel, after OnStageOverCommon, or while the current window
    /// pauses the game. Otherwise it handles the hunter warning, the arrow, random ticker entries,
    /// per-second money, whole-second alerts and the timer-end check.
    /// </summary>
    void Update() {
        if(!_stageActive) {
            return;
        }
        if (GameUI.instance.currentWindow.pauseGame) { // 정지창 리트라이 창 튜토리얼 창 등 윈도우 하나라도 뜨면 정지
            return;
        }

        if (_hunter20SecWarningTime != -1.0f && Time.time >= _hunter20SecWarningTime) {
            GameUI.instance.PopinHunter20SecToReleaseTitle();
            _hunter20SecWarningTime = -1.0f;
        }

        if(playerAgent != null) {
            if (_minutesToRunTimer.enabled) {
                // The normal arrow is always shown; the yellow arrow is shown only while mission
                // arrow time remains, and that time counts down by frame time to zero.
                if (!GameUI.instance.hud.hudTargetArrow.usingYellowArrow) {
                    GameUI.instance.hud.hudTargetArrow.enableArrow = true;
                }
                else if (_missionArrowTime > 0.0f) {
                    GameUI.instance.hud.hudTargetArrow.enableArrow = true;
                    _missionArrowTime -= Time.deltaTime;
                    if (_missionArrowTime <= 0.0f) {
                        GameUI.instance.hud.hudTargetArrow.enableArrow = false;
                        _missionArrowTime = 0.0f;
                    }
                }
                else {
                    GameUI.instance.hud.hudTargetArrow.enableArrow = false;
                }

                // Once 30 seconds have passed since the last entry, each frame has a 5% chance of
                // trying; the timestamp is refreshed only when the ticker was empty.
                if (Time.realtimeSinceStartup - _lastRandomTickerEntryTime > 30) {
                    if (UnityEngine.Random.value < 0.05f) {
                        if (!GameUI.instance.hud.hudTicker.HasActiveStrings()) {
                            var tickerString = RandomTickerItemListManager.instance.GetRandomTickerItem();
                            if (tickerString != null) {
                                GameUI.instance.hud.hudTicker.AddString(tickerString.localizedTxt, "[#ffffff]");
                            }
                            _lastRandomTickerEntryTime = Time.realtimeSinceStartup;
                        }
                    }
                }

                // One payment per frame at most, for example with 600 seconds: at 0.3 s elapsed
                // the floor is 599, so the sentinel becomes 599 and one payment is made. At 1.2 s
                // the floor is 598, so it steps to 598 and pays again. Payments stop once the
                // counter reaches 0.
                if (Mathf.FloorToInt(_minutesToRunTimer.duration - _minutesToRunTimer.elapsedTime) < lastSecondMoneyAwarded
                    && _minutesToRunTimer.elapsedTime > 0
                    && lastSecondMoneyAwarded > 0) {
                    if (lastSecondMoneyAwarded == 999999) {
                        lastSecondMoneyAwarded = Mathf.FloorToInt(_minutesToRunTimer.duration - _minutesToRunTimer.elapsedTime);
                        _moneyAwardFlat += moneyAwardPerSecond;
                    }
                    else {
                        lastSecondMoneyAwarded--;
                        _moneyAwardFlat += moneyAwardPerSecond;
                    }
                }

                // Runs once per drop in whole seconds remaining, driving the scene and time-left
                // alerts and the labels.
                if (Mathf.FloorToInt(_minutesToRunTimer.duration - _minutesToRunTimer.elapsedTime) < lastSecondShown) {
                    lastSecondShown = Mathf.FloorToInt(_minutesToRunTimer.duration - _minutesToRunTimer.elapsedTime);
                    OnTimerElapsedWholeDigit(Mathf.FloorToInt(_minutesToRunTimer.elapsedTime));
                    OnTimerRemainingWholeDigit(lastSecondShown);
                    GameUI.instance.UpdateTimerLabel(_minutesToRunTimer);
                    GameUI.instance.UpdateMoneyLabel(GetCurrentTotalMoneyReward());
                }
            }
            else {
                // While the timer is disabled, the labels are refreshed every frame instead of
                // once per second.
                GameUI.instance.UpdateTimerLabel(_minutesToRunTimer);
                GameUI.instance.UpdateMoneyLabel(GetCurrentTotalMoneyReward());
            }
        }
        else {
            GameUI.instance.UpdateTimerLabel(_minutesToRunTimer);
            // Without a player, only the flat money is shown, because mission awards are not
            // added.
            GameUI.instance.UpdateMoneyLabel(_moneyAwardFlat);
        }
        // If the OnClearByTimer event is handled, StageClearCommon is not reached, the stage stays
        // active, and this check runs again next frame.
        if(_minutesToRunTimer.percentTimeElapsed >= 1) {
            OnStageSuccessTimer();
        }
    }

    /// <summary>
    /// digit is the elapsed time in whole seconds, and sceneEndsMinElapsed lists scene boundaries
    /// in minutes. For [3, 6, 10] at 200 seconds: 200 &gt;= 180 gives scene index 1, then 200 &lt;
    /// 360 stops the loop. On a 10-minute stage, the ticker then shows scene 2 with 7 and 4
    /// minutes.
    /// </summary>
    void OnTimerElapsedWholeDigit(int digit) {
        if(_stageData == null) { // editor
            return;
        }
        
        int count = _stageData.sceneEndsMinElapsed.Length;
        

        if (count > 0) {
            int notifMin = 0;
            int lastNotifMin = 0;
            int nextNotifMin = _stageData.sceneEndsMinElapsed[0];

            for (int i = 1; i < _stageData.sceneEndsMinElapsed.Length; i++) {
                int prevNotifMin = _stageData.sceneEndsMinElapsed[i - 1];
                int nextNotifMinTmp = _stageData.sceneEndsMinElapsed[i];

                if (digit >= prevNotifMin * 60) {
                    lastNotifMin = prevNotifMin;
                    nextNotifMin = nextNotifMinTmp;
                    notifMin = i;
                }
                else {
                    break;
                }
            }


            // Indexes outside the 20 notification slots are ignored.
            if (notifMin >= this.sceneNotifications.Length || notifMin < 0) {
                return;
            }
            if (!this.sceneNotifications[notifMin]) {
                this.sceneNotifications[notifMin] = true;

                try {
                    GameUI.instance.hudTicker.AddString(string.Format(Language.Get("Ticker_SceneLengthInfo", "InGameGUI"), notifMin + 1, (int)_minutesToRun - lastNotifMin, (int)_minutesToRun - nextNotifMin), "[#ffffff]");

                    // Autosaves only after the first scene, when no mission is active and below
                    // the last slot. The saving box is shown only outside the tutorial, at normal
                    // time scale, unpaused and in the third-person camera view.
                    if (notifMin > 0 && GetActiveMission() == null && notifMin < sceneNotifications.Length - 1) {
                        this.SaveGame();
                        if (!isTutorial && Time.timeScale >= 1 && !GameUI.instance.currentWindow.pauseGame && this.playerCameraGroup.cameraController.GetGameCameraViewMode() == PlayerGameCameras.CamViewMode.followThirdPersonController) {
                            GameUI.instance.ShowAutoSavingBox();
                        }
                    }
                }
                catch { }


            }
        }
    }

    /// <summary>
    /// digit is the whole seconds remaining. The checks run from the shortest threshold up, so
    /// entering at 20 seconds shows only the 30-second alert and marks the longer ones as done. The
    /// 1, 3 and 5-minute alerts also need a stage at least that long.
    /// </summary>
    void OnTimerRemainingWholeDigit(int digit) {
        // The 10-second alert fires at 11 or less.
        if (!shown10SecRemaining && digit <= 11) {
            shown5MinRemaining = true;
            shown3MinRemaining = true;
            shown1MinRemaining = true;
            shown30SecRemaining = true;
            shown10SecRemaining = true;
            GameUI.instance.Popin10SecLeft();
        }
        if (!shown30SecRemaining && digit <= 30) {
            shown5MinRemaining = true;
            shown3MinRemaining = true;
            shown1MinRemaining = true;
            shown30SecRemaining = true;
            GameUI.instance.Popin30SecLeft();
        }
        if (!shown1MinRemaining && digit <= 60 && _minutesToRun >= 1) {
            shown5MinRemaining = true;
            shown3MinRemaining = true;
            shown1MinRemaining = true;
            GameUI.instance.Popin1MinLeft();
            GameUI.instance.hudTicker.AddString(Language.Get("Ticker_1minutesLeft", "InGameGUI"), "[#ffffff]");
        }
        if (!shown3MinRemaining && digit <= 180 && _minutesToRun >= 3) {
            shown3MinRemaining = true;
            shown5MinRemaining = true;
            GameUI.instance.Popin3MinLeft();
            GameUI.instance.hudTicker.AddString(Language.Get("Ticker_3minutesLeft", "InGameGUI"), "[#ffffff]");
        }
        if (!shown5MinRemaining && digit <= 300 && _minutesToRun >= 5) {
            shown5MinRemaining = true;
            GameUI.instance.Popin5MinLeft();
            GameUI.instance.hudTicker.AddString(Language.Get("Ticker_5minutesLeft", "InGameGUI"), "[#ffffff]");
        }


        // Seconds 9 to 1 show a countdown image with a tick; 60 to 10 play a different sound; 0
        // and anything above 60 play nothing here.
        if (digit <= 9 && digit >= 1) {
            InGameCountdownView.DisplayCountdownImage(digit.ToString());
            if (digit >= 1) {
                AudioManager.OneShot("CountdownTimerTick");
            }
        }
        else if (digit <= 60 && digit >= 10) {
            AudioManager.OneShot("Countdown60to10");
        }
    }

    /// <summary>
    /// Every hunter is reset and delayed before the game-over panel opens.
    /// </summary>
    public void OnPlayerCaptured() {
        MusicManager.OneShot("Failure", false);
        foreach (AgentHunter eachHunter in Agent.GetAllAgents(Agent.AgentType.Hunter)) {
            eachHunter.ResetBehavior();
            eachHunter.SetBehaviorDelay(6000);
        }
        GameUI.instance.ShowGameOverPanel();
    }

    /// <summary>
    /// Shared ending for every stage outcome: it charges the pending cost, ends the in-game
    /// inventory, counts the play, turns off the joystick and navigation, and stops Update by
    /// clearing _stageActive.
    /// </summary>
    void OnStageOverCommon() {
        ApplyLunaTerraUsedDuringStage();

        PlayerData.instance.equipment.UnmakeIngameInventory(this);
        PlayerData.instance.IncStagePlayedCounter(1);
        GameUI.instance.joystick.controlIsEnabled = false;

        foreach (Agent runner in Agent.GetAllAgents()) {
            if (runner.navAgent != null) {
                runner.navAgent.enabled = false;
            }
        }

        _stageActive = false;
    }

    /// <summary>
    /// Static, so it can run without a stage. It disables every agent, nav agent and entity and
    /// resets timeScale to 1 before loading MyPage, so nothing keeps running or stays paused during
    /// the load.
    /// </summary>
    public static void LoadMyPageSafely() {
        foreach (Agent a in Agent.GetAllAgents()) {
            if (a.navAgent != null) {
                a.navAgent.enabled = false;
            }
            a.enabled = false;
        }
        foreach (Entity e in Entity.GetAllEntities()) {
            e.enabled = false;
        }
        UnityEngine.Time.timeScale = 1.0f;
        PlayerData.instance.equipment.ExitIngame();
        MusicManager.Loop("Menu", false, 0.2f);
        LevelLoader.LoadLevel("MyPage");
    }

    /// <summary>
    /// Deletes the save before the common ending, so a retired stage cannot be resumed.
    /// </summary>
    public void OnStageRetire() {
        DeleteSaveGame();
        OnStageOverCommon();

        GoogleAnalytics.ReportStageResigned(this._stageData.unityLevelName, this._stageData.stageObjectName, Mathf.RoundToInt(_minutesToRunTimer.elapsedTime));

        EntityEventListener.DistributeEvent(RFMNotifications.OnGameOverQuit);


        LoadMyPageSafely();
    }

    /// <summary>
    /// Overwrites the result level with challengeclear or bronze and clears without the timer, so
    /// the timer-only counters in StageClearCommon are skipped.
    /// </summary>
    public void OnStageSuccessGiveUpBox(bool showAnimationsAndClearWindow = true) {
        if (_stageData.IsChallengeStage()) {
            stageResultLevel = StageResultLevel.challengeclear;
        }
        else {
            stageResultLevel = StageResultLevel.bronze;
        }
        if (PlayerData.instance.doneTutorial) {
            PlayerData.instance.IncGiveupBoxUsedCounter(1);
        }
        StageClearCommon(false, showAnimationsAndClearWindow);
    }

    public void OnStageSuccessByPelletChallenge() {
        OnStageSuccessTimer();
    }

    void OnStageFailedByTimer() {
        DeleteSaveGame();
        OnStageOverCommon();

        PlayerData.instance.SetEscapeHunterCounter(_totalHuntersSpawned);


        AchieveStageClearConsecutively.Instance.ResetCounter();

        MusicManager.OneShot("Failure", false);


        // make sure a nice death animation plays!

        if (playerAgent.hidingPlace != null) {
            playerAgent.hidingPlace.EjectHidingAgentImmediately();
        }

        playerAgent.FacePlayerCameras();
        if (instance.playerCameraGroup != null) {
            instance.playerCameraGroup.ZoomTo(0.0f, 0.33f, new Vector3(0f, 0.0f, 0f), 2f, 2f, false);
        }
        if (playerAgent.deathClip != null) {
            StartCoroutine(gameObject.GetComponent<Animation>().PlayRT(playerAgent.deathClip.name, false, () => {
                instance.playerCameraGroup.ZoomDefault(1f, 0.33f, false);
            }));
        }
        else {
            Debug.LogWarning("Death clip property not set on player agent script");
            instance.playerCameraGroup.ZoomDefault(3f, 0.33f);
        }

        GameUI.instance.ShowGameOverNoContinuePanel();
    }

    /// <summary>
    /// A handled OnClearByTimer event stops the clear.
    /// </summary>
    void OnStageSuccessTimer() {
        if (EntityEventListener.DistributeEvent(RFMNotifications.OnClearByTimer)) {
            return;
        }
        StageClearCommon(true);
    }

    /// <summary>
    /// Clears by timer without sending OnClearByTimer.
    /// </summary>
    public void OnStageSuccessTimerManually() {
        StageClearCommon(true);
    }

    /// <summary>
    /// Ends the stage as a clear: it deletes the save, runs the common ending, grants first-clear
    /// awards and acquired items, and sends results and counters to PlayerData. It then optionally
    /// plays the clear music, the camera zoom and the animations.
    /// </summary>
    private void StageClearCommon(bool clearedByTimer, bool showAnimationsAndClearWindow = true) {
        DeleteSaveGame();
        OnStageOverCommon();

        bool firstClear = !PlayerData.instance.HasPlayerClearedStage(_stageData);
        // awardOnFirstClear is a comma-separated list of item keys; firstClear stays true only if
        // at least one key exists in the database and no exception occurs.
        if (firstClear && !string.IsNullOrEmpty(_stageData.awardOnFirstClear)) {
            try {
                bool givenItem = false;
                var awardItemKeyArray = _stageData.awardOnFirstClear.Split(',');
                foreach (var itemIKey in awardItemKeyArray) {
                    var awardItem = ItemDatabase.Instance.GetItem(itemIKey);
                    if (awardItem != null) {
                        givenItem = true;
                        PlayerData.instance.GrantPresentBox(awardItem, "ChallengeFirstClearPresent");
                    }
                }
                if (!givenItem) {
                    firstClear = false;
                }
            }
            catch {
                firstClear = false;
            }
        }
        else {
            firstClear = false;
        }

        if (clearedByTimer) {            
            GoogleAnalytics.ReportStageClearedTimer(this._stageData.unityLevelName, this._stageData.stageObjectName);
        }
        else {
            GoogleAnalytics.ReportStageClearedSurrender(this._stageData.unityLevelName, this._stageData.stageObjectName, Mathf.RoundToInt(_minutesToRunTimer.elapsedTime));
        }

        // Unless notBringItem is set, acquired items are granted; casino-coin keys are turned into
        // a coin count instead of an item.
        if (!notBringItem)
            foreach (EntityAcquirableObject eachItem in playerAcquiredObjects) {
                if (eachItem.iKey.Length > 0) {
                    if (ShopDataManager.isCasinoCoin(eachItem.iKey)) {
                        int c = ShopDataManager.GetItemCountFromIkey(eachItem.iKey, "casinocoin_");
                        PlayerData.instance.IncreaseCoin(c);
                    }
                    else {
                        PlayerData.instance.GrantItem(eachItem.iKey);
                    }
                }
            }

        int missionsSucceededCount = GetMissionsSucceededCount();

        // Challenge stages always record challengeclear; any other stage left at the default
        // result level is recorded as bronze.
        if (_stageData.IsChallengeStage()) {
            stageResultLevel = StageResultLevel.challengeclear;
        }
        else if (stageResultLevel == default(StageResultLevel)) {
            stageResultLevel = StageResultLevel.bronze;
        }

        // Delaying the save makes the PlayerData updates below go out in the single
        // SavePlayerDataToPlayerPrefs call at the end.
        PlayerData.instance.delayPlayerPrefsSave = true;
        PlayerData.instance.OnPlayerClearedStage(instance.GetStageData(), this._openedBoxCount, this._totalBoxCount, Mathf.FloorToInt(GetCurrentTotalMoneyReward()), GetTryPoints(), stageResultLevel, _minutesToRunTimer.percentTimeElapsed);
        PlayerData.instance.IncreaseLunaFromStage(Mathf.FloorToInt(GetCurrentTotalMoneyReward()), GetStageData());
        PlayerData.instance.IncreaseTrypoints(GetTryPoints());
        PlayerData.instance.IncMissionCompleteCounter(missionsSucceededCount); // 20단위 미션 클리어 업적이라 미션 숫자 자체를 카운팅 할 필요없다고 한다
        
        // huntersescaped
        if (clearedByTimer) {
            // Only a timer clear extends the consecutive-clear streak and the hunter count; any
            // other clear resets the streak.
            AchieveStageClearConsecutively.Instance.IncreaseCounter(1);
            PlayerData.instance.IncClearStageNoGiveUpCounter(1);
            PlayerData.instance.SetEscapeHunterCounter(_totalHuntersSpawned);
        }
        else {
            AchieveStageClearConsecutively.Instance.ResetCounter();
        }
        if (!didPlayerUseItem) {
            PlayerData.instance.IncClearStageNoItemCounter(1);
        }

        if (!didPlayerSprint && clearedByTimer) {
            PlayerData.instance.IncClearStageNoDashCounter(1);
        }

        if (!didPlayerHide && clearedByTimer) {
            PlayerData.instance.IncClearStageNoHidingCounter(1);
        }

        if (stageResultLevel == StageResultLevel.platnium) {
            PlayerData.instance.IncPlatinumResultCounter(1);
        }

        PlayerData.instance.delayPlayerPrefsSave = false;
        PlayerData.instance.SavePlayerDataToPlayerPrefs();

        if (showAnimationsAndClearWindow) {
            if (clearedByTimer) {
                MusicManager.Loop("StageClear", false, 0.5f);
            }
            else {
                MusicManager.Loop("Menu", false, 0f);
            }

            // onStageSuccess must be non-null when the animations are shown.
            foreach (Action a in onStageSuccess) {
                a.Act();
            }

            playerAgent.FacePlayerCameras();

            // zoom in on player
            instance.playerCameraGroup.ZoomTo(0.0f, 0.33f, new Vector3(0f, 0.77f, 0f), 2f, 2f, false);

            GameUI.instance.ShowGameOverStageSuccessPanel(clearedByTimer, firstClear);

            // player victory animation
            if (playerAgent.victoryClip != null) {
                StartCoroutine(playerAgent.gameObject.GetComponent<Animation>().PlayRT(playerAgent.victoryClip.name, false));
            }
            else {

            }
        }
    }



    /// <summary>
    /// Uses the stage's own map images when set, otherwise loads from Resources. For the big map it
    /// returns the first list entry whose name ends in _Big_EN or, when Japanese is active, in
    /// _Big_JA, so list order decides. It returns null when nothing matches.
    /// </summary>
    public Texture GetMapTexture(bool getBigMapResource = false) {
        Texture mapTexture = null;
        if (stageMapImage != null) {
            // get texture from local resrouce
            if (getBigMapResource) {
                foreach (var t in stageMapImage.bigMapList) {
                    if (Language.CurrentLanguage() == LanguageCode.JA && t.name.EndsWith("_Big_JA")) {
                        mapTexture = t;
                        break;
                    }
                    else if (t.name.EndsWith("_Big_EN")) {
                        mapTexture = t;
                        break;
                    }
                }
            }
            else {
                mapTexture = stageMapImage.miniMap;
            }
        }
        else {
            // Resources.Load returns null when no texture exists at the path built by
            // GetMapResourcePath.
            mapTexture = (Resources.Load(Stage.instance.GetMapResourcePath(getBigMapResource), typeof(Texture))) as Texture;
        }

        return mapTexture;
    }
}
