using System;
using UnityEngine;

/// <summary>
/// Decides whether the "stuck" hint may open. After a hint has been shown no other is offered
/// until minutesBetweenHints have passed; the time is kept in PlayerPrefs so a restart does not
/// bring the hint back sooner.
/// </summary>
public class HintManager
{
	private const string LastHintKey = "LastHint";

	public const int minutesBetweenHints = 5;

	/// <summary>
	/// With no hint saved a hint is allowed. A saved time that cannot be read, or lies in the
	/// future, also allows one.
	/// </summary>
	public static bool ShouldTriggerHint()
	{
		if (!PlayerPrefs.HasKey(LastHintKey)) {
			return true;
		}

		long ticks;
		if (!long.TryParse(PlayerPrefs.GetString(LastHintKey), out ticks)) {
			return true;
		}

		double minutes = DateTime.UtcNow.Subtract(new DateTime(ticks, DateTimeKind.Utc)).TotalMinutes;
		return minutes >= minutesBetweenHints || minutes < 0;
	}

	public static void HintTriggered()
	{
		PlayerPrefs.SetString(LastHintKey, DateTime.UtcNow.Ticks.ToString());
		PlayerPrefs.Save();
	}
}
