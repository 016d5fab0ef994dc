/*
 * Checks sound settings, saved game data and the effect scripts. Each test first sets up its
 * state, either through the saved-data callback of Start, through PlayerPrefs, or with an emptied
 * engine. It then advances frames or seconds and reads the objects back. The objects are read back
 * through the stub's equality, which treats destroyed objects as null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Run;

public class PartsTests
{
    [Fact]
    public void Sound_SettingsMuteTheManagersWhichOutliveSceneLoads()
    {
        Start(saved: () =>
        {
            GameData.SetSound(false);
            GameData.SetMusic(false);
        });
        // Log captures what the crash writes. With sound off, no "Crash" line may appear, although
        // the music source is muted and still playing.
        Assert.DoesNotContain("Crash", Log(() => Crash()));
        Assert.True(PlayerSoundManager.instance.audioSource.mute);
        Assert.True(MusicSoundManager.instance.audioSource.mute);
        Assert.True(MusicSoundManager.instance.audioSource.isPlaying);

        // Both managers are kept from before the reload. After a frame in the loaded race scene
        // they must still compare unequal to null, which the stub's operator gives for any object
        // not destroyed, and they must be the very same instances.
        SoundManager sound = SoundManager.instance;
        MusicSoundManager music = MusicSoundManager.instance;
        RaceScene.Load();
        Engine.Frames(1);
        Assert.True(sound != null && music != null);
        Assert.Same(sound, SoundManager.instance);
        Assert.Same(music, MusicSoundManager.instance);
    }

    [Fact]
    public void GameData_DefaultsClampsTheAdsCooldownAndUnlocksIgnoringCase()
    {
        // With every saved value cleared, each getter falls back to its default. Those defaults
        // are tilt controls, a 60-second ad cooldown, sound and the rate-us dialog on, no-ads off,
        // a last play one year back and a first play of today.
        PlayerPrefs.DeleteAll();
        Assert.Equal(CarControl.ControlType.Tilt, GameData.GetControlType());
        Assert.Equal(60f, GameData.GetAdsCooldown());
        Assert.True(GameData.GetSound() && GameData.GetShowRateUsDialog() && !GameData.GetNoAds());
        Assert.Equal(DateTime.Today.AddYears(-1), GameData.GetLastTimePlayed());
        Assert.Equal(DateTime.Today, GameData.GetFirstTimePlayed());

        GameData.SetCash(120);
        GameData.SetMusicVolume(0.25f);
        Assert.Equal(120, GameData.GetCash());
        Assert.Equal(0.25f, GameData.GetMusicVolume());
        // A stored 2 reads as music off, so GetMusic does not treat every nonzero value as on.
        PlayerPrefs.SetInt("MUSIC", 2);
        Assert.False(GameData.GetMusic());

        // A negative cooldown is stored as 0, and the reset goes back to the 60-second default.
        GameData.SetAdsCooldown(-3);
        Assert.Equal(0f, GameData.GetAdsCooldown());
        GameData.ResetAdsCooldown();
        Assert.Equal(60f, GameData.GetAdsCooldown());

        // Unlock lookups ignore case: "Sedan" is found as "SEDAN" and "desert" as "Desert". A name
        // never unlocked reads false.
        GameData.SetCarUnloked("Sedan");
        GameData.SetLocationUnloked("desert");
        Assert.True(GameData.GetCarUnloked("SEDAN") && GameData.GetLocationUnloked("Desert"));
        Assert.False(GameData.GetCarUnloked("Van"));

        // The device's language changes between two launches.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // th-TH uses the Thai Buddhist calendar by default. Dates written as text under en-US must
        // still read back as today after the switch.
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            PlayerPrefs.DeleteAll();
            GameData.GetFirstTimePlayed();
            GameData.SetLastTimePlayed();
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            Assert.Equal(DateTime.Today, GameData.GetFirstTimePlayed());
            Assert.Equal(DateTime.Today, GameData.GetLastTimePlayed().Date);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void Effects_RotateTheirObjectsAndEndOrRestartTheirParticles()
    {
        // Starting from an empty engine means only the objects made below run.
        Engine.Reset();
        CFX2_AutoRotate spinner = new GameObject("Spinner").AddComponent<CFX2_AutoRotate>();
        CFX_AutoRotate rotate = new GameObject("Rotate").AddComponent<CFX_AutoRotate>();
        rotate.rotation = new Vector3(0, 0, 90);
        Engine.Seconds(0.5f);
        // In 0.5 s the spinner reaches 20° about y, which is 40° a second. The rotation of 90 on z
        // reaches 45°, so that vector is in degrees per second.
        Assert.InRange(spinner.transform.eulerAngles.y, 19.9f, 20.1f);
        Assert.InRange(rotate.transform.eulerAngles.z, 44.9f, 45.1f);

        // Builds a playing one-second particle burst with the auto-destruct script. OnlyDeactivate
        // chooses between deactivating the object and destroying it.
        GameObject Burst(bool onlyDeactivate)
        {
            GameObject burst = new GameObject("Burst");
            ParticleSystem particles = burst.AddComponent<ParticleSystem>();
            particles.duration = 1;
            particles.Play(true);
            burst.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = onlyDeactivate;
            return burst;
        }
        GameObject destroyed = Burst(false);
        GameObject deactivated = Burst(true);
        // At 0.9 s both bursts are still within their one-second duration. By 1.6 s the destroyed
        // one compares equal to null, while the other still exists but is inactive.
        Engine.Seconds(0.9f);
        Assert.True(destroyed != null && deactivated.activeSelf);
        Engine.Seconds(0.7f);
        Assert.True(destroyed == null);
        Assert.True(deactivated != null && !deactivated.activeSelf);

        // The effect is built inactive and then activated. On that frame the system must be
        // neither emitting nor alive, and it must be both after one more frame.
        GameObject effect = new GameObject("Effect");
        effect.SetActive(false);
        ParticleSystem system = effect.AddComponent<ParticleSystem>();
        effect.AddComponent<CFX_ShurikenThreadFix>();
        effect.SetActive(true);
        Assert.False(system.enableEmission || system.IsAlive(true));
        Engine.Frames(1);
        Assert.True(system.enableEmission && system.IsAlive(true));

        CFX_InspectorHelp help = new GameObject("Help").AddComponent<CFX_InspectorHelp>();
        help.Locked = true;
        // The menu method is not public, so reflection finds it by its ContextMenu text. Single
        // throws if zero or more than one method carries that item.
        typeof(CFX_InspectorHelp).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
            .Single(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == "Unlock editing").Invoke(help, null);
        Assert.False(help.Locked);
    }
}
