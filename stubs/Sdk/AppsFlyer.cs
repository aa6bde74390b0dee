// Stand-in for the AppsFlyer Unity SDK (install attribution; not rebuilt, prints one line a call, every install is organic).
using System.Collections.Generic;
using System.Linq;
using SdkStandIn;
using UnityEngine;

public static class AppsFlyer
{
    const string OrganicConversion = "{\"af_status\":\"Organic\",\"af_message\":\"organic install\"}";

    public static void setAppsFlyerKey(string key)
    {
        SdkCalls.Print("[AppsFlyer] setAppsFlyerKey " + key);
    }

    public static void setIsDebug(bool isDebug)
    {
        SdkCalls.Print("[AppsFlyer] setIsDebug " + isDebug);
    }

    public static void setAppID(string appId)
    {
        SdkCalls.Print("[AppsFlyer] setAppID " + appId);
    }

    public static void init(string devKey)
    {
        SdkCalls.Print("[AppsFlyer] init " + devKey);
    }

    public static void setGCMProjectNumber(string projectNumber)
    {
        SdkCalls.Print("[AppsFlyer] setGCMProjectNumber " + projectNumber);
    }

    // The conversion data goes, on the next frame, to the GameObject of that name as Unity's SendMessage.
    public static void loadConversionData(string callbackObjectName)
    {
        SdkCalls.Print("[AppsFlyer] loadConversionData " + callbackObjectName);
        SdkCalls.NextFrame(() =>
        {
            var callbackObject = GameObject.Find(callbackObjectName);
            if (callbackObject != null)
            {
                callbackObject.SendMessage("didReceiveConversionData", OrganicConversion);
            }
        });
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> values)
    {
        var pairs = values == null ? "" : string.Join(",", values.Select(pair => pair.Key + "=" + pair.Value));
        SdkCalls.Print("[AppsFlyer] trackRichEvent " + eventName + " {" + pairs + "}");
    }
}
