/*
 * Stores objects in PlayerPrefs as base64 text of their BinaryFormatter bytes and reads them back.
 * Save goes through SaveToBase64String into SetString, and Load goes through GetString into
 * LoadFromBase64String. Both paths share one static formatter, and its binder checks every type
 * named in the stored bytes while loading.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class PlayerPrefsExtend
{
    /// <summary>
    /// Every Deserialize call on this shared formatter asks the binder for each type it meets.
    /// </summary>
    private static BinaryFormatter bf = new BinaryFormatter { Binder = new SaveDataBinder() };

    /// <summary>
    /// Lets saved data build only the game's own types, primitives, strings, enums and dates, and
    /// arrays, lists and dictionaries of them, so a stored value edited outside the game cannot make
    /// the formatter build any other type.
    /// </summary>
    public class SaveDataBinder : SerializationBinder
    {
        /// <summary>
        /// A Dictionary's comparer and entries are written out with it, so the comparer and
        /// KeyValuePair definitions must pass too.
        /// </summary>
        private static readonly string[] collectionTypes =
        {
            "System.Collections.Generic.List`1", "System.Collections.Generic.Dictionary`2",
            "System.Collections.Generic.KeyValuePair`2", "System.Collections.Generic.GenericEqualityComparer`1",
            "System.Collections.Generic.EnumEqualityComparer`1", "System.Collections.Generic.ObjectEqualityComparer`1"
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            // A name that does not resolve is refused the same way as a disallowed type.
            if (type == null || !IsSaveDataType(type))
            {
                throw new SerializationException("Saved data holds a type the game does not save: " + typeName);
            }
            return type;
        }

        private static bool IsSaveDataType(Type type)
        {
            if (type.IsArray)
            {
                return IsSaveDataType(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                // Example: for Dictionary<string, List<int>>, Dictionary`2 is listed and string
                // passes; List<int> recurses, List`1 is listed and int is primitive.
                return Array.IndexOf(collectionTypes, type.GetGenericTypeDefinition().FullName) >= 0 &&
                    Array.TrueForAll(type.GetGenericArguments(), IsSaveDataType);
            }
            return type.Assembly == typeof(PlayerPrefsExtend).Assembly || type.IsPrimitive || type.IsEnum ||
                type == typeof(string) || type == typeof(DateTime);
        }
    }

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
        // Text that is not base64 throws FormatException, and data whose type is not T fails the
        // cast.
        T deserializedObject = (T)bf.Deserialize(stream);

        return (T)deserializedObject;
    }

    public static void Save(string prefKey, object serializableObject)
    {
        PlayerPrefs.SetString(prefKey, SaveToBase64String(serializableObject));
    }

    public static T Load<T>(string prefKey)
    {
        // A missing key returns default(T), which is null for classes and 0 for int.
        if(!PlayerPrefs.HasKey(prefKey))
        {
            return default(T);
        }

        return LoadFromBase64String<T>(PlayerPrefs.GetString(prefKey));
    }
}
