/*
 * Turns run results into Social leaderboard scores and achievement progress. Float results are
 * rounded to whole numbers because ReportScore takes a long, and each callback ignores whether the
 * report succeeded.
 */
using UnityEngine;

/// <summary>
/// Reports the run to the game services' leaderboards and achievements.
/// </summary>
public static class GameServicesManager
{

    public static void ReportHighScore(float score)
    {
        // Mathf.RoundToInt rounds halves to even, so a score of 1234.5 is reported as 1234.
        ReportScore(Mathf.RoundToInt(score), "<LEADERBOARD_ID_HIGHSCORE>");
    }

    public static void ReportMaxDistance(float distance)
    {
        ReportScore(Mathf.RoundToInt(distance), "<LEADERBOARD_ID_MAX_DISTANCE>");
    }

    public static void ReportMaxOvertakes(int overtakes)
    {
        ReportScore(overtakes, "<LEADERBOARD_ID_MAX_OVERTAKES>");
    }

    public static void ReportMaxDrift(float driftTime)
    {
        ReportScore(Mathf.RoundToInt(driftTime), "<LEADERBOARD_ID_MAX_DRIFT>");
    }

    public static void UnlockAchievement(string achievementId)
    {
        // 100.0 reports the achievement as fully complete.
        Social.ReportProgress(achievementId, 100.0, (bool success) => { });
    }

    static void ReportScore(long score, string leaderboardId)
    {
        Social.ReportScore(score, leaderboardId, (bool success) => { });
    }
}
