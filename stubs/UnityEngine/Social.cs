// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a local
// platform in place of the sign-in and leaderboard services. Authentication succeeds, reported
// scores and progress are kept, loading achievements gives the progress kept, and the leaderboard
// and achievements UIs print what is kept.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Only authenticated is declared here. Unity's ILocalUser also has the user's name, id,
    /// friends and more.
    /// </summary>
    public interface ILocalUser
    {
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void Authenticate(ILocalUser user, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
    }

    public class Local : ISocialPlatform
    {
        class User : ILocalUser
        {
            public bool authenticated { get; set; }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
        }

        readonly User user = new User();

        public Dictionary<string, long> Scores { get; } = new Dictionary<string, long>();
        public Dictionary<string, double> Progress { get; } = new Dictionary<string, double>();

        public ILocalUser localUser { get { return user; } }

        public void Authenticate(ILocalUser localUser, Action<bool> callback)
        {
            user.authenticated = true;
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Scores[board] = score;
            callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Progress[achievementID] = progress;
            callback(true);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(Progress.Select(p => (IAchievement)new Achievement { id = p.Key, percentCompleted = p.Value }).ToArray());
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboard:" + (Scores.Count == 0 ? " no score" : ""));
            foreach (var s in Scores)
            {
                Debug.Log("  " + s.Key + " " + s.Value);
            }
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Achievements:" + (Progress.Count == 0 ? " none" : ""));
            foreach (var p in Progress)
            {
                Debug.Log("  " + p.Key + " " + p.Value);
            }
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Only Active and localUser are offered. Unity's Social also has static shortcuts such as
    /// ReportScore and ShowLeaderboardUI.
    /// </summary>
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();

        public static ILocalUser localUser { get { return Active.localUser; } }
    }
}
