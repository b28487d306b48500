/*
 * A powerup whose effect is set to a FreezeTime instance.
 */
using UnityEngine;

public class TileStopTime : TilePowerup
{
	protected override void Start() {
		base.Start ();
		// Assigned after base.Start, so this value replaces any def the base set.
		def = new FreezeTime();
	}
}
