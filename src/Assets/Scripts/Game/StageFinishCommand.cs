/*
 * Decides which clear dialog follows a stage clear and updates saved progress along the way.
 * Execute counts the call, checks whether this is the first clear of a hint stage and whether
 * level index 1 of the world is unlocked, and records the clear. It then compares the area's clear
 * count before and after to spot a new clear, sends once-only metric events for new clears, and
 * unlocks the next level from 25 clears. The dialog type depends on whether a store review has
 * been done, and the fallback is a lucky-chance type on every seventh call.
 */
using System;
using System.Linq;
using DG.Tweening;
using Main.Common;
using Main.Data;
using Main.Game;
using UnityEngine;

public static class StageFinishCommand {
    private static bool IsIOS
    {
        get
        {
            return false;
        }
    }

    private static bool EnableIncentiveReview { get { return Main.Game.SceneData.EnableIncentiveReview; } }
    private static bool IsReviewed { get { return ApplicationPersistanceInfo.Instance.StoreReviewDone; } }

    /// <summary>
    /// Counts Execute calls; it is static and never saved, so it starts again from 0 each time the
    /// app runs.
    /// </summary>
    private static int clearScreenImpressionCount = 0;

    public static ClearDialogController.ClearDialogType Execute(int worldNumber, int areaNumber, int stageNumber)
    {
        // ヒント付与機会を増やすために
        clearScreenImpressionCount ++;

        // 初回ヒントステージクリアなのか
        var isInitialClearHintStage =  IsHintStageInitialCleared(worldNumber, areaNumber, SceneData.StageNumber);
        
        // 次の章が解放されているか
        var isNextAreaUnlock = IsAreaUnlock(worldNumber, 1);
        
        var beforeClearCount = ClearCount(worldNumber, areaNumber);
        SetClearData(worldNumber, areaNumber, stageNumber);
        // クリアステージの設定がされていないとカウントが増えない
        var currentClearCount = ClearCount(worldNumber, areaNumber);

        // Replaying a stage that is already cleared leaves the count the same, so this is false
        // and the milestones and metrics are skipped.
        var isUpdatedClearCount = beforeClearCount < currentClearCount;

        if (isUpdatedClearCount)
        {
            TrackAppsFlyerMetricsStage();
            TrackAppsFlyerMetricsDayClear();
        }
        
        // クリアカウントが50かつクリアの更新があった場合
        var is50ClearAndUpdateCount = IsClearCount(worldNumber, areaNumber, 50) && isUpdatedClearCount;
        // クリアカウントが25かつクリアの更新があった場合
        var is25ClearAndUpdateCount = IsClearCount(worldNumber, areaNumber, 25) && isUpdatedClearCount && areaNumber < 9;
        
        // 次のMAX ＝ lightiseの１番最後
        CalcNextLevelUnlock(worldNumber, areaNumber);

        // Before a review, the milestones ask for one; after it, the plain milestone types are
        // shown, and a checkpoint clear no longer has its own type.
        if (!IsReviewed)
        {
            if (isInitialClearHintStage)
            {
                return ClearDialogController.ClearDialogType.HintPointAdd;
            }

            // ステージクリアが５０普通にレビュー導入
            if (is50ClearAndUpdateCount)
            {
                return ClearDialogController.ClearDialogType.ReviewRequestWithCompleteLevel;
            }

            // ステージクリアが２５次のレベルをアンロック
            if (is25ClearAndUpdateCount)
            {
                // １番最後のlightiseならボタンに何も設定しない
                if (worldNumber == 1 && areaNumber == LuminousWorldConstant.MaxOfLevel)
                {
                    return ClearDialogController.ClearDialogType.None;
                }
                return ClearDialogController.ClearDialogType.ReviewRequestWithUnlockNextLevel;
            }

            // cpステージクリアでレビュー導入画面が立ち上がる場合
            if (IsCheckPointClear(SceneData.StageNumber))
            {
                // The incentive variant needs level index 1 to have been locked before this clear,
                // the platform to be iOS and incentive review to be enabled.
                return !isNextAreaUnlock && IsIOS && EnableIncentiveReview
                    ? ClearDialogController.ClearDialogType.ReviewRequestWithIncentiveChanceAtLevel2
                    : ClearDialogController.ClearDialogType.ReviewRequest;
            }

        }
        else
        {
            if (isInitialClearHintStage)
            {
                return ClearDialogController.ClearDialogType.HintPointAdd;
            }

            // ステージクリアが５０普通にレビュー導入
            if (is50ClearAndUpdateCount)
            {
                return ClearDialogController.ClearDialogType.CompleteLevel;
            }

            // ステージクリアが２５次のレベルをアンロック
            if (is25ClearAndUpdateCount)
            {
                // １番最後のlightiseなら
                if (worldNumber == 1 && areaNumber == LuminousWorldConstant.MaxOfLevel)
                {
                    return ClearDialogController.ClearDialogType.None;
                }
                return ClearDialogController.ClearDialogType.UnlockNextLevel;
            }
        }

        // 7ステージ毎にヒント付与機会を増やす
        if (IsClearScreenImpressionCount())
        {
            return ClearDialogController.ClearDialogType.HintPointByMovieAdsLuckyChance;
        }

        return ClearDialogController.ClearDialogType.None;
    }

    private static void TrackAppsFlyerMetricsStage()
    {
        // A null event means this world 0 total has no metric; otherwise the event is sent once,
        // recorded and saved so later clears skip it.
        var totalClearCount = StageClearPersistanceInfo.Instance.ClearCountOfWorld(0);
        var metricsType = AppsFlyerEvent.CreateTotalClear(totalClearCount);
        if (metricsType == null)
        {
            return;
        }
        var metricsInstance = MetricsPersistanceInfo.Instance;
        
        if (metricsInstance.ExistRecord(metricsType))
        {
            return;
        }
        AppsFlyerWrapper.TrackEvent(metricsType);
        metricsInstance.AddRecord(metricsType);
        metricsInstance.Save();
    }

    private static void TrackAppsFlyerMetricsDayClear ()
    {
        var totalClearCount = StageClearPersistanceInfo.Instance.ClearCountOfWorld(0);
        var metricsInstance = MetricsPersistanceInfo.Instance;
        // Same once-only pattern, keyed by the days since first boot (measured in UTC) together
        // with the world 0 total.
        var currentDaycount = metricsInstance.GetDayCountFromFirstBoot(DateTime.UtcNow);

        var metricsType = AppsFlyerEvent.CreateDayClearStage(currentDaycount, totalClearCount);
        if (metricsType == null)
        {
            return;
        }
        
        if (metricsInstance.ExistRecord(metricsType))
        {
            return;
        }
        AppsFlyerWrapper.TrackEvent(metricsType);
        metricsInstance.AddRecord(metricsType);
        metricsInstance.Save();
            
    }

    private static bool IsHintStageInitialCleared(int world, int areaNumber, int stageNum)
    {
        if (!Constants.HintStage.Contains(stageNum))
            return false;
        return !StageClearPersistanceInfo.Instance.IsClearStage(world, areaNumber, stageNum);
    }

    private static void SetClearData(int worldNumber, int areaNumber, int stageNum)
    {
        var clearPersistanceInfo = StageClearPersistanceInfo.Instance;
        clearPersistanceInfo.ClearStage(worldNumber, areaNumber, stageNum);
        clearPersistanceInfo.Save(false);
    }

    /// <summary>
    /// 次の画面が最大数より低い場合アンロックする
    /// </summary>
    private static void CalcNextLevelUnlock(int worldNumber, int areaNumber)
    {
        // Needs at least 25 clears in the area. The next index is capped at 9 for world 0 and at
        // MaxLevelNumberLuminous - 1 for world 1: area 8 of world 0 unlocks 9, while area 9 stops.
        // Other worlds have no cap. The next level is unlocked and saved only if it is not already
        // playable.
        var clearPersistanceInfo = StageClearPersistanceInfo.Instance;

        if (clearPersistanceInfo.ClearCountOfLevel(worldNumber, areaNumber) < 25)
        {
            return;
        }
        
        int nextAreaNumber = areaNumber + 1;

        // Lightiseまでなので１つ低い
        var limit = 9;
        
        if(worldNumber == 0 && nextAreaNumber > limit)
            return;
        
        // Lightiseまでなので１つ低い
        var luminousLimit = Constants.MaxLevelNumberLuminous - 1;
        
        if(worldNumber == 1 && nextAreaNumber > luminousLimit)
            return;

        if (!PersistanceInfoHelper.CanPlayLevel(worldNumber, nextAreaNumber))
        {
            clearPersistanceInfo.UnlockLevel(worldNumber, nextAreaNumber);
            clearPersistanceInfo.Save(false);
        }
    }

    private static int ClearCount(int worldNumber, int areaNumber)
    {
        return StageClearPersistanceInfo.Instance.ClearCountOfLevel(worldNumber, areaNumber);
    }

    private static bool IsClearCount(int worldNumber, int areaNumber, int count)
    {
        return ClearCount(worldNumber, areaNumber) == count;
    }

    private static bool IsCheckPointClear(int stageNum)
    {
        return Constants.CheckPointStage.Contains(stageNum);
    }

    private static bool IsAreaUnlock(int worldNumber, int areaNum)
    {
        return PersistanceInfoHelper.CanPlayLevel(worldNumber, areaNum);
    }
    
    private static bool IsClearScreenImpressionCount()
    {
        // True on the 7th, 14th, 21st and later multiples of seven calls to Execute.
        return clearScreenImpressionCount % 7 == 0 && clearScreenImpressionCount != 0;
    }

}
