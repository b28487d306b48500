/*
 * Exit tile. A player may enter only when the controller's CanEndLevel allows it, and a player
 * entering ends the level, switches to end-game music and stops the door sparks.
 */
using UnityEngine;

public class TileEnd : TileBasic
{
	public int DiamondsToComplete;
	public GameObject DoorSparks;
	
	public override bool CanOtherMoveIntoSelf (TileDynamic mover)
	{
		if(mover != null)
		{
			TilePlayer player = mover as TilePlayer;
			if(player != null)
				return controller.CanEndLevel();
		}
		return false;
	}
	
	public override void OnDynamicTileEnter (TileDynamic objectEntering)
	{
		if (objectEntering.tileType == TileId.Player)
		{
			SoundManager.PlayMusic(SoundManager.Music.END_GAME);
			controller.EndLevel();
			if (DoorSparks != null)
			{
				DoorSparks.particleSystem.Stop();
			}
		}
	}
}
