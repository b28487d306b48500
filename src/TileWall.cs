/*
 * A wall tile that refuses every mover, so nothing can enter it.
 */
using UnityEngine;

public class TileWall : TileBasic
{
	public override bool CanOtherMoveIntoSelf(TileDynamic mover)
	{
		return false;
	}
}
