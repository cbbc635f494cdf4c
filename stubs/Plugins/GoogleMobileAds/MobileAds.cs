// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): no network and no real adverts;
// an interstitial loads at once and showing it says so on the console. AdFailedToLoadEventArgs is the
// project's own (001_GoogleMobileAds/src/GoogleMobileAds/Api).
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InitializationStatus
    {
    }

    public class MobileAds
    {
        public static void Initialize(Action<InitializationStatus> initCompleteAction)
        {
            initCompleteAction(new InitializationStatus());
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        // Loading cannot fail here, so handlers are never called.
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // An interstitial shows once; a new one has to be loaded for the next.
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Interstitial advert shown (" + adUnitId + ")");
        }
    }
}
