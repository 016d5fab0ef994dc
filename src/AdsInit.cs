using UnityEngine;

/// <summary>
/// Counts down the time until an interstitial ad may show again; the value is saved, so it goes on
/// over scene loads.
/// </summary>
public class AdsInit : MonoBehaviour
{

    public static AdsInit instance;

    public float adsCoolDown;

    void Awake()
    {
        instance = this;
        adsCoolDown = GameData.GetAdsCooldown();
    }

    void Update()
    {
        adsCoolDown -= Time.deltaTime;
        GameData.SetAdsCooldown(adsCoolDown);
    }

    public void ResetAdsCoolDown()
    {
        GameData.ResetAdsCooldown();
        adsCoolDown = GameData.GetAdsCooldown();
    }
}
