/*
 * Keeps the catalogue of player-part items and hands out part prefabs to callers asynchronously.
 * Instance creates one persistent object on first use, loads the item list from a file save and
 * from a bundled Resources copy, indexes it by key and by mesh name without saving, and loads the
 * seven base figure prefabs from Resources. Load starts a coroutine that finds a prefab in one of
 * several places: Resources, an already loaded asset bundle, the on-disk bundle cache, or a
 * download into that cache. Concurrent requests for the same mesh share one load through
 * loadRequests and are answered together. The query methods read only idDict.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SystemObject = System.Object;

//
// A singleton MonoBehaviour that retreives, persists the test actor item database.
//
public class ItemDatabase : MonoBehaviour
{
    //
    // Data exposed in the inspector
    //
    public ItemData[] items;    // An array of items in the test db
    /// <summary>
    /// Saved together with the items. When loading, a stored list is accepted only if
    /// SyncManager.IsANewerThanB(stored version, this value) returns true.
    /// </summary>
    public string dbVersion;

    //
    // Internal data structures to provide quick access to the data
    //
    [NonSerialized]
    Dictionary<string, ItemData> idDict = new Dictionary<string, ItemData>();  // Access to items by id
    /// <summary>
    /// BuildDictionary fills this with each item whose meshName is non-empty. DoLoad and
    /// DownloadRequired treat a name found here as a database item, and any other name as a base
    /// part or a plain Resources prefab.
    /// </summary>
    [NonSerialized]
    Dictionary<string, ItemData> meshDict = new Dictionary<string, ItemData>(); // Access to equipable items by meshName (or "sub-id")

    //
    // Data structure responsible for hanging on to the locally cached asset bundle
    //
    [NonSerialized]
    public Dictionary<string, AssetBundle> loadedAssetBundles = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Callbacks waiting on each mesh name. A key being present means a load for that mesh is in
    /// progress. RespondToRequesters calls every callback for the key and then removes it.
    /// </summary>
    [NonSerialized]
    Dictionary<string, List<Action<GameObject, bool>>> loadRequests = new Dictionary<string, List<Action<GameObject, bool>>>();

    //
    // Prefab loading logic
    //
    public GameObject figureHead;
    /// <summary>
    /// Assigned by Initialize from Resources. DoLoad returns these directly for their matching
    /// names, and figureHead's Animation is the clip source for RestoreAnimationComponent.
    /// </summary>
    public GameObject figureLegs;
    public GameObject figureTorso;
    public GameObject figureLeftFoot;
    public GameObject figureRightFoot;
    public GameObject figureLeftHand;
    public GameObject figureRightHand;



    /// <summary>
    /// Shared by SerializeItem and DeserializeItem. Its Binder decides which types a stored stream
    /// resolves to when it is read back.
    /// </summary>
    static BinaryFormatter bf = new BinaryFormatter { Binder = new PlayerPrefsExtend.SaveDataBinder() };

    //Timeout is in seconds
    public void Load(float timeout, string meshName, Action<GameObject, bool> onLoadComplete) {
        // DoLoad runs synchronously up to its first yield. So for base parts, Resources hits,
        // empty names and queued requests, onLoadComplete has already run, or been queued, before
        // Load returns. The timeout only limits the metadata and download phases.
        StartCoroutine( DoLoad(timeout, meshName, onLoadComplete));
    }

    /// <summary>
    /// Static, and it only touches the disk. Bundles already held in loadedAssetBundles stay
    /// loaded.
    /// </summary>
    public static void DeleteAllCache() {

        if ( Directory.Exists( Application.persistentDataPath + "/PlayerParts" ) ) {
            ExtensionMethods.DeleteDirectory( Application.persistentDataPath + "/PlayerParts" );
        }

    }

    /// <summary>
    /// Returns true only for a database item with a non-empty assetLocation and no cached bundle.
    /// It returns false for the seven base part names, and true for any other unknown name. It does
    /// not check Resources the way DoLoad does.
    /// </summary>
    public bool DownloadRequired( string meshName ) {
        if (meshDict.ContainsKey( meshName )) {
            ItemData itemData = meshDict[meshName];

            if (string.IsNullOrEmpty( itemData.assetLocation ))
                return false;

            if (itemData.HaveCachedAssetBundle())
                return false;

            return true;
        }
        else if (meshName.Equals( "figureHead" )) {
            return false;
        }
        else if (meshName.Equals( "figureLegs" )) {
            return false;
        }
        else if (meshName.Equals( "figureTorso" )) {
            return false;
        }
        else if (meshName.Equals( "figureLeftFoot" )) {
            return false;
        }
        else if (meshName.Equals( "figureRightFoot" )) {
            return false;
        }
        else if (meshName.Equals( "figureLeftHand" )) {
            return false;
        }
        else if (meshName.Equals( "figureRightHand" )) {
            return false;
        }
        else
        {
            // The mesh is neither a database item nor a base part, so a database-only sync is
            // requested (with a null argument) and the mesh is reported as needing a download.
            SyncManager.instance.SyncDatabasesOnly( null );
            return true;
        }
        
    }

    //If this crashes in AssetBundle.Load, it probably means that the bundle was not built on the right platform
    //(e.g. built for IOS, but trying to load for Android)
    void RespondToRequesters(string meshName, AssetBundle bundle, bool timeoutOrError) {

        // Precondition: loadRequests must contain meshName, or the indexer below throws
        // KeyNotFoundException. A null bundle gives every waiting caller a null prefab.
        GameObject prefabInBundle = null;

        if (bundle != null) {
            prefabInBundle = bundle.Load( meshName, typeof( GameObject ) ) as GameObject;
        }

        List<Action<GameObject, bool>> actions = loadRequests[meshName];
        foreach( Action<GameObject, bool> a in actions ) {
            a.Invoke( prefabInBundle, timeoutOrError );
        }
     
        // Removing the key means the next Load for this mesh starts a new load instead of queueing
        // on a finished one.
        loadRequests.Remove( meshName );
    }

    /// <summary>
    /// Tries each source in order and always answers through onLoadComplete(prefab,
    /// timeoutOrError). Failures pass a null prefab with the flag set to true.
    /// </summary>
    IEnumerator DoLoad(float timeout, string meshName, Action<GameObject, bool> onLoadComplete) {

        // With no callback there is nobody to answer, and no request is registered.
        if ( onLoadComplete == null )
            yield break;

        // An empty name is reported straight away as an error.
        if (string.IsNullOrEmpty( meshName )) {
            onLoadComplete.Invoke( null, true );
            yield break;
        }


        if (meshDict.ContainsKey( meshName )) {

            ItemData itemData = meshDict[meshName];

            if ( string.IsNullOrEmpty(  itemData.assetLocation) ) {
                // Items without an assetLocation are looked up in Resources first. If the prefab
                // is missing there, assetLocation is set to meshName on the shared ItemData. From
                // then on this item goes through the bundle path, and DownloadRequired reports it
                // as downloadable.
                GameObject prefabInResources = Resources.Load( "PlayerPartsPrefabs/" + meshName, typeof( GameObject ) ) as GameObject;
                if ( prefabInResources != null ) {
                    onLoadComplete.Invoke( prefabInResources, false );
                    yield break;
                }
                else {
                    //Now that we have a missing local asset -- give it an assetLocation so we can download it from roar
                    itemData.assetLocation = itemData.meshName;
                }
            }

            // Another coroutine is already loading this mesh, so the callback is queued and that
            // coroutine will answer it.
            if (loadRequests.ContainsKey( meshName )) {
                List<Action<GameObject, bool>> list = loadRequests[meshName];
                list.Add( onLoadComplete );
                yield break;
            }

            //See if the requested bundle is in the middle of being loaded
            List<Action<GameObject, bool>> newActionList = new List<Action<GameObject, bool>>();
            newActionList.Add( onLoadComplete );
            // Registering before the first yield makes any later DoLoad for the same mesh queue
            // rather than start a second download. For example, two parts asking for the same hat
            // in one frame get one download and two callbacks.
            loadRequests.Add( meshName, newActionList );

            //Ok, the requested bundle isn't in the middle of being loaded, so lets try and load it

            //See if the asset bundle is unloaded but still cached
            //If so, load it from the cache
            if (!loadedAssetBundles.ContainsKey( itemData.assetLocation )) {

                // loadedAssetBundles is keyed by assetLocation, not meshName, so items sharing a
                // location share one loaded bundle. When the bundle is neither loaded nor cached,
                // its metadata is fetched first and then the file.
                if (!itemData.HaveCachedAssetBundle())
                {
                    bool dataDownloaded = false;
         
                    // One deadline covers both phases. For example, timeout 10 at realtime 100
                    // means both must finish by 110. realtimeSinceStartup is not affected by
                    // Time.timeScale.
                    float timeoutTime = Time.realtimeSinceStartup + timeout;
                    // The callback only raises a flag, and the loop below polls it once per frame.
                    itemData.remoteFile.DownloadMetaData( (a) => { dataDownloaded = true; } );
                    while (!dataDownloaded) {
                        if (Time.realtimeSinceStartup > timeoutTime) {
                            // On timeout the transfer is stopped and every queued caller, not just
                            // this one, receives (null, true).
                            itemData.remoteFile.StopDownload();
                            RespondToRequesters( meshName, null, true );
                            yield break;
                        }
                        yield return null;
                    }

                    // The flag is reused for the file download phase.
                    dataDownloaded = false;

                    // The yield waits for the Download coroutine to end. The flag is set only once
                    // reported progress reaches 1, so if Download ends short of that, the loop
                    // below waits until the deadline.
                    yield return StartCoroutine( itemData.remoteFile.Download( (obj) => {
                        if (obj >= 1f)
                            dataDownloaded = true;
                    } ) );

                    while (!dataDownloaded) {
                        if (Time.realtimeSinceStartup > timeoutTime) {
                            itemData.remoteFile.StopDownload();
                            RespondToRequesters( meshName, null, true );
                            yield break;
                        }
                        yield return null;
                    }

                }

                //There are several potential sources of failures beyond timeout 
                //
                //(1) The file in the cache but doesn't have any data in it (possible if process exited during a write)
                //(2) The file in the cache has some data, but it is invalid.  (often happens with AssetBundle.LoadFromCache())
                //
                //We can't catch (2) with a condition, and calling AseetBundle.LoadFromCache() twice leads to an error, so
                //we directly create a WWW object to retreive the error.
                //
                using (WWW www = new WWW( "file://" + itemData.GetAssetBundleCachePath() )) {


                    yield return www;

                    // Null when the cached file is empty or its contents are not a valid bundle.
                    AssetBundle wwwbundle = www.assetBundle;

                    if (wwwbundle == null) {

                        // Both the cached bundle and its download history file are removed, so a
                        // later request does not find them on disk. Failures to delete are
                        // ignored.
                        try { File.Delete( itemData.GetAssetBundleCachePath() ); }
                        catch { }

                        try { File.Delete( itemData.GetAssetBundleDownloadHistoryFileName() ); }
                        catch { }

                        RespondToRequesters( meshName, null, true );
                        yield break;
                    }

                    // Stored under assetLocation so later requests for any item with this location
                    // skip the disk read.
                    loadedAssetBundles[itemData.assetLocation] = wwwbundle;
                }
            }

            // Reached when the bundle was already loaded or has just been stored. A null entry is
            // passed on with the error flag set.
            AssetBundle bundle = loadedAssetBundles[itemData.assetLocation];
            RespondToRequesters( meshName, bundle, bundle == null );
            
        }
        else {

            //Free base parts are a special case, they are not part of the item database

            if (meshName.Equals( "figureHead" )) {
                // Base parts live outside the item database. A field left null because Resources
                // lacked the prefab is still reported as not an error.
                onLoadComplete.Invoke( figureHead, false );
                yield break;
            }

            if (meshName.Equals( "figureLegs" )) {
                onLoadComplete.Invoke( figureLegs, false );
                yield break;
            }

            if (meshName.Equals( "figureTorso" )) {
                onLoadComplete.Invoke( figureTorso, false );
                yield break;
            }

            if (meshName.Equals( "figureLeftFoot" )) {
                onLoadComplete.Invoke( figureLeftFoot, false );
                yield break;
            }

            if (meshName.Equals( "figureRightFoot" )) {
                onLoadComplete.Invoke( figureRightFoot, false );
                yield break;
            }

            if (meshName.Equals( "figureLeftHand" )) {
                onLoadComplete.Invoke( figureLeftHand, false );
                yield break;
            }

            if (meshName.Equals( "figureRightHand" )) {
                onLoadComplete.Invoke( figureRightHand, false );
                yield break;
            }

            // Any other name gets one Resources lookup. The error flag is true exactly when that
            // lookup found nothing.
            GameObject unknownItemOnResources = Resources.Load( "PlayerPartsPrefabs/" + meshName, typeof( GameObject ) ) as GameObject;
            onLoadComplete.Invoke( unknownItemOnResources, unknownItemOnResources == null );
        }
    }
    //
    // Lower level loading and unloading functions
    //
    public void UnloadAllAssetBundles( bool unloadAllLoadedObjects = false ) {

        // With unloadAllLoadedObjects true, Unity also destroys the objects already loaded from
        // each bundle. Clearing the map makes the next DoLoad read the bundle from the cache file
        // again.
        foreach( KeyValuePair<string, AssetBundle> pair in loadedAssetBundles) {
            if (pair.Value != null) {
                pair.Value.Unload( unloadAllLoadedObjects );

            }
        }

        loadedAssetBundles.Clear();


    }

    /// <summary>
    /// Only acts when the instance has no Animation. It then adds one, copies every clip from
    /// figureHead's Animation, and sets the same default clip. figureHead and its Animation must be
    /// non-null here.
    /// </summary>
    public void RestoreAnimationComponent(GameObject instantiatedPrefab) {
        if (instantiatedPrefab.animation == null) {
            Animation anim = instantiatedPrefab.AddComponent<Animation>();

            //Restore the animation data of the dummy recored.  This is *ugly* and may break if we move the player prefab to an asset bundle
            foreach (AnimationState state in figureHead.animation) {
                anim.AddClip( state.clip, state.clip.name );
            }
            anim.clip = figureHead.animation.clip;
        }
    }

    //
    // Singleton -- Init & Save & Load
    //
    static ItemDatabase _instance;
    /// <summary>
    /// Runs its body only once. LoadSavedData must come before BuildDictionary(false) so the
    /// lookups reflect the loaded items, and false avoids writing the just-loaded data straight
    /// back to disk.
    /// </summary>
    public static void Initialize()
    {
        if( _instance == null )
        {
            // The GameObject constructor that takes component types adds the ItemDatabase
            // component, which is then fetched back.
            _instance = new GameObject("ItemDatabase", new Type[] { typeof(ItemDatabase) } ).GetComponent<ItemDatabase>();
            // Keeps the database, its loaded bundles and its pending requests alive across scene
            // loads.
            DontDestroyOnLoad(_instance);
            _instance.LoadSavedData();
            _instance.BuildDictionary( false );


            _instance.figureHead = Resources.Load( "PlayerPartsPrefabs/figureHead", typeof( GameObject ) ) as GameObject;
            _instance.figureLegs = Resources.Load( "PlayerPartsPrefabs/figureLegs", typeof( GameObject ) ) as GameObject;
            _instance.figureTorso = Resources.Load( "PlayerPartsPrefabs/figureTorso", typeof( GameObject ) ) as GameObject;
            _instance.figureLeftFoot = Resources.Load( "PlayerPartsPrefabs/figureLeftFoot", typeof( GameObject ) ) as GameObject;
            _instance.figureRightFoot = Resources.Load( "PlayerPartsPrefabs/figureRightFoot", typeof( GameObject ) ) as GameObject;
            _instance.figureLeftHand = Resources.Load( "PlayerPartsPrefabs/figureLeftHand", typeof( GameObject ) ) as GameObject;
            _instance.figureRightHand = Resources.Load( "PlayerPartsPrefabs/figureRightHand", typeof( GameObject ) ) as GameObject;
        }
    }


    public static ItemDatabase Instance 
    {
        get 
        {
            // Every access goes through Initialize, so the first read of Instance builds and loads
            // the whole database.
            Initialize();
            return _instance;
        }
    }

    //Persistence layer
    string SerializeItem(ItemData serializableObject) {
        // Binary-formats one item and encodes it as Base64, so the list can be stored as an array
        // of strings.
        MemoryStream memStream = new MemoryStream();
        bf.Serialize(memStream, serializableObject);
        return Convert.ToBase64String(memStream.ToArray());
    }

    ItemData DeserializeItem(string serializedData) {
        // Reverses SerializeItem. Invalid Base64 or an unreadable stream throws to the caller.
        MemoryStream memStream = new MemoryStream(Convert.FromBase64String(serializedData));
        ItemData obj = (ItemData)bf.Deserialize(memStream);
        return obj;
    }
    
    /// <summary>
    /// Writes the full items array and dbVersion as the "ItemData" file save. items must be
    /// non-null.
    /// </summary>
    public void SaveData() {

        //We're going to store this in the PersistantDataPath
        ES2Settings settings = new ES2Settings();
        settings.saveLocation = ES2Settings.SaveLocation.File;

        ES2Writer es2writer = ES2Writer.Create("ItemData", settings);

        string[] itemsAsStrings = new string[items.Length];
        for (int i = 0; i < items.Length; i++) {
            itemsAsStrings[i] = SerializeItem(items[i]);
        }

        es2writer.Write(itemsAsStrings, "itemsList");
        es2writer.Write(dbVersion, "dbVersion");
        es2writer.Save();
        es2writer.Dispose();
    }

    //This is separated from LoadSavedData() so we can return true/false without duplicate code
    bool LoadSavedData_Internal(ES2Reader es2reader ) {
        
        
        // Returns true and replaces items and dbVersion only when a dbVersion tag exists,
        // IsANewerThanB(stored, current) is true, and an itemsList tag exists. For example, a
        // stored "5" against a current "3" is loaded if that call returns true for them. Otherwise
        // nothing changes.
        var hasItemList = es2reader.TagExists("itemsList");
        string savedDBVersion = string.Empty;

        

        if (es2reader.TagExists("dbVersion"))
        {
            savedDBVersion = es2reader.Read<string>("dbVersion");

            if (savedDBVersion != null)
                UnityEngine.Debug.Log("version string is: " + savedDBVersion);
            

            // The version is checked before any items are read, so an older or equal list is never
            // deserialized.
            if ( !SyncManager.IsANewerThanB(savedDBVersion, dbVersion ) ) {
                return false;
            }
        }
        else {
            return false;
        }

        if (hasItemList) {
            // Each entry is deserialized in turn. One unreadable entry throws out of this method,
            // and the items array has already been replaced at that point.
            string[] itemsAsStrings = es2reader.ReadArray<string>("itemsList");
            items = new ItemData[itemsAsStrings.Length];

            for (int i = 0; i < itemsAsStrings.Length; i++) {

                
                    items[i] = DeserializeItem(itemsAsStrings[i]);
                
            }

            dbVersion = savedDBVersion;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads the file save first, then the bundled Resources copy. Since each read raises
    /// dbVersion, the bundled copy replaces the file data only when its version is newer still.
    /// </summary>
    public void LoadSavedData() {
        bool dataFound = false;

        ES2Settings settings = new ES2Settings();
        settings.saveLocation = ES2Settings.SaveLocation.File;

        if (ES2.Exists("ItemData", settings))
        {

            ES2Reader es2reader = ES2Reader.Create("ItemData", settings);

            dataFound = LoadSavedData_Internal(es2reader);


            es2reader.Dispose();
        }

        settings.saveLocation = ES2Settings.SaveLocation.Resources;
        //If ProductionDB file exists, load it if it is newer...otherwise load the old one.
        if ( ES2.Exists("DB/ItemData.bytes", settings) ) {
            ES2Reader es2reader = ES2Reader.Create("DB/ItemData.bytes", settings);
            // The call comes before || so the bundled copy is always checked. For example, if the
            // file loads version 3 and the bundle holds 2, the bundle is rejected and dataFound
            // stays true.
            dataFound = LoadSavedData_Internal(es2reader) || dataFound;
            es2reader.Dispose();
        }


        // Neither source was accepted, so the database starts empty at version "0". Any newer save
        // or bundled copy will then beat that version.
        if (dataFound == false) {
            Debug.LogError("No saved or bunbled ItemDatabase file found!");
            items = new ItemData[0];
            dbVersion = "0";
        }
    }

    /// <summary>
    /// Replaces the whole item set and version, then rebuilds the lookups. By default the result is
    /// also saved.
    /// </summary>
    public void BuildDictionary( ItemData[] newItems, string newDBVersion, bool buildAndSave = true ) {
        
        items = newItems;
        dbVersion = newDBVersion;

        BuildDictionary( buildAndSave );

    }

    public void BuildDictionary( bool buildAndSave = true ) {

        // Clearing idDict drops any key that is missing from the new items. A duplicate iKey keeps
        // the last item in array order.
        idDict.Clear();

        if (items != null && items.Length > 0)
        {
            foreach (ItemData item in items)
            {
                idDict[item.iKey] = item;

                if (!String.IsNullOrEmpty(item.meshName))
                    meshDict[item.meshName] = item;
            }
        }

        // Initialize passes false, so startup never rewrites the save it just read.
        if ( buildAndSave )
            SaveData();
    }

    //
    // Query Interface
    //
    public ItemData GetItem(string iKey)
    {
        // Returns null for an unknown key. A null key throws ArgumentNullException from the
        // dictionary.
        return idDict.ContainsKey(iKey) ? idDict[iKey] : null;
    }

    public ItemData[] GetItemsByType(ItemType type, bool? isConsumable = null) {
        List<ItemData> filteredItems = new List<ItemData>();
        foreach(ItemData idata in idDict.Values)
        {
            // A null isConsumable accepts both kinds. Otherwise the item's flag must match the
            // value.
            bool consumableCheck = isConsumable != null ? idata.isConsumable == isConsumable.Value : true;

            if (idata.type == type && idata.count > 0 && consumableCheck )
                filteredItems.Add(idata);
        }
        return filteredItems.ToArray();
    }

    public ItemData[] GetAvailableItems() {

        List<ItemData> filteredItems = new List<ItemData>();
        foreach (ItemData idata in idDict.Values)
        {
            // Only items with a positive count are returned. Order follows dictionary enumeration.
            if (idata.count > 0)
                filteredItems.Add(idata);
        }
        return filteredItems.ToArray();

    }

    public ItemData[] GetAllItemDefinitions() {

        List<ItemData> filteredItems = new List<ItemData>();
        foreach (ItemData idata in idDict.Values) {
                // Every item definition is returned, whatever its count.
                filteredItems.Add( idata );
        }
        return filteredItems.ToArray();
    }

    public ItemData[] GetEquipableItems() {
        List<ItemData> filteredItems = new List<ItemData>();
        foreach(ItemData idata in idDict.Values)
        {
            // Equipable here means non-consumable with a positive count.
            if (!idata.isConsumable && idata.count > 0)
                filteredItems.Add(idata);
        }
        return filteredItems.ToArray();
    }

    public ItemData[] GetConsumableItems()
    {
        List<ItemData> filteredItems = new List<ItemData>();
        foreach (ItemData idata in idDict.Values)
        {
            // The mirror of GetEquipableItems: consumable items with a positive count.
            if (idata.isConsumable && idata.count > 0 )
                filteredItems.Add(idata);
        }
        return filteredItems.ToArray();
    }


}
