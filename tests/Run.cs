using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a run through the race scene that the example loads, and plays it.</summary>
static class Run
{
    public static CarControl Car => CarControl.instance;
    public static UIManager UI => UIManager.instance;

    /// <summary>A fresh game: nothing saved, the same traffic each time (seed 3 puts the ramp on
    /// the first block), and the stand-in services emptied.</summary>
    public static void Start(CarControl.ControlType control = CarControl.ControlType.Touch, System.Action saved = null)
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(3);
        Social.bestScores.Clear();
        Social.unlockedAchievements.Clear();
        Analytics.events.Clear();
        Advertisement.shownCount = 0;
        GameData.SetControlType(control);
        saved?.Invoke();
        RaceScene.Load();
    }

    public static void Countdown() => Engine.Seconds(3.1f);

    /// <summary>Traffic passes through the player's car.</summary>
    public static void Ghost(bool ghost = true) => Car.GetComponent<BoxCollider>().enabled = !ghost;

    public static void ClearTraffic(GameObject keep = null)
    {
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Car").Concat(GameObject.FindGameObjectsWithTag("Obstacle")))
        {
            if (g != keep) g.SetActive(false);
        }
    }

    /// <summary>Movement starts one frame late (FixedUpdate runs before the Update that reads
    /// the input), so positions are compared within a fifth of a metre.</summary>
    public static void Near(float expected, float actual) => Assert.InRange(actual, expected - 0.2f, expected + 0.2f);

    /// <summary>Holds the named buttons (Up, Down, Left, Right) for that many seconds.</summary>
    public static void Hold(float seconds, params string[] names)
    {
        ControlButton[] buttons = names.Select(n => GameObject.Find("Button" + n).GetComponent<ControlButton>()).ToArray();
        foreach (ControlButton b in buttons) b.OnPointerDown(null);
        Engine.Seconds(seconds);
        foreach (ControlButton b in buttons) b.OnPointerUp(null);
    }

    /// <summary>Puts a pooled car (or obstacle) at that offset from the player.</summary>
    public static GameObject Place(string tag, float dx, float dz)
    {
        GameObject traffic = GameObject.FindGameObjectWithTag(tag);
        traffic.transform.position = Car.transform.position + new Vector3(dx, 0, dz);
        return traffic;
    }

    public static void Crash(float secondsDriven = 1f)
    {
        Countdown();
        Ghost();
        Hold(secondsDriven, "Up");
        Ghost(false);
        Place("Car", 0, 6);
        Engine.Seconds(1);
    }

    /// <summary>What Debug.Log wrote while the action ran.</summary>
    public static string Log(System.Action action)
    {
        TextWriter console = System.Console.Out;
        StringWriter log = new StringWriter();
        System.Console.SetOut(log);
        try { action(); } finally { System.Console.SetOut(console); }
        return log.ToString();
    }
}
