// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity's game-service API; not rebuilt): a local player
// that always signs in; scores and achievement progress kept in memory and printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly LocalUser user = new LocalUser();
        private static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        private static readonly Dictionary<string, double> progresses = new Dictionary<string, double>();

        /// <summary>
        /// Unlike Unity, where this state lasts for the process, an engine-loop reset here signs
        /// the user out and drops all scores and progress.
        /// </summary>
        static Social()
        {
            EngineLoop.OnReset += () =>
            {
                user.authenticated = false;
                scores.Clear();
                progresses.Clear();
            };
        }

        public static ILocalUser localUser
        {
            get { return user; }
        }

        // The best score of each board is kept.
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.WriteLine("[Social] ReportScore " + board + " " + score);
            scores[board] = scores.TryGetValue(board, out long old) ? Math.Max(old, score) : score;
            callback?.Invoke(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Console.WriteLine("[Social] ReportProgress " + achievementID + " " + progress.ToString(CultureInfo.InvariantCulture));
            progresses[achievementID] = progresses.TryGetValue(achievementID, out double old) ? Math.Max(old, progress) : progress;
            callback?.Invoke(true);
        }

        /// <summary>
        /// Unity opens the platform's native leaderboard view; this stub prints each board's best
        /// score.
        /// </summary>
        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("[Social] ShowLeaderboardUI (" + scores.Count + " boards)");
            foreach (KeyValuePair<string, long> kv in scores)
            {
                Console.WriteLine("[Social] leaderboard " + kv.Key + ": " + kv.Value);
            }
        }

        public static void ShowAchievementsUI()
        {
            Console.WriteLine("[Social] ShowAchievementsUI (" + progresses.Count + " achievements)");
            foreach (KeyValuePair<string, double> kv in progresses)
            {
                Console.WriteLine("[Social] achievement " + kv.Key + ": " + kv.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public string userName
            {
                get { return "LocalPlayer"; }
            }

            public string id
            {
                get { return "local"; }
            }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }
    }
}
