/*
 * Sends Unity Analytics custom events. Each method packs its arguments into a name-to-value
 * dictionary under a fixed event name, and other scripts reach it through the static instance set
 * in Awake.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

/// <summary>
/// Sends one custom analytics event when a run starts and one when it ends.
/// </summary>
public class AnalyticsIntegration : MonoBehaviour
{

    public static AnalyticsIntegration instance;

    void Awake()
    {
        instance = this;
    }

    public void EventRunStarted(string carName, string sceneName)
    {
        Analytics.CustomEvent("RunStarted", new Dictionary<string, object>
        {
            { "car", carName },
            { "scene", sceneName },
        });
    }

    /// <summary>
    /// All five values go into one event as boxed objects, so each keeps its int or float type.
    /// </summary>
    public void EventRunFinished(float distanceKm, int score, int closeCalls, float driftTime, int cashEarned)
    {
        Analytics.CustomEvent("RunFinished", new Dictionary<string, object>
        {
            { "distance", distanceKm },
            { "score", score },
            { "closeCalls", closeCalls },
            { "driftTime", driftTime },
            { "cashEarned", cashEarned },
        });
    }
}
