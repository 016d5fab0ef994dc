using UnityEngine.Advertisements;

/// <summary>
/// Shows interstitial ads, unless the no-ads purchase is recorded.
/// </summary>
public static class AdsManager
{

    public static void ShowInterstitialAd()
    {
        if (GameData.GetNoAds())
        {
            return;
        }
        Advertisement.Show();
    }
}
