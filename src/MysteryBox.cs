using UnityEngine;
using System;

// The treasure-chest catalogue: Resources/Game/MysteryBox.txt, read by MysteryBox.Load().
// JSON: { "charms": [ { "ID", "displayName", "filename", "iconname", "reward",
//                       "type" (BoxAttribute bits as a number), "totalAvailable", "weight" } ] }

public class MysteryBox
{
	/// <summary>
	/// Kinds of prize, combined as bits in CharmInfo.type.
	/// </summary>
	[Flags]
	public enum BoxAttribute
	{
		CHARM = 1 << 0,
		POWERUP = 1 << 1,
		CURRENCY = 1 << 2,
		NOLIMIT = 1 << 3,
		UNLOCKCAVE = 1 << 4,
		/// <summary>
		/// Bit 5, the same bit as CaveInfo.CaveAttribute.DEVONLY.
		/// </summary>
		DEVONLY = 1 << 5,
		UNLOCKSKIN = 1 << 6,
	};

	public class CharmInfo
	{
		/// <summary>
		/// Also the PlayerPrefs key of the number collected.
		/// </summary>
		public string ID;
		public string displayName;
		public string filename;
		public string iconname;
		/// <summary>
		/// A TileId name for power-up and currency prizes, a character ID for skins, a cave name
		/// for caves.
		/// </summary>
		public string reward;
		public BoxAttribute type;
		/// <summary>
		/// Pieces in the set; 0 means it needs none.
		/// </summary>
		public int totalAvailable;
		/// <summary>
		/// Relative chance of being drawn.
		/// </summary>
		public int weight;
	};

	public CharmInfo[] charms;

	public static MysteryBox Load()
	{
		return ResourceManager.DeserializeFromTextFile<MysteryBox>("Game/MysteryBox.txt");
	}

	public static bool IsDevOnly(int type)
	{
		return (type & (int)BoxAttribute.DEVONLY) != 0;
	}
}
