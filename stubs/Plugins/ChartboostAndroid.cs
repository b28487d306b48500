// Stand-in for the Chartboost Android plug-in (interstitial ads). It records every request in Requests and never
// shows an ad (no fill). src subscribes to no Chartboost event, so none is declared. Each request is also printed on
// Console.Out ("[ads] chartboost ...").
using System;
using System.Collections.Generic;

public class ChartboostAndroid
{
	public static List<string> Requests = new List<string>();

	public static void init(string appId, string appSignature, bool requestInterstitialsInFirstSession)
	{
		Record("init " + appId);
	}

	public static void setImpressionsUseActivities(bool useActivities)
	{
		Record("setImpressionsUseActivities " + useActivities);
	}

	public static void cacheInterstitial(string location)
	{
		Record("cacheInterstitial " + location);
	}

	public static void showInterstitial(string location)
	{
		Record("showInterstitial " + location);
	}

	static void Record(string request)
	{
		Requests.Add(request);
		Console.WriteLine("[ads] chartboost " + request);
	}

	// Test-facing: forget the recorded requests.
	public static void TestReset()
	{
		Requests.Clear();
	}
}
