/*
 * An inert amoeba tile. It ignores entering and grabbing and blocks all movers; when killed it
 * requests board refinement and returns 0.
 */
using UnityEngine;

public class TileAmoebaGlop : TileBasic 
{
	public override void OnDynamicTileEnter (TileDynamic objectEntering)
	{
		// Do nothing.
	}

	protected override float OnKilled ()
	{
		// Spawn amoeba.
		controller.RequestBoardRefinement();

		// Do not spawn anything.
		return 0f;
	}
	
	public override bool CanOtherMoveIntoSelf (TileDynamic mover)
	{
		return false;
	}
	
	public override void OnGrab(TilePlayer player)
	{
		// Do nothing.
	}

	public void Update()
	{
	}
}
