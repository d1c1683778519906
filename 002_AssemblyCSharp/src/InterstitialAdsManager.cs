/*
 * Chooses among interstitial ad systems in the priority order given to Initialize, fetching from
 * every system, checking which has an ad, showing the first available one and reporting
 * impressions and clicks through HummingbirdTracker.Current. Awake registers the instance as
 * Current. OnEnable and OnDisable connect the FlurryAndroidManager and ChartBoostManager events to
 * handlers that either run the pending _adShownCallback or drop it, and that keep the Flurry
 * availability flag up to date. Initialize must succeed before IsAdAvailableForSpace,
 * FetchAdForSpace or DisplayAdForSpace are called, because those methods loop over
 * _orderOfAdSystems.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tracks how many interstitial ad impressions and clicks are received.
/// Timing is also very important because this type of ad will appear only if good indicator of "user has just accomplished something"
/// Thus, I made this class to control which and where these ads will appear
/// </summary>
public class InterstitialAdsManager : MonoBehaviour
{
    /// <summary>
    /// These names go to HummingbirdTracker.Current.TrackEvent, and Param_AdSystem carries the
    /// AdSystem enum name as produced by ToString, for example "ChartBoost".
    /// </summary>
    public const string Event_InterstitialAdClicked = "InterstitialAdClicked";
    public const string Event_InterstitialAdImpression = "InterstitialAdImpression";
    public const string Event_InterstitialAdInventory = "InterstitialAdInventory";
    public const string Param_AdSystem = "AdSystem";

    /// <summary>
    /// The array is stored by reference, so changes the caller makes later change the order.
    /// Earlier entries win in DisplayAdForSpace.
    /// </summary>
    private AdSystem[] _orderOfAdSystems;
    /// <summary>
    /// DisplayAdForSpace stores this callback, and close, dismiss, leave and click events invoke
    /// it. Load or render failures, a new fetch, or a ChartBoost cache event clear it without
    /// running it.
    /// </summary>
    private System.Action _adShownCallback;
    private bool _adsEnabled = true;
    /// <summary>
    /// Only the Flurry receive event sets this flag to true. FetchAdForSpace and every other Flurry
    /// event reset it. IsAdAvailableForSpaceAndSystem answers for Flurry from this flag alone.
    /// </summary>
    private bool _androidFlurryAdAvailable;
    private bool _initialized;

    #region Singleton

    private static InterstitialAdsManager _current = null;

    public bool AdsEnabled
    {
        get
        {
            // This returns false until Initialize has finished, whatever was assigned. A value set
            // earlier takes effect only once initialization is done.
            if(_initialized == false)
                return false;
            return _adsEnabled;
        }
        set { _adsEnabled = value; }
    }

    public static InterstitialAdsManager Current
    {
        get
        {
            return _current;
        }
    }

    /// <summary>
    /// The last instance to wake becomes Current, and OnDestroy resets it to null.
    /// </summary>
    void Awake()
    {
        _current = this;
    }

    #endregion
    
    void OnEnable()
    {
        // Every subscription here has a matching removal in OnDisable. Without that removal, the
        // static events would keep calling a disabled or destroyed component.
        FlurryAndroidManager.onAdClosedEvent += OnSpaceDidDismissEvent;
        FlurryAndroidManager.onApplicationExitEvent += OnSpaceWillLeaveApplicationEvent;
        FlurryAndroidManager.onRenderFailedEvent += OnSpaceDidFailToRenderEvent;
        FlurryAndroidManager.spaceDidFailToReceiveAdEvent += OnSpaceDidFailToReceiveAdEvent;
        FlurryAndroidManager.spaceDidReceiveAdEvent += OnSpaceDidReceiveAdEvent;

        ChartBoostManager.didFailToLoadInterstitialEvent += OnDidFailToLoadInterstitialEvent;
        ChartBoostManager.didDismissInterstitialEvent += OnDidDismissInterstitialEvent;
        ChartBoostManager.didCloseInterstitialEvent += OnDidCloseInterstitialEvent;
        ChartBoostManager.didClickInterstitialEvent += OnDidClickInterstitialEvent;
        ChartBoostManager.didCacheInterstitialEvent += OnDidCacheInterstitialEvent;


    }

    void OnDisable()
    {
        FlurryAndroidManager.onAdClosedEvent -= OnSpaceDidDismissEvent;
        FlurryAndroidManager.onApplicationExitEvent -= OnSpaceWillLeaveApplicationEvent;
        FlurryAndroidManager.onRenderFailedEvent -= OnSpaceDidFailToRenderEvent;
        FlurryAndroidManager.spaceDidFailToReceiveAdEvent -= OnSpaceDidFailToReceiveAdEvent;
        FlurryAndroidManager.spaceDidReceiveAdEvent -= OnSpaceDidReceiveAdEvent;

        ChartBoostManager.didFailToLoadInterstitialEvent -= OnDidFailToLoadInterstitialEvent;
        ChartBoostManager.didDismissInterstitialEvent -= OnDidDismissInterstitialEvent;
        ChartBoostManager.didCloseInterstitialEvent -= OnDidCloseInterstitialEvent;
        ChartBoostManager.didClickInterstitialEvent -= OnDidClickInterstitialEvent;
        ChartBoostManager.didCacheInterstitialEvent -= OnDidCacheInterstitialEvent;
    }

    public void Initialize(AdSystem[] orderOfAdSystems, bool testAds)
    {
        // When the tracker is missing, this returns before _initialized is set, so AdsEnabled
        // stays false and the order array stays null.
        if (HummingbirdTracker.Current == null)
        {
            Debug.LogError("HummingBirdTracker is required for InterstitialAdManager to work");
            return;
        }

        foreach (var adSystem in orderOfAdSystems)
        {
            switch (adSystem)
            {
                case AdSystem.Flurry:
                    break;
                case AdSystem.ChartBoost:
                    break;
            }
        }
        _orderOfAdSystems = orderOfAdSystems;
        // Resetting the flag on each Initialize means a Flurry ad received earlier does not count
        // as available.
        _androidFlurryAdAvailable = false;
        _initialized = true;
    }

    #region Flurry Callback

    /// <summary>
    /// Flurry close runs the callback once and then clears it, so later Flurry events cannot run it
    /// a second time.
    /// </summary>
    private void OnSpaceDidDismissEvent(string adSpace)
    {
        if (_adShownCallback != null)
            _adShownCallback();
        _adShownCallback = null;
        _androidFlurryAdAvailable = false;
    }

    /// <summary>
    /// Leaving the app through a Flurry ad counts as a click for AdSystem.Flurry, then runs the
    /// pending callback.
    /// </summary>
    private void OnSpaceWillLeaveApplicationEvent(string adSpace)
    {
        var eventParam = new Dictionary<string, string>();
        eventParam.Add(Param_AdSystem, AdSystem.Flurry.ToString());
        HummingbirdTracker.Current.TrackEvent(Event_InterstitialAdClicked, eventParam);
        if (_adShownCallback != null)
            _adShownCallback();
        _androidFlurryAdAvailable = false;
    }

    private void OnSpaceDidFailToRenderEvent(string adSpace)
    {
        // A render failure drops the pending callback without invoking it.
        _adShownCallback = null;
        _androidFlurryAdAvailable = false;
    }

    /// <summary>
    /// Currently only happen on Android version
    /// </summary>
    /// <param name="adSpace"></param>
    private void OnSpaceDidFailToReceiveAdEvent(string adSpace)
    {
        _adShownCallback = null;
        _androidFlurryAdAvailable = false;
    }

    private void OnSpaceDidReceiveAdEvent(string adSpace)
    {
        _androidFlurryAdAvailable = true;
    }

    #endregion

    #region ChartBost Callback

    private void OnDidFailToLoadInterstitialEvent(string adSpace)
    {
        _adShownCallback = null;
    }

    /// <summary>
    /// Current have 3 action: dismiss, close and click
    /// </summary>
    /// <param name="ev"></param>
    private void OnDidFinishInterstitialEvent(string ev)
    {
        // Maps a finish action string onto the same helpers that the ChartBoost events use,
        // passing string.Empty as the space. Strings other than the three listed do nothing.
        switch (ev)
        {
            case "dismiss":
                DidDismissInterstitialEvent(string.Empty);
                break;
            case "close":
                DidCloseInterstitialEvent(string.Empty);
                break;
            case "click":
                DidClickInterstitialEvent(string.Empty);
                break;
        }
    }

    private void OnDidDismissInterstitialEvent(string adSpace)
    {
        DidDismissInterstitialEvent(adSpace);
    }

    private void DidDismissInterstitialEvent(string adSpace)
    {
        // The callback is invoked but left set. Only a fetch, a failure or a cache event replaces
        // or clears it.
        if (_adShownCallback != null)
            _adShownCallback();
    }

    private void OnDidCloseInterstitialEvent(string adSpace)
    {
        DidCloseInterstitialEvent(adSpace);
    }

    private void DidCloseInterstitialEvent(string adSpace)
    {
        if (_adShownCallback != null)
            _adShownCallback();
    }

    private void OnDidClickInterstitialEvent(string adSpace)
    {
        DidClickInterstitialEvent(adSpace);
    }

    private void DidClickInterstitialEvent(string adSpace)
    {
        // The click is tracked under AdSystem.ChartBoost before the pending callback runs.
        var eventParam = new Dictionary<string, string>();
        eventParam.Add(Param_AdSystem, AdSystem.ChartBoost.ToString());
        HummingbirdTracker.Current.TrackEvent(Event_InterstitialAdClicked, eventParam);
        if (_adShownCallback != null)
            _adShownCallback();
    }

    private void OnDidCacheInterstitialEvent(string adSpace)
    {
        // Caching a new ChartBoost interstitial drops any callback still pending.
        _adShownCallback = null;
    }

    #endregion

    public bool IsAdAvailableForSpace(string adSpace)
    {
        // Returns true as soon as any system in the order has an ad. For example, with the order
        // [ChartBoost, Flurry], no cached interstitial and the Flurry flag set, the loop returns
        // true on Flurry.
        foreach (var adSystem in _orderOfAdSystems)
        {
            if (IsAdAvailableForSpaceAndSystem(adSpace, adSystem))
                return true;
        }
        return false;
    }

    public bool IsAdAvailableForSpaceAndSystem(string adSpace, AdSystem adSystem)
    {
        // Flurry ignores adSpace and reports the shared flag. ChartBoost checks for an
        // interstitial cached for this exact space. Any other enum value falls through to false.
        switch (adSystem)
        {
            case AdSystem.Flurry:
                Debug.Log(Time.time + "Flurry have ad: " + _androidFlurryAdAvailable);
                return _androidFlurryAdAvailable;
            case AdSystem.ChartBoost:
                if (ChartBoostBinding.hasCachedInterstitial(adSpace))
                {
                    Debug.Log(Time.time + "ChartBoost have ad");
                    return true;
                }
                break;
        }
        return false;
    }

    public void FetchAdForSpace(string adSpace)
    {
        // Clears old state first, so availability afterwards reflects only this request.
        _adShownCallback = null;
        _androidFlurryAdAvailable = false;

        // Requests an ad from every system in the order, not just the first, so a lower-priority
        // system can serve when a higher one fails.
        foreach (var adSystem in _orderOfAdSystems)
        {
            switch (adSystem)
            {
                case AdSystem.Flurry:
                    FlurryAndroid.fetchAdsForSpace(adSpace, FlurryAdPlacement.StartingScreen);
                    break;
                case AdSystem.ChartBoost:
                    ChartBoostBinding.cacheInterstitial(adSpace);
                    break;
            }            
        }
    }

    public void DisplayAdForSpace(string adSpace, System.Action adShownCallback)
    {
        var shown = false;
        // Walks the order and shows only the first system with an ad. For example, with the order
        // [Flurry, ChartBoost], the Flurry flag false and ChartBoost cached, ChartBoost is shown.
        foreach (var adSystem in _orderOfAdSystems)
        {
            if (shown)
                break;

            if (IsAdAvailableForSpaceAndSystem(adSpace, adSystem))
            {
                var eventParam = new Dictionary<string, string>();
                eventParam.Add(Param_AdSystem, adSystem.ToString());

                switch (adSystem)
                {
                    case AdSystem.Flurry:
                        // The callback is stored before the ad is shown, so a close or click event
                        // raised during display can find it.
                        _adShownCallback = adShownCallback;
                        HummingbirdTracker.Current.TrackEvent(Event_InterstitialAdImpression, eventParam);
                        MsgBox.DebugShow(Time.time + "Display ad for Flurry space!");
                        FlurryAndroid.displayAd(adSpace, FlurryAdPlacement.StartingScreen, 1000);
                        shown = true;
                        break;
                    case AdSystem.ChartBoost:
                        {
                            _adShownCallback = adShownCallback;
                            HummingbirdTracker.Current.TrackEvent(Event_InterstitialAdImpression, eventParam);
                            Debug.Log("SHowing chartboost for ad space: " + adSpace);
                            ChartBoostBinding.showInterstitial(adSpace);
                            shown = true;
                            break;
                        }
                }
            }
        }
        // When nothing was shown, the callback runs immediately and synchronously, so the caller's
        // flow continues without an ad.
        if (shown == false)
        {
            if (adShownCallback != null)
                adShownCallback();
            adShownCallback = null;
            _adShownCallback = null;
        }
    }

    public void TrackInventory(string adSpace)
    {
        // The inventory event is sent without parameters.
        HummingbirdTracker.Current.TrackEvent(Event_InterstitialAdInventory);
    }

    void OnDestroy()
    {
        _current = null;
    }
}
