using UnityEngine;

public class Achievements
{
	public static void DebugLog(string message)
	{
	}

	public static void RegisterCallbacks()
	{
		DebugLog("Achievements::RegisterCallbacks");
		GPGManager.unlockAchievementSucceededEvent += ReportSucceeded;
		GPGManager.unlockAchievementFailedEvent += ReportFailed;
	}

	public static void UnregisterCallback()
	{
		DebugLog("Achievements::UnregisterCallback");
		GPGManager.unlockAchievementSucceededEvent -= ReportSucceeded;
		GPGManager.unlockAchievementFailedEvent -= ReportFailed;
	}

	private static void ReportSucceeded(string achievement, bool newlyUnlocked)
	{
		DebugLog("Achievements::Successfully reported " + achievement);
		// remove from queue: it keeps names, the service reports ids
		foreach (string name in PlayerPrefs.GetString("Achievements").Split(','))
			if (GetAchievementId(name) == achievement)
				DequeueAchievement(name);
		ShowBanner();
	}

	private static void ReportFailed(string achievement, string error)
	{
		DebugLog("Achievements::Dailed to report with error " + error);
	}

	private static void QueueAchievement(string achievement)
	{
		DebugLog("Achievements::QueueAchievement " + achievement);
		string munged = PlayerPrefs.GetString("Achievements");
		if (!munged.Contains(achievement))
		{
			if (munged.Length > 0)
				munged += ",";
			munged += achievement;
			PlayerPrefs.SetString("Achievements", munged);
			PlayerPrefs.Save();
		}
	}

	private static void DequeueAchievement(string achievement)
	{
		DebugLog("Achievements::DequeueAchievement " + achievement);
		string munged = PlayerPrefs.GetString("Achievements");
		if (munged.Contains(achievement))
		{
			// remove from queue & save to player prefs
			munged = munged.Replace(achievement + ",", string.Empty);
			munged = munged.Replace(achievement, string.Empty);
			PlayerPrefs.SetString("Achievements", munged);
			PlayerPrefs.Save();
		}
	}

	public static void ProcessQueue()
	{
		string munged = PlayerPrefs.GetString("Achievements");
		char[] delimiterChars = {','};
		string[] achievements = munged.Split(delimiterChars, System.StringSplitOptions.RemoveEmptyEntries);
		DebugLog("Achievements::ProcessQueue " + achievements.Length);
		for(int i = 0; i < achievements.Length; ++i)
		{
			string achievement = achievements[i];
			ReportAchievement(achievement);
		}
	}

	public static void CompleteWorld(LevelFlow world)
	{
		DebugLog("Achievements::CompleteWorld " + world.name);
		string achievementName = "Complete" + world.name;
		QueueAchievement(achievementName);
		ReportAchievement(achievementName);
	}

	public static void UnlockCharacter(string character)
	{
		DebugLog("Achievements::Unlock character " + character);
		string achievementName = "Unlock" + character;
		QueueAchievement(achievementName);
		ReportAchievement(achievementName);
	}

	public static void ReportAchievement(string achievement)
	{
		string id = GetAchievementId(achievement);
		DebugLog("Achievements::Reporting achievement " + achievement + " (" + id + ")");

		if(PlayGameServices.isSignedIn())
		{
			PlayGameServices.unlockAchievement(id, true);
		}
	}

	public static void ShowBanner()
	{
	}

	public static void ResetAll()
	{
	}

	public static void RecheckAll()
	{
		// check for all unlocked characters
		Character charList = CharacterManager.GetInstance().CharacterList;
		for (int i = 0; i < charList.characters.Length; ++i)
		{
			Character.CharacterInfo info = charList.characters[i];
			MysteryBox.CharmInfo gachaInfo = GachaManager.GetInstance().GetInfoForReward(info.ID);

			if (gachaInfo != null)
			{
				string rewardID = string.Empty;
				int starsReq = 0;
				int starsObtained = 0;

				if (GachaManager.GetInstance().IsRewardUnlocked(info.ID, out rewardID, out starsReq, out starsObtained))
				{
					UnlockCharacter(info.ID);
				}
			}
		}

		// check for all completed worlds
		WorldsInfo worldInfo = WorldsInfo.Load();
		for (int i = 0; i < worldInfo.caves.Length; ++i)
		{
			CaveInfo cave = worldInfo.caves[i];

			LevelFlow world = LevelFlow.Load(cave.name);

			if (world.GetNumStars(world.GetNumLevels() - 1) > 0)
			{
				CompleteWorld(world);
			}
		}
	}

	public static bool IsPlayerAuthSaved()
	{
		return PlayerPrefs.GetString("LeaderAuth") != string.Empty;
	}

	public static void SavePlayerAuth(string id)
	{
		PlayerPrefs.SetString("LeaderAuth", id);
		PlayerPrefs.Save();
	}

	private static string GetAchievementId(string achievement)
	{
		string id = string.Empty;
#if UNITY_ANDROID && !UNITY_EDITOR

		if (achievement == "CompleteTutorial")
			return "ACHIEVEMENT_ID_COMPLETE_TUTORIAL";

		if (achievement == "CompleteBoulderMountain")
			return "ACHIEVEMENT_ID_COMPLETE_BOULDER_MOUNTAIN";

		if (achievement == "CompleteJapaneseGarden")
			return "ACHIEVEMENT_ID_COMPLETE_JAPANESE_GARDEN";

		if (achievement == "CompleteBigStoneDragon")
			return "ACHIEVEMENT_ID_COMPLETE_BIG_STONE_DRAGON";

		if (achievement == "CompleteMineAllMine")
			return "ACHIEVEMENT_ID_COMPLETE_MINE_ALL_MINE";

		if (achievement == "CompleteOniDemons")
			return "ACHIEVEMENT_ID_COMPLETE_ONI_DEMONS";

		if (achievement == "Complete8bit")
			return "ACHIEVEMENT_ID_COMPLETE_8BIT";

		if (achievement == "CompleteBoulderDash")
			return "ACHIEVEMENT_ID_COMPLETE_BOULDER_DASH";

		if (achievement == "CompleteCritterCreek")
			return "ACHIEVEMENT_ID_COMPLETE_CRITTER_CREEK";

		if (achievement == "CompleteHalloween")
			return "ACHIEVEMENT_ID_COMPLETE_HALLOWEEN";

		if (achievement == "CompleteBoo")
			return "ACHIEVEMENT_ID_COMPLETE_BOO";

		if (achievement == "CompleteShadesOfGray")
			return "ACHIEVEMENT_ID_COMPLETE_SHADES_OF_GRAY";

		if (achievement == "CompleteLiepasWorld")
			return "ACHIEVEMENT_ID_COMPLETE_LIEPAS_WORLD";

		if (achievement == "UnlockcharCrystal")
			return "ACHIEVEMENT_ID_UNLOCK_CRYSTAL";

		if (achievement == "UnlockcharNinjaRockford")
			return "ACHIEVEMENT_ID_UNLOCK_NINJA_ROCKFORD";

		if (achievement == "UnlockcharNinjaCrystal")
			return "ACHIEVEMENT_ID_UNLOCK_NINJA_CRYSTAL";

		if (achievement == "UnlockcharClassicRockford")
			return "ACHIEVEMENT_ID_UNLOCK_CLASSIC_ROCKFORD";

		if (achievement == "UnlockcharJetpack")
			return "ACHIEVEMENT_ID_UNLOCK_JETPACK";

		if (achievement == "UnlockcharJade")
			return "ACHIEVEMENT_ID_UNLOCK_JADE";

		if (achievement == "UnlockcharRobot")
			return "ACHIEVEMENT_ID_UNLOCK_ROBOT";

		if (achievement == "UnlockcharSpriteRockford")
			return "ACHIEVEMENT_ID_UNLOCK_SPRITE_ROCKFORD";

#endif

		return achievement + id;
	}
}
