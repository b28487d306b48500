// Stand-in for the Play Game Services plug-in's callbacks: the events src subscribes to. The PlayGameServices
// stand-in raises them at once: a failed sign-in (always, unless a test signed in), and on a test's own calls a
// successful sign-in, a sign-out and achievement unlocks (accepted; an empty id fails).
using System;

public class GPGManager
{
	public static Action<string> authenticationSucceededEvent;   // player id
	public static Action<string> authenticationFailedEvent;      // error
	public static Action userSignedOutEvent;
	public static Action<string, bool> unlockAchievementSucceededEvent;   // achievement id, newly unlocked
	public static Action<string, string> unlockAchievementFailedEvent;    // achievement id, error

	// Test-facing: drop every subscriber (call before building a scene).
	public static void TestReset()
	{
		authenticationSucceededEvent = null;
		authenticationFailedEvent = null;
		userSignedOutEvent = null;
		unlockAchievementSucceededEvent = null;
		unlockAchievementFailedEvent = null;
	}
}
