/*
 * A wall that, when killed, spawns a dirt burst and has the controller refine the tiles around it.
 */
using UnityEngine;

public class TileWallDestructible : TileWall
{
	public GameObject DirtBurst;
	
	protected override float OnKilled()
	{
		GameObject.Instantiate(this.DirtBurst, this.transform.position, Quaternion.Euler(0, 180, -20));
		controller.RefineSurroundingTiles(this.tileGridPosition);
		return 0.0f;
	}
}
