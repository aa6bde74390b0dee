// List helpers: a random element.
using System.Collections.Generic;

public static class ListExtensions
{
    /// <summary> a random element (UnityEngine.Random), or default when the list is empty </summary>
    public static T Random<T>(this List<T> list)
    {
        if (list.Count == 0) return default(T);

        // The int upper bound of Range is exclusive, so the index stays within 0..Count-1.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}
