using UnityEngine;

public partial class GameController
{
	/// <summary>
	/// The loaded level's extent in world units, as CameraController.SetLevelBounds takes it. Tile
	/// (x, y) is centred on world (x, y) and is one unit wide, so a 20 x 12 board spans (-0.5, -0.5)
	/// to (19.5, 11.5); max is given half a unit further out, (20, 12), as SetLevelBounds pulls it in.
	/// </summary>
	public void GetLevelBounds(ref Vector2 min, ref Vector2 max)
	{
		min = new Vector2(-0.5f, -0.5f);
		max = new Vector2(gridSizeX, gridSizeY);
	}
}
