// Stand-in for the IronSource ad-mediation plugin (not rebuilt, prints one line a call).
using SdkStandIn;

public static class IronSourcePlugin
{
    public static void OnPause()
    {
        SdkCalls.Print("[IronSource] OnPause");
    }

    public static void OnResume()
    {
        SdkCalls.Print("[IronSource] OnResume");
    }
}
