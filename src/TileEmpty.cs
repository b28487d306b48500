using UnityEngine;

/// <summary>
/// Tile empty.
/// 
/// Empty is static (bad name) that is the tile you are filling as you dig
/// </summary>
public class TileEmpty : TileBasic
{
	public GameObject DirtDust;

	public override void OnDynamicTileEnter (TileDynamic objectEntering)
	{
		TilePlayer player = objectEntering as TilePlayer;
		
		if(direction != TileDirection._0000 && player != null)
		{
		}
	}
	
	protected override float OnKilled ()
	{
		// Emptying a cell asks the board to re-evaluate, with no kill delay.
		controller.RequestBoardRefinement();
		return 0.0f;
	}
}
