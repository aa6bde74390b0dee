// The old save format (SaveData): every instance field of a [Serializable] class that is not [NonSerialized],
// public or private, as JSON in PlayerPrefs.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

public static class DataSerializer
{
    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
    {
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { AllSerializableFields } }
    };

    /// <summary> the saved object, or defaultValue when nothing is saved under the key </summary>
    public static T GetData<T>(string key, T defaultValue)
    {
        var json = PlayerPrefs.GetString(key, string.Empty);
        if (string.IsNullOrEmpty(json))
        {
            return defaultValue;
        }

        // Malformed JSON throws here. SaveData.Instance catches it and starts over.
        return JsonSerializer.Deserialize<T>(json, Options);
    }

    /// <summary> saves the object under the key; saveNow also writes PlayerPrefs to disk </summary>
    public static void SetData<T>(string key, T value, bool saveNow)
    {
        PlayerPrefs.SetString(key, JsonSerializer.Serialize(value, Options));
        if (saveNow)
        {
            PlayerPrefs.Save();
        }
    }

    // Fields as the runtime serializer took them: no properties, no constructor run on load.
    private static void AllSerializableFields(JsonTypeInfo info)
    {
        var type = info.Type;
        // Only [Serializable] object types are changed. Every other type keeps the default
        // contract.
        if (info.Kind != JsonTypeInfoKind.Object || !type.IsDefined(typeof(SerializableAttribute), false))
        {
            return;
        }

        // Drops the property-based members so that only fields are written. Auto-properties still
        // count, through their hidden backing fields.
        info.Properties.Clear();
        // Private fields of base classes are not returned, so they are never saved.
        foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // Events marked [field: NonSerialized] are left out here.
            if (field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                continue;
            }

            var property = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
            property.Get = obj => field.GetValue(obj);
            property.Set = (obj, value) => field.SetValue(obj, value);
            info.Properties.Add(property);
        }

        // No constructor or field initializer runs on load. A field missing from the JSON stays
        // zero or null.
        info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);
    }
}
