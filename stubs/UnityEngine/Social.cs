// A plain stand-in for the Unity engine, written for this project: the platform's sign-in and
// leaderboard service is not rebuilt. Nobody is signed in, so it loads nothing and reports nothing.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
    }

    public interface IScore
    {
        string userID { get; }
        string formattedValue { get; }
        DateTime date { get; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static void LoadAchievements(Action<IAchievement[]> callback) => callback(new IAchievement[0]);

        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) => callback(new IScore[0]);

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback(false);
    }
}
