// Stand-in for the Etcetera Android plug-in (immersive mode, store review prompt and page, local notifications).
// Nothing is shown and no store page is opened: each call is recorded in Calls, and local notifications are kept in
// ScheduledNotifications (scheduling an id again replaces it, cancelling removes it). src subscribes to no dialog
// answer event, so none is declared. Each scheduled notification is also printed on Console.Out ("[notifications] ...").
using System;
using System.Collections.Generic;

public class EtceteraAndroid
{
	public class Notification
	{
		public int id;
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string text;
		public string sound;
	}

	public static List<Notification> ScheduledNotifications = new List<Notification>();
	public static List<string> Calls = new List<string>();
	public static bool ImmersiveMode;

	public static void enableImmersiveMode(bool enable)
	{
		ImmersiveMode = enable;
		Calls.Add("enableImmersiveMode " + enable);
	}

	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool useAmazonAppStore)
	{
		Calls.Add("askForReview " + title);
	}

	public static void openReviewPageInPlayStore(bool useAmazonAppStore)
	{
		Calls.Add("openReviewPageInPlayStore");
	}

	public static void cancelNotification(int id)
	{
		Calls.Add("cancelNotification " + id);
		ScheduledNotifications.RemoveAll(n => n.id == id);
	}

	public static void scheduleNotification(long secondsFromNow, string title, string subtitle, string text, string sound, int id)
	{
		Calls.Add("scheduleNotification " + id);
		ScheduledNotifications.RemoveAll(n => n.id == id);
		ScheduledNotifications.Add(new Notification { id = id, secondsFromNow = secondsFromNow, title = title, subtitle = subtitle, text = text, sound = sound });
		Console.WriteLine("[notifications] " + id + " in " + secondsFromNow + " s: " + title + " / " + text);
	}

	// Test-facing: forget the recorded calls and notifications.
	public static void TestReset()
	{
		Calls.Clear();
		ScheduledNotifications.Clear();
		ImmersiveMode = false;
	}
}
