/*
 * Keeps the legacy player state as a lazily loaded singleton read through DataSerializer under
 * SaveKeySaveData. That state is the hint count, the ad-removal flag, per-area lists of cleared
 * stages, area unlock flags, settings and version history. Most mutators change memory and raise a
 * change event, while Save, AddHintItem (unless told not to) and both AddUpdateHistory overloads
 * write back. The events and nextClickCount are NonSerialized, so they start empty or zero after
 * every load. Area data is sized for ten areas, indexed 0 to 9.
 */
namespace Main.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using OneLine;

    [Serializable]
    public class SaveData
    {
        /// <summary>
        /// Hint counts granted by AddPenaltyBonus and AddUpdateBonus respectively.
        /// </summary>
        private static readonly int HintCountOfPenalty = 15;
        private static readonly int HintCountOfUpdate = 5;

        private static SaveData instance;

        public static readonly string SaveKeySaveData = "1line.saveData";

        private int hintItemCount;
        private bool hasRemoveAdsItem;

        [NonSerialized]
        private int nextClickCount;

        /// <summary>
        /// Can be null after loading older data, so it is read through UpdateInfoHistory, which
        /// creates it on demand.
        /// </summary>
        private List<string> updatInfoHistory;

        public List<ClearInfo> clearInfo;
        public int useHintCount;
        /// <summary>
        /// UnlockArea, IsAreaUnlock and CanPlay return early for indexes 10 and above instead of
        /// indexing this array.
        /// </summary>
        public bool[] areaUnlockInfo = new bool[10];

        public bool soundOnFlag;
        public bool reviewFlag;
        public int ClearScreenImpressionCount;

        /// <summary>
        /// Private, so instances come only from Instance. It creates ten empty clear lists, the
        /// default hint count, sound on, and only area 0 unlocked.
        /// </summary>
        private SaveData()
        {
            this.clearInfo = new List<ClearInfo>();
            for (var i = 0; i < 10; i++)
            {
                this.clearInfo.Add(new ClearInfo());
            }

            this.hintItemCount = Game.Constants.DefaultHintItemCount;
            this.useHintCount = 0;
            this.soundOnFlag = true;
            this.reviewFlag = false;

            this.areaUnlockInfo[0] = true;
        }

        [field: NonSerialized]
        public event Action<bool> OnHintItemCountChange;

        public int HintItemCount
        {
            get { return this.hintItemCount; }
        }

        public bool HasHintItem
        {
            get { return 0 < this.HintItemCount; }
        }

        [field: NonSerialized]
        public event Action OnRemoveAdsItemChange;

        public bool HasRemoveAdsItem
        {
            get { return this.hasRemoveAdsItem; }
        }

        [field: NonSerialized]
        public event Action OnAreaUnlockInfoChange;

        public int NextClickCount
        {
            get { return this.nextClickCount; }
            set { this.nextClickCount = value; }
        }

        public List<string> UpdateInfoHistory
        {
            get
            {
                if (this.updatInfoHistory == null)
                {
                    this.updatInfoHistory = new List<string>();
                }

                return this.updatInfoHistory;
            }
        }

        /// <summary>
        /// On first access it loads from the save key. An exception is swallowed, and both a failed
        /// load and a null result fall back to a new default instance, so the getter does not
        /// return null.
        /// </summary>
        public static SaveData Instance
        {
            get
            {
                if (instance == null)
                {
                    try
                    {
                        instance = DataSerializer.GetData<SaveData>(SaveKeySaveData, instance);
                    }
                    catch (Exception)
                    {
                        //　シリアライズに失敗際はinstanceには何も入らないので、新規作成するだけ
                    }
                    finally
                    {
                        if (instance == null)
                        {
                            instance = new SaveData();
                        }
                    }
                }

                return instance;
            }
        }

        public bool IsTutorialNormalFinished { get; set; }
        public bool IsTutorialMultiLineFinished { get; set; }
        public bool IsTutorialOneWayFinished { get; set; }

        /// <summary>
        /// Calls compile only in UNITY_EDITOR builds; clearing the field makes the next Instance
        /// access reload from storage.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void Dispose()
        {
            instance = null;
        }

        /// <summary>
        /// Serializes the static instance rather than this. Errors are logged through GAWrapper
        /// with the stack trace and are not rethrown.
        /// </summary>
        public void Save()
        {
            try
            {
                DataSerializer.SetData(SaveKeySaveData, instance, true);
            }
            catch (Exception e)
            {
                GAWrapper.LogException("SaveData: " + e.StackTrace, false);
            }
        }

        /// <summary>
        /// Adds the count, then clamps only the upper bound, so 995 + 15 becomes 999. The save
        /// happens before OnHintItemCountChange(true) fires.
        /// </summary>
        public void AddHintItem(int count, bool withApply = true)
        {
            this.hintItemCount += count;
            if (999 < this.hintItemCount)
            {
                this.hintItemCount = 999;
            }

            if (withApply)
            {
                this.Save();
            }

            if (this.OnHintItemCountChange != null)
            {
                this.OnHintItemCountChange(true);
            }
        }

        /// <summary>
        /// Throws at zero. Otherwise it decrements without saving and raises the change event with
        /// false.
        /// </summary>
        public void ConsumeHintItem()
        {
            if (this.hintItemCount == 0)
            {
                throw new InvalidOperationException("hintアイテムは所持していません");
            }

            this.hintItemCount--;

            if (this.OnHintItemCountChange != null)
            {
                this.OnHintItemCountChange(false);
            }
        }

        /// <summary>
        /// Sets the flag and notifies listeners, but does not save.
        /// </summary>
        public void AddRemoveAdsItem()
        {
            this.hasRemoveAdsItem = true;
            if (this.OnRemoveAdsItemChange != null)
            {
                this.OnRemoveAdsItemChange();
            }
        }

        /// <summary>
        /// Searches the area's cleared-stage list; an area index outside the clear-info list throws
        /// from the List indexer.
        /// </summary>
        public bool IsStageClear(int areaNumber, int stageNumber)
        {
            return this.clearInfo[areaNumber].stageClearInfo.Contains(stageNumber);
        }

        /// <summary>
        /// Unlike UnlockArea, this raises OnAreaUnlockInfoChange.
        /// </summary>
        public void UnlockAreaByItem(int areaNumber)
        {
            this.areaUnlockInfo[areaNumber] = true;

            if (this.OnAreaUnlockInfoChange != null)
            {
                this.OnAreaUnlockInfoChange();
            }
        }

        public void UnlockArea(int areaNumber)
        {
            if (10 <= areaNumber)
            {
                return;
            }

            this.areaUnlockInfo[areaNumber] = true;
        }

        public bool IsAreaUnlock(int areaNumber)
        {
            if (10 <= areaNumber)
            {
                return false;
            }

            return this.areaUnlockInfo[areaNumber];
        }

        /// <summary>
        /// Skips duplicates, so the list counts used by GetClearCount are distinct stages.
        /// </summary>
        public void AddClearInfo(int areaNumber, int stageNumber)
        {
            if (!this.clearInfo[areaNumber].stageClearInfo.Contains(stageNumber))
            {
                this.clearInfo[areaNumber].stageClearInfo.Add(stageNumber);
            }
        }

        public int GetClearCount(int areaNumber)
        {
            return this.clearInfo[areaNumber].stageClearInfo.Count;
        }

        public int GetClearCount()
        {
            var count = this.clearInfo.Sum(level =>
            {
                return level.stageClearInfo.Count;
            });

            return count;
        }

        /// <summary>
        /// Returns -1 for an area with no clears; for example, the list {0, 3, 1} gives 3.
        /// </summary>
        public int GetMaxClearStageNumber(int areaNumber)
        {
            var maxStageNumber = -1;
            foreach (var stageNumber in this.clearInfo[areaNumber].stageClearInfo)
            {
                if (maxStageNumber < stageNumber)
                {
                    maxStageNumber = stageNumber;
                }
            }

            return maxStageNumber;
        }

        public bool CanPlay(int areaNumber)
        {
            if (10 <= areaNumber)
            {
                return false;
            }

            return this.areaUnlockInfo[areaNumber];
        }

        /// <summary>
        /// True when the current bundle version is already recorded.
        /// </summary>
        public bool HasUpdateHistory()
        {
            return this.UpdateInfoHistory.Contains(OneLine.Version.BundleVersion);
        }

        public void AddUpdateHistory()
        {
            this.UpdateInfoHistory.Add(OneLine.Version.BundleVersion);
            this.Save();
        }

        /// <summary>
        /// Calls compile only in UNITY_EDITOR builds; each call appends the given version and
        /// saves.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void AddUpdateHistory(string version)
        {
            this.UpdateInfoHistory.Add(version);
            this.Save();
        }

        public void AddPenaltyBonus()
        {
            this.AddHintItem(HintCountOfPenalty);
        }

        public void AddUpdateBonus()
        {
            this.AddHintItem(HintCountOfUpdate);
        }

        /// <summary>
        /// True only when no stage in any area is recorded as cleared.
        /// </summary>
        public bool IsAsNewVersion()
        {
            return this.GetClearCount() == 0;
        }

        /// <summary>
        /// Cleared stage numbers of one area, in the order they were added.
        /// </summary>
        [Serializable]
        public class ClearInfo
        {
            public List<int> stageClearInfo;

            public ClearInfo()
            {
                this.stageClearInfo = new List<int>();
            }
        }
    }
}
