/*
 * Runs one endless-road session. Awake spawns the saved player car and points the camera at it.
 * Start fills pools of inactive traffic cars and obstacles, places two opening rows of traffic,
 * and leaves the game paused for a countdown. SetPaused starts or stops the GenerateTrafficObjects
 * coroutine. While the state is Playing, that coroutine waits a speed-dependent interval, then
 * places a row of cars and a row of obstacles a fixed distance ahead of the player. Update
 * lengthens the gaps between difficulty steps as trafficCarsDelay shrinks. Pooled objects are
 * handed out by taking their ids out of the public inactive-id lists.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Collections;
using System;

public class GameController : MonoBehaviour
{

    /// <summary>
    /// Only Playing keeps the traffic coroutine looping; any other state makes it exit at its next
    /// loop check.
    /// </summary>
    public enum GameState
    {
        Playing = 0,
        Paused = 1,
        GameOver = 2,
        Loading = 3,
    }

    /// <summary>
    /// Assigned in every Awake with no duplicate check, so the most recently awakened controller is
    /// the one other scripts reach.
    /// </summary>
    public static GameController instance;

    public GameState gameState;

    public GameObject[] playerPrefabs;

    [Tooltip("At least 5 cars with commonLevel of 4 or 5. The first one should be common.")]
    public GameObject[] carPrefabs;
    public GameObject[] obstaclePrefabs;

    [HideInInspector]
    public Transform playerTransform;

    /// <summary>
    /// Its speed.z sets the spawn interval, and its z position drives the difficulty steps in
    /// Update.
    /// </summary>
    CarControl playerControl;

    // Use that values to track driving.
    float trafficCarsDelay = 80;
    /// <summary>
    /// Once trafficCarsDelay has dropped to this value, each further step needs twice the travel
    /// distance (1000 instead of 500).
    /// </summary>
    float pointToIncreaseDifficultySlower = 60;
    /// <summary>
    /// Each difficulty step takes this much off trafficCarsDelay, and no step happens once the
    /// delay is at or below minTrafficCarsDelay.
    /// </summary>
    float trafficCarsDelayDecreaseStep = 5f;
    float minTrafficCarsDelay = 40f;
    /// <summary>
    /// New rows are placed this far ahead of the player's z, or 115 ahead when speed.z is at least
    /// 190.
    /// </summary>
    float distanceZBetweenCars = 150f;
    float distanceZBetweenCarsSuperHighSpeed = 115f;

    // Distance for difficulty change
    float difficultyIncreaseDistance = 500f;
    /// <summary>
    /// The player z that triggers the next difficulty step; it moves forward by 500 or 1000 after
    /// each step.
    /// </summary>
    float difficultyIncreaseNextDistance = 500f;

    int targetFPS = 60;

    /// <summary>
    /// Only each lane's x position is used, and the array length caps how many cars or obstacles
    /// one row may hold.
    /// </summary>
    public Transform[] lanes = new Transform[4];
    Vector3 playerPositionStart = new Vector3();

    // Instances. We need create a lot objects with Instantiate() function. Store a instance and set enable/disable increase speed a lot.
    List<GameObject> carInstanceList = new List<GameObject>();

    // It is for multiple generation. when enable, disable, and see randon list, the objects flickering. Is necesssary not use random again.
    [HideInInspector]
    public List<int> carIdsNoActive = new List<int>();

    /// <summary>
    /// If the weighted pass over carPrefabs yields fewer cars than this, the pool is topped up with
    /// copies of carPrefabs[0].
    /// </summary>
    int minGeneratedTrafficObjets = 50;

    // Obstacles - needed only if there are some obstacles
    List<GameObject> obstacleInstanceList = new List<GameObject>();
    [HideInInspector]
    public List<int> obstaclesIdsNoActive = new List<int>();

    /// <summary>
    /// The obstacle pool is refilled in whole rounds over obstaclePrefabs until it holds at least
    /// this many.
    /// </summary>
    int minGeneratedObstacles = 25;

    void Awake()
    {

        instance = this;

        // Fixes the target frame rate; ScoreManager's every-10-frames sampling assumes 60.
        Application.targetFrameRate = targetFPS;

        // Create player
        string characterSelected = GameData.GetCharacterSelected();
        // If no prefab name matches the saved name, the first player prefab is used.
        int characterIndex = 0;
        for (int i = 0; i < playerPrefabs.Length; i++)
        {
            if (playerPrefabs[i].name == characterSelected)
            {
                characterIndex = i;
                break;
            }
        }
        // The player always starts at the world origin with no rotation.
        GameObject car = (GameObject)Instantiate(playerPrefabs[characterIndex], playerPositionStart, Quaternion.identity);
        playerTransform = car.transform;
        // Read right after Instantiate, so any value the new car set during its own Awake is
        // already in place.
        playerControl = CarControl.instance;
        Camera.main.GetComponent<FollowTarget>().target = playerTransform;

        // Analytics
        if (AnalyticsIntegration.instance != null)
        {
            AnalyticsIntegration.instance.EventRunStarted(car.name, SceneManager.GetActiveScene().name);
        }
    }

    void Start()
    {

        // Pool Making
        GenerateCarInstanceList();

        GenerateObstacleInstanceList();

        // Random traffic generation, before the start of the race
        float minDistanceFrom = 50f;
        float maxDistanceFrom = 100f;
        // With 50 and 100, the loop below places rows at player z + 50 and + 100, then stops once
        // zMin reaches 150.
        float zMin = playerTransform.position.z + minDistanceFrom;
        float zMax = playerTransform.position.z + maxDistanceFrom;
        while (zMin <= zMax)
        {
            AddTrafficObjects(zMin);
            zMin += minDistanceFrom;
        }

        // Traffic generation does not start here; it starts only when SetPaused(false) runs.
        gameState = GameState.Paused;
        UIManager.instance.ShowResumeCountDown();
    }

    /// <summary>
    /// Trace with the defaults: at z &gt; 500 the delay goes 80→75 and the next threshold becomes
    /// 1000. Steps follow at 1000, 1500 and 2000, reaching 60. At 2500 the delay is already 60, so
    /// the threshold jumps to 3500, and the delay goes to 55. Later steps at 3500, 4500 and 5500
    /// reach 40, after which the delay check stops further steps.
    /// </summary>
    void Update()
    {
        // Do a game harder every vale
        if (playerControl.transform.position.z > difficultyIncreaseNextDistance && trafficCarsDelay > minTrafficCarsDelay)
        {
            difficultyIncreaseNextDistance += difficultyIncreaseDistance;
            if (trafficCarsDelay <= pointToIncreaseDifficultySlower)
            {
                difficultyIncreaseNextDistance += difficultyIncreaseDistance;
            }
            trafficCarsDelay -= trafficCarsDelayDecreaseStep;
        }
    }

    void GenerateCarInstanceList()
    {
        GameObject instance;
        ObstacleCar obstacleCar;
        int commonLevel;
        foreach (GameObject prefab in carPrefabs)
        {
            // Always 1 occurence
            instance = (GameObject)Instantiate(prefab);
            obstacleCar = prefab.GetComponent<ObstacleCar>();
            commonLevel = obstacleCar.commonLevel;// 1 to 5

            // The suffix is the pool index, so every instance name is unique.
            instance.name = prefab.name + "_" + carInstanceList.Count;
            instance.SetActive(false);
            carInstanceList.Add(instance);
            // The stored id equals the instance's index in carInstanceList, which is how
            // AddTrafficObjects maps an id back to its object.
            carIdsNoActive.Add(carInstanceList.Count - 1);

            // Generate in appropriate chance
            for (int i = 2; i <= commonLevel; i++)
            {
                // This adds commonLevel − 1 extra copies, so a prefab with level 4 gets 4 pool
                // entries and is drawn four times as often as a level-1 prefab. Levels of 1 or
                // less still get one copy.
                instance = (GameObject)Instantiate(prefab);
                instance.name = prefab.name + "_" + carInstanceList.Count;
                instance.SetActive(false);
                carInstanceList.Add(instance);
                carIdsNoActive.Add(carInstanceList.Count - 1);
            }
        }
        // The top-up relies on carPrefabs[0] existing and uses only that prefab.
        if (carInstanceList.Count < minGeneratedTrafficObjets)
        {
            int numCarsGenerated = minGeneratedTrafficObjets - carInstanceList.Count;
            for (int i = 0; i <= numCarsGenerated; i++)
            {
                instance = (GameObject)Instantiate(carPrefabs[0]);
                instance.name = carPrefabs[0].name + "_" + carInstanceList.Count;
                instance.SetActive(false);
                carInstanceList.Add(instance);
                carIdsNoActive.Add(carInstanceList.Count - 1);
            }
        }

    }

    void GenerateObstacleInstanceList()
    {
        GameObject instance;
        // Always 1 occurence
        foreach (GameObject prefab in obstaclePrefabs)
        {
            // First pass: exactly one pooled instance per obstacle prefab, with ids matching list
            // indices as in the car pool.
            instance = (GameObject)Instantiate(prefab);
            instance.name = prefab.name + "_" + obstacleInstanceList.Count;
            instance.SetActive(false);
            obstacleInstanceList.Add(instance);
            obstaclesIdsNoActive.Add(obstacleInstanceList.Count - 1);
        }
        // Additional clones, if there are few
        while (obstacleInstanceList.Count < minGeneratedObstacles)
        {
            // Adds whole rounds, so the pool can overshoot the minimum; with 3 prefabs it ends at
            // 27, not 25.
            foreach (GameObject prefab in obstaclePrefabs)
            {
                instance = (GameObject)Instantiate(prefab);
                instance.name = prefab.name + "_" + obstacleInstanceList.Count;
                instance.SetActive(false);
                obstacleInstanceList.Add(instance);
                obstaclesIdsNoActive.Add(obstacleInstanceList.Count - 1);
            }
        }
    }

    public void SetPaused(bool paused)
    {
        if (paused)
        {
            gameState = GameState.Paused;
            // The string overload is needed because StopCoroutine by name only stops coroutines
            // that were started by name.
            StopCoroutine("GenerateTrafficObjects");
            PlayerSoundManager.instance.Pause();
        }
        else
        {
            // The state must be Playing before StartCoroutine, because the coroutine checks its
            // while condition at once and would exit if the game were still paused.
            gameState = GameState.Playing;
            StartCoroutine("GenerateTrafficObjects");
            PlayerSoundManager.instance.Play();
        }
    }

    IEnumerator GenerateTrafficObjects()
    {
        float sec = 0;
        while (gameState == GameState.Playing)
        {
            // Worked values with delay 80: at speed 50 the wait is 80/50 = 1.6 s. At 150 the delay
            // is halved, giving 40/150 ≈ 0.27 s. At 200 it is quartered, giving 20/200 = 0.1 s,
            // and rows are placed at 115 instead of 150.
            sec = trafficCarsDelay / playerControl.speed.z;
            float distanceZToUse = distanceZBetweenCars;
            // Dynamic differents distances for differents speeds
            if (playerControl.speed.z >= 190)
            { // 190 m/s => 684 km/h
                sec = (trafficCarsDelay * 0.25f) / playerControl.speed.z;
                distanceZToUse = distanceZBetweenCarsSuperHighSpeed;
            }
            else if (playerControl.speed.z >= 140)
            { // 140 m/s => 504 km/h
                sec = ( trafficCarsDelay * 0.5f) / playerControl.speed.z;
            }
            // The player keeps moving during the wait, so the spawn position below is read after
            // the wait ends.
            yield return new WaitForSeconds(sec);

            // Cars and obstacles use the same z, so an obstacle and a car can end up in the same
            // row.
            AddTrafficObjects(playerTransform.position.z + distanceZToUse);

            AddObstacles(playerTransform.position.z + distanceZToUse);
        }
    }

    void AddTrafficObjects(float zPos)
    {
        int numActiveCars = 0;
        GameObject instance;
        ObstacleCar obstacle;
        bool drawCar;
        for (int lane = 0; lane < lanes.Length; lane++)
        {
            // Range(0, 2) with int arguments returns 0 or 1, giving each lane a 50% chance.
            drawCar = UnityEngine.Random.Range(0, 2) == 1;
            // With 4 lanes, at most 3 cars are placed per row, so at least one lane in every row
            // stays free.
            if (drawCar && numActiveCars < lanes.Length - 1)
            {// draw car
                numActiveCars++;
                // exist some chance of front/back deviation
                float zOffset = -7.5f + UnityEngine.Random.Range(0f, 15f);
                // exist some chance of side deviation
                float xOffset = -0.5f + UnityEngine.Random.Range(0f, 1f);

                // Use id when create random, lead to easy randon of id
                int index = UnityEngine.Random.Range(0, carIdsNoActive.Count);
                // This needs at least one inactive id whenever a car is drawn. The chosen id is
                // taken out so the same pooled car can't be placed twice while it is active.
                int id = carIdsNoActive[index];

                instance = carInstanceList[id];
                // Removes by value; ids are unique in the list, so only the chosen one goes.
                carIdsNoActive.Remove(id);

                instance.transform.position = new Vector3(lanes[lane].transform.position.x + xOffset, 0, zPos + zOffset);
                obstacle = instance.GetComponent<ObstacleCar>();
                obstacle.lane = lane;
                instance.SetActive(true);
            }
        }
    }

    void AddObstacles(float zPos)
    {
        int numActiveObstacles = 0;
        GameObject instance;
        bool drawObstacle;
        for (int lane = 0; lane < lanes.Length; lane++)
        {
            // Range(0, 4) == 1 gives each lane a 25% chance, under the same per-row cap as the
            // cars.
            drawObstacle = UnityEngine.Random.Range(0, 4) == 1;
            if (drawObstacle && numActiveObstacles < lanes.Length - 1)
            { // draw obstacle
                numActiveObstacles++;
                // Use id when create random, lead to easy randon of id
                int index = UnityEngine.Random.Range(0, obstaclesIdsNoActive.Count);
                int id = obstaclesIdsNoActive[index];
                instance = obstacleInstanceList[id];
                obstaclesIdsNoActive.Remove(id);
                // Obstacles sit exactly on the lane's x and the row's z, with none of the random
                // offsets that cars get.
                instance.transform.position = new Vector3(lanes[lane].transform.position.x, 0, zPos);
                instance.SetActive(true);
            }
        }
    }

}
