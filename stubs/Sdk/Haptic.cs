// Stand-in for the Haptic device plugin (taptic feedback; not rebuilt, always supported, prints each vibration).
namespace Haptic
{
    public enum FeedBackType
    {
        ImpactMedium,
        NortificationSuccess,
        NortificationError
    }

    public static class HapticPlugin
    {
        public static bool IsSupported()
        {
            return true;
        }

        public static void Generate(FeedBackType type)
        {
            SdkStandIn.SdkCalls.Print("[Haptic] " + type);
        }
    }
}
