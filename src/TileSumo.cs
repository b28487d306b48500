/*
 * An enemy that drops once the cell below has been enterable for longer than the hover time. It
 * keeps dropping each step until blocked and plays an impact sound when it stops. While falling it
 * kills other non-sumo enemies and players at or below its height. When it dies it triggers
 * ExplodeTiles on its own cell.
 */
using UnityEngine;

public class TileSumo : TileEnemy
{
	public float maxHoverTime = 0.3f;
	float _groundEmptyTime;
	bool _isFalling;
	string ImpactSound = "DE_Default/SFX/BDAud_SumoImpact";

	public bool isFalling { get { return _isFalling; } }

	/// <summary>
	/// When frozen, only pushers may enter. Otherwise the only mover let in is a falling
	/// TileFalling directly above that is not itself a sumo. A null mover gives false.
	/// </summary>
	public override bool CanOtherMoveIntoSelf (TileDynamic mover)
	{
		if (mover != null) {
			if (IsFrozen) {
				return mover.isPusher;
			}
			TileFalling f = mover as TileFalling;
			if (f != null) {
				if (f.isFalling && f.tileGridPosition == (tileGridPosition + IntVector2.up)) {
					return !(mover is TileSumo);
				} else {
					return false;
				}
			} else {
				return false;
			}
		} else {
			return false;
		}
	}
	
	protected override IntVector2 OnResolveTilePosition ()
	{
		// For example, 0.3 with a SpeedMultiplier of 2 gives 0.15 seconds of hover.
		float hoverTime = maxHoverTime / SpeedMultiplier;
		IntVector2 nextMove = IntVector2.zero;
		IntVector2 dir = IntVector2.down;
		var fall = controller.GetTile(tileGridPosition + dir);
		bool wasFalling = _isFalling;
		if (CheckIfSelfCanMoveToTileSet (fall)) {
			// Accumulates for each frame the cell below stays enterable, and is reset to zero as
			// soon as it is blocked.
			_groundEmptyTime += Time.deltaTime;
			if (!_isFrozen) {
				// Once falling, the hover wait is skipped, so the drop continues from cell to cell
				// without pausing.
				if (isFalling || _groundEmptyTime > hoverTime) {
					nextMove = dir;
					curvedFall = false;
				}
			}
		} else {
			_groundEmptyTime = 0f;
		}
		// Only a downward move counts as falling. Freezing in mid-air also clears the flag and so
		// plays the impact sound.
		_isFalling = nextMove.y < 0;
		if (wasFalling && !_isFalling) {
			SoundManager.PlaySfx(ImpactSound);
		}
		return tileGridPosition + nextMove;
	}
	protected override void OnTriggerEnter (Collider other)
	{
		var tile = other.gameObject.GetComponent<TileDynamic> ();
		bool kill = false;
		if (tile is TileEnemy && !(tile is TileSumo) && isFalling) {
			kill = true;
		} else if (isFalling && tile is TilePlayer) {
			// A player is killed only when it is level with or below the sumo.
			if (tile.transform.position.y <= transform.position.y) {
				kill = true;
			}
		}
		// The _killed check stops a dead sumo from killing.
		if (kill && !_killed) {
			controller.Kill (tile, this);
		}
	}
	protected override float OnKilled ()
	{
		var hit = ObjectPool.Instance.GetObjectForType("CFX_Hit_B White", false);
		hit.transform.position = transform.position;
		// Explodes around the sumo's own cell with an argument of 1, before the base kill handling
		// runs.
		controller.ExplodeTiles (tileGridPosition, 1);
		return base.OnKilled ();
	}
}
