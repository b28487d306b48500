/*
 * A collectible powerup tile that admits only powerup collectors while it is still. Touching any
 * TileDynamic hands it to the power-up manager, and then the tile removes itself.
 */
using UnityEngine;

public class TilePowerup : TileDynamic {
	
	public PowerupDef def;
	
	public AudioClip pickupSound;
	public float duration = 5f;
	
	public override bool CanOtherMoveIntoSelf(TileDynamic mover) {
		// They can't move into me if i'm moving
		return (!isMoving && mover.isPowerUpCollector);
	}
    void OnTriggerEnter(Collider other)
    {
		TileBasic t = other.gameObject.GetComponent<TileBasic>();
		if(t is TileDynamic) {
			controller.GetPowerUpManager().Collect(other.gameObject, this);
			
			// kaboom
			Suicide();
		}
    }
}
