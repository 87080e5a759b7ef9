// Stand-ins for Unity's scene loading, Unity Analytics, Unity Ads and the Social leaderboards.
// No outside service is reached: each keeps what it was asked for in Host.Asked.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SceneManagement
{
    // There are no scenes here: it notes the scene asked for.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.Asked.Add("scene " + sceneName); }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Host.Asked.Add("analytics " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    // No ad service: no ad is ready, and Show answers Failed, unless SetReady (a test's own call) made one ready.
    public static class Advertisement
    {
        internal static Dictionary<string, ShowResult> ready = new Dictionary<string, ShowResult>();

        public static void SetReady(string placementId, ShowResult result) { ready[placementId] = result; }

        public static bool IsReady(string placementId) { return ready.ContainsKey(placementId); }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            var result = ready.TryGetValue(placementId, out var r) ? r : ShowResult.Failed;
            Host.Asked.Add("ad " + placementId + ": " + result);
            showOptions.resultCallback?.Invoke(result);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { Today, Week, AllTime }

    public interface IScore
    {
        long value { get; set; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        TimeScope timeScope { get; set; }
        IScore localUserScore { get; }
        void LoadScores(Action<bool> callback);
    }
}

namespace UnityEngine
{
    // The leaderboards, kept in memory with the time of each score.
    public static class Social
    {
        internal static List<(string board, long value, DateTime time)> scores = new List<(string, long, DateTime)>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            scores.Add((board, score, DateTime.Now));
            Host.Asked.Add("score " + score + " to " + board);
            callback?.Invoke(true);
        }

        public static ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

        class Score : IScore
        {
            public long value { get; set; }
        }

        class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public TimeScope timeScope { get; set; }
            public IScore localUserScore { get; private set; }

            // The player's best within the time scope, none where there is no score.
            public void LoadScores(Action<bool> callback)
            {
                var since = timeScope == TimeScope.Today ? DateTime.Today : timeScope == TimeScope.Week ? DateTime.Now.AddDays(-7) : DateTime.MinValue;
                var mine = scores.Where(s => s.board == id && s.time >= since).ToList();
                localUserScore = mine.Count == 0 ? null : new Score { value = mine.Max(s => s.value) };
                callback(true);
            }
        }
    }
}
