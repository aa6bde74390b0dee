// Stand-in for the analytics client behind GAWrapper (Google Analytics plugin; not rebuilt, prints one line a call).
using SdkStandIn;

public static class AnalyticsClient
{
    public static void LogEvent(string category, string action, string label, long value)
    {
        SdkCalls.Print("[GA] " + category + " " + action + " " + label + " " + value);
    }

    public static void LogScreen(string screenName)
    {
        SdkCalls.Print("[GA] screen " + screenName);
    }

    public static void LogException(string description, bool isFatal)
    {
        SdkCalls.Print("[GA] exception " + description + " " + isFatal);
    }
}
