using UnityEngine;
using System;

/// <summary>
/// Counts today's plays and the days since the first one; ScoreManager reads both to decide on the
/// rate-us dialog.
/// </summary>
public class NumPlaysData : MonoBehaviour
{

    public static NumPlaysData instance;

    public int numPlays;
    public int numDays;

    void Awake()
    {
        instance = this;

        // A new day starts the count of plays and the best distance of the day again.
        if (GameData.GetLastTimePlayed().Date != DateTime.Today)
        {
            numPlays = 0;
            GameData.SetNumPlaysToday(0);
            GameData.SetBestDistanceToday(0);
        }
        else
        {
            numPlays = GameData.GetNumPlaysToday();
        }

        // The first day is day 1.
        numDays = (DateTime.Today - GameData.GetFirstTimePlayed().Date).Days + 1;

        GameData.SetLastTimePlayed();
    }
}
