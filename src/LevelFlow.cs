using UnityEngine;
using System.Collections.Generic;

// A cave's level list: Resources/Levels/<caveName>/LevelFlow.txt, read by LevelFlow.Load(caveName).
// JSON, public fields:
//   name            string     the cave name (CaveInfo.name); the argument of Load when absent
//   levels          [string]   map names for Level.Load, in play order, e.g. "Tutorial/Tutorial_01"
//   previewImages   [string]   three textures under UI/Preview/<res>/ shown while the cave is a trial
//   previewText     string     localisation key shown with them
//   backColor, backdepthColor, depthColor, dirtColor, rockColor
//                   { "r", "g", "b", "a" }  tints of the shared tile materials
//   tilePrefabPaths [ { "Key": TileId number, "Value": prefab path } ]  this cave's tile prefabs
// Progress is kept in PlayerPrefs as "<name>.<level index>.stars" and "<name>.<level index>.score".

public class LevelFlow
{
	public string name;
	public string[] levels;
	public string[] previewImages;
	public string previewText;
	public Color backColor;
	public Color backdepthColor;
	public Color depthColor;
	public Color dirtColor;
	public Color rockColor;
	public sKeyValuePair<TileId, string>[] tilePrefabPaths;

	/// <summary>
	/// Returns null when the cave has no level list.
	/// </summary>
	public static LevelFlow Load(string caveName)
	{
		LevelFlow flow = ResourceManager.DeserializeFromTextFile<LevelFlow>("Levels/" + caveName + "/LevelFlow.txt");
		if (flow == null)
		{
			Debug.LogError("Level flow not found: " + caveName);
		}
		else if (string.IsNullOrEmpty(flow.name))
		{
			flow.name = caveName;
		}
		return flow;
	}

	public int GetNumLevels()
	{
		return levels == null ? 0 : levels.Length;
	}

	public string GetLevelName(int level)
	{
		return levels[level];
	}

	public string GetStarsKey(int level)
	{
		return name + "." + level + ".stars";
	}

	public string GetScoreKey(int level)
	{
		return name + "." + level + ".score";
	}

	/// <summary>
	/// 0 for a level never completed, including indices outside the list such as -1.
	/// </summary>
	public int GetNumStars(int level)
	{
		return PlayerPrefs.GetInt(GetStarsKey(level), 0);
	}

	public int GetTotalScore()
	{
		int total = 0;
		for (int i = 0; i < GetNumLevels(); ++i)
		{
			total += PlayerPrefs.GetInt(GetScoreKey(i), 0);
		}
		return total;
	}

	public Dictionary<TileId, string> GetTilePrefabPaths()
	{
		if (tilePrefabPaths == null)
		{
			return null;
		}
		Dictionary<TileId, string> paths = new Dictionary<TileId, string>();
		for (int i = 0; i < tilePrefabPaths.Length; ++i)
		{
			paths[tilePrefabPaths[i].Key] = tilePrefabPaths[i].Value;
		}
		return paths;
	}
}
