// Sign-in, leaderboards and achievements of the platform's game service, through Unity's Social API.
using System;
using UnityEngine;

public class GameServiceHelper
{
    // one leaderboard per world (index = world number, 0-based): the world's total clear count
    static readonly string[] LeaderboardIds = { "oneline.leaderboard.world1", "oneline.leaderboard.world2" };

    // achievements: a level's clears reaching 25 (next level open) and 50 (level complete); a world's total clears
    const string LevelAchievementIdFormat = "oneline.achievement.world{0}.level{1}.clear{2}";
    static readonly int[] LevelMilestones = { 25, 50 };
    const string TotalAchievementIdFormat = "oneline.achievement.world{0}.total{1}";
    static readonly int[] TotalMilestones = { 100, 250, 500 };

    public static GameServiceHelper Create()
    {
        return new GameServiceHelper();
    }

    public void Auth(Action<bool> callback)
    {
        if (Social.localUser.authenticated)
        {
            if (callback != null) callback(true);
            return;
        }
        Social.localUser.Authenticate(success =>
        {
            if (callback != null) callback(success);
        });
    }

    public void ShowLeaderboardUI()
    {
        Social.ShowLeaderboardUI();
    }

    public void ShowAchievementsUI()
    {
        Social.ShowAchievementsUI();
    }

    // world: 0-based
    public void SubmitLeaderBoard(int world, int score, Action<bool> callback)
    {
        Auth(success =>
        {
            if (!success)
            {
                if (callback != null) callback(false);
                return;
            }
            Social.ReportScore(score, LeaderboardIds[world], reported =>
            {
                if (callback != null) callback(reported);
            });
        });
    }

    // world: 0-based, area: 1-based; areaClearCount: clears of that level; totalClearCount: clears of the world.
    public void SubmitStageClearAchievement(int world, int area, int areaClearCount, int totalClearCount, Action<bool> callback)
    {
        Auth(success =>
        {
            if (!success)
            {
                if (callback != null) callback(false);
                return;
            }

            foreach (var milestone in LevelMilestones)
            {
                var id = string.Format(LevelAchievementIdFormat, world + 1, area, milestone);
                Social.ReportProgress(id, Progress(areaClearCount, milestone), null);
            }
            foreach (var milestone in TotalMilestones)
            {
                var id = string.Format(TotalAchievementIdFormat, world + 1, milestone);
                Social.ReportProgress(id, Progress(totalClearCount, milestone), null);
            }
            if (callback != null) callback(true);
        });
    }

    static double Progress(int count, int milestone)
    {
        return Math.Min(100.0, 100.0 * count / milestone);
    }
}
