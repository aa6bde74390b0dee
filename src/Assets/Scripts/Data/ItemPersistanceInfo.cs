/*
 * Keeps the player's items (hint count, ad-removal and complete-pack flags, a restore flag and
 * per-level unlocks) in one lazily loaded object read from encrypted player prefs. Mutating
 * methods change only memory and raise the matching event; nothing reaches storage until Save is
 * called. The flag and unlock Add methods return early when the item is already held, so their
 * events fire only on a real change. The Migrate methods copy in older data: a hint count, and the
 * legacy bool array of level unlocks.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;
using UniRx;
using Belravio;

public class ItemPersistanceInfo
{
    static ItemPersistanceInfo instance;

    [SerializeField]
    bool hasRemoveAdsItem;
    [SerializeField]
    bool hasCompletePackItem;
    [SerializeField]
    bool isRestored;
    [SerializeField]
    int hintItemCount = DefaultHintCount;

    /// <summary>
    /// Legacy per-index unlock flags, read only by MigrateUnlockItem; new unlocks go to
    /// levelUnlockItemInfoList.
    /// </summary>
    [SerializeField]
    bool[] levelUnlockItem = new bool[10];
    [SerializeField]
    List<LevelUnlockItemInfo> levelUnlockItemInfoList = new List<LevelUnlockItemInfo>();

    [Serializable]
    public class LevelUnlockItemInfo
    {
        [SerializeField]
        int w;
        public int World { get { return w; } set { w = value; } }

        [SerializeField]
        int l;
        public int Level { get { return l; } set { l = value; } }
    }

    //-----------------------------------------------
    // Event
    //-----------------------------------------------

    ///<summary> 0 > : AddHintItem, 0 < : ConsumeHintItem </summary>
    public event Action<bool> OnHintItemCountChange;
    public event Action OnRemoveAdsItemChange;
    public event Action OnCompletePackItemChange;
    public event Action OnLevelUnlockItemChange;

    //-----------------------------------------------
    // Constructor
    //-----------------------------------------------
    public ItemPersistanceInfo()
    {
    }

    public static ItemPersistanceInfo Instance
    {
        // Loads once and caches. A read that throws is swallowed and a null result is replaced by
        // a new object, so callers always get an instance, at worst one with DefaultHintCount
        // hints and nothing owned.
        get
        {
            if (instance != null) return instance;

            try
            {
                instance = PlayerPrefsSerializer.GetEncryptData<ItemPersistanceInfo>(SaveKey);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (instance == null)
                {
                    instance = new ItemPersistanceInfo();
                }
            }
            return instance;
        }
    }

    public void Save(bool withApply = false)
    {
        // Writes the cached static instance under SaveKey; withApply also calls
        // PlayerPrefsSerializer.Save to flush.
        PlayerPrefsSerializer.SetEncryptData(SaveKey, instance);
        if (withApply) PlayerPrefsSerializer.Save();
    }

    //-----------------------------------------------
    // Property
    //-----------------------------------------------

    public static readonly int DefaultHintCount = 10;
    public static readonly int HintCountOfCompletePack = 50;
    static readonly int HintCountOfPenalty = 15;
    static readonly int HintCountOfUpdate = 5;
    static readonly string SaveKey = "ItemPersistanceInfo.Singleton";

    //-----------------------------------------------
    // Method
    //-----------------------------------------------

    public int HintItemCount
    {
        get
        {
            return hintItemCount;
        }
        set
        {
            hintItemCount = value;
        }
    }

    public bool HasHintItem
    {
        get { return HintItemCount > 0; }
    }

    public void AddHintItem(int count)
    {
        // Zero returns with no event. A positive count raises the event with true and a negative
        // one with false; for example 10 hints plus 5 gives 15 and true. Negative counts are not
        // clamped.
        if (count == 0) return;

        hintItemCount += count;
        if (OnHintItemCountChange != null) OnHintItemCountChange(count > 0);
    }

    public void ConsumeHintItem()
    {
        // At zero or below nothing happens, so this path alone never takes the count negative;
        // each successful call lowers it by one and raises the event with false.
        if (hintItemCount <= 0) return;

        hintItemCount--;
        if (OnHintItemCountChange != null) OnHintItemCountChange(false);
    }

    /// <summary>
    /// Setting this directly raises no event; AddCompletePackItem does.
    /// </summary>
    public bool HasCompletePackItem
    {
        get { return hasCompletePackItem; }
        set { hasCompletePackItem = value; }
    }

    public void AddCompletePackItem()
    {
        // OnCompletePackItemChange fires only on the first false-to-true change; later calls
        // return here.
        if (HasCompletePackItem) return;

        HasCompletePackItem = true;
        if (OnCompletePackItemChange != null) OnCompletePackItemChange();
    }

    public bool HasRemoveAdsItem
    {
        get { return hasRemoveAdsItem; }
        set { hasRemoveAdsItem = value; }
    }

    public void AddRemoveAdsItem()
    {
        if (hasRemoveAdsItem) return;

        hasRemoveAdsItem = true;
        if (OnRemoveAdsItemChange != null) OnRemoveAdsItemChange();
    }

    public void AddLevelUnlockItem(int world, int level)
    {
        // A pair that is already unlocked is skipped, so the event fires once per new pair.
        if (HasLevelUnLockItem(world, level)) return;

        levelUnlockItemInfoList.Add(new LevelUnlockItemInfo() { World = world, Level = level });
        if (OnLevelUnlockItemChange != null) OnLevelUnlockItemChange();
    }

    public bool HasLevelUnLockItem(int world, int level)
    {
        return levelUnlockItemInfoList.Where(info => info.World == world && info.Level == level).Count() > 0;
    }

    public bool IsRestored
    {
        get { return isRestored; }
        set { isRestored = value; }
    }

    public void AddUpdateBonus()
    {
        // Goes through AddHintItem, so listeners see the event with true.
        AddHintItem(HintCountOfUpdate);
    }

    /// <summary>
    /// Owning either the complete pack or the ad-removal item counts as ads removed.
    /// </summary>
    public bool IsAdsRemoved { get { return HasCompletePackItem || HasRemoveAdsItem; } }

    //-----------------------------------------------
    // For Debug
    //-----------------------------------------------

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public void DeleteSaveData()
    {
        // Calls to this compile away unless UNITY_EDITOR or DEVELOPMENT_BUILD is defined at the
        // call site; the cached instance stays in memory until ClearInstance runs.
        CryptPlayerPrefs.DeleteKey(SaveKey);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public void ClearInstance()
    {
        // Drops the cache so the next Instance read reloads from storage or builds a default.
        instance = null;
    }

    //-----------------------------------------------
    // Deprecated
    //-----------------------------------------------

    public void MigrateHintItem(int saveDataHintItemCount)
    {
        // Overwrites the count and raises no event.
        hintItemCount = saveDataHintItemCount;
    }

    public void MigrateUnlockItem()
    {
        // Each true index i becomes an unlock for world 0, level i; a true entry at index 3 adds
        // (0, 3). AddLevelUnlockItem skips pairs already present and raises the event for each new
        // one.
        for (int i = 0; i < levelUnlockItem.Length; i++)
        {
            if (levelUnlockItem[i])
            {
                AddLevelUnlockItem(0, i);
            }
        }
    }
}
