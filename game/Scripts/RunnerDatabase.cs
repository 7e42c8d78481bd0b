/*
 * Per-runner tuning data (speeds, stamina rates, item spawning and cooldown, captured phrases) and
 * a ScriptableObject asset that indexes it by id. Instance loads DB/RunnerDatabase from Resources
 * on first access and builds the id dictionary; GetEntity returns null for unknown ids.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



[Serializable]
public class RunnerData
{
    public string id;
    public bool isMale;
    public float walkSpeed = 1;
    public float runSpeed = 3;
    public float sprintSpeed = 6;
    public float staminaDrainRate = 0.15f;
    public float staminaRefillRate = 0.075f;

    public float agentBaseOffset;

    public GameObject[] itemsToInstantiateAndUse;
    [NonSerialized]
    public float lastSpawnTime;     // used in spawning items
    public float itemCooldown;
    public string[] capturedPhraseKeys;


    public GameObject skinnedMeshGO;

    public string GetRandomLocalizedCapturedPhrase(string characterName)
    {
        if(capturedPhraseKeys == null || capturedPhraseKeys.Length <= 0)
        {
            return null;
        }
        
        // Integer Range excludes the maximum, so with three keys the index is 0, 1 or 2.
        int rand = (int) UnityEngine.Random.Range(0, capturedPhraseKeys.Length);
        if(string.IsNullOrEmpty(capturedPhraseKeys[rand]))
        {
            return null;
        }
        
        return String.Format( Language.Get(capturedPhraseKeys[rand], "InGameGUI"), characterName );
    }
}


public class RunnerDatabase : ScriptableObject {
    
    public RunnerData[] Items;
    public static RunnerDatabase Instance
    {
        get
        {
            if (_instance == null)
            {
                // A missing or mismatched asset makes the cast yield null, and the next call
                // throws.
                _instance = Resources.Load("DB/RunnerDatabase") as RunnerDatabase;
                _instance.BuildDictionary();
            }
            return _instance;
        }
    }
    static RunnerDatabase _instance;
    
    [NonSerialized]
    Dictionary<string, RunnerData> idDict = new Dictionary<string, RunnerData>();
    
    public void BuildDictionary()
    {
        idDict.Clear();
        foreach(var item in Items)
        {
            if (idDict.ContainsKey(item.id))
            {
                // A duplicate id aborts the build, leaving only the entries added before it.
                throw new Exception(string.Format(" '{0}' already exists.", item.id));
            }
            idDict[item.id] = item;
        }
    }
    
    public RunnerData GetEntity(string id)
    {
        if (idDict.ContainsKey(id))
        {
            return idDict[id];
        }
        return null;
    }
}
