using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Shows the interstitial adverts and sells the all-levels product. Scenes find it with
/// FindObjectOfType.
/// </summary>
public class AdsCallingManager : MonoBehaviour
{
    // Google's sample interstitial unit, which serves test adverts only.
    const string InterstitialId = "ca-app-pub-3940256099942544/1033173712";
    InterstitialAd interstitial;

    void Awake()
    {
        MobileAds.Initialize(status => { });
        RequestInterstitial();
    }

    void RequestInterstitial()
    {
        interstitial = new InterstitialAd(InterstitialId);
        interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("interstitial failed to load: " + args.Message);
    }

    public void showAdds()
    {
        // An interstitial shows once, so the next one is loaded right after.
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        RequestInterstitial();
    }

    /// <summary>
    /// A paid answer saves buy_level 1, which levelSelectionController reads right after this call.
    /// </summary>
    public void Purchase_AllLevels()
    {
        Billing.Purchase("all_levels", paid =>
        {
            if (paid)
            {
                PlayerPrefs.SetInt("buy_level", 1);
            }
        });
    }
}
