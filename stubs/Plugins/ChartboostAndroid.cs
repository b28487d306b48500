// Stand-in for the Chartboost Android plug-in (interstitial ads). It records every request in Requests and never
// shows an ad (no fill). src subscribes to no Chartboost event, so none is declared.
using System.Collections.Generic;

public class ChartboostAndroid
{
	public static List<string> Requests = new List<string>();

	public static void init(string appId, string appSignature, bool requestInterstitialsInFirstSession)
	{
		Requests.Add("init " + appId);
	}

	public static void setImpressionsUseActivities(bool useActivities)
	{
		Requests.Add("setImpressionsUseActivities " + useActivities);
	}

	public static void cacheInterstitial(string location)
	{
		Requests.Add("cacheInterstitial " + location);
	}

	public static void showInterstitial(string location)
	{
		Requests.Add("showInterstitial " + location);
	}

	// Test-facing: forget the recorded requests.
	public static void TestReset()
	{
		Requests.Clear();
	}
}
