using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Recycles road blocks: three blocks, each 160 long, stay active, and the one behind the player
/// moves to the front.
/// </summary>
public class RoadGenerator : MonoBehaviour
{

    Transform player;

    List<GameObject> roadInstanceList = new List<GameObject>();

    // Store a array for not reextract the same idRoad of original List
    List<int> roadIdsOrigial = new List<int>();
    List<int> roadIdsForRandom = new List<int>();
    /// <summary>
    /// Index 0 is behind the player, 1 is the current block and 2 is ahead. roadPrefabs needs at
    /// least 3 entries, and 4 or more for the random choice in SetNextRoad to have a real choice.
    /// </summary>
    int[] roadIdsCurrent = new int[3];
    int numRoadsActive = 3;

    float blockSize = 160f;
    /// <summary>
    /// The first block starts at -160, so the blocks cover -160, 0 and 160 and the player starts on
    /// block 1.
    /// </summary>
    float nextPositionZ = -160f;

    float maxPositionX = 5.5f;
    float minPositionX = -5.5f;
    float maxPositionY = 10;
    float minPositionY = -2;
    float halfSize;
    public GameObject[] roadPrefabs;
    bool roadMoved = false;

    void Awake()
    {
        InitRoads();
    }

    void InitRoads()
    {
        GameObject instance;
        for (int i = 0; i < roadPrefabs.Length; i++)
        {
            instance = (GameObject)Instantiate(roadPrefabs[i]);
            instance.name = "Road_" + i;
            instance.SetActive(false);
            roadInstanceList.Add(instance);
            roadIdsOrigial.Add(i);
        }
        roadIdsForRandom.AddRange(roadIdsOrigial);

        instance = roadInstanceList[0];
        instance.SetActive(true);
        halfSize = blockSize / 2;
        instance.SetActive(false);

        for (int i = 0; i < numRoadsActive; i++)
        {
            // Load a random value and take a id without repetition
            int randomIndex = Random.Range(0, roadIdsForRandom.Count);
            int idRoad = roadIdsForRandom[randomIndex];
            roadIdsCurrent[i] = idRoad;
            roadIdsForRandom.Remove(idRoad);

            roadInstanceList[idRoad].transform.position = new Vector3(0, 0, nextPositionZ);
            roadInstanceList[idRoad].SetActive(true);
            nextPositionZ += blockSize;
        }
    }

    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void Update()
    {
        // User is between the next road, so load next road
        if (player.transform.position.z >= roadInstanceList[roadIdsCurrent[1]].transform.position.z + halfSize && !roadMoved)
        {
            roadMoved = true;
            SetNextRoad();
            roadMoved = false;

            // GameOver, if the player is out of ways
            if (CarControl.instance != null)
            {
                // The bounds are checked only when a road moves, so leaving the road is noticed
                // with up to one block of delay.
                if (player.transform.position.x < minPositionX || player.transform.position.x > maxPositionX || player.transform.position.y < minPositionY || player.transform.position.y > maxPositionY)
                {
                    GameController.instance.gameState = GameController.GameState.GameOver;
                    ScoreManager.instance.SetGameOver();
                }
            }
        }
    }


    void SetNextRoad()
    {
        // To deactivate, is necessary to know the number currently active
        int roadIdToDisable = roadIdsCurrent[0];
        // The old id goes back into the pool before the next pick, so it can be chosen again right
        // away.
        roadIdsForRandom.Add(roadIdToDisable);
        roadInstanceList[roadIdToDisable].SetActive(false);

        roadIdsCurrent[0] = roadIdsCurrent[1];
        roadIdsCurrent[1] = roadIdsCurrent[2];

        // choise a new random id road and disable in list to next cicle
        int randomIndex = Random.Range(0, roadIdsForRandom.Count);
        int roadId = roadIdsForRandom[randomIndex];
        roadIdsCurrent[2] = roadId;
        roadIdsForRandom.Remove(roadId);

        roadInstanceList[roadId].transform.position = new Vector3(0, 0, nextPositionZ);
        roadInstanceList[roadId].SetActive(true);
        nextPositionZ += blockSize;
    }
}
