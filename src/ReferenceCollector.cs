/*
 * Maps string keys to serialized Unity objects, so code can fetch scene references by name.
 * Entries are edited as a list, and Unity rebuilds the lookup dictionary from it after every
 * deserialization. Lookups read only that dictionary. A missing key gives null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
[Serializable]
public class ReferenceCollectorData
{
    public string key;
    public UnityEngine.Object gameObject;
}

/// <summary>
/// Orders entries by key using ordinal, culture-independent comparison.
/// </summary>
public class ReferenceCollectorDataComparer : IComparer<ReferenceCollectorData>
{
    public int Compare(ReferenceCollectorData x, ReferenceCollectorData y)
    {
        return String.Compare(x.key, y.key, StringComparison.Ordinal);
    }
}

public class ReferenceCollector : MonoBehaviour, ISerializationCallbackReceiver
{
    public List<ReferenceCollectorData> data = new List<ReferenceCollectorData>();
    private readonly Dictionary<string, UnityEngine.Object> dict = new Dictionary<string, Object>();
    /// <summary>
    /// Returns null both when the key is absent and when the stored object is not a T, because of
    /// the as cast.
    /// </summary>
    public T Get<T>(string key) where T : class
    {
        UnityEngine.Object dictGo;
        if (!this.dict.TryGetValue(key, out dictGo))
        {
            return null;
        }
        return dictGo as T;
    }

    public Object GetObject(string key)
    {
        UnityEngine.Object dictGo;
        if (!this.dict.TryGetValue(key, out dictGo))
        {
            return null;
        }
        return dictGo;
    }
 
    public void OnBeforeSerialize()
    {
    }

    /// <summary>
    /// Unity calls this after loading serialized data, so the dictionary always mirrors the list
    /// that was loaded.
    /// </summary>
    public void OnAfterDeserialize()
    {
        this.dict.Clear();
        foreach (ReferenceCollectorData referenceCollectorData in data)
        {
            // With duplicate keys the first list entry wins and later ones are dropped.
            if (!this.dict.ContainsKey(referenceCollectorData.key))
            {
                this.dict.Add(referenceCollectorData.key, referenceCollectorData.gameObject);
            }
        }
    }
}
