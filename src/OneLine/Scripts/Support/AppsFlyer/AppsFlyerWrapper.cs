// Sends the game's milestone events through the AppsFlyer SDK.
public static class AppsFlyerWrapper
{
    public static void TrackEvent(AppsFlyerEvent appsFlyerEvent)
    {
        AppsFlyer.trackRichEvent(appsFlyerEvent.EventName, appsFlyerEvent.Values);
    }
}
