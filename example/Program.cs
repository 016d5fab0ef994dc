using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;

// Does the engine's part: loads the race scene, runs its frames and feeds it the player's input,
// one command a line: "SECONDS [up] [down] [left] [right]" holds those buttons while that many
// seconds run; "tilt X" sets the tilt. A HUD line follows each command.

// The same traffic each run, so that a drive written down meets it again.
UnityEngine.Random.InitState(7);
RaceScene.Load();
Dictionary<string, ControlButton> buttons = new[] { "Up", "Down", "Left", "Right" }
    .ToDictionary(b => b.ToLowerInvariant(), b => GameObject.Find("Button" + b).GetComponent<ControlButton>());
Console.WriteLine("Control: " + GameData.GetControlType() + ", cash " + GameData.GetCash());

string line;
while (GameController.instance.gameState != GameController.GameState.GameOver && (line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    if (words[0] == "tilt")
    {
        Input.acceleration = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), 0, 0);
    }
    else
    {
        List<ControlButton> held = words.Skip(1).Select(w => buttons[w]).ToList();
        held.ForEach(b => b.OnPointerDown(new PointerEventData()));
        Engine.Seconds(float.Parse(words[0], CultureInfo.InvariantCulture));
        held.ForEach(b => b.OnPointerUp(new PointerEventData()));
    }
    UIManager ui = UIManager.instance;
    Console.WriteLine($"> {line,-14} | {GameController.instance.gameState,-8} {ui.textCountDown.text,1} | {ui.textSpeed.text,3} km/h " +
        $"| {ui.textDistance.text} km | score {ui.textScore.text} | high speed {ui.textHighSpeedTime.text} s " +
        $"| drift {ui.textDriftTime.text} s | close call {ui.textCloseCallCombo.text} {ui.textCloseCall.text}");
}

if (GameController.instance.gameState == GameController.GameState.GameOver)
{
    Console.WriteLine("GAME OVER");
    foreach (UnityEngine.UI.Text text in UIManager.instance.gameOverWindow.GetComponentsInChildren<UnityEngine.UI.Text>())
    {
        Console.WriteLine($"  {text.name,-22}{text.text}");
    }
    Console.WriteLine("Rate-us dialog shown: " + UIManager.instance.rateUsDialog.activeSelf);
    Console.WriteLine("Leaderboards: " + string.Join(", ", Social.bestScores.Select(s => s.Key + " " + s.Value)));
    Console.WriteLine("Achievements: " + string.Join(", ", Social.unlockedAchievements));
    foreach (var e in Analytics.events)
    {
        Console.WriteLine("Analytics " + e.name + ": " + string.Join(", ", e.data.Select(d => d.Key + "=" + d.Value)));
    }
    Console.WriteLine("Ads shown: " + Advertisement.shownCount);
}
// The engine saves the preferences when the game quits.
PlayerPrefs.Save();
