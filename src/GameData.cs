/*
 * Wraps PlayerPrefs to keep settings, progress and purchase flags between sessions, one fixed key
 * per value. Booleans are stored as ints, dates as invariant-culture strings, and car and location
 * unlocks as per-name keys. Each getter supplies its own default for a missing key, and the
 * setters write straight to PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Globalization;

public static class GameData
{

    public static void SetCash(int cash)
    {
        // The key strings are the stored format; renaming one makes earlier saved values
        // unreadable.
        PlayerPrefs.SetInt("CASH", cash);
    }
    public static int GetCash()
    {
        return PlayerPrefs.GetInt("CASH", 0);
    }

    public static void SetBestDistance(float distance)
    {
        PlayerPrefs.SetFloat("BESTDISTANCE", distance);
    }
    public static float GetBestDistance()
    {
        return PlayerPrefs.GetFloat("BESTDISTANCE", 0);
    }

    public static void SetBestDistanceToday(float distance)
    {
        PlayerPrefs.SetFloat("BESTDISTANCETODAY", distance);
    }
    public static float GetBestDistanceToday()
    {
        return PlayerPrefs.GetFloat("BESTDISTANCETODAY", 0);
    }

    public static void SetAdsCooldown(float time)
    {
        // Negative times are clamped to 0, so a stored cooldown is never below zero.
        if (time < 0f) time = 0f;
        PlayerPrefs.SetFloat("ADSCOOLDOWN", time);
    }
    public static float GetAdsCooldown()
    {
        // A device with nothing stored starts with a 60-second cooldown, the same value
        // ResetAdsCooldown writes.
        return PlayerPrefs.GetFloat("ADSCOOLDOWN", 60f);
    }
    public static void ResetAdsCooldown()
    {
        PlayerPrefs.SetFloat("ADSCOOLDOWN", 60f);
    }

    // 0 == off | 1 == on

    public static bool GetSound()
    {
        int value = PlayerPrefs.GetInt("SOUND", 1);
        // Booleans are stored as 1 or 0; any stored value other than 1 reads as false, and a
        // missing key reads as true.
        return value == 1 ? true : false;
    }
    public static void SetSound(bool enabled)
    {
        int value = enabled ? 1 : 0;
        PlayerPrefs.SetInt("SOUND", value);
    }

    public static float GetSoundVolume()
    {
        return PlayerPrefs.GetFloat("SOUND_VOLUME", 0.5f);
    }
    public static void SetSoundVolume(float volume)
    {
        PlayerPrefs.SetFloat("SOUND_VOLUME", volume);
    }

    public static bool GetMusic()
    {
        int value = PlayerPrefs.GetInt("MUSIC", 1);
        return value == 1 ? true : false;
    }
    public static void SetMusic(bool enabled)
    {
        int value = enabled ? 1 : 0;
        PlayerPrefs.SetInt("MUSIC", value);
    }

    public static float GetMusicVolume()
    {
        return PlayerPrefs.GetFloat("MUSIC_VOLUME", 0.5f);
    }
    public static void SetMusicVolume(float volume)
    {
        PlayerPrefs.SetFloat("MUSIC_VOLUME", volume);
    }

    public static bool GetNotifications()
    {
        int value = PlayerPrefs.GetInt("NOTIFICAITONS_ENABLED", 1);
        return value == 1 ? true : false;
    }
    public static void SetNotifications(bool enabled)
    {
        int value = enabled ? 1 : 0;
        PlayerPrefs.SetInt("NOTIFICAITONS_ENABLED", value);
    }

    public static bool GetGameServicesAuthenticate()
    {
        int value = PlayerPrefs.GetInt("GAMESERVICESAUTHENTICATE", 1);
        return value == 1 ? true : false;
    }
    public static void SetGameServicesAuthenticate(bool enabled)
    {
        int value = enabled ? 1 : 0;
        PlayerPrefs.SetInt("GAMESERVICESAUTHENTICATE", value);
    }

    // Character
    public static string GetCharacterSelected()
    {
        // Returns an empty string when nothing was saved; GameController then falls back to the
        // first player prefab.
        return PlayerPrefs.GetString("CHARACTERSELECTED", string.Empty);
    }
    public static void SetCharacterSelected(string characterName)
    {
        PlayerPrefs.SetString("CHARACTERSELECTED", characterName);
    }

    // First time
    public static DateTime GetFirstTimePlayed()
    {
        // The first read with no stored value writes today's date, so later reads return that
        // first day.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("FIRSTTIMEPLAYED", string.Empty)))
        {
            PlayerPrefs.SetString("FIRSTTIMEPLAYED", DateTime.Today.ToString(CultureInfo.InvariantCulture));
        }
        // Dates are written and read in the invariant culture, so a change of device culture
        // still reads them.
        return DateTime.Parse(PlayerPrefs.GetString("FIRSTTIMEPLAYED", DateTime.Today.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
    }
    public static void SetFirstTimePlayed()
    {
        PlayerPrefs.SetString("FIRSTTIMEPLAYED", DateTime.Today.ToString(CultureInfo.InvariantCulture));
    }

    // Last time
    public static DateTime GetLastTimePlayed()
    {
        // With no stored value, this reports a date one year before today.
        return DateTime.Parse(PlayerPrefs.GetString("LASTTIMEPLAYED", DateTime.Today.AddYears(-1).ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
    }
    public static void SetLastTimePlayed()
    {
        // Stores the current time of day, while the first-played date is stored as Today at
        // midnight.
        PlayerPrefs.SetString("LASTTIMEPLAYED", DateTime.Now.ToString(CultureInfo.InvariantCulture));
    }

    // Number of times that user played Today
    public static int GetNumPlaysToday()
    {
        return PlayerPrefs.GetInt("NUMPLAYSTODAY", 0);
    }
    public static void SetNumPlaysToday(int numPlays)
    {
        PlayerPrefs.SetInt("NUMPLAYSTODAY", numPlays);
    }

    // Type of control
    public static void SetControlType(CarControl.ControlType controlType)
    {
        PlayerPrefs.SetInt("CONTROL_TYPE", (int)controlType);
    }
    public static CarControl.ControlType GetControlType()
    {
        int type = PlayerPrefs.GetInt("CONTROL_TYPE", 0);
        // The int is cast without range checks, so a stored value outside the enum comes back as
        // an unnamed ControlType.
        return (CarControl.ControlType)type;
    }

    // Locations
    public static bool GetLocationUnloked(string locationName)
    {
        // The name is upper-cased with the invariant culture, so "Desert" and "desert" share the
        // key LOCATION_DESERT; a null name throws before any lookup.
        int unlockState = PlayerPrefs.GetInt("LOCATION_" + locationName.ToUpperInvariant(), 0);
        return unlockState == 1 ? true : false;
    }
    public static void SetLocationUnloked(string locationName)
    {
        PlayerPrefs.SetInt("LOCATION_" + locationName.ToUpperInvariant(), 1);
    }

    // Cars
    public static bool GetCarUnloked(string carName)
    {
        int unlockState = PlayerPrefs.GetInt("CAR_" + carName.ToUpperInvariant(), 0);
        return unlockState == 1 ? true : false;
    }

    public static void SetCarUnloked(string carName)
    {
        PlayerPrefs.SetInt("CAR_" + carName.ToUpperInvariant(), 1);
    }
    // Rate US
    public static bool GetShowRateUsDialog()
    {
        int value = PlayerPrefs.GetInt("SHOWRATEUSDIALOG", 1);
        return value == 1 ? true : false;
    }
    public static void SetShowRateUsDialog(bool enabled)
    {
        int value = enabled ? 1 : 0;
        PlayerPrefs.SetInt("SHOWRATEUSDIALOG", value);
    }

    // In App Purchase
    public static bool GetNoAds()
    {
        // Purchase flag defaults to not purchased.
        int value = PlayerPrefs.GetInt("PURCHASE_NO_ADS", 0);
        return value == 1 ? true : false;
    }
    public static void SetNoAds(bool purchased)
    {
        int value = purchased ? 1 : 0;
        PlayerPrefs.SetInt("PURCHASE_NO_ADS", value);
    }

}
