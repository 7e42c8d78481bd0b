/*
 * Keeps a static registry of entities that can be searched by string GUID, creates entities from
 * resource prefabs with a fresh GUID, and saves or loads them. Save and load use the enabled and
 * active flags under keys prefixed with the GUID, then call overridable hooks for subclass data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class CasinoEntity : MonoBehaviour
{
    public string GUID;

    /// <summary>
    /// Shared by every entity; 150 is only the starting capacity and the list grows past it.
    /// </summary>
    private static List<CasinoEntity> allEntities;

    static CasinoEntity()
    {
        CasinoEntity.allEntities = new List<CasinoEntity>(150);
    }

    public CasinoEntity()
    {
    }

    protected virtual void Awake()
    {
    }

    public static void DestroyEntity(CasinoEntity e)
    {
        CasinoEntity.allEntities.Remove(e);
        UnityEngine.Object.Destroy(e.gameObject);
    }

    public static CasinoEntity EntityWithGUID(string guid)
    {
        // Linear search that returns the first match, or null when none matches or the list is
        // empty.
        for (int i = 0; i < CasinoEntity.allEntities.Count; i++)
        {
            CasinoEntity item = CasinoEntity.allEntities[i];
            if (item.GUID == guid)
            {
                return item;
            }
        }
        return null;
    }

    public static ReadOnlyCollection<CasinoEntity> GetAllEntities()
    {
        return CasinoEntity.allEntities.AsReadOnly();
    }

    public static Entity Instantiate(string resourcePath)
    {
        Entity component;
        try
        {
            GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(resourcePath)) as GameObject;
            component = gameObject.GetComponent<Entity>();
            // The counter is kept in PlayerPrefs and starts at int.MinValue, so with no saved
            // value the first GUID is -2147483647. When the next value would reach 0 it wraps back
            // to int.MinValue, so GUIDs stay negative.
            int num = PlayerPrefs.GetInt("LastSequentialUID", -2147483648) + 1;
            if (num >= 0)
            {
                num = -2147483648;
            }
            component.GUID = num.ToString();
            PlayerPrefs.SetInt("LastSequentialUID", num);
            PlayerPrefs.Save();
            Stage.instance.OnEntityInstantiatedRuntime(component, resourcePath);
        }
        catch (Exception exception)
        {
            // Any exception, such as a missing resource or a prefab without an Entity component,
            // is logged and gives null.
            Debug.LogError(string.Concat("Entity.Instantiate failed. resourcePath=", resourcePath, ", msg=", exception.Message));
            return null;
        }
        return component;
    }

    public void LoadGameData(ES2Reader es2reader)
    {
        // Keys must match those written by SaveGameData, so the GUID must be the same at load as
        // at save.
        base.enabled = es2reader.Read<bool>(string.Concat(this.GUID, "Enabled"));
        bool flag = es2reader.Read<bool>(string.Concat(this.GUID, "GOActiveSelf"));
        base.gameObject.SetActive(flag);
        this.LoadGameDataInternal(es2reader);
    }

    protected virtual void LoadGameDataInternal(ES2Reader es2reader)
    {
    }

    public static void ResetEntityReferenceCache()
    {
        CasinoEntity.allEntities.Clear();
    }

    public void SaveGameData(ES2Writer es2writer)
    {
        es2writer.Write<bool>(base.enabled, string.Concat(this.GUID, "Enabled"));
        es2writer.Write<bool>(base.gameObject.activeSelf, string.Concat(this.GUID, "GOActiveSelf"));
        this.SaveGameDataInternal(es2writer);
    }

    protected virtual void SaveGameDataInternal(ES2Writer es2writer)
    {
    }
}
