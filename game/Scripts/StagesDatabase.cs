/*
 * Provides a single stage database, loaded from the Resources prefab DB/StagesDatabase and kept
 * across scene loads. Initialize builds lookup tables of stages by id and of levels by name. It
 * also sets up download tracking for levels that need it and deletes cached bundle files in the
 * persistent data folder that no level refers to. UnityLevelData holds one level's bundle
 * reference, remote path and cache paths, and shares a loaded bundle among all levels with the
 * same bundle name. StageData describes one stage's costs, requirements, save key and text keys.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class StagesDatabase : MonoBehaviour {
    
    public StageData[] Stages;
    public UnityLevelData[] LevelData;
    
    private static StagesDatabase _instance = null;
    
    /// <summary>
    /// Not serialized, so the dictionaries start empty on every instance and are filled only by
    /// BuildDictionary.
    /// </summary>
    [NonSerialized]
    Dictionary<string, StageData> idDict = new Dictionary<string, StageData>();
    [NonSerialized]
    Dictionary<string, UnityLevelData> ulDict = new Dictionary<string, UnityLevelData>();

    /// <summary>
    /// Every access goes through Initialize, so the first read loads the database and builds its
    /// tables.
    /// </summary>
    public static StagesDatabase Instance {
        get {
            Initialize();
            return _instance;
        }
    }
    
    public static void Initialize() {
        if (_instance == null) {
            // The prefab must exist under Resources with a StagesDatabase component;
            // DontDestroyOnLoad keeps it, and its lookup tables, alive across scene changes.
            GameObject entitiesGo = (GameObject)Instantiate(Resources.Load("DB/StagesDatabase") as GameObject);
            DontDestroyOnLoad(entitiesGo);
            _instance = entitiesGo.GetComponent<StagesDatabase>();
            _instance.BuildDictionary();
        }
    }
    
    /// <summary>
    /// Deletes every file directly in the persistent data folder, but not in subfolders; a file
    /// that cannot be deleted is skipped silently.
    /// </summary>
    public static void DeleteAllCache()
    {
        // first emunmeate all files to be deleted
        string[] cachedFiles = Directory.GetFiles(Application.persistentDataPath);
        foreach (string f in cachedFiles)
        {
            string extension = null;
            if (f.EndsWith(".unity3d.zip"))
                extension = ".unity3d.zip";
            else if (f.EndsWith(".unity3d"))
                extension = ".unity3d";
            else if (f.EndsWith(".unity3dDownloadHistory"))
                extension = ".unity3dDownloadHistory";
            
            try
            {
                File.Delete(f);
            }
            catch
            {}
        }
    }
    
    public void BuildDictionary() 
    {    
        // Clearing first lets the tables be rebuilt; a duplicate id throws and stops the build,
        // leaving the tables only partly filled.
        idDict.Clear();
        foreach(StageData entity in Stages) {
            // The id is unityLevelName followed by stageObjectName, so two stages with the same
            // pair collide.
            if (idDict.ContainsKey(entity.id)) {
                throw new Exception(string.Format("The Id '{0}' already exists.", entity.id));
            }
            idDict[entity.id] = entity;
        }
        
        ulDict.Clear();
        foreach(UnityLevelData levelData in LevelData) {
            if (ulDict.ContainsKey(levelData.levelName)) {
                throw new Exception(string.Format("The Id '{0}' already exists.", levelData.levelName));
            }
            ulDict[levelData.levelName] = levelData;
            
            // This runs for each level here, so GetRemoteFileManager and LevelCacheIsAvailable
            // depend on BuildDictionary having run first.
            levelData.InitializeRemoteFileManagement();
        }
        
        // clear caches of unreferenced levels.. first emunmeate all files to be deleted
        string[] cachedFiles = Directory.GetFiles(Application.persistentDataPath);
        foreach (string f in cachedFiles)
        {
            string extension = null;
            if (f.EndsWith(".unity3d.zip"))
                extension = ".unity3d.zip";
            else if (f.EndsWith(".unity3d"))
                extension = ".unity3d";
            else if (f.EndsWith(".unity3dDownloadHistory"))
                extension = ".unity3dDownloadHistory";
            
            // Only files with one of the three bundle-cache extensions are considered; all other
            // files stay.
            if (!string.IsNullOrEmpty(extension))
            {
                // 11 is the length of "/UnityLevel" and of "\UnityLevel", so the name starts just
                // after that prefix. Example: ".../UnityLevelcity.unity3d.zip" gives "city", the
                // same form GetCachePath writes.
                int nameStart = Math.Max(f.LastIndexOf("/UnityLevel"), f.LastIndexOf("\\UnityLevel")) + 11;
                string assetBundleName = f.Substring(nameStart, f.Length - extension.Length - nameStart);

                // A file is kept if any level uses its bundle name; the zip, bare bundle and
                // download-history files for one name are judged the same way.
                bool ok = false;
                foreach (UnityLevelData levelData in LevelData)
                {
                    if (levelData.assetBundleName == assetBundleName)
                    {
                        ok = true;
                        break;
                    }
                }
                // Files for bundles no longer listed in LevelData are removed, and delete errors
                // are ignored.
                if (!ok)
                {
                    try
                    {
                        File.Delete(f);
                    }
                    catch
                    {}
                }
            }
        }
        
    }
    
    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public StageData GetEntity(string id) {
        if (idDict.ContainsKey(id)) {
            return idDict[id];
        }
        return null;
    }
    
    /// <summary>
    /// Calls UnloadAssetbundle on every level; the first level clears all levels that share its
    /// bundle, so the later ones find nothing loaded.
    /// </summary>
    public void UnloadAllAssetBundles()
    {
        foreach (UnityLevelData levelData in LevelData){
            levelData.UnloadAssetbundle();
        }
    }
    
    /// <summary>
    /// Looks up the level by the stage's unityLevelName and returns null when no level has that
    /// name.
    /// </summary>
    public UnityLevelData GetLevelData(StageData stageData)
    {
        if (ulDict.ContainsKey(stageData.unityLevelName))
        {
            return ulDict[stageData.unityLevelName];
        }
        
        return null;
    }
}

/// <summary>
/// Download and cache settings for one level; the runtime fields are not serialized, so they start
/// unset after loading.
/// </summary>
[Serializable]
public class UnityLevelData
{
    public string levelName;
    public string assetBundleName;
    public int levelVersion;
    public bool levelRequiresDownload;
    
    /// <summary>
    /// Created only for levels that need a download, and null otherwise.
    /// </summary>
    [NonSerialized]
    private RemoteFile remoteFile;
    
    [NonSerialized]
    private AssetBundle _assetBundle;
    public AssetBundle assetBundle
    { 
        get { return _assetBundle; }
    }
    /// <summary>
    /// Stores the bundle on this level and, when setOthers is true, on every other level with the
    /// same assetBundleName; those calls pass false, so the change spreads one step and does not
    /// recurse.
    /// </summary>
    public void SetAssetBundleRef(AssetBundle bundle, bool setOthers = true)
    {
        _assetBundle = bundle;
        
        if (!setOthers) return;
        
        // set reference to other stages using the same bundle
        foreach (UnityLevelData levelData in StagesDatabase.Instance.LevelData)
        {
            if (ReferenceEquals(levelData,this)) continue;
            
            if (levelData.assetBundleName == this.assetBundleName)
            {
                levelData.SetAssetBundleRef(bundle, false);
            }
        }
    }
    
    public void InitializeRemoteFileManagement()
    {
        if (!levelRequiresDownload) return;
        remoteFile = new RemoteFile(GetRemotePath(), GetCachePath(), GetCacheHistoryPath(), true);    
    }
    
    public RemoteFile GetRemoteFileManager()
    {
        return remoteFile;
    }
    
    public void UnloadAssetbundle()
    {
        if (_assetBundle != null)
        {
            // Unload(false) frees the bundle but keeps objects already loaded from it.
            _assetBundle.Unload(false);
            
            // Clears the reference on this level and on every level sharing the bundle, so none
            // still points at the unloaded bundle.
            SetAssetBundleRef(null,true);
        }
    }
    
    public string GetCacheHistoryPath()
    {
        // Returns a bare file name with no folder; for example, bundle "city" gives
        // "UnityLevelcity.unity3dDownloadHistory", which the cache clean-up matches by its
        // extension.
        return Path.GetFileNameWithoutExtension(GetCachePath()) + "DownloadHistory";
    }
    
    /// <summary>
    /// The file name is the bundle name, an underscore and levelVersion; for example, "city" at
    /// version 3 gives city_3.unity3d.zip, so raising levelVersion points to a new file.
    /// </summary>
    public string GetRemotePath()
    {
        // url rules for http 

        // for windows/android
        return "https://levels.example/levels_Android/" + assetBundleName + "_" + levelVersion.ToString() + ".unity3d.zip";
    }
    
    public string GetCachePath()
    {
        // BuildDictionary strips this "/UnityLevel" prefix when it reads bundle names back from
        // cached files.
        return Application.persistentDataPath + "/UnityLevel" + this.assetBundleName + ".unity3d.zip";
    }
    
    /// <summary>
    /// Levels that need no download always count as available; other levels need the cached zip
    /// present and the RemoteFile not reporting it outdated.
    /// </summary>
    public bool LevelCacheIsAvailable()
    {
        if (!levelRequiresDownload) return true;
        
        bool levelCached = File.Exists(this.GetCachePath());

        return (levelCached && !remoteFile.IsOutdated);
    }
}

/// <summary>
/// Describes one stage; its id, save key and text keys are all built from unityLevelName and
/// stageObjectName.
/// </summary>
[Serializable]
public class StageData {
    
  public World world;
  public string unityLevelName;
  public string stageObjectName;
  public bool freeToContinue;
  public bool hideIfLocked;
  public bool showInStageSelect = true;
  
  public int lunaCost;
  public int lifeCost;
  public bool needWorldUnlockTicket;
  public int terraCost;
  
  public PlayerClass classRequirement;

  public string awardOnFirstClear = string.Empty;
  
  public int difficulty = 1;

  public int[] sceneEndsMinElapsed;
  
  public int missionsCount = 1;
  
  public string[] requiredStages;
  
  public float runTimeMinutes = 10f;
  
  public float tryPointMultiplier = 1f;
  public float moneyAwardPerSecondMultiplier = 1f;
  
  /// <summary>
  /// Used as the dictionary key in StagesDatabase, so it must be unique across all stages.
  /// </summary>
  public string id {
    get {
        return this.unityLevelName + this.stageObjectName;
    }
  }
  
  /// <summary>
  /// The listed worlds are regular worlds; every other World value counts as a challenge stage.
  /// </summary>
  public bool IsChallengeStage ()
  {
     switch( world )
     {
        case World.Shibuya:
        case World.AmusementPark:
        case World.ArabianVillage:
        case World.Ikebukuro:
        case World.TBD:
        case World.EdoVillage:
            return false;
     }
    
    return true;
  }
  
  /// <summary>
  /// Checks the same PlayerPrefs-backed ES2 key that StageManager restores from when a stage loads.
  /// </summary>
  public bool DoesSaveFileExist()
  {
      ES2Settings settings = new ES2Settings();
      settings.saveLocation = ES2Settings.SaveLocation.PlayerPrefs;
      
      if (ES2.Exists (unityLevelName + stageObjectName, settings)) 
      {
          return true;
      }
      return false;
  }
  
  public void DeleteSaveFile()
  {
      ES2Settings settings = new ES2Settings();
      settings.saveLocation = ES2Settings.SaveLocation.PlayerPrefs;
      
      if (ES2.Exists (unityLevelName + stageObjectName, settings)) 
      {
          ES2.Delete (unityLevelName + stageObjectName, settings);
      }
    }
    
    /// <summary>
    /// Text keys add "Name" or "Description" to the stage id and are looked up with the
    /// "StageNames" argument.
    /// </summary>
    public string GetLocalizedStageName()
    {
        string key = unityLevelName + stageObjectName + "Name";
        return Language.Get(key, "StageNames");
    }
    
    public string GetLocalizedStageDescription()
    {
        string key = unityLevelName + stageObjectName + "Description";
        return Language.Get(key, "StageNames");
    }
    
    public string GetLocalizedWorldName()
    {
        // Example: World.Shibuya gives the key "WorldShibuyaName".
        string key = "World" + world.ToString() + "Name";
        return Language.Get(key, "SelectStageUI");
    }    
}
