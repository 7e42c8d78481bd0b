using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using Roar.DomainObjects;
using UnityEngine;
using Roar.DomainObjects.ItemStats;

public class LocalTaskDatabase : MonoBehaviour
{
    public LocalTask[] items;
    public String dbVersion;

    private static LocalTaskDatabase _instance;
    private Dictionary<String, LocalTask> idDict = new Dictionary<string, LocalTask>();

    private static System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new PlayerPrefsExtend.SaveDataBinder() };

    public LocalTaskDatabase()
    {
    }

    public static void Initialize()
    {
        if (_instance == null)
        {
            _instance = new UnityEngine.GameObject("LocalTaskDatabase", typeof(LocalTaskDatabase)).GetComponent<LocalTaskDatabase>();
            UnityEngine.Object.DontDestroyOnLoad(_instance);
            _instance.LoadSavedData();
            _instance.BuildDictionary(false);
        }
    }

    public static LocalTaskDatabase Instance
    {
        get
        {
            Initialize();
            return _instance;
        }
    }

    //Serializiation methods

    //Convert LocalTask into a string (for PlayerPrefs to save)
    private string SerializeLocalTaskItem(LocalTask serializableObject)
    {
        MemoryStream memoryStream = new MemoryStream();
        bf.Serialize(memoryStream, serializableObject);           //Formatter Error; BinarySerializer only works on classes marked as SERIALIZABLE
        return System.Convert.ToBase64String(memoryStream.ToArray());
    }

    //Take string and deserialize it into a LocalTask object to be integrated into whatever collection is saved on server
    private LocalTask DeserializeLocalTaskItem(string serializedData)
    {
        MemoryStream memoryStream = new MemoryStream(System.Convert.FromBase64String(serializedData));
        return (LocalTask)bf.Deserialize(memoryStream);
    }



    //Local Database methods
    public void SaveData()
    {
        var _settings = new ES2Settings();
        _settings.saveLocation = ES2Settings.SaveLocation.File; //Create for PC, Editor, Android

        var _writer = ES2Writer.Create("LocalTaskData", _settings);

        String[] _itemList = new String[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            _itemList[i] = SerializeLocalTaskItem(items[i]);
        }

        //3. Using Writer to save and add version to _itemList
        _writer.Write<String>(_itemList, "tasksList");
        _writer.Write<String>(dbVersion, "dbVersion");
        _writer.Save();

        _writer.Dispose();
    }

    private bool LoadSavedData_Internal(ES2Reader es2reader)
    {
        String version = String.Empty;

        if (es2reader.TagExists("dbVersion"))
        {
            version = es2reader.Read<String>("dbVersion");
            if(version != null)
                Debug.Log("version string is: " + version);
            //Checking version
            //Skip loading of save file if db version is older
            if (SyncManager.IsANewerThanB(version, this.dbVersion))
            { }
            else
                return false;
        }//if there isn't a db version in the save file, something is wrong, so skip it
        else
            return false;


        if (es2reader.TagExists("tasksList"))
        {
            String[] _itemList = es2reader.ReadArray<String>("tasksList");

            items = new LocalTask[_itemList.Length];
            for (int i = 0; i < _itemList.Length; i++)
            {
                items[i] = DeserializeLocalTaskItem(_itemList[i]);
            }

            this.dbVersion = version;

            return true;
        }

        return false;
    }

    public void LoadSavedData()
    {
        var anyDataLoaded = false;
        {
            var _settingsFile = new ES2Settings();
            _settingsFile.saveLocation = ES2Settings.SaveLocation.File;  //Create for PC, Editor, Android

            if (ES2.Exists("LocalTaskData", _settingsFile))
            {
                var _reader = ES2Reader.Create("LocalTaskData", _settingsFile);
                anyDataLoaded = LoadSavedData_Internal(_reader);
                _reader.Dispose();
            }
        }

        {
            var _settingsFile = new ES2Settings();
            _settingsFile.saveLocation = ES2Settings.SaveLocation.Resources;  //Create for PC, Editor, Android

            if (ES2.Exists("DB/LocalTaskData.bytes", _settingsFile))
            {
                var _reader = ES2Reader.Create("DB/LocalTaskData.bytes", _settingsFile);
                anyDataLoaded = LoadSavedData_Internal(_reader) || anyDataLoaded;
                _reader.Dispose();
            }
        }

        if (!anyDataLoaded)
        {
            Debug.LogError("No saved or bunbled LocalTaskDatabase file found!");
            items = new LocalTask[0];
            this.dbVersion = "0";
        }
    }

    public void BuildDictionary(LocalTask[] newItems, String newDBVersion, bool buildAndSave = true)
    {
        items = newItems;
        dbVersion = newDBVersion;
        BuildDictionary(buildAndSave);
    }

    public void BuildDictionary(bool buildAndSave = true)
    {
        idDict.Clear();

        if (items != null && items.Length > 0)
        {
            foreach (LocalTask item in items)
            {
                idDict[item.iKey] = item;
            }
        }

        if (buildAndSave)
        {
            SaveData();
        }
    }

    public LocalTask GetItem(String iKey)
    {
        if (idDict.ContainsKey(iKey))
        {
            return idDict[iKey];
        }
        else
        {
            return null;
        }
    }

    //Return void because we don't receive in this context, have to implement in the UI
    public void ExecuteTask(String iKey)
    {
        LocalTask localTask = Instance.GetItem(iKey);

        if (localTask != null)
        {
            localTask.LocalExecute();
        }
    }
}
