/*
 * Makes sure the level holds a token when the tutorial first triggers and the player has none. It
 * checks the tiles right, left, below and above the player, in that order, and stops at the first
 * dirt tile. It logs a warning when no neighbour is dirt.
 */
using UnityEngine;

public class TutorialTreasure : TutorialOverlay
{
	public override void Trigger()
	{
		// Later triggers only advance the step.
		if (step == 0 && GameController.GetInstance().GetTokens() == 0)
		{
			TilePlayer player = GameController.GetInstance().GetPlayer();
			bool flag = TryHideTokenAtPosition(player.tileGridPosition + IntVector2.right);
			if (!flag)
			{
				flag = TryHideTokenAtPosition(player.tileGridPosition + IntVector2.left);
			}
			if (!flag)
			{
				flag = TryHideTokenAtPosition(player.tileGridPosition + IntVector2.down);
			}
			if (!flag)
			{
				flag = TryHideTokenAtPosition(player.tileGridPosition + IntVector2.up);
			}
			if (!flag)
			{
				Debug.LogWarning("Unable to forcefully hide a token in the level!");
			}
		}
		step++;
	}

	private bool TryHideTokenAtPosition(IntVector2 position)
	{
		TileSet tile = GameController.GetInstance().GetTile(position);
		// Any dirt tile ends the search with true, even one that already holds a token; then no
		// new token is hidden.
		if (tile.staticTile is TileDirt)
		{
			bool flag = false;
			for (int i = 0; i < tile.dynamicTiles.Count; i++)
			{
				TileDynamic tileDynamic = tile.dynamicTiles[i];
				if (tileDynamic is TileToken)
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				GameController.GetInstance().HideToken(position, true);
			}
			return true;
		}
		return false;
	}
}
