using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Stores objects in PlayerPrefs as Base64 text of BinaryFormatter output, so the types must be
/// [Serializable].
/// </summary>
public class PlayerPrefsExtend
{
    private static BinaryFormatter bf = new BinaryFormatter();

    public static string SaveToBase64String(object serializableObject)
    {
        MemoryStream memoryStream = new MemoryStream();
        bf.Serialize(memoryStream, serializableObject);
        string encodedData = System.Convert.ToBase64String(memoryStream.ToArray());

        return encodedData;
    }

    public static T LoadFromBase64String<T>(string base64string)
    {
        MemoryStream stream = new MemoryStream(Convert.FromBase64String(base64string));
        T deserializedObject = (T)bf.Deserialize(stream);

        return (T)deserializedObject;
    }

    public static void Save(string prefKey, object serializableObject)
    {
        PlayerPrefs.SetString(prefKey, SaveToBase64String(serializableObject));
    }

    public static T Load<T>(string prefKey)
    {
        if(!PlayerPrefs.HasKey(prefKey))
        {
            // A missing key returns default(T), which is null for reference types. A malformed
            // string throws instead.
            return default(T);
        }

        return LoadFromBase64String<T>(PlayerPrefs.GetString(prefKey));
    }
}
