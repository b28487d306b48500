/*
 * Drives a grid enemy that follows walls and, when buried, leaves boulders and red diamonds
 * behind. On each move step, OnResolveTilePosition calls UpdateAndWalkHeadingDirection. That
 * stores the heading chosen by GetNextHeadingDirection in CurHeading, so the next step continues
 * from it. GetNextHeadingDirection switches between two modes held in _MoveBehaviour. WallHunt
 * keeps going in one direction until blocked and then hands over to WallHug, which turns to follow
 * the obstacle and hands back once the wall falls away. OnAnimateTileFinish only adds a bob and a
 * tilt to the visuals and never changes the grid position.
 */
using System;
using UnityEngine;

public class TileBat : TileEnemy
{
    public enum MoveBehaviour
    {
        WallHunt,
        WallHug
    }

    IntVector2 CurDir;
    EnemyMovement.Heading CurHeading = EnemyMovement.Heading.None;
    MoveBehaviour _MoveBehaviour = MoveBehaviour.WallHunt;

    // Weird loop.
	public float Amplitude = 0.03f;
	public float Frequency = 20;

    /// <summary>
    /// Used as the hug start heading when no heading has been chosen yet.
    /// </summary>
    static EnemyMovement.Heading DefaultStartHeading = EnemyMovement.Heading.North;

	override protected void Start()
	{
		base.Start();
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
            // With no heading yet, one is taken from AntiClockwiseHeading so hunting has a
            // direction to test.
            if (CurHeading == EnemyMovement.Heading.None)
            {
                CurHeading = EnemyMovement.AntiClockwiseHeading(CurHeading);
            }

            // FOUND Something someway to goin, Stav Like Dat!
            TileSet tiles = GetTilesAtHeading(CurHeading);
            // A player in the cell counts as open, so the bat walks into the player rather than
            // treating them as a wall.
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
            // altVec is the diagonal cell reached by stepping along startHeading and back against
            // the current heading. If both it and the side cell are free, the wall being hugged
            // has ended, so the bat turns into the gap and goes back to hunting.
            IntVector2 altVec = EnemyMovement.GetVectorForHeading(hHeading) - EnemyMovement.GetVectorForHeading(CurHeading);
            TileSet nextToTiles = controller.GetTile(altVec + tileGridPosition);
            if (CheckIfSelfCanMoveToTileSet(tiles) && CheckIfSelfCanMoveToTileSet(nextToTiles))
            {
                _MoveBehaviour = MoveBehaviour.WallHunt; // Back to hunting for a wall to hug!
                return hHeading;
            }

            // Sweeps anticlockwise from startHeading and takes the first cell that is open or
            // holds the player, stopping once the sweep comes back to startHeading.
            do
            {
                TileSet theTiles = GetTilesAtHeading(hHeading);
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

        // Reached when every heading is blocked. The mode stays WallHug, so the next call runs the
        // sweep again.
        return EnemyMovement.Heading.None;
    }

    private IntVector2 UpdateAndWalkHeadingDirection()
    {
        CurHeading = GetNextHeadingDirection();
        return tileGridPosition + EnemyMovement.GetVectorForHeading(CurHeading);
    }

    override protected IntVector2 OnResolveTilePosition()
	{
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

		controller.ExplodeTiles(tileGridPosition, 3);
		return base.OnKilled();
	}
	
	public override void OnBuried()
	{
		// Covers the 3x3 block centred on the bat. Each cell gets a boulder when the roll is under
		// 0.4 and a red diamond otherwise.
		for(int j = -1; j <= 1; j += 1)
		{
			for(int i = -1; i <= 1; i += 1)
			{
				TileId tileToSpawn =  (UnityEngine.Random.Range(0.0f, 1.0f) < 0.4f)? TileId.Boulder : TileId.Diamond_Red;
				controller.SpawnTiles(new IntVector2(tileGridPosition.x + i, tileGridPosition.y + j), 1, tileToSpawn);
			}
		}
	}

	override protected void OnAnimateTileFinish(Vector2 positionDelta)
	{
		if (!_isFrozen)
		{
			_tileVisualPositionOffsetFromSelf += new Vector2(0, Amplitude * Mathf.Cos(Frequency * Time.time));

			// A zero delta is forced to sign 0 because Mathf.Sign(0) returns 1, which would
			// otherwise tilt the bat on an axis it is not moving along.
			float positionSignX = (positionDelta.x == 0.0f) ? 0.0f : Mathf.Sign(positionDelta.x);
			float positionSignY = (positionDelta.y == 0.0f) ? 0.0f : Mathf.Sign(positionDelta.y);
			
			Vector3 euler = transform.localEulerAngles;

			// X movement wins over Y for the tilt. Moving left with delta.x of -0.1 gives sign -1
			// and a yaw of 20 degrees; with no movement the previous yaw stays.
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
