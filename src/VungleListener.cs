/*
 * Wraps the Vungle ad SDK with static calls to start it, show plain or rewarded ads, set sound and
 * check availability. Rewarded views are rate-limited: LogRewardGiven stores the reward time in
 * PlayerPrefs under "LastReward", and CheckLastViewTime blocks videos until 60 minutes have
 * passed. While the component is enabled, its instance handlers listen to the SDK's ad events and
 * only pass messages to DebugLog.
 */
using System;
using System.Globalization;
using UnityEngine;

public class VungleListener : MonoBehaviour
{
    public static void Init()
    {
        Vungle.init("YOUR_VUNGLE_APP_ID", "YOUR_VUNGLE_APP_ID");
    }
    
    static void DebugLog(string message)
    {
    }
    
    public const int minutesBetweenVideoRewards = 60;
    /// <summary>
    /// Subscribes to the static SDK events only while enabled, and OnDisable removes the same
    /// handlers, so a disabled or destroyed listener gets no callbacks.
    /// </summary>
    void OnEnable()
    {
        Vungle.onAdStartedEvent += onAdStartEvent;
        Vungle.onAdEndedEvent += onAdEndEvent;
        Vungle.onAdViewedEvent += onVideoViewEvent;
    }
    
    void OnDisable()
    {
        Vungle.onAdStartedEvent -= onAdStartEvent;
        Vungle.onAdEndedEvent -= onAdEndEvent;
        Vungle.onAdViewedEvent -= onVideoViewEvent;
    }
    
    public static bool IsVideoAvailable()
    {
        bool video_available = false;
        DebugLog("isAdAvailable " + Vungle.isAdvertAvailable().ToString());
        video_available = CheckLastViewTime() && Vungle.isAdvertAvailable();
        return video_available;
    }
    
    /// <summary>
    /// Checks the cooldown and then calls IsVideoAvailable, which checks it again, so it returns
    /// the same result as IsVideoAvailable.
    /// </summary>
    public static bool IsIncentivizedVideoAvailable()
    {
        bool video_available = false;
        video_available = CheckLastViewTime() && IsVideoAvailable();
        return video_available;
    }
    
    public static void PlayIncentivizedAd()
    {
        Vungle.displayIncentivizedAdvert(true, "user-tag");
    }
    
    public static void PlayAd()
    {
        Vungle.displayAdvert(true);
    }
    
    public static void SetSoundEnabled(bool isEnabled)
    {
        Vungle.setSoundEnabled(isEnabled);
    }
    
    /// <summary>
    /// After this call, CheckLastViewTime returns false for the next 60 minutes.
    /// </summary>
    public static void LogRewardGiven()
    {
        // Saved as local time in the round-trip format, which reads back the same in
        // CheckLastViewTime whatever the device's language or region.
        PlayerPrefs.SetString("LastReward", DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
    }
    
    void onAdStartEvent()
    {
        DebugLog("onAdStartEvent");
    }
    
    void onAdEndEvent()
    {
        DebugLog("onAdEndEvent");
    }
    
    void onVideoViewEvent(double watched, double length)
    {
        DebugLog("onVideoViewEvent. watched: " + watched + ", lFength: " + length);
    }
    
    /// <summary>
    /// Example: 45 minutes after a logged reward, 45 &lt; 60 gives false; at exactly 60 minutes the
    /// view is allowed. If the device clock is set back, the difference is negative and views stay
    /// blocked.
    /// </summary>
    static bool CheckLastViewTime()
    {
        DebugLog("Checking last view time.");
        bool view_allowed = true;
        if(PlayerPrefs.HasKey("LastReward"))
        {
            // RoundtripKind keeps the stored local kind, so subtracting it from DateTime.Now
            // compares like with like. A stored string that does not parse makes this throw.
            var lastAd = DateTime.Parse(PlayerPrefs.GetString("LastReward"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            double totalMinutes = DateTime.Now.Subtract(lastAd).TotalMinutes;
            DebugLog("Total minutes: " + totalMinutes);
            if(totalMinutes < minutesBetweenVideoRewards)
            {
                DebugLog("View not allowed");
                view_allowed = false;
            }
            else
            {
                DebugLog("View allowed");
            }
            
        }
        else
        {
            DebugLog("No last reward: view allowed");
        }
        
        return view_allowed;
        
    }
}
