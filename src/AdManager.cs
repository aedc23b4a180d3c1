/*
 * Runs the app's AdMob banner and interstitial ads as a persistent singleton. Nothing is set up
 * for players whose unlock type is Purchase. For other players, a completed Firebase Remote Config
 * fetch starts a delayed setup: it picks ad unit ids, initializes the SDK, loads a hidden banner
 * and reads the ad delay values. Game flow calls OnGameOver, OnGameStart and OnMenu to show or
 * hide the banner. It calls CheckAndRequest and then ShowInterstitialWithDelay to load and later
 * show a full-screen ad, and the ad's closing is forwarded through AdClosedEvent.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AdManager : MonoBehaviour
{

    public static AdManager Instance;

    private BannerView bannerView;
    private InterstitialAd interstitial;

    private string adUnitIdInterstitial = "ca-app-pub-0000000000000000/1111111111";
    private string adUnitIdBanner;

    AdRequest request;

    /// <summary>
    /// Region codes for which GetNPAValue reports "1"; each is compared with
    /// PreciseLocale.GetRegion().
    /// </summary>
    string[] GDPRRegions = new string[] { "BE", "GR", "LT", "PT", "BG", "ES", "LU", "RO", "CZ", "FR", "HU", "SI", "DK", "HR", "MT", "SK", "DE", "IT", "NL", "FI", "EE", "CY", "AT", "SE", "IE", "LV", "PL", "GB", "CH", "NO", "IS", "LI"};
    public FirebaseRemoteControlInit FirebaseRC;
    /// <summary>
    /// Seconds since startup that must pass before an interstitial is offered. The value comes from
    /// remote config and stays 0 until the fetch setup has run.
    /// </summary>
    long adsDelay;
    /// <summary>
    /// The same threshold, used instead when SaveManager.Instance.FirstStart is true.
    /// </summary>
    long adsDelayFirstStart;
    /// <summary>
    /// Holds the result of the CheckAndRequest call made in OnGameOver.
    /// </summary>
    public bool willShowAd { get; private set; }

    /// <summary>
    /// Raised when the current interstitial closes. Listeners subscribe here rather than to the ad
    /// object, because RequestInterstitial replaces that object on each request.
    /// </summary>
    public UnityAction AdClosedEvent;
   
    /// <summary>
    /// Keeps the first instance in Instance; a later copy destroys its own GameObject.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(this);
    }

    public void OnGameOver()
    {
        // Runs before the banner block, so only the banner handling is inside the try below.
        willShowAd = CheckAndRequest();

        try
        {
            if (bannerView is object)
            {
                // The banner shows at game over only for players who did not purchase and when no
                // next level is about to load.
                if (SaveManager.Instance.unlockType != UnlockType.Purchase && !GameManager.Instance.shouldLoadNextLevel)
                {
                    bannerView.Show();
                }
                else
                {
                    bannerView.Hide();
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Ads banner crashed");
            Debug.LogException(e);
        }
    }

    public void OnGameStart()
    {
        if(bannerView is object)
            bannerView.Hide();     
    }

    public void OnMenu()
    {
        if (bannerView is object)
            bannerView.Hide();
    }

    void Start()
    {
        // Players with the Purchase unlock never subscribe, so no ad ids, SDK initialization or
        // banner are set up for them.
        if (SaveManager.Instance.unlockType != UnlockType.Purchase)
        {
            FirebaseRC.FetchCompleteSuccess += OnFetchCompleteSuccess;
        }
    }

    void OnFetchCompleteSuccess()
    {
        StartCoroutine(OnFetchCompleteCoroutine());
    }

    IEnumerator OnFetchCompleteCoroutine()
    {
        yield return new WaitForSeconds(6);
        // SetAdIds must run before RequestBanner because it activates the fetched config and sets
        // adUnitIdBanner. The delays are read after that activation.
        SetAdIds();

        RequestBanner();
        adsDelay = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("adsDelay").LongValue;
        adsDelayFirstStart = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("adsDelayFirstStart").LongValue;
        yield return null;
    }


    public void OnPurchaseFinished()
    {
        // Removes the banner for good; OnGameOver, OnGameStart and OnMenu check for null before
        // using it.
        if (bannerView is object)
        {
            bannerView.Hide();
            bannerView.Destroy();
            bannerView = null;
        }
    }

    public bool CheckAndRequest()
    {
        // No interstitial is offered on a chapter's last level.
        if (LevelLoader.Instance.IsLastLevelAtChapter)
        {
            return false;
        }

        // Example: with adsDelay 120 and a non-first start, an ad is offered only after 120
        // seconds of real time since startup. Time.realtimeSinceStartup is not affected by time
        // scale.
        if ((SaveManager.Instance.FirstStart == false && Time.realtimeSinceStartup > adsDelay) ||
            (SaveManager.Instance.FirstStart == true && Time.realtimeSinceStartup > adsDelayFirstStart))
        {
            if (SaveManager.Instance.unlockType != UnlockType.Purchase)
            {
                // An ad that is missing or not yet loaded is replaced by a fresh request on every
                // call.
                if (interstitial is null || !interstitial.IsLoaded())
                {
                    RequestInterstitial();
                }    

                // True only if the ad reports loaded when this returns; a load started during this
                // call may not be finished yet.
                return interstitial is object && interstitial.IsLoaded();
            }
        }
        return false;
    }

    void SetAdIds()
    {
        Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
        var frequency = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("ad_frequency").DoubleValue;

        // The int overload of Random.Range excludes the upper bound, so randomValue runs from 1 to
        // 100. Example: an ad_frequency of 30 selects the first id pair when randomValue is 1 to
        // 30, about 30% of the time.
        var randomValue = UnityEngine.Random.Range(1, 101);
        var frequencyLocal = Convert.ToInt32(frequency);

        var appId = "ca-app-pub-0000000000000000~0000000000";
        if(randomValue <= frequencyLocal)
        {
            adUnitIdInterstitial = "ca-app-pub-0000000000000000/1111111111";
            adUnitIdBanner = "ca-app-pub-0000000000000000/2222222222";
        }
        else
        {
            adUnitIdInterstitial = "ca-app-pub-0000000000000000/3333333333";
            adUnitIdBanner = "ca-app-pub-0000000000000000/4444444444";
            appId = "ca-app-pub-0000000000000000~0000000000";
        }

        // Initializes the SDK with the chosen app id, once for each completed fetch.
        MobileAds.Initialize(appId);
    }

    void RequestInterstitial()
    {
        Debug.Log("RequestInterstitial");
        // A new ad object is created on every request, and HandleAdClosed is attached to each one;
        // the previous one is detached and destroyed first.
        if (interstitial is object)
        {
            interstitial.OnAdClosed -= HandleAdClosed;
            interstitial.Destroy();
        }
        interstitial = new InterstitialAd(adUnitIdInterstitial);
        // The request carries fixed keywords, the npa value and a test device id, and is kept in
        // the request field.
        request = new AdRequest.Builder()
            .AddKeyword("game")
            .AddKeyword("games")
            .AddKeyword("puzzle")
            .AddKeyword("casual")
            .AddExtra("npa", GetNPAValue())
            .AddTestDevice("TEST_DEVICE_ID")
            .Build();
        interstitial.OnAdClosed += HandleAdClosed;
        if (!interstitial.IsLoaded())
        {
            interstitial.LoadAd(request);
        }
    }
    IEnumerator delayedAd;
    public void ShowInterstitialWithDelay(float delay)
    {
        // Any pending delayed show is cancelled, so only the latest call's show takes place.
        if(delayedAd is object)
            StopCoroutine(delayedAd);
        delayedAd = ShowInterstitial(delay);
        StartCoroutine(delayedAd);
    }
    IEnumerator ShowInterstitial(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Checked after the wait. If no ad is loaded by then, nothing is shown and nothing is
        // retried.
        if (interstitial is object && interstitial.IsLoaded())
        {
            try
            {
                interstitial.Show();
            }
            catch (Exception e)
            {
                Debug.LogError("Ads crashed");
            }
        }
    }

    /// <summary>
    /// RequestInterstitial attaches this to each interstitial, and it forwards the close to
    /// AdClosedEvent.
    /// </summary>
    private void HandleAdClosed(object sender, EventArgs args)
    {
        AdClosedEvent?.Invoke();
    }

    private void HandleAdFailedToLoad(object sender, EventArgs args)
    {

    }

    private void OnDestroy()
    {
        if (bannerView is object)
            bannerView.Destroy();

        // Only the latest interstitial is left; earlier ones were detached when replaced.
        if(interstitial is object)
            interstitial.OnAdClosed -= HandleAdClosed;
        
        if(delayedAd is object)
            StopCoroutine(delayedAd);
    }

    string GetNPAValue()
    {
        // Returns "1" when the device region is in GDPRRegions and "0" otherwise; both ad requests
        // send this as the npa extra.
        return Array.Exists(GDPRRegions, element => element == PreciseLocale.GetRegion()) ? "1" : "0";
    }

    void RequestBanner()
    {
        if (SaveManager.Instance.unlockType != UnlockType.Purchase)
        {
            // Uses adUnitIdBanner, so it has to be built after SetAdIds.
            bannerView = new BannerView(adUnitIdBanner, AdSize.SmartBanner, AdPosition.Top);

            // Called when an ad request has successfully loaded.
            this.bannerView.OnAdLoaded += this.HandleOnAdLoaded;
            // Called when an ad request failed to load.
            this.bannerView.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
            // Called when an ad is clicked.
            this.bannerView.OnAdOpening += this.HandleOnAdOpened;
            // Called when the user returned from the app after an ad click.
            this.bannerView.OnAdClosed += this.HandleOnAdClosed;
            // Called when the ad click caused the user to leave the application.
            this.bannerView.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;

            AdRequest request = new AdRequest.Builder()
            .AddKeyword("game")
            .AddKeyword("games")
            .AddKeyword("puzzle")
            .AddKeyword("casual")
            .AddExtra("npa", GetNPAValue())
            .AddTestDevice("TEST_DEVICE_ID")
            .Build();

            this.bannerView.LoadAd(request);
            // Stays hidden after the load request until OnGameOver shows it.
            bannerView.Hide();
        }
    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        print("HandleAdOpened event received");
    }


    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        print("HandleAdLeavingApplication event received");
    }
}
