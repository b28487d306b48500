using UnityEngine;

// Level file: Resources/Levels/<mapName>.txt, read by Level.Load(mapName) through
// ResourceManager.DeserializeFromTextFile<Level>("Levels/" + mapName + ".txt"). mapName is an
// entry of the cave's LevelFlow.levels, by convention "<caveName>/<level>". JSON, public fields:
//   name                string    the level's name (analytics, records)
//   timeToComplete      number    seconds on the clock
//   diamondsToComplete  int       diamonds that open the exit; 0 opens it from the start
//   scoreThreshold      [int x3]  scores for one, two and three stars, ascending
//   tokenPctChance      number    chance 0..1 that a dirt tile hides a treasure chest
//   tutorial            string    TutorialPopup name, "" for none
//   tutorialOverlay     string    overlay prefab under UI/Prefabs/, "" for none
//   grid                { "width": W, "height": H,
//                         "tiles": [W*H TileId numbers, index y*W+x, y = 0 is the bottom row],
//                         "decorations": [ { "Key": decoration index, "Value": { "gridPos": { "x": 0, "y": 0 },
//                                            "scaleX": 1, "scaleY": 1, "scaleZ": 1 } } ] }
// A missing field keeps the blank level's value below.

public class Level
{
	const int BlankWidth = 20;
	const int BlankHeight = 12;

	public string name = string.Empty;
	public float timeToComplete = 120;
	public int diamondsToComplete = 0;
	public int[] scoreThreshold = new int[3];
	public float tokenPctChance = 0;
	public string tutorial = string.Empty;
	public string tutorialOverlay = string.Empty;
	public TileGrid grid;

	/// <summary>
	/// A blank level: empty tiles with the player in the middle.
	/// </summary>
	public Level()
	{
		grid = new TileGrid(BlankWidth, BlankHeight);
	}

	/// <summary>
	/// Returns null when there is no such level.
	/// </summary>
	public static Level Load(string mapName)
	{
		Level level = ResourceManager.DeserializeFromTextFile<Level>("Levels/" + mapName + ".txt");
		if (level == null)
		{
			Debug.LogError("Level not found: " + mapName);
		}
		return level;
	}
}
