/*
 * A powerup tile whose def is set to Score2x after base Start.
 */
using UnityEngine;

public class TileScore2x : TilePowerup {
    protected override void Start()
    {
		base.Start();
		def = new Score2x();		
	}
}
