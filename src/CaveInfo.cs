/*
 * Describes one cave, or world, as loaded from text, and reads its unlock and visibility rules
 * from a bit-flag integer. For example, type 5 is PAYUNLOCK | STARUNLOCK: IsPaidUnlock and
 * IsStarUnlock return true, while IsCharmUnlock returns false.
 */
using UnityEngine;
using System;

[Serializable]
public class CaveInfo
{
	[Flags]
	public enum CaveAttribute : uint
	{
		NONE = 0,
		PAYUNLOCK = 1 << 0,
		CHARMUNLOCK = 1 << 1,
		STARUNLOCK = 1 << 2,
		DEVONLY		= 1 << 5,
	};

	public string name;
	public string displayName;
	public string preview;
	public string world;
	public int starsRequired;
	public int starsReqPremium = 0;
	public string infoText;
	public string charImage;
	public int type;

	/// <summary>
	/// The ".txt" extension is added here, so callers pass the path without it.
	/// </summary>
	public bool Save(string file)
	{
		return ResourceManager.SerializeToTextFile(file + ".txt", this);
	}

	public static CaveInfo Load(string file)
	{		
		return ResourceManager.DeserializeFromTextFile<CaveInfo>(file + ".txt");
	}

	public static bool IsUnlockedByDefault(int attr)
	{
		return false;
	}

	public static bool IsPaidUnlock(int attr)
	{
		return (attr & (int)CaveAttribute.PAYUNLOCK) != 0;
	}

	public static bool IsCharmUnlock(int attr)
	{
		return (attr & (int)CaveAttribute.CHARMUNLOCK) != 0;
	}

	public static bool IsStarUnlock(int attr)
	{
		return (attr & (int)CaveAttribute.STARUNLOCK) != 0;
	}

	public static bool IsDevOnly(int attr)
	{
		return (attr & (int)CaveAttribute.DEVONLY) != 0;
	}

	public int GetStarsRequired()
	{
		return starsRequired;
	}
}
