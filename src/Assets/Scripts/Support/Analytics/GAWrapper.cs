// The game's analytics front: turns each game event into one (category, action, label, value) event of the analytics client.
using Main.Game;

/// <summary>
/// Each method is one call to AnalyticsClient. Enum members are sent through ToString, so renaming
/// a member changes the name that is logged.
/// </summary>
public static class GAWrapper
{
    // The free hint earned by a video has no store product: the shop logs it under this id.
    public const string FakeProductIdHint1 = "free_hint_1";

    /// <summary>
    /// The member names are sent as the action strings, for example "clear_stage".
    /// </summary>
    public enum StageClearEventAction
    {
        play_stage,
        today_first_play_stage,
        reset_stage,
        undo_stage,
        use_hint,
        today_first_use_hint,
        clear_stage,
        clear_time,
        exit_stage,
        exit_time,
    }

    public enum DialogEventAction
    {
        request,
        all_clear,
        next_level_open,
        level2_unlock,
        level2_unlock_chance,
    }

    public enum DialogEventLabel
    {
        show,
        tap,
    }

    public enum ScreenName
    {
        GameClear,
    }

    public enum ShopLabel
    {
        tap,
        success,
        failure,
    }

    public enum RecommendDialogAction
    {
        get_hint,
        no_hint,
    }

    public enum RecommendDialogLabel
    {
        show,
        tap,
    }

    /// <summary>
    /// World 0, level 3, stage 12 gives "0-3-12". The numbers are used exactly as the callers pass
    /// them.
    /// </summary>
    static string StageLabel(int world, int level, int stage)
    {
        return world + "-" + level + "-" + stage;
    }

    /// <summary>
    /// The value defaults to 0 for events that carry no number.
    /// </summary>
    public static void LogStageEvent(StageClearEventAction action, int world, int level, int stage, long value = 0)
    {
        AnalyticsClient.LogEvent("stage", action.ToString(), StageLabel(world, level, stage), value);
    }

    public static void LogStageStart(int world, int level, int stage)
    {
        AnalyticsClient.LogEvent("progression", "start", StageLabel(world, level, stage), 0);
    }

    public static void LogStageFinish(int world, int level, int stage, int timeSec)
    {
        // The finish event carries the time in seconds as its value. Start and exit send 0.
        AnalyticsClient.LogEvent("progression", "finish", StageLabel(world, level, stage), timeSec);
    }

    public static void LogStageExit(int world, int level, int stage)
    {
        AnalyticsClient.LogEvent("progression", "exit", StageLabel(world, level, stage), 0);
    }

    public static void LogState(SceneData.GameState state)
    {
        // The game state's enum name is logged as the screen name.
        AnalyticsClient.LogScreen(state.ToString());
    }

    public static void LogScreen(ScreenName screen)
    {
        AnalyticsClient.LogScreen(screen.ToString());
    }

    public static void LogDialogEvent(DialogEventAction action, DialogEventLabel label)
    {
        AnalyticsClient.LogEvent("dialog", action.ToString(), label.ToString(), 0);
    }

    public static void LogShopEvent(string productId, ShopLabel label)
    {
        // The product id is the action and the outcome is the label. FakeProductIdHint1 fills the
        // product id for the video hint.
        AnalyticsClient.LogEvent("shop", productId, label.ToString(), 0);
    }

    public static void LogRecommendButton(RecommendDialogAction action, RecommendDialogLabel label)
    {
        AnalyticsClient.LogEvent("recommend", action.ToString(), label.ToString(), 0);
    }

    public static void LogRecommendAppButton(string appId, RecommendDialogLabel label)
    {
        AnalyticsClient.LogEvent("recommend_app", appId, label.ToString(), 0);
    }

    // The daily bonus gives one hint.
    public static void LogDailyBonusEvent()
    {
        AnalyticsClient.LogEvent("daily_bonus", "get", "hint", 1);
    }

    public static void LogYesterdayPlayCount(int clearCount)
    {
        // The count is sent both as the label and as the value: 7 gives the label "7" and the
        // value 7.
        AnalyticsClient.LogEvent("metrics", "yesterday_play_count", clearCount.ToString(), clearCount);
    }

    public static void LogException(string description, bool isFatal)
    {
        AnalyticsClient.LogException(description, isFatal);
    }
}
