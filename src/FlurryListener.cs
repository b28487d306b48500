/*
 * Wraps the static FlurryAndroid calls for analytics sessions, event logging and ad spaces, and
 * turns game moments (levels, screens, purchases, characters) into named events with string
 * parameter dictionaries. All state is static, so every FlurryListener instance shares one ad
 * cache and one completion callback, and the public static methods work without holding an
 * instance. Ads follow one path: a fetch is requested, spaceDidReceiveAdEvent records the
 * delivered space in _spaceCached, and _displayAd shows it only if ads are allowed and that exact
 * space is cached. The instance's SDK event handlers are attached only while the component is
 * enabled, so ad delivery and close notifications are missed when it is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlurryListener : MonoBehaviour
{
    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    public const int MIN_STARS_FOR_ADS = 26;
    /// <summary>
    /// BannerSpace and FullScreenSpace are ad-space names. The caching logic matches them against
    /// _spaceCached with ordinary string equality, so callers must pass exactly these strings.
    /// </summary>
    public const string BannerSpace = "BD Banner - Android";
    public const string FullScreenSpace = "BD Interstitial - Android";

    /// <summary>
    /// Defaults to false and is reset in Awake, so no ad is shown until AllowAds is called after
    /// the component wakes.
    /// </summary>
    private static bool _adsAllowed = false;
    /// <summary>
    /// Holds the name of the single space whose ad has arrived and has not yet been shown, or null.
    /// Only one space is tracked, so a second delivery overwrites the first.
    /// </summary>
    private static string _spaceCached = null;
    /// <summary>
    /// Holds the space a caller wants shown as soon as it arrives, paired with
    /// _locationToDisplayImmediately; null means nothing is pending.
    /// </summary>
    private static string _spaceToDisplayImmediately = null;
    private static AdLocation _locationToDisplayImmediately = AdLocation.FullScreen;
    /// <summary>
    /// Runs when a full-screen ad closes, the app exits for an ad, or rendering fails. It is never
    /// cleared after running, so it fires on every such event until it is replaced or Awake resets
    /// it.
    /// </summary>
    private static FullScreenAdCompletion _completionCallback = null;

    public delegate void FullScreenAdCompletion();

    private static string _apiKey = "YOUR_FLURRY_API_KEY";
    private static bool _loggingAllowed = true;

    void Awake ()
    {
        DebugLogging ("Awakening FLURRY");
        _adsAllowed = false;
        _spaceCached = null;
        _spaceToDisplayImmediately = null;
        _completionCallback = null;
    }

    // Use this for initialization
    void Start ()
    {
        DebugLogging ("Starting FLURRY");
    }

    void OnDestroy()
    {
        DebugLogging("Destroying FLURRY");
    }
	
    // Update is called once per frame
    void Update ()
    {
    }

    void OnEnable()
    {
        DebugLogging("FLURRY enable");
        FlurryAndroidManager.adAvailableForSpaceEvent += adAvailableForSpaceEvent;
        FlurryAndroidManager.adNotAvailableForSpaceEvent += adNotAvailableForSpaceEvent;
        FlurryAndroidManager.onAdClosedEvent += onAdClosedEvent;
        FlurryAndroidManager.onApplicationExitEvent += onApplicationExitEvent;
        FlurryAndroidManager.onRenderFailedEvent += onRenderFailedEvent;
        FlurryAndroidManager.spaceDidFailToReceiveAdEvent += spaceDidFailToReceiveAdEvent;
        FlurryAndroidManager.spaceDidReceiveAdEvent += spaceDidReceiveAdEvent;
        FlurryAndroidManager.onAdClickedEvent += onAdClickedEvent;
        FlurryAndroidManager.onAdOpenedEvent += onAdOpenedEvent;
        FlurryAndroidManager.onVideoCompletedEvent += onVideoCompletedEvent;
    }

    void OnDisable()
    {
        DebugLogging("FLURRY disable");
        FlurryAndroidManager.adAvailableForSpaceEvent -= adAvailableForSpaceEvent;
        FlurryAndroidManager.adNotAvailableForSpaceEvent -= adNotAvailableForSpaceEvent;
        FlurryAndroidManager.onAdClosedEvent -= onAdClosedEvent;
        FlurryAndroidManager.onApplicationExitEvent -= onApplicationExitEvent;
        FlurryAndroidManager.onRenderFailedEvent -= onRenderFailedEvent;
        FlurryAndroidManager.spaceDidFailToReceiveAdEvent -= spaceDidFailToReceiveAdEvent;
        FlurryAndroidManager.spaceDidReceiveAdEvent -= spaceDidReceiveAdEvent;
        FlurryAndroidManager.onAdClickedEvent -= onAdClickedEvent;
        FlurryAndroidManager.onAdOpenedEvent -= onAdOpenedEvent;
        FlurryAndroidManager.onVideoCompletedEvent -= onVideoCompletedEvent;
    }

    public static void SetCompletionCallback (FullScreenAdCompletion callback)
    {
        _completionCallback = callback;
    }

    public static void AllowAds ()
    {
        DebugLogging("FlurryListener::AllowAds");
        _adsAllowed = true;
    }
    public static void DisallowAds ()
    {
        DebugLogging("FlurryListener::DisallowAds");
        _adsAllowed = false;
    }

    private static bool AreAdsAllowed ()
    {
        return _adsAllowed;
    }

    /// <summary>
    /// Starts the SDK session with _apiKey. The enableTestAdsAndLogging flag also switches SDK
    /// logging, and the user ID is set to the device identifier, so any ID set earlier through
    /// setUserID is overwritten.
    /// </summary>
    public static void onStartSession (bool initializeAds, bool enableTestAdsAndLogging)
    {
        DebugLogging("FlurryListener:onStartSession");
        FlurryAndroid.onStartSession (_apiKey, initializeAds, enableTestAdsAndLogging);
        FlurryAndroid.setLogEnabled(enableTestAdsAndLogging);
        FlurryAndroid.setUserID(SystemInfo.deviceUniqueIdentifier);
    }

    public static void onEndSession ()
    {
        DebugLogging("FlurryListener:onEndSession");
        FlurryAndroid.onEndSession ();
    }

    public static void addUserCookie (string key, string value)
    {
        FlurryAndroid.addUserCookie (key, value);
    }

    public static void clearUserCookies ()
    {
        FlurryAndroid.clearUserCookies ();
    }

    public static void setContinueSessionMillis (long milliseconds)
    {
        FlurryAndroid.setContinueSessionMillis (milliseconds);
    }

    /// <summary>
    /// Returns without logging once OnCrackDetected has cleared _loggingAllowed. The
    /// onBegin/onLevel helpers call the dictionary overload instead, which forwards straight to
    /// FlurryAndroid.
    /// </summary>
    public static void logEvent (string eventName)
    {
        if (!_loggingAllowed) {
            return;
        }

        FlurryAndroid.logEvent (eventName);
    }

    public static void logEvent (string eventName, bool isTimed)
    {
        FlurryAndroid.logEvent (eventName, isTimed);
    }

    public static void logEvent (string eventName, Dictionary<string, string> parameters)
    {
        FlurryAndroid.logEvent (eventName, parameters);
    }

    public static void logEvent (string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        FlurryAndroid.logEvent (eventName, parameters, isTimed);
    }

    public static void endTimedEvent (string eventName)
    {
        FlurryAndroid.endTimedEvent (eventName);
    }

    public static void onPageView ()
    {
        FlurryAndroid.onPageView ();
    }

    public static void onError (string errorId, string message, string errorClass)
    {
        DebugLogging("FlurryListener:onError " + errorId + " " + message);
        FlurryAndroid.onError (errorId, message, errorClass);
    }

    public static void setUserID (string userId)
    {
        FlurryAndroid.setUserID (userId);
    }

    public static void setAge (int age)
    {
        FlurryAndroid.setAge (age);
    }

    public static void setLogEnabled (bool enable)
    {
        FlurryAndroid.setLogEnabled (enable);
    }

    /// <summary>
    /// Records the request first, so it is still pending if the ad has to be fetched. If the space
    /// is already cached, it displays at once with a timeout of 5. Otherwise it fetches, and
    /// spaceDidReceiveAdEvent displays the ad when it arrives, using the stored location.
    /// </summary>
    public static void fetchAndDisplayAd(string adSpace, AdLocation loc)
    {
        DebugLogging("FlurryListener::fetchAndDisplayAd");
        _spaceToDisplayImmediately = adSpace;
        _locationToDisplayImmediately = loc;

        if (_spaceCached == _spaceToDisplayImmediately)
        {
            _displayAd(adSpace, loc, 5);
        }
        else
        {
            FlurryAndroid.fetchAdsForSpace(adSpace, loc);
        }
    }

    /// <summary>
    /// Cancels any pending immediate display, so an arriving ad is only cached. If the requested
    /// space is already cached, nothing is fetched. Otherwise the old cache entry is dropped before
    /// the new fetch, so a stale ad for another space cannot be shown.
    /// </summary>
    public static void fetchAndCacheAd(string adSpace, AdLocation loc)
    {
        DebugLogging("FlurryListener::fetchAndCacheAd");
        _spaceToDisplayImmediately = null;

        if (_spaceCached != adSpace)
        {
            _spaceCached = null;
            FlurryAndroid.fetchAdsForSpace(adSpace, loc);
        }
    }

    /// <summary>
    /// Does nothing unless adSpace matches the cached space. For example,
    /// fetchAndCacheAd(FullScreenSpace) followed by delivery makes the first
    /// displayCachedAd(FullScreenSpace) show the ad, and a second call do nothing until another
    /// fetch completes.
    /// </summary>
    public static void displayCachedAd(string adSpace, AdLocation loc)
    {
        DebugLogging("FlurryListener::displayCachedAd" + adSpace);
        _displayAd(adSpace, loc, 5);
    }

    static void _displayAd(string adSpace, AdLocation loc, long timeout)
    {
        DebugLogging("FlurryListener::displayAd" + adSpace);
        // When ads are blocked it returns before clearing _spaceCached, so the cached ad stays
        // available until ads are allowed again.
        if (!AreAdsAllowed() || StoreKitListener.TurnOffAds)
        {
            return;
        }

        if (_spaceCached == adSpace)
        {
            FlurryAndroid.displayAd(adSpace, loc, timeout);
            // The ad is used up once shown. Clearing both fields means the next display needs a
            // new fetch and delivery.
            _spaceCached = null;
            _spaceToDisplayImmediately = null;
        }
    }

    public static void removeAd(string adSpace)
    {
        DebugLogging("FlurryListener:removeAd " + adSpace);
        FlurryAndroid.removeAd(adSpace);
    }

    /// <summary>
    /// Returns true only when adSpace is the cached space. Otherwise it forwards the query to
    /// FlurryAndroid but always returns false, so the answer never comes back through this method.
    /// </summary>
    public static bool checkIfAdIsAvailable(string adSpace, AdLocation loc, long timeout)
    {
        DebugLogging("FlurryListener:checkIfAdIsAvailable " + adSpace);
        if (adSpace == _spaceCached)
        {
            return true;
        }
        Debug.LogError("checkIfAdIsAvailable is not supported on Android");
        FlurryAndroid.checkIfAdIsAvailable(adSpace, loc, timeout);
        return false;
    }

    void adAvailableForSpaceEvent(string adSpace)
    {
        DebugLogging("adAvailableForSpaceEvent: " + adSpace);
        if (_adsAllowed)
        {
        }
    }
    
    void adNotAvailableForSpaceEvent(string adSpace)
    {
        DebugLogging("adNotAvailableForSpaceEvent: " + adSpace);
    }
    
    /// <summary>
    /// Closing, app exit and render failure all end a full-screen ad attempt, so these three
    /// handlers run the same completion callback.
    /// </summary>
    void onAdClosedEvent(string adSpace)
    {
        DebugLogging("onAdClosedEvent: " + adSpace);
        if (_completionCallback != null) {
            _completionCallback();
        }
    }
    
    void onApplicationExitEvent(string adSpace)
    {
        DebugLogging("onApplicationExitEvent: " + adSpace);
        if (_completionCallback != null) {
            _completionCallback();
        }
    }
    
    void onRenderFailedEvent(string adSpace)
    {
        DebugLogging("onRenderFailedEvent: " + adSpace);
        if (_completionCallback != null) {
            _completionCallback();
        }
    }
    
    void spaceDidFailToReceiveAdEvent(string adSpace)
    {
        DebugLogging("spaceDidFailToReceiveAdEvent: " + adSpace);
    }
    
    /// <summary>
    /// Any delivered ad replaces the cache entry. The ad is shown straight away only when ads are
    /// allowed and this space was requested through fetchAndDisplayAd. A space fetched through
    /// fetchAndCacheAd waits for displayCachedAd.
    /// </summary>
    void spaceDidReceiveAdEvent(string adSpace)
    {
        DebugLogging("spaceDidReceiveAdEvent: " + adSpace);
        _spaceCached = adSpace;

        if (AreAdsAllowed() && adSpace == _spaceToDisplayImmediately)
        {
            _displayAd (adSpace, _locationToDisplayImmediately, 5);
        }
    }
    
    void onAdClickedEvent(string adSpace)
    {
        DebugLogging("onAdClickedEvent: " + adSpace);
    }
    
    void onAdOpenedEvent(string adSpace)
    {
        DebugLogging("onAdOpenedEvent: " + adSpace);
    }

    void onVideoCompletedEvent(string adSpace)
    {
        DebugLogging("onVideoCompletedEvent: " + adSpace);
    }

    /// <summary>
    /// Each analytics helper fills a new dictionary with fixed, distinct keys, so Dictionary.Add
    /// never meets a duplicate key. Integers become decimal strings, and "Level Index" lets reports
    /// group events by position as well as by level name.
    /// </summary>
    public static void onBeginLevel(string level, string characterModel, string caveName, int levelIndex)
    {

        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Level", level);
        m.Add("CharModel", characterModel);
        m.Add("World", caveName);
        m.Add("Level Index", levelIndex.ToString());
        logEvent("Begin Level", m);
    }

    /// <summary>
    /// The X and Y position is the player's location at failure, recorded as integer text. For
    /// example, xPos 12 and yPos -3 give "12" and "-3".
    /// </summary>
    public static void onLevelFail(string level, string reason, int xPos, int yPos, string caveName, int levelIndex)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Level", level);
        m.Add("Reason", reason);
        m.Add("X", "" + xPos);
        m.Add("Y", "" + yPos);
        m.Add("World", caveName);
        m.Add("Level Index", levelIndex.ToString());
        logEvent("Level Fail", m);
    }

    /// <summary>
    /// Records the remaining time, score and chest count alongside the level and world, all as
    /// integer strings.
    /// </summary>
    public static void onLevelComplete(string level, int timeRemaining, int score, int chestsFound, string caveName, int levelIndex)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Level", level);
        m.Add("Time left", "" + timeRemaining);
        m.Add("Score", "" + score);
        m.Add("World", caveName);
        m.Add("Level Index", levelIndex.ToString());
        m.Add("Chests Found", chestsFound.ToString());
        logEvent("Level Complete", m);
    }

    /// <summary>
    /// Quit and continue events share one parameter layout (level, position, world, index), so
    /// reports can compare where players stopped or resumed.
    /// </summary>
    public static void onLevelQuit(string level, int xPos, int yPos, string caveName, int levelIndex)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Level", level);
        m.Add("X", "" + xPos);
        m.Add("Y", "" + yPos);
        m.Add("World", caveName);
        m.Add("Level Index", levelIndex.ToString());
        logEvent("Level Quit", m);
    }

    public static void onLevelContinue(string level, int xPos, int yPos, string caveName, int levelIndex)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Level", level);
        m.Add("X", "" + xPos);
        m.Add("Y", "" + yPos);
        m.Add("World", caveName);
        m.Add("Level Index", levelIndex.ToString());
        logEvent("Level Continue", m);
    }

    public static void onCharacterSelectOpen()
    {
        logEvent("View Character Select Screen");
    }

    /// <summary>
    /// whereFrom is passed through unchanged and identifies the screen or flow where the selection
    /// happened.
    /// </summary>
    public static void onCharacterSelected(string character, string whereFrom)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("CharModel", character);
        m.Add("WhereFrom", whereFrom);
        logEvent("Character Selected", m);
    }

    public static void onLockedCharacterClicked(string character)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("CharModel", character);
        logEvent("Locked Character Clicked", m);
    }

    public static void onCaveTryClicked(string caveName)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Cave", caveName);
        logEvent("Try Cave Clicked", m);
    }

    public static void onCaveBuyClicked(string caveName)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Cave", caveName);
        logEvent("Buy Cave Clicked", m);
    }

    public static void onPowerupTrigger(string powerup, string level, int xPos, int yPos)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Level", level);
        m.Add("Powerup", powerup);
        m.Add("X", "" + xPos);
        m.Add("Y", "" + yPos);
        logEvent("Powerup Triggered", m);
    }

    public static void onOptionsOpen()
    {
        logEvent("View Options Screen");
    }

    public static void onControlsOpen()
    {
        logEvent("View Controls Screen");
    }

    /// <summary>
    /// The flip flag is stored as bool.ToString(), which gives "True" or "False".
    /// </summary>
    public static void onControlSelect(string type, bool flip)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Control Type", type);
        m.Add("Flip", flip.ToString());
        logEvent("Control Select", m);
    }

    public static void onRewardUnlocked(string reward)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Reward", reward);
        logEvent("Reward Unlocked", m);
    }

    public static void onHintPopEvent(string action)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Action", action);
        logEvent("HintPop", m);
    }

    public static void onPrizesOpen()
    {
        logEvent("View Prizes Screen");
    }

    public static void onStatsOpen()
    {
        logEvent("View Stats Screen");
    }

    public static void onPurchaseComplete(string screen, string item)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Screen", screen);
        m.Add("Item", item);
        logEvent("Purchase Complete", m);
    }

    /// <summary>
    /// detail defaults to null and is still added under "Detail", so the dictionary always holds
    /// four entries even without a detail string.
    /// </summary>
    public static void onPurchaseFail(string screen, string item, string reason, string detail = null)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Screen", screen);
        m.Add("Item", item);
        m.Add("Reason", reason);
        m.Add("Detail", detail);
        logEvent("Purchase Fail", m);
    }

    /// <summary>
    /// Logs how many times grab was used in the given level, as integer text under "Times used".
    /// </summary>
    public static void GrabStats(string level, int numGrabs)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Level", level);
        m.Add("Times used", "" + numGrabs);
        logEvent("Grab Used", m);
    }

    public static void onRestartFromResults(string level)
    {
        Dictionary<string, string> m = new Dictionary<string, string>();
        m.Add("Level", level);
        logEvent("Restart from Results", m);
    }

    public static void VungleAwardGiven()
    {
        logEvent("Vungle Award Given");
    }

    public static void RateAppNow()
    {
        logEvent("Rate App Now");
    }

    public static void RateAppLater()
    {
        logEvent("Rate App Later");
    }

    public static void RateAppNever()
    {
        logEvent("Rate App Never");
    }

    public static void OnJailBrokenDetected()
    {
        logEvent("JailbrokenDevice");
    }

    /// <summary>
    /// The "CrackedApp" event is logged before _loggingAllowed is cleared, so it is still sent.
    /// After that, only the single-argument logEvent is suppressed.
    /// </summary>
    public static void OnCrackDetected()
    {
        logEvent("CrackedApp");
        _loggingAllowed = false;
    }

    /// <summary>
    /// The body is empty, so every DebugLogging call in this class produces no output.
    /// </summary>
    static void DebugLogging (string message)
    {
    }
}
