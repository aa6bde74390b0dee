// Rewards that can be taken once per interval (unix seconds), kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TimerFlag
{
    static readonly string SaveKey = "TimerFlag.Flags";

    /// <summary>
    /// Loaded from PlayerPrefs on first use of Flags and kept for the rest of the run; Register and
    /// Consume change it only in memory until Save.
    /// </summary>
    static Memento memento;

    [Serializable]
    class Flag
    {
        public string key;
        public double intervalSec;
        /// <summary> unix seconds of the last take; below 0 while never taken </summary>
        public double consumedSec = -1;
    }

    [Serializable]
    class Memento
    {
        public List<Flag> flags = new List<Flag>();
    }

    static List<Flag> Flags
    {
        get
        {
            if (memento == null)
            {
                // Any exception while reading, or nothing saved under the key (GetData then gives
                // null), leaves a fresh empty Memento.
                try
                {
                    memento = PlayerPrefsSerializer.GetData<Memento>(SaveKey);
                }
                catch (Exception)
                {
                }
                if (memento == null || memento.flags == null)
                {
                    memento = new Memento();
                }
            }
            return memento.flags;
        }
    }

    /// <summary> adds the flag, takeable at once and then once per interval </summary>
    public static void Register(string key, double intervalSec)
    {
        var flag = Find(key);
        if (flag == null)
        {
            flag = new Flag() { key = key };
            Flags.Add(flag);
        }
        // Registering a key again only replaces its interval and keeps its last take time.
        flag.intervalSec = intervalSec;
    }

    public static bool IsRegistered(string key)
    {
        return Find(key) != null;
    }

    public static bool IsConsumable(string key, double nowSec)
    {
        var flag = Find(key);
        if (flag == null) return false;

        // For example, taken at 100 with an interval of 60, the flag is takeable again from nowSec
        // 160 on.
        return flag.consumedSec < 0 || flag.consumedSec + flag.intervalSec <= nowSec;
    }

    public static void Consume(string key, double nowSec)
    {
        var flag = Find(key);
        if (flag == null) return;

        flag.consumedSec = nowSec;
    }

    public static void Save()
    {
        // When Flags was never read, an empty Memento is written, replacing whatever was saved
        // under the key.
        PlayerPrefsSerializer.SetData(SaveKey, memento ?? new Memento());
        PlayerPrefsSerializer.Save();
    }

    static Flag Find(string key)
    {
        // An unknown key gives null, which IsConsumable treats as not takeable and Consume
        // ignores.
        return Flags.FirstOrDefault(flag => flag.key == key);
    }
}
