using UnityEngine;

/// <summary>
/// Sits on every pooled traffic car and obstacle. It scores a close call when the player passes
/// it near, and goes back to its pool once it is left behind.
/// </summary>
public class ObstacleCar : MonoBehaviour
{

    [Tooltip("1 to 5: how many times the prefab is cloned into the pool.")]
    public int commonLevel = 1;

    [HideInInspector]
    public int lane;

    // Side distance between centres that counts as a close pass
    float closeCallDistanceX = 3f;
    // Distance behind the player where it is out of sight
    float disableDistanceZ = 20f;
    bool passed;

    void OnEnable()
    {
        passed = false;
    }

    void Update()
    {
        Transform player = GameController.instance.playerTransform;
        float distanceZ = player.position.z - transform.position.z;

        if (!passed && distanceZ > 0)
        {
            passed = true;
            if (Mathf.Abs(player.position.x - transform.position.x) <= closeCallDistanceX)
            {
                ScoreManager.instance.AddCloseCall();
            }
        }

        if (distanceZ > disableDistanceZ)
        {
            gameObject.SetActive(false);
            // GameController names each instance prefab name + "_" + pool id.
            int id = int.Parse(name.Substring(name.LastIndexOf('_') + 1));
            if (tag == "Obstacle")
            {
                GameController.instance.obstaclesIdsNoActive.Add(id);
            }
            else
            {
                GameController.instance.carIdsNoActive.Add(id);
            }
        }
    }
}
