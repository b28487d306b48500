using UnityEngine;

/// <summary>
/// Sends the player's totals to the game-services leaderboards: the score stored over every level
/// of every cave, and the treasure chests found in all levels (kept in PlayerPrefs). Each call
/// sends at once; the service refuses while signed out, and as both are totals, the next send after
/// sign-in carries everything.
/// </summary>
public class Leaderboards
{
	private const string TotalScoreLeaderboardId = "LEADERBOARD_ID_TOTAL_SCORE";
	private const string ChestsLeaderboardId = "LEADERBOARD_ID_TREASURE_CHESTS";

	private const string ChestsKey = "LeaderboardChests";

	public static void UpdateScore()
	{
		int totalScore = WorldsInfo.Load().GetTotalScore();
		PlayGameServices.submitScore(TotalScoreLeaderboardId, totalScore);
	}

	public static void AddChests(int chests)
	{
		int total = PlayerPrefs.GetInt(ChestsKey, 0) + chests;
		PlayerPrefs.SetInt(ChestsKey, total);
		PlayerPrefs.Save();
		PlayGameServices.submitScore(ChestsLeaderboardId, total);
	}
}
