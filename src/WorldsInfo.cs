/*
 * Holds the world data that is loaded from and saved to Game/WorldsInfo.txt through
 * ResourceManager: the cave list, the diamond point values and the combo cap. Static helpers keep
 * per-cave purchase and unlock flags in PlayerPrefs, under keys made from the cave name plus
 * ".purchased" or ".unlocked". The instance methods look caves up by name, and GetTotalScore loads
 * each cave's LevelFlow.
 */
using UnityEngine;

[System.Serializable]
public class WorldsInfo
{
    public int version;
    public CaveInfo[] caves;
    public int redDiamondPoints;
    public int blueDiamondPoints;
    public int greenDiamondPoints;
    public int yellowDiamondPoints;
    public int maxDiamondCombo;

	/// <summary>
	/// Only a stored value of 1 counts as purchased; a missing key or any other value gives false.
	/// </summary>
	public static bool IsPurchased(string name)
	{
		bool isPurchased = false;
        string key_name = name + ".purchased";
        if (PlayerPrefs.HasKey(key_name))
        {
            isPurchased = (PlayerPrefs.GetInt(key_name) == 1);
        }
		return isPurchased;
	}

	public static void Purchase(string name)
	{
        string key_name = name + ".purchased";
        PlayerPrefs.SetInt(key_name, 1);
        PlayerPrefs.Save();
	}

    /// <summary>
    /// Only caves whose type is a charm or star unlock can be locked, and such a cave stays locked
    /// until "&lt;name&gt;.unlocked" holds 1. The name must match a cave, because GetCaveInfo
    /// returns null otherwise and reading its type throws.
    /// </summary>
    public bool IsLocked(string name)
    {
        bool lockedStatus = false;

        CaveInfo caveInfo = GetCaveInfo(name);
        lockedStatus |= CaveInfo.IsCharmUnlock(caveInfo.type);
        lockedStatus |= CaveInfo.IsStarUnlock(caveInfo.type);

        if (lockedStatus)
        {
            string key_name = name + ".unlocked";
            if (PlayerPrefs.HasKey(key_name))
            {
                lockedStatus = (PlayerPrefs.GetInt(key_name) != 1);
            }
        }
        return lockedStatus;
    }

    public static void Unlock(string name)
    {
        string key_name = name + ".unlocked";
        PlayerPrefs.SetInt(key_name, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Linear search that returns the first cave with an exactly matching name, or null if none
    /// matches.
    /// </summary>
    public CaveInfo GetCaveInfo(string name)
    {
        foreach (CaveInfo caveInfo in caves)
        {
            if (name == caveInfo.name)
            {
                return caveInfo;
            }
        }
        return null;
    }

    /// <summary>
    /// The index is zero-based, so index 0 gives the localized name followed by " 1".
    /// </summary>
    public string FormatCaveName(string name, int index)
    {
        CaveInfo caveInfo = GetCaveInfo(name);
        return Localization.Get(caveInfo.displayName) + " " + (index + 1);
    }

    // Total score over all levels of all caves
    public int GetTotalScore()
    {
        int totalScore = 0;

        foreach (CaveInfo caveInfo in caves)
        {
            // Loads each cave's LevelFlow on every call, so the cost grows with the number of
            // caves.
            LevelFlow levelFlow = LevelFlow.Load(caveInfo.name);
            totalScore += levelFlow.GetTotalScore();
        }
        return totalScore;
    }

    /// <summary>
    /// Writes to the same path that Load reads from.
    /// </summary>
    public bool Save()
    {
        return ResourceManager.SerializeToTextFile("Game/WorldsInfo.txt", this);
    }

    public static WorldsInfo Load()
    {
        return ResourceManager.DeserializeFromTextFile<WorldsInfo>("Game/WorldsInfo.txt");
    }
}
