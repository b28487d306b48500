/*
 * Reads the decoration prefab table from Game/Decorations.txt. On failure it logs an error and
 * still returns null.
 */
using UnityEngine;

[System.Serializable]
public class Decorations
{
	public static Decorations Load()
	{
		string fileName = "Game/Decorations.txt";
		Decorations levelData = ResourceManager.DeserializeFromTextFile<Decorations>(fileName);
		
		if(levelData == null)
		{
			Debug.LogError("Error de-serializing");
		}
		
		return levelData;
	}

	public sKeyValuePair<int, string>[] decorationPrefabPaths;
}
