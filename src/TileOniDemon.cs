/*
 * Moves an enemy back and forth along one axis, one tile per resolve, and turns it around when the
 * next tile is blocked. It also gives the enemy a floating bob and a tilt toward its travel. Awake
 * picks the starting direction from Horizontal. OnResolveTilePosition steps or reverses unless the
 * enemy is frozen, and OnAnimateTileFinish applies the visual offset and rotation.
 */
using UnityEngine;

public class TileOniDemon : TileEnemy {

	IntVector2 _curDir = IntVector2.left;

	public float Amplitude = 0.03f;
    public float Frequency = 20.0f;

    public bool Horizontal = true;

	void Awake() {
		if(Horizontal) {
			_curDir = IntVector2.left;
		}
		else {
			_curDir = IntVector2.up;
		}
	}

	protected override IntVector2 OnResolveTilePosition() {

        IntVector2 myPosition = tileGridPosition;
		if(!_isFrozen) {
            IntVector2 destination = controller.GetDestinationForDirection(this, _curDir);
            TileSet destTile = controller.GetTile(destination);
            // A tile holding the player always counts as open, so the demon walks onto the player.
            if(destTile.HasDynamic<TilePlayer>() || CheckIfSelfCanMoveToTileSet(destTile)) {
                myPosition = destination;
            }
            else {
		        // When blocked, the demon flips its direction and stays put for this resolve.
		        if(Horizontal) {
			        _curDir.x *= -1;
		        }
		        else {
			        _curDir.y *= -1;
		        }
	        }
		}
        return myPosition;
    }

    protected override float OnKilled()
    {
        GameObject hitVfx = ObjectPool.Instance.GetObjectForType("CFX_Hit_B Red", false);
        hitVfx.transform.position = transform.position;
        return base.OnKilled();
    }
    protected override void OnAnimateTileFinish(Vector2 positionDelta)
    {
		if(!_isFrozen) {
    		// Floaty up/down math
    		float delta = Amplitude * Mathf.Cos(Frequency * Time.time);
    
    		// The bob runs across the direction of travel, and it is added to the offset on each
    		// call rather than assigned.
    		if(Horizontal) {
    			_tileVisualPositionOffsetFromSelf += new Vector2(0, delta);
    		}
    		else {
    			_tileVisualPositionOffsetFromSelf += new Vector2(delta, 0);
    		}
		
    		// Rotate around correct axis based on direction of movement
    		float axisComponent = 0;
    		if(Horizontal) {
    			axisComponent = positionDelta.x;
    		}
    		else {
    			axisComponent = positionDelta.y;
    		}
    		float axis = (axisComponent == 0) ? 0 : Mathf.Sign(axisComponent);
    
    		Vector3 rot = transform.localEulerAngles;
    		// Sideways travel gives a yaw of ±30 degrees and vertical travel a pitch of ±10, while
    		// no movement resets both.
    		if(axis != 0) {
    			if(Horizontal) {
    				rot.y = axis * -30;
    			}
    			else {
    				rot.x = axis * 10;
    			}
    		}
    		else {
    			rot.y = 0;
    			rot.x = 0;
    		}
    		transform.localEulerAngles = rot;
        }
    }
}
