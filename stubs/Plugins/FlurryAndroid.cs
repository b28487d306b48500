// Stand-in for the Flurry Android plug-in (analytics and ad spaces). Analytics calls are recorded: logEvent in
// Events (name, parameters, timed), the session in SessionActive, the rest in Calls. Ad calls are recorded in
// AdRequests and never fill: a fetch answers FlurryAndroidManager.spaceDidFailToReceiveAdEvent, an availability check
// adNotAvailableForSpaceEvent, a display onRenderFailedEvent, each at once. Sessions, events and ad calls are also
// printed, one line each, on Console.Out ("[analytics] ...", "[ads] flurry ...").
using System;
using System.Collections.Generic;

public static class FlurryAndroid
{
	public class Event
	{
		public string name;
		public Dictionary<string, string> parameters;
		public bool timed;
	}

	public static List<Event> Events = new List<Event>();
	public static List<string> Calls = new List<string>();
	public static List<string> AdRequests = new List<string>();
	public static bool SessionActive;
	public static string UserId;

	/// <summary>
	/// apiKey, initializeAds and enableTestAds are ignored and no Flurry session is opened, whereas
	/// the plug-in starts a session for that key.
	/// </summary>
	public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds)
	{
		SessionActive = true;
		Calls.Add("onStartSession");
		Console.WriteLine("[analytics] session start");
	}

	public static void onEndSession()
	{
		SessionActive = false;
		Calls.Add("onEndSession");
		Console.WriteLine("[analytics] session end");
	}

	public static void setLogEnabled(bool enable) { Calls.Add("setLogEnabled " + enable); }
	public static void setUserID(string userId) { UserId = userId; Calls.Add("setUserID " + userId); }
	public static void setAge(int age) { Calls.Add("setAge " + age); }
	public static void addUserCookie(string key, string value) { Calls.Add("addUserCookie " + key + "=" + value); }
	public static void clearUserCookies() { Calls.Add("clearUserCookies"); }
	public static void setContinueSessionMillis(long milliseconds) { Calls.Add("setContinueSessionMillis " + milliseconds); }
	public static void onPageView() { Calls.Add("onPageView"); }
	public static void onError(string errorId, string message, string errorClass) { Calls.Add("onError " + errorId + " " + message); }
	public static void endTimedEvent(string eventName) { Calls.Add("endTimedEvent " + eventName); }

	public static void logEvent(string eventName) { logEvent(eventName, null, false); }
	public static void logEvent(string eventName, bool isTimed) { logEvent(eventName, null, isTimed); }
	public static void logEvent(string eventName, Dictionary<string, string> parameters) { logEvent(eventName, parameters, false); }

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		Dictionary<string, string> copy = new Dictionary<string, string>();
		if (parameters != null)
		{
			foreach (KeyValuePair<string, string> p in parameters)
			{
				copy[p.Key] = p.Value;
			}
		}
		Events.Add(new Event { name = eventName, parameters = copy, timed = isTimed });
		Console.WriteLine("[analytics] event " + eventName + " {" + string.Join(", ", System.Linq.Enumerable.Select(copy, p => p.Key + "=" + p.Value)) + "}");
	}

	public static void fetchAdsForSpace(string adSpace, AdLocation location)
	{
		Ad("fetchAdsForSpace " + adSpace + " " + location);
		FlurryAndroidManager.Raise(FlurryAndroidManager.spaceDidFailToReceiveAdEvent, adSpace);
	}

	public static void checkIfAdIsAvailable(string adSpace, AdLocation location, long timeout)
	{
		Ad("checkIfAdIsAvailable " + adSpace + " " + location);
		FlurryAndroidManager.Raise(FlurryAndroidManager.adNotAvailableForSpaceEvent, adSpace);
	}

	public static void displayAd(string adSpace, AdLocation location, long timeout)
	{
		Ad("displayAd " + adSpace + " " + location);
		FlurryAndroidManager.Raise(FlurryAndroidManager.onRenderFailedEvent, adSpace);
	}

	public static void removeAd(string adSpace)
	{
		Ad("removeAd " + adSpace);
	}

	static void Ad(string request)
	{
		AdRequests.Add(request);
		Console.WriteLine("[ads] flurry " + request);
	}

	// Test-facing: forget everything recorded.
	public static void TestReset()
	{
		Events.Clear();
		Calls.Clear();
		AdRequests.Clear();
		SessionActive = false;
		UserId = null;
	}
}
