/*
 * Scores one run. While the game is Playing, Update samples the player's forward speed every 10
 * frames. Each sample adds speed points, high-speed time, drift time and drift points, ages the
 * close-call timer, pushes the values to the UI, and checks achievement bands. AddCloseCall adds
 * combo-scaled points when the last sample was fast enough. SetGameOver converts the run's totals
 * into cash, saves it, reports to game services and analytics, and then shows either the rate-us
 * dialog or an interstitial ad.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{

    public static ScoreManager instance;

    float minSpeedToScore = 65;
    float highSpeed = 100;
    float speed;
    float score;
    float timeOnHighSpeed;
    float totalTimeOnHighSpeed;

    int closeCallPoints = 100;
    int maxCloseCallPoints = 2500;
    int closeCallCombo;
    float closeCallTimer;
    int totalCloseCalls;
    float closeCallMaxTime = 5f;

    float timeOnDriftMode;
    float totalTimeOnDriftMode;

    int frames;

    int speedInKmH;

    CarControl playerControl;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        playerControl = CarControl.instance;
        // The thresholds are written in km/h and converted to m/s to match speed.z: 65 → about
        // 18.06 and 100 → about 27.78.
        minSpeedToScore = minSpeedToScore / 3.6f;
        highSpeed = highSpeed / 3.6f;
    }

    void Update()
    {
        if (GameController.instance.gameState == GameController.GameState.Playing)
        {
            // Counts only frames while Playing, so pausing freezes the sampling.
            frames++;
            // Updates each 10 frames, with speed of 60fps
            if (frames >= 10)
            {
                frames = 0;
                speed = playerControl.speed.z;

                // Unlock avchiements
                CheckUnlockSpeedAchievement(speed);

                // Speed Score
                if (speed >= minSpeedToScore)
                {
                    // At 30 m/s a sample adds 0.5 + 15 = 15.5, plus 30 − 27.78 ≈ 2.22 from the
                    // high-speed branch, about 17.7 in total.
                    score += 0.5f + speed / 2f;
                }

                // High Speed Time ( > 100)
                if (speed >= highSpeed)
                {
                    // Multiplying by 10 approximates the time of the ten frames since the last
                    // sample, using only the current frame's deltaTime.
                    timeOnHighSpeed += Time.deltaTime * 10;
                    totalTimeOnHighSpeed += Time.deltaTime * 10;
                    score += speed - highSpeed;
                }
                else
                {
                    timeOnHighSpeed = 0;
                    // Dropping below high speed ends the close-call combo, even if the combo timer
                    // is still running.
                    closeCallCombo = 0;
                }

                // Close Call
                if (closeCallTimer > 0f)
                {
                    // The combo survives only while close calls keep arriving within about 5
                    // seconds of each other; otherwise it resets to 0.
                    closeCallTimer -= Time.deltaTime * 10;
                }
                else
                {
                    closeCallCombo = 0;
                }

                // Drift Time
                if (playerControl.driftMode)
                {
                    timeOnDriftMode += Time.deltaTime * 10;
                    totalTimeOnDriftMode += Time.deltaTime * 10;
                    // Drifting adds a flat 15 points per sample, about 90 per second at 60 fps.
                    score += 15;
                }
                else
                {
                    timeOnDriftMode = 0;
                }

                // Update all
                UIManager.instance.UpdateScore(score);
                UIManager.instance.UpdateHighSpeedTime(timeOnHighSpeed);
                UIManager.instance.UpdateDriftTime(timeOnDriftMode);
                UIManager.instance.UpdateCloseCallCombo(closeCallCombo);

                CheckUnlockScoreAchievement(score);
                CheckUnlockDriftAchievement(timeOnDriftMode);
            }
        }
    }

    public void AddCloseCall()
    {
        // Uses the speed from the last 10-frame sample, so a close call counts only if that sample
        // was at or above high speed.
        if (speed >= highSpeed)
        {
            closeCallTimer = closeCallMaxTime;
            closeCallCombo++;
            totalCloseCalls++;
            // Points rise with the combo and stop at the cap: the 3rd call gives 300, and the 25th
            // and later give 2500.
            int pointsCloseCall = closeCallCombo * closeCallPoints;
            if (pointsCloseCall > maxCloseCallPoints)
            {
                pointsCloseCall = maxCloseCallPoints;
            }
            UIManager.instance.UpdateCloseCall(pointsCloseCall);

            score += pointsCloseCall;

            CheckUnlockOvertakeAchievement();
        }
    }

    public void SetGameOver()
    {
        // Cash from distance, close calls, high speed time and drift time
        float distanceRun = playerControl.transform.position.z;
        // Cash is rounded per component: a run to z = 5000 gives 600, each close call gives 10,
        // and 12 s at high speed gives 12 / 0.2 = 60.
        int cashDistance = Mathf.RoundToInt(distanceRun * 0.12f);
        int cashCloseCall = totalCloseCalls * 10;
        int cashOnHighSpeed = Mathf.RoundToInt(totalTimeOnHighSpeed / 0.2f);
        int cashOnDriftMode = Mathf.RoundToInt(totalTimeOnDriftMode / 0.2f);

        int totalCashEarned = cashDistance + cashCloseCall + cashOnHighSpeed + cashOnDriftMode;
        // Total cash in game
        int totalCash = GameData.GetCash();
        totalCash += totalCashEarned;
        GameData.SetCash(totalCash);

        // Set the score on GameOver Menu
        UIManager.instance.ShowGameOverWindow(score, distanceRun, totalCloseCalls, totalTimeOnHighSpeed, totalTimeOnDriftMode, cashDistance, cashCloseCall, cashOnHighSpeed,
            cashOnDriftMode, totalCashEarned, totalCash);

        // Game Services
        GameServicesManager.ReportHighScore(score);
        GameServicesManager.ReportMaxDistance( distanceRun );
        GameServicesManager.ReportMaxOvertakes( totalCloseCalls );
        GameServicesManager.ReportMaxDrift( totalTimeOnDriftMode );

        // Analytics
        AnalyticsIntegration.instance.EventRunFinished(distanceRun / 1000, Mathf.RoundToInt(score), totalCloseCalls, totalTimeOnDriftMode, totalCashEarned);

        // The per-day play count is kept on NumPlaysData and saved after each finished run.
        NumPlaysData.instance.numPlays++;
        GameData.SetNumPlaysToday(NumPlaysData.instance.numPlays);

        // Show ads
        bool toShow = true;
        // Rate US
        if (GameData.GetShowRateUsDialog())
        {
            // New record today
            float bestDistanceToday = GameData.GetBestDistanceToday();
            // The dialog is considered only on a new best distance for the day, and needs at least
            // 2 plays and 2 days recorded on NumPlaysData.
            if (distanceRun > bestDistanceToday)
            {
                GameData.SetBestDistanceToday(distanceRun);
                // Conditions to show the menu
                if (NumPlaysData.instance.numPlays >= 2 && NumPlaysData.instance.numDays >= 2)
                {
                    UIManager.instance.ShowRateUsDialog();
                    toShow = false;
                }
            }
        }
        // Showing the rate-us dialog suppresses the ad for this run; otherwise the ad plays once
        // the cooldown is at or below 0, and the cooldown is reset.
        if (AdsInit.instance.adsCoolDown <= 0 && toShow)
        {
            AdsManager.ShowInterstitialAd();
            AdsInit.instance.ResetAdsCoolDown();
        }
    }

    public void CheckUnlockOvertakeAchievement()
    {
        // Called once per counted close call, so each count passes through a band; the two-wide
        // bands match once at entry and once more one call later.
        if (totalCloseCalls >= 10 && totalCloseCalls < 12)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_OVERTAKE_10>");
        }
        else if (totalCloseCalls >= 25 && totalCloseCalls < 27)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_OVERTAKE_25>");
        }
        else if (totalCloseCalls >= 50 && totalCloseCalls < 52)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_OVERTAKE_50>");
        }
        else if (totalCloseCalls >= 100 && totalCloseCalls < 102)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_OVERTAKE_100>");
        }
        else if (totalCloseCalls >= 150 && totalCloseCalls < 152)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_OVERTAKE_150>");
        }
    }

    public void CheckUnlockSpeedAchievement(float speed)
    {
        // Only speeds inside a band unlock: 35 m/s → 126 km/h hits the 120 band, while 36 m/s →
        // 129.6 → 130 falls between bands.
        speedInKmH = Mathf.RoundToInt(speed * 3.6f);
        if (speedInKmH >= 100 && speedInKmH < 110)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_SPEED_100>");
        }
        else if (speedInKmH >= 120 && speedInKmH < 130)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_SPEED_120>");
        }
        else if (speedInKmH >= 150 && speedInKmH < 160)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_SPEED_150>");
        }
        else if (speedInKmH >= 175 && speedInKmH < 185)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_SPEED_175>");
        }
        else if (speedInKmH >= 200 && speedInKmH < 210)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_SPEED_200>");
        }
        else if (speedInKmH >= 220 && speedInKmH < 230)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_SPEED_220>");
        }
    }

    public void CheckUnlockScoreAchievement(float score)
    {
        // Bands are exclusive at both ends and checked on every sample, so a score that jumps over
        // a band during one sample does not unlock it.
        if (score > 25000 && score < 35000)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_SCORE_30K>");
        }
        else if (score > 50000 && score < 60000)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_SCORE_55K>");
        }
        else if (score > 100000 && score < 110000)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_SCORE_100K>");
        }
        else if (score > 250000 && score < 260000)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_SCORE_250K>");
        }
    }

    public void CheckUnlockDriftAchievement(float timeOnDriftMode)
    {
        // Uses the current drift streak, which resets to 0 when drifting stops, not the run total.
        if (timeOnDriftMode >= 10f && timeOnDriftMode < 11f)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_DRIFT_10S>");
        }
        else if (timeOnDriftMode >= 20f && timeOnDriftMode < 21f)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_DRIFT_20S>");
        }
        else if (timeOnDriftMode >= 50f && timeOnDriftMode < 51f)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_DRIFT_50S>");
        }
        else if (timeOnDriftMode >= 100f && timeOnDriftMode < 101f)
        {
            GameServicesManager.UnlockAchievement("<ACHIEVEMENT_ID_DRIFT_100S>");
        }
    }
}
