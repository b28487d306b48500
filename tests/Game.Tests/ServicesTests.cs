// Game services, achievements, leaderboards, analytics, ads, reminders and Tweakable, through the plug-in stand-ins.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	// A fresh game (Play.Boot empties the plug-in stand-ins); `prefs` may set PlayerPrefs before the boot.
	static void Boot(System.Action prefs = null)
	{
		// Play.Boot's callback gets a path argument, which is ignored; a null prefs means nothing
		// is set before the boot.
		Play.Boot(path => { if (prefs != null) prefs(); });
	}

	// Ad requests other than the plug-ins' set-up and banner removal.
	static List<string> AdRequests()
	{
		// An empty result means none of the three ad services was asked to fetch, cache or show an
		// ad.
		return FlurryAndroid.AdRequests.Where(r => !r.StartsWith("removeAd"))
			.Concat(ChartboostAndroid.Requests.Where(r => !r.StartsWith("init") && !r.StartsWith("setImpressions")))
			.Concat(Vungle.Requests.Where(r => !r.StartsWith("init"))).ToList();
	}

	// From the title to the results of the first tutorial level, won by walking right to the exit.
	static void CompleteTheFirstLevel()
	{
		// Holding right for 3 s walks the player to the exit; the last 4 s wait lets the results
		// screen open.
		Play.Do("click \"Title Screen\"", "wait 2", "click \"World Container\" 1", "wait 2", "click \"Level Container\" 1", "wait 4",
			"key RightArrow down", "wait 3", "key RightArrow up", "wait 4");
		Assert.Equal(UIController.State.InCompletion, Play.State);
	}

	[Fact]
	public void ANewBestScoreReachesTheLeaderboard()
	{
		Boot();
		CompleteTheFirstLevel();
		// The submitted score is the total over all saved worlds, not the level's own score, and
		// exactly one submission is made.
		int total = WorldsInfo.Load().GetTotalScore();
		Assert.True(total > 0);
		Assert.Equal(new[] { new KeyValuePair<string, long>("LEADERBOARD_ID_TOTAL_SCORE", total) }, PlayGameServices.SubmittedScores);
	}

	[Fact]
	public void TheChestsLeaderboardGetsTheRunningTotalKeptOverRestarts()
	{
		Boot();
		Leaderboards.AddChests(2);
		Play.Restart();
		// The submissions left on record hold only 3 = 2 + 1, so the count from before the restart
		// is added to rather than started again.
		Leaderboards.AddChests(1);
		Assert.Equal(new long[] { 3 }, PlayGameServices.SubmittedScores.Where(s => s.Key == "LEADERBOARD_ID_TREASURE_CHESTS").Select(s => s.Value));
	}

	[Fact]
	public void CompletingALevelRecordsTheLevelCompleteEvent()
	{
		Boot();
		CompleteTheFirstLevel();
		FlurryAndroid.Event done = FlurryAndroid.Events.Single(e => e.name == "Level Complete");
		Assert.Equal("Tutorial_1", done.parameters["Level"]);
		Assert.Equal("Tutorial", done.parameters["World"]);
		Assert.True(int.Parse(done.parameters["Score"]) > 0);
	}

	[Fact]
	public void AnAchievementQueuedWhileSignedOutIsSentAfterSignIn()
	{
		// A saved player name without a sign-in makes the completed world's achievement wait,
		// queued in PlayerPrefs under "Achievements".
		Boot(() => PlayerPrefs.SetString("LeaderAuth", "earlier-player"));
		Achievements.CompleteWorld(LevelFlow.Load("Tutorial"));
		Assert.Equal("CompleteTutorial", PlayerPrefs.GetString("Achievements"));
		Assert.Empty(PlayGameServices.UnlockedAchievements);

		// Signing in sends the queued achievement and empties the queue.
		PlayGameServices.TestSignIn();
		Assert.Equal(new[] { "ACHIEVEMENT_ID_COMPLETE_TUTORIAL" }, PlayGameServices.UnlockedAchievements);
		Assert.Equal("", PlayerPrefs.GetString("Achievements"));
	}

	[Fact]
	public void TheOptionsGameServicesButtonsReachTheStandInWhichDoesNotSignIn()
	{
		Boot();
		Play.Do("click \"Title Screen\"", "wait 2", "click Options", "wait 1", "click \"Sign In\"", "wait 0.2");
		// The count of 2 includes the Sign In click. The click alone leaves the player signed out,
		// so the Leaderboards button stays hidden until TestSignIn.
		Assert.Equal(2, PlayGameServices.AuthenticationAttempts);
		Assert.Null(Program.Find("Game Services/Leaderboards"));

		PlayGameServices.TestSignIn();
		Play.Do("wait 0.2", "click \"Game Services/Leaderboards\"", "wait 0.2", "click \"Game Services/Achievements\"", "wait 0.2");
		Assert.Equal(new[] { "leaderboards", "achievements" }, PlayGameServices.Shown);
	}

	[Fact]
	public void AFirstSignInRechecksEverythingAndSavesThePlayer()
	{
		Boot();
		PlayGameServices.TestSignIn();
		Assert.Equal(PlayGameServices.TestPlayerId, PlayerPrefs.GetString("LeaderAuth"));
		// The first sign-in stores the player's id, and a fresh save has no achievement to send.
		Assert.Empty(PlayGameServices.UnlockedAchievements);
	}

	[Fact]
	public void TheRemindersAreScheduledAtStart()
	{
		Boot();
		// 86400 s is one day, so the five reminders fall 1, 3, 6, 10 and 15 days ahead, in id
		// order.
		Assert.Equal(new long[] { 86400, 3 * 86400, 6 * 86400, 10 * 86400, 15 * 86400 },
			EtceteraAndroid.ScheduledNotifications.OrderBy(n => n.id).Select(n => n.secondsFromNow));
		EtceteraAndroid.Notification first = EtceteraAndroid.ScheduledNotifications.First(n => n.id == 0);
		Assert.Equal(Localization.Get("STR_NOTIFICATION_TITLE"), first.title);
		Assert.Equal(Localization.Get("STR_NOTIFICATION_0"), first.text);
		Assert.Equal("reminder", first.sound);
	}

	[Fact]
	public void TheAnalyticsSessionEndsOnQuit()
	{
		Boot();
		Assert.True(FlurryAndroid.SessionActive);
		EngineHost.Quit();
		Assert.False(FlurryAndroid.SessionActive);
	}

	[Fact]
	public void WithAdsOnTheTitleCachesTheInterstitialAndWorldSelectShowsItOnce()
	{
		Boot();
		// The title is passed twice on the way to world select; the interstitial is cached, but it
		// is shown only once across both visits.
		Play.Do("click \"Title Screen\"", "wait 2", "click Back", "wait 2", "click \"Title Screen\"", "wait 2");
		Assert.Equal(UIController.State.InWorldSelect, Play.State);
		Assert.Equal(1, ChartboostAndroid.Requests.Count(r => r == "showInterstitial BootFlow"));
		Assert.Contains("cacheInterstitial BootFlow", ChartboostAndroid.Requests);
	}

	[Fact]
	public void WithAdsOnTheResultsScreenCachesTheFlurryInterstitial()
	{
		Boot();
		CompleteTheFirstLevel();
		Assert.Equal(new[] { "fetchAdsForSpace BD Interstitial - Android FullScreen" }, FlurryAndroid.AdRequests.Where(r => !r.StartsWith("removeAd")));
	}

	[Fact]
	public void NoAdIsAskedForWithAdsTurnedOff()
	{
		Boot();
		// The purchase is marked paid before the store click, and the restart checks that the
		// ads-off flag persists; the level and the Next button then ask for no ad.
		IAP.TestMarkPaid("TurnOffAds");
		Play.Do("click \"Title Screen\"", "wait 2", "click Store", "wait 1", "click \"Store Container/Buy\" 1", "wait 0.5", "click \"Gen Popup/Yes\"", "wait 0.5");
		Play.Restart();
		Assert.True(StoreKitListener.TurnOffAds);
		CompleteTheFirstLevel();
		Play.Do("click Next", "wait 4");
		Assert.Equal(UIController.State.InGame, Play.State);
		Assert.Empty(AdRequests());
	}

	// A reward time saved under one language is read back under another: the hour's cooldown holds.
	[Fact]
	public void TheVideoCooldownHoldsAcrossALanguageChange()
	{
		Boot();
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// th-TH uses the Thai Buddhist calendar by default, whose year differs from the
			// Gregorian one. A time saved as en-US text and read back under it must still fall
			// within the hour, so the private check returns false.
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			VungleListener.LogRewardGiven();
			CultureInfo.CurrentCulture = new CultureInfo("th-TH");
			Assert.False((bool)typeof(VungleListener).GetMethod("CheckLastViewTime", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	/// <summary>
	/// One tweakable field of each kind, including a string with quotes and a line break, an array
	/// and a nested object; untouched has no attribute.
	/// </summary>
	public class Tuning
	{
		[Tweakable] public int lives = 3;
		[Tweakable] public float speed = 0.1f;
		[Tweakable] public double gravity = 9.81;
		[Tweakable] public bool fast = true;
		[Tweakable] public string name = "a \"quoted\"\nname";
		[Tweakable] public int[] steps = { 1, 2, 3 };
		[Tweakable] public Part part = new Part();
		public int untouched = 5;
	}

	public class Part
	{
		[Tweakable] public float size = -2.5f;
	}

	[Fact]
	public void ATweakableSnapshotAppliedBackRestoresTheValues()
	{
		Tuning t = new Tuning();
		string snapshot = Tweakable.Snapshot(t);
		// Seven members are snapshotted: every field except untouched.
		Assert.Equal(7, SimpleJSON.JSON.Parse(snapshot).Count);

		Tuning changed = new Tuning { lives = 0, speed = 7f, gravity = 0, fast = false, name = "", steps = new int[0], untouched = 9 };
		changed.part.size = 1f;
		// Every tweakable field is changed before Apply, so equal snapshots afterwards show each
		// one restored, while untouched keeps its 9 because Apply leaves unmarked fields alone.
		Tweakable.Apply(snapshot, changed);

		Assert.Equal(snapshot, Tweakable.Snapshot(changed));
		Assert.Equal(0.1f, changed.speed);
		Assert.Equal(new[] { 1, 2, 3 }, changed.steps);
		Assert.Equal("a \"quoted\"\nname", changed.name);
		Assert.Equal(-2.5f, changed.part.size);
		Assert.Equal(9, changed.untouched);
	}

	public enum Mode { Slow, Fast }

	public class Extras
	{
		[Tweakable] public string[] names = { "a", "b" };
		[Tweakable] public Mode mode = Mode.Fast;
		[Tweakable] public string label;
		[Tweakable] public Part part;
	}

	// Null members and an enum survive a snapshot applied back (finds 21, 24).
	[Fact]
	public void ATweakableSnapshotKeepsNullsAndEnums()
	{
		// The snapshot holds mode Slow and null label and part; the Extras it is applied to starts
		// with mode Fast.
		string snapshot = Tweakable.Snapshot(new Extras { mode = Mode.Slow });
		Extras back = new Extras();
		Tweakable.Apply(snapshot, back);
		Assert.Equal(Mode.Slow, back.mode);
		Assert.Null(back.label);
		Assert.Null(back.part);
	}

	// A string array is applied.
	[Fact]
	public void ATweakableStringArrayIsApplied()
	{
		Extras e = new Extras();
		// The JSON names only one member, and the array grows from two entries to three.
		Tweakable.Apply("{\"names\":[\"x\",\"y\",\"z\"]}", e);
		Assert.Equal(new[] { "x", "y", "z" }, e.names);
	}
}
