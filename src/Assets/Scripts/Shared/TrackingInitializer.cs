/*
 * Sets up the AppsFlyer tracker at startup, then on startup and on each resume tracks a per-day
 * event counted from the first boot, sending each day event at most once. On resume it also
 * reports the previous day's stage-clear count, prunes stored records and saves the persisted
 * metrics. appsFlyerInitialized gates the resume work so nothing is tracked before Start has
 * finished setup. Pause and resume are also forwarded to IronSourcePlugin.
 */
using System;
using System.Collections;
using UnityEngine;

public class TrackingInitializer : MonoBehaviour
{
    static readonly string AppsFlyerDevKey = "YOUR_APPSFLYER_DEV_KEY";

    static readonly string AppleAppID = "YOUR_APPLE_APP_ID";

    static readonly string AndroidPackageName = "com.example.app";

    static readonly string AndroidGCMSenderId = "YOUR_GCM_SENDER_ID";

    private bool tokenSent = false;

    private bool appsFlyerInitialized = false;

    private IEnumerator Start()
    {
        AppsFlyer.setAppsFlyerKey (AppsFlyerDevKey);

        AppsFlyer.setIsDebug (UnityEngine.Debug.isDebugBuild);

        // Setup failures are logged through GAWrapper instead of being thrown, and the flag below
        // is set anyway, so day tracking still proceeds.
        try
        {
            AppsFlyer.setAppID(AndroidPackageName);
            AppsFlyer.init(AppsFlyerDevKey);
            AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");
            AppsFlyer.setGCMProjectNumber(AndroidGCMSenderId);
        }
        catch (Exception e)
        {
            GAWrapper.LogException(e.StackTrace, false);
        }

        appsFlyerInitialized = true;

        TrackMetricsDayEvent(DateTime.UtcNow);

        yield return null;

    }


    /// <summary>
    /// Unity passes true when the app goes to the background and false when it returns.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (appsFlyerInitialized)
            {
                var utcNow = DateTime.UtcNow;

                TrackMetricsDayEvent(utcNow);

                TrackYesterdayPlayCount(utcNow);
                CleanPersistanceData(utcNow);

                MetricsPersistanceInfo.Instance.Save();
            }
        }

        if (pauseStatus)
        {
            IronSourcePlugin.OnPause();
        }
        else
        {
            IronSourcePlugin.OnResume();
        }
    }

    static void TrackMetricsDayEvent(DateTime utcNow)
    {
        var info = MetricsPersistanceInfo.Instance;

        info.SaveFirstBootTimeIfNotExist(utcNow);

        var dayCount = info.GetDayCountFromFirstBoot(utcNow);

        var dayEvent = AppsFlyerEvent.CreateDay(dayCount);
        // A null event means CreateDay defines no event for this day count, so nothing is sent.
        if (dayEvent == null)
        {
            return;
        }

        // The stored record keeps each day event to a single send across launches and resumes.
        if (info.ExistRecord(dayEvent))
        {
            return;
        }

        AppsFlyerWrapper.TrackEvent(dayEvent);
        info.AddRecord(dayEvent);
    }

    static void TrackYesterdayPlayCount(DateTime utcNow)
    {
        var metricsInfo = MetricsPersistanceInfo.Instance;

        var dayCount = metricsInfo.GetDayCountFromFirstBoot(utcNow);
        // Day 0 is the first-boot day, so there is no earlier day to report; on day 3, the count
        // for day 2 is logged.
        if (dayCount == 0)
        {
            return;
        }

        int yesterday = dayCount - 1;

        GAWrapper.LogYesterdayPlayCount(metricsInfo.StageClearCountOfDay(yesterday));
    }

    static void CleanPersistanceData(DateTime utcNow)
    {
        var metricsInfo = MetricsPersistanceInfo.Instance;

        var dayCount = metricsInfo.GetDayCountFromFirstBoot(utcNow);

        int previousDay = dayCount - 1;

        // Pruning only runs from day 2 onward, when previousDay is at least 1.
        if (previousDay > 0)
        {
            metricsInfo.DeletePreviousDayRecord(dayCount);
        }
    }
}
