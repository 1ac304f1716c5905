// Stand-in for the Google Play Games plugin and Unity's Social API (no sign-in service): keeps achievements and best scores and answers the callbacks.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

        /// <summary>Host-readable: each achievement's progress in percent (from ReportProgress) and its steps (from IncrementAchievement).</summary>
        public static readonly Dictionary<string, double> AchievementProgress = new Dictionary<string, double>();
        public static readonly Dictionary<string, int> AchievementSteps = new Dictionary<string, int>();
        /// <summary>Host-readable: each leaderboard's best score.</summary>
        public static readonly Dictionary<string, long> BestScores = new Dictionary<string, long>();

        public static PlayGamesClientConfiguration Configuration { get; private set; }
        public static bool Activated { get; private set; }
        public static bool Authenticated { get; internal set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Configuration = configuration;
        }

        public static void Activate()
        {
            // Only sets a flag here; the plugin's Activate also makes Google Play Games the
            // platform behind Social.
            Activated = true;
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (Authenticated)
            {
                int total;
                AchievementSteps.TryGetValue(achievementID, out total);
                AchievementSteps[achievementID] = total + steps;
            }
            callback?.Invoke(Authenticated);
        }

        /// <summary>Host side: signed out, nothing reported.</summary>
        public static void Reset()
        {
            AchievementProgress.Clear();
            AchievementSteps.Clear();
            BestScores.Clear();
            Configuration = null;
            Activated = false;
            Authenticated = false;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get { return GooglePlayGames.PlayGamesPlatform.Authenticated; } }

            public void Authenticate(Action<bool> callback)
            {
                // Signs in at once and always succeeds in this stub; the real Authenticate goes
                // through a sign-in that can fail and report false.
                GooglePlayGames.PlayGamesPlatform.Authenticated = true;
                Debug.Log("[social] signed in");
                callback?.Invoke(true);
            }
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (localUser.authenticated)
            {
                double old;
                GooglePlayGames.PlayGamesPlatform.AchievementProgress.TryGetValue(achievementID, out old);
                GooglePlayGames.PlayGamesPlatform.AchievementProgress[achievementID] = Math.Max(old, progress);
            }
            callback?.Invoke(localUser.authenticated);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (localUser.authenticated)
            {
                long best;
                if (!GooglePlayGames.PlayGamesPlatform.BestScores.TryGetValue(board, out best) || score > best)
                {
                    GooglePlayGames.PlayGamesPlatform.BestScores[board] = score;
                }
            }
            callback?.Invoke(localUser.authenticated);
        }

        public static void ShowAchievementsUI()
        {
            if (!localUser.authenticated)
            {
                Debug.Log("[social] achievements: not signed in");
                return;
            }
            // Logs the recorded progress, with the ids from both dictionaries merged and sorted,
            // instead of opening the achievements screen as the real call does.
            var ids = new SortedSet<string>(GooglePlayGames.PlayGamesPlatform.AchievementProgress.Keys);
            ids.UnionWith(GooglePlayGames.PlayGamesPlatform.AchievementSteps.Keys);
            Debug.Log("[social] achievements: " + ids.Count);
            foreach (string id in ids)
            {
                double progress;
                int steps;
                GooglePlayGames.PlayGamesPlatform.AchievementProgress.TryGetValue(id, out progress);
                GooglePlayGames.PlayGamesPlatform.AchievementSteps.TryGetValue(id, out steps);
                Debug.Log("[social]   " + id + " progress " + progress + "% steps " + steps);
            }
        }

        public static void ShowLeaderboardUI()
        {
            if (!localUser.authenticated)
            {
                Debug.Log("[social] leaderboards: not signed in");
                return;
            }
            // Logs the best scores instead of opening the leaderboard screen.
            var boards = new SortedDictionary<string, long>(GooglePlayGames.PlayGamesPlatform.BestScores);
            Debug.Log("[social] leaderboards: " + boards.Count);
            foreach (KeyValuePair<string, long> board in boards)
            {
                Debug.Log("[social]   " + board.Key + " best " + board.Value);
            }
        }
    }
}
