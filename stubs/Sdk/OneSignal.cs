// Stand-in for the OneSignal Unity SDK (push notifications; not rebuilt, prints one line a call, no notification ever arrives).
using System;
using SdkStandIn;

public static class OneSignal
{
    public enum LOG_LEVEL
    {
        NONE,
        DEBUG
    }

    public static UnityBuilder StartInit(string appId)
    {
        SdkCalls.Print("[OneSignal] StartInit " + appId);
        return new UnityBuilder();
    }

    public static void SetLogLevel(LOG_LEVEL logLevel, LOG_LEVEL visualLevel)
    {
        SdkCalls.Print("[OneSignal] SetLogLevel " + logLevel + " " + visualLevel);
    }

    public class UnityBuilder
    {
        public UnityBuilder HandleNotificationOpened(Action<OSNotificationOpenedResult> handler)
        {
            SdkCalls.Print("[OneSignal] HandleNotificationOpened");
            return this;
        }

        public void EndInit()
        {
            SdkCalls.Print("[OneSignal] EndInit");
        }
    }
}

public class OSNotificationOpenedResult
{
}
