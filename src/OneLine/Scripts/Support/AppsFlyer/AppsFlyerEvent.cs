// A milestone event sent once to AppsFlyer (day N since the first boot, total clears, clears within the first days).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AppsFlyerEvent
{
    // days since the first boot (0 = the install day)
    static readonly int[] MilestoneDays = { 1, 2, 3, 7, 14, 30 };
    static readonly int[] MilestoneTotalClears = { 10, 30, 50, 100, 200, 300, 500 };
    // clears reaching these counts within the first 1, 3 or 7 days
    static readonly int[] DayClearWindows = { 1, 3, 7 };
    static readonly int[] DayClearCounts = { 10, 30 };

    [SerializeField]
    string eventName;
    [SerializeField]
    int day = -1;
    [SerializeField]
    int clearCount = -1;

    AppsFlyerEvent(string eventName, int day, int clearCount)
    {
        this.eventName = eventName;
        this.day = day;
        this.clearCount = clearCount;
    }

    public string EventName { get { return eventName; } }

    public Dictionary<string, string> Values
    {
        get
        {
            var values = new Dictionary<string, string>();
            if (day >= 0) values["day"] = day.ToString();
            if (clearCount >= 0) values["clear_count"] = clearCount.ToString();
            return values;
        }
    }

    public static AppsFlyerEvent CreateDay(int dayCount)
    {
        if (Array.IndexOf(MilestoneDays, dayCount) < 0) return null;
        return new AppsFlyerEvent("day_" + dayCount, dayCount, -1);
    }

    public static AppsFlyerEvent CreateTotalClear(int totalClearCount)
    {
        if (Array.IndexOf(MilestoneTotalClears, totalClearCount) < 0) return null;
        return new AppsFlyerEvent("total_clear_" + totalClearCount, -1, totalClearCount);
    }

    // The smallest window that holds dayCount, when the clears just reached a milestone count.
    public static AppsFlyerEvent CreateDayClearStage(int dayCount, int totalClearCount)
    {
        if (Array.IndexOf(DayClearCounts, totalClearCount) < 0) return null;
        foreach (var window in DayClearWindows)
        {
            if (dayCount < window)
            {
                return new AppsFlyerEvent("day" + window + "_clear_" + totalClearCount, window, totalClearCount);
            }
        }
        return null;
    }

    public override bool Equals(object obj)
    {
        var other = obj as AppsFlyerEvent;
        return other != null && other.eventName == eventName && other.day == day && other.clearCount == clearCount;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(eventName, day, clearCount);
    }
}
