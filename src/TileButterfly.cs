/*
 * Drives a grid enemy that follows walls the same way as the bat and, when buried, spawns two
 * configurable kinds of tile. Unless frozen, OnResolveTilePosition calls
 * UpdateAndWalkHeadingDirection on each step. That stores the result of GetNextHeadingDirection in
 * CurHeading, so the wall-hunt and wall-hug modes in _MoveBehaviour resume from the last heading.
 * Death triggers a pooled shockwave and a tile explosion. OnAnimateTileFinish adds a cosine bob
 * and a yaw tilt toward the direction of travel.
 */
using System.Runtime.InteropServices.ComTypes;
using UnityEngine;

public class TileButterfly : TileEnemy 
{
	/// <summary>
	/// Each value equals a TileId member, so OnBuried can cast a choice straight to TileId. BOULDER
	/// lets a drop be boulders instead of gems.
	/// </summary>
	public enum GemDropColor
	{
	  RED = (int)TileId.Diamond_Red,
	  BLUE = (int)TileId.Diamond_Blue,
	  GREEN = (int)TileId.Diamond_Green,
	  YELLOW = (int)TileId.Diamond_Yellow,
	  BOULDER = (int)TileId.Boulder
	}

    public enum MoveBehaviour
    {
        WallHunt,
        WallHug
    }

    public GemDropColor GemDropOuter;
    public GemDropColor GemDropInner;

    IntVector2 CurDir;

    // Wall Hunting
    EnemyMovement.Heading CurHeading = EnemyMovement.Heading.None;
    MoveBehaviour _MoveBehaviour = MoveBehaviour.WallHunt;

    // Weird loop
	public float Amplitude = 0.03f;
	public float Frequency = 20;

    static EnemyMovement.Heading DefaultStartHeading = EnemyMovement.Heading.North;

	override protected void Start()
	{
		base.Start();
        // Reset here so the butterfly starts out hunting with no heading.
        _MoveBehaviour = MoveBehaviour.WallHunt;
        CurHeading = EnemyMovement.Heading.None;
	}

    private TileSet GetTilesAtHeading(EnemyMovement.Heading heading)
    {
        IntVector2 h = tileGridPosition + EnemyMovement.GetVectorForHeading(heading);
        return controller.GetTile(h);
    }

    private EnemyMovement.Heading GetNextHeadingDirection()
    {
        // Currently in WALL HUNT BEHAVIOUR! Default starting behaviour.
        if (_MoveBehaviour == MoveBehaviour.WallHunt)
        {
            if (CurHeading == EnemyMovement.Heading.None)
            {
                CurHeading = EnemyMovement.AntiClockwiseHeading(CurHeading);
            }

            // FOUND Something someway to goin, Stav Like Dat!
            TileSet tiles = GetTilesAtHeading(CurHeading);
            // A player in the next cell counts as open, so the butterfly keeps heading into them.
            if (tiles.HasDynamic<TilePlayer>() || CheckIfSelfCanMoveToTileSet(tiles))
            {
                return CurHeading;
            }

            // OUCH, after all that we still don't find a way in. We're stuck now! Switch to wall hugging mode.
            _MoveBehaviour = MoveBehaviour.WallHug;
            CurHeading = EnemyMovement.AntiClockwiseHeading(CurHeading);
        }

        // In Wall hugging mode. 
        if (_MoveBehaviour == MoveBehaviour.WallHug)
        {
            // We start always one clockwise.
            EnemyMovement.Heading startHeading = (CurHeading == EnemyMovement.Heading.None) ? DefaultStartHeading : EnemyMovement.ClockwiseHeading(CurHeading);
            EnemyMovement.Heading hHeading = startHeading;

            TileSet tiles = GetTilesAtHeading(hHeading);
            // The side cell and the diagonal cell one step back from it must both be passable.
            // That means the obstacle beside the butterfly has ended, so it turns around the
            // corner and goes back to hunting.
            IntVector2 altVec = EnemyMovement.GetVectorForHeading(hHeading) - EnemyMovement.GetVectorForHeading(CurHeading);
            TileSet nextToTiles = controller.GetTile(altVec + tileGridPosition);
            if (CheckIfSelfCanMoveToTileSet(tiles) && CheckIfSelfCanMoveToTileSet(nextToTiles))
            {
                _MoveBehaviour = MoveBehaviour.WallHunt; // Back to hunting for a wall to hug!
                return hHeading;
            }

            do
            {
                TileSet theTiles = GetTilesAtHeading(hHeading);
                // Tries every heading anticlockwise from startHeading, and a player-occupied cell
                // counts as open.
                if (theTiles.HasDynamic<TilePlayer>() || CheckIfSelfCanMoveToTileSet(theTiles))
                {
                    return hHeading;
                }

                hHeading = EnemyMovement.AntiClockwiseHeading(hHeading);
            } while (hHeading != startHeading);

        }

        if (_MoveBehaviour != MoveBehaviour.WallHug)
        {
            Debug.LogError("Unexpected move behaviour!");
        }

        // None means every neighbour was blocked. The mode stays WallHug, so the next step sweeps
        // again.
        return EnemyMovement.Heading.None;
    }

    private IntVector2 UpdateAndWalkHeadingDirection()
    {
        CurHeading = GetNextHeadingDirection();
        return tileGridPosition + EnemyMovement.GetVectorForHeading(CurHeading);
    }

    override protected IntVector2 OnResolveTilePosition()
	{
        // A frozen butterfly reports its current cell and so stays put.
        IntVector2 position = tileGridPosition;;

        if (!_isFrozen)
		{
            position = UpdateAndWalkHeadingDirection();
        }

        return position;
	}

	override protected float OnKilled()
	{
		GameObject shockwave = ObjectPool.Instance.GetObjectForType("VFX_Shockwave", false);
		shockwave.transform.position = transform.position;

		// The tile explosion is requested before the base kill logic runs and supplies the return
		// value.
		controller.ExplodeTiles(tileGridPosition, 3);
		return base.OnKilled();
	}
	
	public override void OnBuried()
	{
		// GemDropInner is spawned first with 1, then GemDropOuter with 3.
		controller.SpawnTiles(tileGridPosition, 1, (TileId)GemDropInner);
		controller.SpawnTiles(tileGridPosition, 3, (TileId)GemDropOuter);
	}

	override protected void OnAnimateTileFinish(Vector2 positionDelta)
	{
		if (!_isFrozen)
		{
			_tileVisualPositionOffsetFromSelf += new Vector2(0, Amplitude * Mathf.Cos(Frequency * Time.time));

			// A zero delta is forced to sign 0 because Mathf.Sign(0) returns 1. This keeps a still
			// axis from driving the tilt.
			float positionSignX = (positionDelta.x == 0.0f) ? 0.0f : Mathf.Sign(positionDelta.x);
			float positionSignY = (positionDelta.y == 0.0f) ? 0.0f : Mathf.Sign(positionDelta.y);
			
			Vector3 euler = transform.localEulerAngles;

			if(positionSignX != 0.0f)
			{
				euler.y = -positionSignX * 20.0f;
			}
			else if(positionSignY != 0.0f)
			{
				euler.y = -positionSignY * 20.0f;
			}
			
			transform.localEulerAngles = euler;
		}
	}
}
