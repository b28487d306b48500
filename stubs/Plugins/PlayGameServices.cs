// Stand-in for the Play Game Services plug-in (sign-in, achievements, leaderboards). Sign-in never succeeds:
// attemptSilentAuthentication() and authenticate() raise GPGManager.authenticationFailedEvent at once and
// isSignedIn() stays false. What src sends is recorded (UnlockedAchievements, SubmittedScores, Shown); while signed
// out nothing else happens, as the service would refuse. Only a test's own TestSignIn() signs in; then sign-in calls
// report success and unlocks are accepted (unlockAchievementSucceededEvent), except an empty id, which the service
// does not know (unlockAchievementFailedEvent). No screen is shown. Sign-in attempts,
// unlocks, scores and screens are also printed on Console.Out ("[game services] ...").
using System;
using System.Collections.Generic;

public class PlayGameServices
{
	public const string TestPlayerId = "test-player";

	public static List<string> UnlockedAchievements = new List<string>();
	public static List<KeyValuePair<string, long>> SubmittedScores = new List<KeyValuePair<string, long>>();
	public static List<string> Shown = new List<string>();
	public static int AuthenticationAttempts;

	private static bool _signedIn;
	private static HashSet<string> _accepted = new HashSet<string>();

	public static bool isSignedIn()
	{
		return _signedIn;
	}

	public static void attemptSilentAuthentication()
	{
		Authenticate();
	}

	public static void authenticate()
	{
		Authenticate();
	}

	private static void Authenticate()
	{
		AuthenticationAttempts++;
		Console.WriteLine("[game services] sign-in " + (_signedIn ? "succeeded" : "failed"));
		if (_signedIn)
		{
			if (GPGManager.authenticationSucceededEvent != null) GPGManager.authenticationSucceededEvent(TestPlayerId);
		}
		else
		{
			if (GPGManager.authenticationFailedEvent != null) GPGManager.authenticationFailedEvent("Sign-in is not available (game services stand-in)");
		}
	}

	public static void showLeaderboards()
	{
		Shown.Add("leaderboards");
		Console.WriteLine("[game services] show leaderboards");
	}

	public static void showAchievements()
	{
		Shown.Add("achievements");
		Console.WriteLine("[game services] show achievements");
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		UnlockedAchievements.Add(achievementId);
		Console.WriteLine("[game services] unlockAchievement " + achievementId + (_signedIn ? "" : " (refused: signed out)"));
		if (_signedIn && achievementId == "")
		{
			if (GPGManager.unlockAchievementFailedEvent != null) GPGManager.unlockAchievementFailedEvent(achievementId, "Unknown achievement id");
		}
		else if (_signedIn)
		{
			bool newlyUnlocked = _accepted.Add(achievementId);
			if (GPGManager.unlockAchievementSucceededEvent != null) GPGManager.unlockAchievementSucceededEvent(achievementId, newlyUnlocked);
		}
	}

	// For the game's Leaderboards class: a score sent to a leaderboard.
	public static void submitScore(string leaderboardId, long score)
	{
		SubmittedScores.Add(new KeyValuePair<string, long>(leaderboardId, score));
		Console.WriteLine("[game services] submitScore " + leaderboardId + " " + score + (_signedIn ? "" : " (refused: signed out)"));
	}

	// Test-facing: sign in and raise GPGManager.authenticationSucceededEvent.
	public static void TestSignIn()
	{
		_signedIn = true;
		if (GPGManager.authenticationSucceededEvent != null) GPGManager.authenticationSucceededEvent(TestPlayerId);
	}

	// Test-facing: sign out and raise GPGManager.userSignedOutEvent.
	public static void TestSignOut()
	{
		_signedIn = false;
		if (GPGManager.userSignedOutEvent != null) GPGManager.userSignedOutEvent();
	}

	// Test-facing: signed out, nothing recorded.
	public static void TestReset()
	{
		_signedIn = false;
		_accepted.Clear();
		UnlockedAchievements.Clear();
		SubmittedScores.Clear();
		Shown.Clear();
		AuthenticationAttempts = 0;
	}
}
