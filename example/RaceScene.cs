/*
 * Load clears the scene and then builds, from plain GameObjects and added components, the camera,
 * the HUD and windows that UIManager drives, the sound objects, the services, and a GameController
 * holding lane markers and player, traffic and obstacle prefabs. It also builds a RoadGenerator
 * holding four road blocks. The prefabs hang under their own inactive child, so they stay switched
 * off after the root is activated. The helpers below each return what they made, so their calls
 * can be nested.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the race scene holds; no scene file is written, and all art is blank.
/// Everything is built under an inactive root, then activated, so every Awake sees its fields set.
/// </summary>
public static class RaceScene
{
    /// <summary>
    /// X of each lane, 3 apart and centred on 0. The lane loop in Load takes its length from here,
    /// so game.lanes must have at least this many slots. The ramp uses index 2 (x 1.5).
    /// </summary>
    static readonly float[] laneX = { -4.5f, -1.5f, 1.5f, 4.5f };

    public static void Load()
    {
        // Called before anything is built, so the clearing of earlier root objects cannot reach
        // the objects made below.
        SceneManager.LoadScene("Race");
        GameObject root = new GameObject("Race");
        root.SetActive(false);
        GameObject prefabs = Child(root, "Prefabs");
        // Inactive on its own account, so the prefabs stay inactive in the hierarchy even after
        // the root turns on at the end, and their scripts never run on the templates themselves.
        prefabs.SetActive(false);

        GameObject camera = Child(root, "Main Camera");
        // The tag is what Camera.main searches for.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<FollowTarget>().offset = new Vector3(0, 3, -8);
        camera.AddComponent<Animation>();

        UIManager ui = Child(root, "UI").AddComponent<UIManager>();
        ui.textSpeed = Text(ui.gameObject, "Speed");
        ui.textDistance = Text(ui.gameObject, "Distance");
        ui.textScore = Text(ui.gameObject, "Score");
        ui.textHighSpeedTime = Text(ui.gameObject, "HighSpeedTime");
        ui.textDriftTime = Text(ui.gameObject, "DriftTime");
        ui.textCloseCallCombo = Text(ui.gameObject, "CloseCallCombo");
        ui.textCloseCall = Text(ui.gameObject, "CloseCall");
        ui.textCountDown = Text(ui.gameObject, "CountDown");
        // The result labels are children of this hidden window. After game over, Program lists
        // them by walking its Text children and prints each name as the caption, in the order they
        // are added here.
        ui.gameOverWindow = Child(ui.gameObject, "GameOverWindow");
        ui.gameOverWindow.SetActive(false);
        ui.textGameOverScore = Text(ui.gameOverWindow, "Score");
        ui.textGameOverDistance = Text(ui.gameOverWindow, "Distance (km)");
        ui.textGameOverCloseCalls = Text(ui.gameOverWindow, "Close calls");
        ui.textGameOverHighSpeedTime = Text(ui.gameOverWindow, "High speed (s)");
        ui.textGameOverDriftTime = Text(ui.gameOverWindow, "Drift (s)");
        ui.textGameOverCashDistance = Text(ui.gameOverWindow, "Cash for distance");
        ui.textGameOverCashCloseCall = Text(ui.gameOverWindow, "Cash for close calls");
        ui.textGameOverCashHighSpeed = Text(ui.gameOverWindow, "Cash for high speed");
        ui.textGameOverCashDrift = Text(ui.gameOverWindow, "Cash for drift");
        ui.textGameOverCashEarned = Text(ui.gameOverWindow, "Cash earned");
        ui.textGameOverTotalCash = Text(ui.gameOverWindow, "Total cash");
        ui.rateUsDialog = Child(ui.gameObject, "RateUsDialog");
        ui.rateUsDialog.SetActive(false);
        // Only left and right are kept on UIManager, because tilt mode hides just these two. Up
        // and down are made inline and found later by the names ButtonUp and ButtonDown.
        ui.buttonLeft = Child(ui.gameObject, "ButtonLeft");
        ui.buttonRight = Child(ui.gameObject, "ButtonRight");
        foreach (GameObject button in new[] { ui.buttonLeft, ui.buttonRight, Child(ui.gameObject, "ButtonUp"), Child(ui.gameObject, "ButtonDown") })
        {
            button.AddComponent<ControlButton>();
        }

        GameObject sound = Child(root, "SoundManager");
        sound.AddComponent<AudioSource>();
        SoundManager soundManager = sound.AddComponent<SoundManager>();
        // Each clip is an empty named object, and playing one at a point only logs its name and
        // volume.
        soundManager.clipButton = new AudioClip { name = "Button" };
        soundManager.clipCrash = new AudioClip { name = "Crash" };
        soundManager.clipTurbo = new AudioClip { name = "Turbo" };
        GameObject music = Child(root, "MusicSoundManager");
        music.AddComponent<AudioSource>();
        music.AddComponent<MusicSoundManager>();
        GameObject engine = Child(root, "PlayerSoundManager");
        engine.AddComponent<AudioSource>();
        engine.AddComponent<PlayerSoundManager>();

        GameObject services = Child(root, "Services");
        // AnalyticsIntegration, NumPlaysData and AdsInit set their static instance in Awake, which
        // runs when the root is activated.
        services.AddComponent<AnalyticsIntegration>();
        services.AddComponent<NumPlaysData>();
        services.AddComponent<AdsInit>();
        services.AddComponent<ScoreManager>();

        GameController game = Child(root, "GameController").AddComponent<GameController>();
        for (int i = 0; i < laneX.Length; i++)
        {
            // Each lane is an empty marker under the GameController, placed at its laneX.
            game.lanes[i] = Child(game.gameObject, "Lane" + i, new Vector3(laneX[i], 0, 0)).transform;
        }
        game.playerPrefabs = new[] { PlayerCar(prefabs, "SportCar"), PlayerCar(prefabs, "Muscle") };
        // commonLevel is the clone count that ObstacleCar's tooltip names: Sedan 5, Van and Taxi
        // 4, Truck 2, Bus 1.
        game.carPrefabs = new[]
        {
            Traffic(prefabs, "Sedan", "Car", 5), Traffic(prefabs, "Van", "Car", 4), Traffic(prefabs, "Taxi", "Car", 4),
            Traffic(prefabs, "Truck", "Car", 2), Traffic(prefabs, "Bus", "Car", 1),
        };
        game.obstaclePrefabs = new[] { Traffic(prefabs, "Cones", "Obstacle", 1), Traffic(prefabs, "Barrier", "Obstacle", 1) };

        RoadGenerator roads = Child(root, "RoadGenerator").AddComponent<RoadGenerator>();
        roads.roadPrefabs = new GameObject[4];
        for (int i = 0; i < roads.roadPrefabs.Length; i++)
        {
            GameObject road = Child(prefabs, "RoadBlock" + i);
            // The barriers are triggers and have no Rigidbody, so they only pair with bodies such
            // as the player. A car of width 2 in the outer lane at x 4.5 spans 3.5 to 5.5, and
            // this barrier spans 5.5 to 6.5. Physics.Step uses strict overlap, so the two only
            // meet once the car moves further out.
            Box(Child(road, "BarrierLeft", new Vector3(-6, 0, 0)), new Vector3(1, 2, 160), true).tag = "CrashBarrier";
            Box(Child(road, "BarrierRight", new Vector3(6, 0, 0)), new Vector3(1, 2, 160), true).tag = "CrashBarrier";
            roads.roadPrefabs[i] = road;
        }
        // Only block 3 gets the ramp: lane 2 (x 1.5), 20 ahead of the block's origin, 10 long,
        // tagged Jump.
        Box(Child(roads.roadPrefabs[3], "Ramp", new Vector3(laneX[2], 0, 20)), new Vector3(3, 1, 10), true).tag = "Jump";

        // Start does not run here; Engine calls it on the first frame it runs.
        root.SetActive(true);
    }

    static GameObject Child(GameObject parent, string name, Vector3 position = default)
    {
        GameObject child = new GameObject(name);
        // The parent is set before localPosition, so the position is measured from the parent.
        child.transform.parent = parent.transform;
        child.transform.localPosition = position;
        return child;
    }

    static Text Text(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<Text>();
    }

    static GameObject Box(GameObject gameObject, Vector3 size, bool isTrigger)
    {
        // size gives the full extents around the object; Physics.Step reads it as an axis-aligned
        // box.
        BoxCollider box = gameObject.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = isTrigger;
        return gameObject;
    }

    static GameObject PlayerCar(GameObject prefabs, string name)
    {
        GameObject car = Box(Child(prefabs, name), new Vector3(2, 1.5f, 4), false);
        car.tag = "Player";
        // Rotation is frozen on all three axes. The Rigidbody also makes the player's pairs with
        // bodiless barriers and obstacles count in Physics.Step.
        car.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        CarControl control = car.AddComponent<CarControl>();
        // The effects sit 2 behind the centre, half the car's length of 4, and start hidden.
        control.turboEffect = Child(car, "Turbo", new Vector3(0, 0, -2));
        control.turboEffect.SetActive(false);
        control.smokeTrailEffect = Child(car, "SmokeTrail", new Vector3(0, 0, -2));
        control.smokeTrailEffect.SetActive(false);
        return car;
    }

    /// <summary>A traffic car (tag Car, with a Rigidbody) or an obstacle (tag Obstacle).</summary>
    static GameObject Traffic(GameObject prefabs, string name, string tag, int commonLevel)
    {
        // Cars are 4 long like the player; obstacles are 1 long.
        GameObject traffic = Box(Child(prefabs, name), new Vector3(2, 1.5f, tag == "Car" ? 4 : 1), false);
        traffic.tag = tag;
        if (tag == "Car")
        {
            // Only cars get a Rigidbody. An obstacle still meets the player, because Physics.Step
            // needs a body on only one side of a pair.
            traffic.AddComponent<Rigidbody>();
        }
        traffic.AddComponent<ObstacleCar>().commonLevel = commonLevel;
        return traffic;
    }
}
