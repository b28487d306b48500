/*
 * Decides when to show an in-game rating prompt and handles the player's answer, keeping its state
 * in PlayerPrefs. ShouldShowPrompt checks star count, a stored rated marker and a first-win flag,
 * then advances a stored victory counter. RateThisApp and DontAskAgain store the current version
 * under the rated key, which blocks every later prompt until DeleteKeys removes both keys.
 * ShowSystemPrompt is a separate path that passes timing constants to the plugin's review dialog.
 */
using System;
using UnityEngine;

public class RateThisAppManager
{
    private const string RateAppKey = "RatedApp";
    private const string RateAppCountKey = "RatedAppCount";

    private const int LaunchesBeforePrompt = 1;
    private const int HoursBetweenPrompts = 24;
    private const int HoursUntilFirstPrompt = 1;
    private const int VictoriesBetweenPrompts = 30;

    public static bool ShouldShowPrompt(bool firstWin)
    {
        if (Controller.GetInstance().StarsCollected < 47)
        {
            return false;
        }

        if (PlayerPrefs.GetString(RateAppKey, string.Empty) != string.Empty)
        {
            return false;
        }

        // This check comes before the counter update, so wins that are not first wins do not use
        // up the counter.
        if (!firstWin)
        {
            return false;
        }

        var victoryCount = PlayerPrefs.GetInt(RateAppCountKey, 0);
        // The counter wraps at 30. A missing key reads 0, becomes -1 and resets to 30, so the
        // first qualifying win returns true. The next wins store 29, 28 and so on. On the 31st
        // qualifying win, 1 becomes 0 and resets to 30, so the prompt comes back every 30
        // qualifying wins.
        victoryCount--;

        if (victoryCount <= 0)
        {
            victoryCount = VictoriesBetweenPrompts;
        }

        PlayerPrefs.SetInt(RateAppCountKey, victoryCount);

        return victoryCount == VictoriesBetweenPrompts;
    }

    public static void ShowPrompt()
    {
        UIController.GetInstance().LoadRateThisApp();
    }

    private static void HidePrompt()
    {
        UIController.GetInstance().UnloadRateThisApp();
    }

    public static void RateThisApp()
    {
        MarkAsRated();
        FlurryListener.RateAppNow();
        HidePrompt();

        EtceteraAndroid.openReviewPageInPlayStore(false);
    }

    public static void RemindLater()
    {
        FlurryListener.RateAppLater();
        HidePrompt();
    }

    public static void DontAskAgain()
    {
        MarkAsRated();
        FlurryListener.RateAppNever();
        HidePrompt();
    }

    private static void MarkAsRated()
    {
        PlayerPrefs.SetString(RateAppKey, Controller.GetInstance().Version);
    }

    public static void DeleteKeys()
    {
        PlayerPrefs.DeleteKey(RateAppKey);
        PlayerPrefs.DeleteKey(RateAppCountKey);
    }

    public static void ShowSystemPrompt()
    {
        string title = Localization.Get("STR_RATE_THIS_APP_TITLE");
        string message = Localization.Get("STR_RATE_THIS_APP_TEXT");

        // The arguments go in the order launches, hours until first prompt, hours between prompts.
        // This path reads neither the rated key nor the victory counter.
        EtceteraAndroid.askForReview(LaunchesBeforePrompt, HoursUntilFirstPrompt, HoursBetweenPrompts, title, message,
            false);
    }
}
