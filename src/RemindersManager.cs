using UnityEngine;

public class RemindersManager
{
    private static void DebugLog(string message)
    {
    }

    public static void ScheduleLocalReminders()
    {
        // Delays are in seconds from now; 1*60*60*24 is 86400 seconds, one day.
        var delays = new int[]
        {
            1*60*60*24, // 1 day later
            3*60*60*24, // 3 days later
            6*60*60*24, // 6 days later
            10*60*60*24, // 10 days later
            15*60*60*24, // 15 days later
        };

        string title = Localization.Get("STR_NOTIFICATION_TITLE");
        string subtitle = Localization.Get("STR_NOTIFICATION_SUBTITLE");
        string sound = "reminder";
        
        for (int i = 0; i < delays.Length; i++)
        {
            // Index i selects both the localized text key and the notification id.
            string text = Localization.Get("STR_NOTIFICATION_" + i);
            // Cancelling the same id first keeps repeated scheduling from stacking duplicate
            // reminders.
            EtceteraAndroid.cancelNotification(i);
            EtceteraAndroid.scheduleNotification(delays[i], title, subtitle, text, sound, i);
        }
    }

    public static void ClearBadges()
    {
        // Etcetera Android does not provide a way to close a push notification
    }

    public static void RegisterForRemoteNotification()
    {
        RegisterWithGameThrive(string.Empty);
    }

    private static void RegisterWithGameThrive(string token)
    {
    }
}
