/*
 * Holds the character table loaded from Game/Character.txt and turns a character's power into a
 * localized bonus description.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Character 
{
	[Flags]
	public enum CharacterAttribute : uint
	{
		NONE = 0,		
		/// <summary>
		/// Uses the same bit, 1 &lt;&lt; 5, as CaveInfo's DEVONLY flag.
		/// </summary>
		DEVONLY	= 1 << 5,
	};

	public class CharacterInfo
	{
		public string ID;
		public string displayName;
		public string description;
		public string prefab;
		public string preview;
		public int type;
		public string powerType;
		public string powerValue;
	};

	public CharacterInfo[] characters;

	static Dictionary<string, int> fr;

	public bool Save()
	{
		return ResourceManager.SerializeToTextFile("Game/Character.txt", this);
	}

	public static Character Load()
	{
		return ResourceManager.DeserializeFromTextFile<Character>("Game/Character.txt");
	}

	public static bool IsDevOnly(int attr)
	{
		return (attr & (int)CharacterAttribute.DEVONLY) != 0;
	}
	
	/// <summary>
	/// powerValue is parsed as an integer, so a non-numeric or null value throws. For chest, combo
	/// and move, 100 is subtracted first, which turns a stored "125" into 25. For clock, freeze and
	/// score2x the parsed number is passed as it is. Any other powerType, including null, falls to
	/// the default case and returns STR_BONUS_NONE.
	/// </summary>
	public static string BonusInfoString(CharacterInfo info) 
	{
        string retInfo = string.Empty;

		switch (info.powerType) 
		{
            case "chest":
                int chestVal = int.Parse(info.powerValue) - 100;
                retInfo = string.Format(Localization.Get("STR_BONUS_CHEST"), chestVal);
                break;

            case "clock":
                int clockVal = int.Parse(info.powerValue);
                retInfo = string.Format(Localization.Get("STR_BONUS_CLOCK"), clockVal);
                break;

            case "combo":
                int comboVal = int.Parse(info.powerValue) - 100;
                retInfo = string.Format(Localization.Get("STR_BONUS_COMBO"), comboVal);
                break;

            case "freeze":
                int freezeVal = int.Parse(info.powerValue);
                retInfo = string.Format(Localization.Get("STR_BONUS_FREEZE"), freezeVal);
                break;

            case "move":
                int moveVal = int.Parse(info.powerValue) - 100;
                retInfo = string.Format(Localization.Get("STR_BONUS_MOVE"), moveVal);
                break;

            case "score2x":
                int timeVal = int.Parse(info.powerValue);
                retInfo = string.Format(Localization.Get("STR_BONUS_SCORE2X"), timeVal);
                break;

            default:
                retInfo = Localization.Get("STR_BONUS_NONE");
                break;
        }

        return retInfo;
    }
}
