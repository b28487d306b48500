// Stand-in for the Vungle video-ad plug-in. No video is ever available: isAdvertAvailable() is false, display calls
// are only recorded in Requests and play nothing, so the ad events below never fire. They are declared because
// VungleListener and ScreenVideoPlayer subscribe to them. Each request is also printed on Console.Out ("[ads] vungle ...").
using System;
using System.Collections.Generic;

public static class Vungle
{
	public static Action onAdStartedEvent;
	public static Action onAdEndedEvent;
	public static Action<double, double> onAdViewedEvent;

	public static List<string> Requests = new List<string>();
	public static bool SoundEnabled = true;

	public static void init(string androidAppId, string iosAppId)
	{
		Record("init " + androidAppId);
	}

	public static bool isAdvertAvailable()
	{
		return false;
	}

	public static void displayAdvert(bool showCloseButton)
	{
		Record("displayAdvert");
	}

	public static void displayIncentivizedAdvert(bool showCloseButton, string user)
	{
		Record("displayIncentivizedAdvert " + user);
	}

	public static void setSoundEnabled(bool enabled)
	{
		SoundEnabled = enabled;
		Record("setSoundEnabled " + enabled);
	}

	static void Record(string request)
	{
		Requests.Add(request);
		Console.WriteLine("[ads] vungle " + request);
	}

	// Test-facing: forget the requests and drop every subscriber (call before building a scene).
	public static void TestReset()
	{
		Requests.Clear();
		SoundEnabled = true;
		onAdStartedEvent = null;
		onAdEndedEvent = null;
		onAdViewedEvent = null;
	}
}
