// The device's haptic feedback, given only while the player has feedback turned on.
public static class HapticFeedback
{
    public static void Generate(Haptic.FeedBackType type)
    {
        if (!ApplicationPersistanceInfo.Instance.FeedbackEnable) return;
        Haptic.HapticPlugin.Generate(type);
    }
}
