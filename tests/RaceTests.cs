/*
 * Plays whole runs in the engine and checks the results. Most tests start a run, wait out the
 * countdown, then hold control buttons or set a tilt for a span of engine time. They check the
 * car, the traffic and obstacle pools, the road blocks, the UI texts, and what the Social,
 * Analytics and Advertisement stubs recorded. Timing assertions depend on Engine.Seconds and
 * Engine.Frames advancing game time, so changing speeds, delays or distances in the game shifts
 * many of the ranges below.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using Xunit;
using static Run;

public class RaceTests
{
    /// <summary>
    /// Tag lookups only see objects active in the hierarchy, so pooled cars that are switched off
    /// are not counted here.
    /// </summary>
    static GameObject[] ActiveCars => GameObject.FindGameObjectsWithTag("Car");

    [Fact]
    public void StartRun_SpawnsTheSelectedCarFillsThePoolsAndWaitsForTheCountdown()
    {
        // A saved name picks the car prefab, and an unknown name falls back to SportCar. "(Clone)"
        // is the suffix that Instantiate adds.
        Start(saved: () => GameData.SetCharacterSelected("Muscle"));
        Assert.Equal("Muscle(Clone)", Car.name);
        Start(saved: () => GameData.SetCharacterSelected("Unknown"));
        Assert.Equal("SportCar(Clone)", Car.name);

        // At 2.9 s the countdown still shows "1", the state is Paused and the car has not moved.
        // By 3.1 s play has begun and the text is empty, so the countdown ends between the two.
        Engine.Seconds(2.9f);
        Assert.Equal(GameController.GameState.Paused, GameController.instance.gameState);
        Assert.Equal("1", UI.textCountDown.text);
        Assert.Equal(0f, Car.transform.position.z);
        // A pooled object is either in the inactive id list or active with its tag, so the sum
        // counts the whole pool: at least 50 cars and 25 obstacles.
        Assert.True(GameController.instance.carIdsNoActive.Count + ActiveCars.Length >= 50);
        Assert.True(GameController.instance.obstaclesIdsNoActive.Count + GameObject.FindGameObjectsWithTag("Obstacle").Length >= 25);
        Assert.Contains(ActiveCars, c => c.transform.position.z > 40 && c.transform.position.z < 110);

        Engine.Seconds(0.2f);
        Assert.Equal(GameController.GameState.Playing, GameController.instance.gameState);
        Assert.Equal("", UI.textCountDown.text);
        Ghost();
        Engine.Seconds(7);
        Assert.Contains(ActiveCars, c => c.transform.position.z > Car.transform.position.z + 140);
    }

    [Fact]
    public void TouchDriving_SpeedsUpToTopSpeedBrakesAndSteers()
    {
        Start();
        Countdown();
        Ghost();
        AudioSource engine = PlayerSoundManager.instance.audioSource;
        // The engine pitch follows speed: 0.7 at rest, 1.3 at top speed, and 1.0 once braking has
        // brought speed between medium and high.
        Assert.Equal(0.7f, engine.pitch, 3);
        Hold(15, "Up");
        // The upper bound allows one acceleration step past maxSpeed. The distance text is in
        // thousands of units, compared to one decimal place.
        Assert.InRange(Car.speed.z, Car.maxSpeed - 0.1f, Car.maxSpeed + Car.accelerationStep);
        Assert.Equal("105", UI.textSpeed.text);
        Assert.Equal(Car.transform.position.z / 1000, float.Parse(UI.textDistance.text), 1);
        Assert.Equal(1.3f, engine.pitch, 3);
        Hold(1.5f, "Down");
        Assert.InRange(Car.speed.z, Car.mediumSpeed, Car.highSpeed);
        Assert.Equal(1f, engine.pitch, 3);

        // Going to -5 in 1 s of Left, then 3 back in 0.6 s of Right, both fit a sideways speed of
        // about 5 units a second.
        Hold(1, "Left");
        Near(-5, Car.transform.position.x);
        Hold(0.6f, "Right");
        Near(-2, Car.transform.position.x);

        // Speeding up pitches the car back and keeps the yaw that steering gives it.
        Hold(2, "Up", "Right");
        // Euler angles wrap into [0, 360), so 355 on x is a 5° pitch back, while y keeps a 15°
        // yaw.
        Assert.InRange(Car.transform.eulerAngles.x, 354.5f, 355.5f);
        Assert.InRange(Car.transform.eulerAngles.y, 14.5f, 15.5f);
    }

    [Fact]
    public void TiltDriving_SteersBeyondADeadZoneWithTheTiltClampedToOne()
    {
        Start(CarControl.ControlType.Tilt);
        Countdown();
        Ghost();
        Assert.Null(GameObject.Find("ButtonLeft"));
        Input.acceleration = new Vector3(0.2f, 0, 0);
        Engine.Seconds(1);
        // A tilt of 0.2 moves the car from 0 to 3 in a second. 0.02 leaves it at 3, so that value
        // lies inside the dead zone.
        Near(3, Car.transform.position.x);
        Input.acceleration = new Vector3(0.02f, 0, 0);
        Engine.Seconds(1);
        Near(3, Car.transform.position.x);
        Input.acceleration = new Vector3(-3, 0, 4);
        Engine.Seconds(0.5f);
        Near(-1.5f, Car.transform.position.x);
    }

    [Fact]
    public void Traffic_RecyclesCarsLeftBehindAndComesFasterFartherOn()
    {
        Start();
        Countdown();
        Ghost();
        ControlButton up = GameObject.Find("ButtonUp").GetComponent<ControlButton>();
        // The button is pressed and never released, so the car keeps accelerating through the
        // whole loop.
        up.OnPointerDown(null);
        // Each row is placed a fixed distance ahead, so the player's distance between two rows is
        // the spawn delay (a row that draws no car is missed, which only lengthens a gap).
        HashSet<GameObject> seen = new HashSet<GameObject>();
        List<float> rows = new List<float>();
        // Each frame that shows a car absent from the frame before records the player's z as a new
        // row. The seen set is rebuilt every frame, so a recycled car that reappears counts again.
        while (Car.transform.position.z < 3200)
        {
            Engine.Frames(1);
            if (ActiveCars.Any(c => !seen.Contains(c))) rows.Add(Car.transform.position.z);
            seen = new HashSet<GameObject>(ActiveCars);
        }
        // Gap is the smallest distance from a row starting in [from, to) to the next row. For
        // example, rows at 300 and 378 give 78. The expected ranges show rows coming closer
        // together farther on.
        float Gap(float from, float to) => rows.Zip(rows.Skip(1), (a, b) => (a, gap: b - a)).Where(r => r.a >= from && r.a < to).Min(r => r.gap);
        Assert.InRange(Gap(300, 900), 74, 81);
        Assert.InRange(Gap(2600, 3200), 54, 56);
        // No active car may be more than 21 behind the player, and the pool must total exactly 51
        // cars.
        Assert.All(ActiveCars, c => Assert.True(c.transform.position.z > Car.transform.position.z - 21));
        Assert.Equal(51, GameController.instance.carIdsNoActive.Count + ActiveCars.Length);
    }

    [Fact]
    public void Road_MovesBlocksAheadAndEndsTheRunOffTheRoad()
    {
        Start();
        Countdown();
        Ghost();
        // Only active road blocks are found. Sorting by z makes the comparison independent of
        // which block was moved.
        float[] Roads() => Enumerable.Range(0, 4).Select(i => GameObject.Find("Road_" + i)).Where(r => r != null)
            .Select(r => r.transform.position.z).OrderBy(z => z).ToArray();
        Assert.Equal(new[] { -160f, 0f, 160f }, Roads());
        Hold(6, "Up");
        // Blocks sit 160 apart. After 6 s of Up the set has shifted forward by one block, from
        // -160..160 to 0..320.
        Assert.Equal(new[] { 0f, 160f, 320f }, Roads());

        // Steering right for 1.4 s leaves the run going. Holding Up for 8 s more then ends it,
        // which the test name puts down to leaving the road.
        Hold(1.4f, "Right");
        Assert.Equal(GameController.GameState.Playing, GameController.instance.gameState);
        Hold(8, "Up");
        Assert.Equal(GameController.GameState.GameOver, GameController.instance.gameState);
        Assert.True(UI.gameOverWindow.activeSelf);
    }

    [Fact]
    public void Crash_EndsTheRunOncePlaysTheSoundAndBanksTheCash()
    {
        Start(saved: () => GameData.SetSoundVolume(0.25f));
        string log = Log(() => Crash(3));
        Assert.Equal(GameController.GameState.GameOver, GameController.instance.gameState);
        // The expected text joins the float with the current culture's format, as string
        // concatenation does.
        Assert.Contains("Crash at volume " + 0.25f, log);
        Assert.True(UI.gameOverWindow.activeSelf);
        Assert.Equal((Car.transform.position.z / 1000).ToString("F2"), UI.textGameOverDistance.text);
        int cash = GameData.GetCash();
        Assert.True(cash > 0);
        Assert.Equal(cash.ToString(), UI.textGameOverTotalCash.text);
        // The earned cash equals the cash counted from distance, so nothing else adds to this
        // run's cash.
        Assert.Equal(UI.textGameOverCashEarned.text, UI.textGameOverCashDistance.text);

        // A second collision after game over must neither bank more cash nor count the play again.
        Ghost(false);
        Place("Car", 0, 0);
        Engine.Seconds(1);
        Assert.Equal(cash, GameData.GetCash());
        Assert.Equal(1, GameData.GetNumPlaysToday());

        Start();
        Countdown();
        Ghost();
        while (GameObject.FindGameObjectWithTag("Obstacle") == null) Hold(1, "Up");
        Ghost(false);
        Place("Obstacle", 0, 3);
        Engine.Seconds(1);
        Assert.Equal(GameController.GameState.GameOver, GameController.instance.gameState);
    }

    [Fact]
    public void CrashBarrier_BlocksSpeedingUpAndBrakes()
    {
        Start();
        Countdown();
        ClearTraffic();
        Car.speed = new Vector3(0, 0, 20);
        Hold(1, "Right", "Up");
        Hold(1, "Up");
        // With Right and Up, the car starting at 20 ends between 11 and 15 despite holding Up.
        // Steering Left away lets Up raise the speed again.
        Assert.InRange(Car.speed.z, 11, 15);
        Hold(1, "Left");
        float speed = Car.speed.z;
        Hold(1, "Up");
        Assert.True(Car.speed.z > speed);
    }

    [Fact]
    public void Jump_FiresTurboThenDriftsWithSmokeUntilBraking()
    {
        Start();
        Countdown();
        ClearTraffic();
        GameObject ramp = GameObject.FindGameObjectWithTag("Jump");
        Hold(0.3f, "Right");
        Near(ramp.transform.position.x, Car.transform.position.x);
        Car.speed = new Vector3(0, 0, 25);
        int frames = 0;
        ControlButton up = GameObject.Find("ButtonUp").GetComponent<ControlButton>();
        up.OnPointerDown(null);
        while (!Car.turboEffect.activeSelf && frames++ < 120) Engine.Frames(1);
        Assert.True(Car.turboEffect.activeSelf);
        Assert.True(Car.transform.position.z > ramp.transform.position.z + 5);
        Engine.Seconds(0.4f);
        Assert.False(Car.turboEffect.activeSelf);
        Assert.True(Car.driftMode);
        Engine.Seconds(0.5f);
        Assert.True(Car.smokeTrailEffect.activeSelf);
        Assert.NotEqual("0.0", UI.textDriftTime.text);
        up.OnPointerUp(null);
        Hold(0.1f, "Down");
        Assert.False(Car.driftMode);
        Assert.False(Car.smokeTrailEffect.activeSelf);
        // Braking out of the drift must put back rotation freezing on all three axes.
        Assert.Equal(RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ,
            Car.GetComponent<Rigidbody>().constraints);

        Start();
        Countdown();
        ClearTraffic();
        Hold(0.3f, "Right");
        Car.speed = new Vector3(0, 0, 21);
        Hold(2, "Up");
        // At 21 the car passes the ramp with neither turbo nor drift, so the speed that triggers
        // them lies above 21 and at most 25.
        Assert.True(Car.transform.position.z > ramp.transform.position.z + 10);
        Assert.False(Car.turboEffect.activeSelf || Car.driftMode);
    }

    [Fact]
    public void Score_CountsSpeedHighSpeedTimeAndCloseCallsAndUnlocksAchievements()
    {
        Start();
        Countdown();
        Ghost();
        GameObject passed = Place("Car", 2.5f, 500);
        // The passed car is kept while every other car is cleared, so only it can give a close
        // call.
        ClearTraffic(passed);
        Engine.Seconds(1);
        Assert.Equal("0", UI.textScore.text);
        Car.speed = new Vector3(0, 0, 20);
        Hold(1, "Up");
        Assert.NotEqual("0", UI.textScore.text);
        Assert.Equal("0.0", UI.textHighSpeedTime.text);

        Car.speed = new Vector3(0, 0, 28.5f);
        Hold(1, "Up");
        Assert.NotEqual("0.0", UI.textHighSpeedTime.text);
        Assert.Contains("<ACHIEVEMENT_ID_SPEED_100>", Social.unlockedAchievements);
        // Putting the car 2.5 to the side and 15 ahead lets the player pass close by, which gives
        // a combo of 1 and +100.
        passed.transform.position = Car.transform.position + new Vector3(2.5f, 0, 15);
        Hold(1, "Up");
        Assert.Equal("x1", UI.textCloseCallCombo.text);
        Assert.Equal("+100", UI.textCloseCall.text);
        Hold(1, "Up");
        Assert.False(passed.activeSelf);
        // The pool id is the part of the name after the last underscore. Once deactivated, the
        // car's id must be back in the free list.
        Assert.Contains(int.Parse(passed.name.Split('_').Last()), GameController.instance.carIdsNoActive);

        for (int i = 0; i < 30; i++) ScoreManager.instance.AddCloseCall();
        // After 30 more close calls the shown bonus is +2500. Braking then resets the combo to 0.
        Assert.Equal("+2500", UI.textCloseCall.text);
        Assert.Contains("<ACHIEVEMENT_ID_OVERTAKE_10>", Social.unlockedAchievements);
        Hold(1, "Down");
        Assert.Equal("x0", UI.textCloseCallCombo.text);
        Assert.True(int.Parse(UI.textScore.text) > 47500);
    }

    [Fact]
    public void GameOver_ReportsTheRunAndCountsThePlay()
    {
        Start();
        Crash();
        // Four leaderboards receive a score, and the distance one gets the car's z rounded to an
        // integer.
        Assert.Equal(4, Social.bestScores.Count);
        Assert.Equal(Mathf.RoundToInt(Car.transform.position.z), Social.bestScores["<LEADERBOARD_ID_MAX_DISTANCE>"]);
        // Exactly two analytics events are recorded, in this order.
        Assert.Equal(new[] { "RunStarted", "RunFinished" }, Analytics.events.Select(e => e.name));
        Assert.Equal("SportCar(Clone)", Analytics.events[0].data["car"]);
        Assert.Equal(GameData.GetCash(), Analytics.events[1].data["cashEarned"]);
        Assert.Equal(1, NumPlaysData.instance.numPlays);

        RaceScene.Load();
        Crash();
        Assert.Equal(2, GameData.GetNumPlaysToday());
    }

    [Fact]
    public void RateUsDialog_ShowsOnASecondPlayOfALaterDayWithANewBestDistance()
    {
        Start(saved: () =>
        {
            // The dates are saved in the current culture's text form: first play two days back and
            // last play yesterday. With that state the test expects no plays counted yet and 3
            // days.
            PlayerPrefs.SetString("FIRSTTIMEPLAYED", System.DateTime.Today.AddDays(-2).ToString());
            PlayerPrefs.SetString("LASTTIMEPLAYED", System.DateTime.Today.AddDays(-1).ToString());
            GameData.SetNumPlaysToday(5);
            GameData.SetBestDistanceToday(5000);
            GameData.SetAdsCooldown(0);
        });
        Assert.Equal(0, NumPlaysData.instance.numPlays);
        Assert.Equal(3, NumPlaysData.instance.numDays);
        Crash();
        Assert.False(UI.rateUsDialog.activeSelf);
        Assert.Equal(1, Advertisement.shownCount);

        // The cooldown is zeroed before each reload so that an ad is due on every run. Of the two
        // later runs, only the 3-second crash shows the dialog, and after three runs two ads have
        // been shown.
        GameData.SetAdsCooldown(0);
        RaceScene.Load();
        Crash(0.5f);
        Assert.False(UI.rateUsDialog.activeSelf);
        GameData.SetAdsCooldown(0);
        RaceScene.Load();
        Crash(3);
        Assert.True(UI.rateUsDialog.activeSelf);
        Assert.Equal(2, Advertisement.shownCount);
    }

    [Fact]
    public void InterstitialAd_ShowsOnlyAfterTheCooldownAndWithoutNoAds()
    {
        Start(saved: () => GameData.SetAdsCooldown(5));
        Crash();
        Assert.Equal(0, Advertisement.shownCount);

        Start(saved: () => GameData.SetAdsCooldown(1));
        Crash();
        Assert.Equal(1, Advertisement.shownCount);
        // The range allows a little time to pass after the cooldown resets to 60.
        Assert.InRange(AdsInit.instance.adsCoolDown, 58, 60);

        Start(saved: () =>
        {
            GameData.SetAdsCooldown(0);
            GameData.SetNoAds(true);
        });
        Crash();
        Assert.Equal(0, Advertisement.shownCount);
    }

    [Fact]
    public void Pause_StopsSpawningAndTheEngineSoundUntilResumed()
    {
        Start();
        Countdown();
        Ghost();
        GameController.instance.SetPaused(true);
        AudioSource engine = PlayerSoundManager.instance.audioSource;
        Assert.False(engine.isPlaying);
        GameObject[] cars = ActiveCars;
        Engine.Seconds(8);
        // Assert.Equal on arrays compares elements in order, so while paused the same cars stay
        // active, in the same order, for 8 s.
        Assert.Equal(cars, ActiveCars);

        GameController.instance.SetPaused(false);
        Assert.True(engine.isPlaying);
        Engine.Seconds(8);
        Assert.NotEqual(cars, ActiveCars);
    }
}
