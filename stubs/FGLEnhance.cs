// Stand-in for the ads service: no ad is shown here.
using UnityEngine;

public static class FGLEnhance
{
    public static void ShowInterstitialAd(string placement)
    {
        Debug.Log("Ads: no ad is shown here (placement " + placement + ")");
    }
}
