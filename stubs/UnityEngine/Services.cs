// Stand-ins for outside services, not the services themselves: game services (no sign-in),
// analytics and ads. They keep what they are sent, for the example and the tests to read, and
// print nothing (see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Social
    {
        public static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
        public static readonly HashSet<string> unlockedAchievements = new HashSet<string>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!bestScores.TryGetValue(board, out long best) || score > best) bestScores[board] = score;
            callback(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (progress >= 100.0) unlockedAchievements.Add(achievementID);
            callback(true);
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static readonly List<(string name, IDictionary<string, object> data)> events =
            new List<(string name, IDictionary<string, object> data)>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            events.Add((customEventName, eventData));
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static int shownCount;

        public static void Show() => shownCount++;
    }
}
