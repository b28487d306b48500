/*
 * Enemy that moves along walls using two modes. In WallHunt it keeps its heading while the cell
 * ahead is enterable or holds a player. When blocked, it switches to WallHug and turns clockwise.
 * In WallHug it first tries an anticlockwise turn; if that turn is open, it goes back to WallHunt.
 * Otherwise it sweeps clockwise for the first heading that is open. While frozen it does not move.
 * When killed it explodes the area around it.
 */
using UnityEngine;

/// <summary>
/// Tile fire fly.
/// 
/// This is an enemy that is frozen by the freeze bonus, and it moves along a wall, choosing
/// turns willy nilly.  When it hits the player in its path, it advances towards them to try to
/// eat them.
/// </summary>
public class TileFireFly : TileEnemy
{
	public enum MoveBehaviour { WallHunt, WallHug };
	
	/// <summary>
	/// Not read or written by the code shown.
	/// </summary>
	private IntVector2 CurDir;

	
	private EnemyMovement.Heading CurHeading;
	private static EnemyMovement.Heading DefaultStartHeading = EnemyMovement.Heading.North;
	
	private MoveBehaviour _MoveBehaviour;

	public float Amplitude = 0.03f;
	public float Frequency = 20f;
    /// <summary>
    /// Every spawn begins in WallHunt with no heading and zero yaw, so the first resolve picks a
    /// heading from scratch.
    /// </summary>
    protected override void Start()
    {
        base.Start();
		_MoveBehaviour = MoveBehaviour.WallHunt;
        CurHeading = EnemyMovement.Heading.None;

		Vector3 angles = transform.localEulerAngles;
		angles.y = 0;
		transform.localEulerAngles = angles;
    }

    private TileSet GetTilesAtHeading(EnemyMovement.Heading heading)
    {
        var vect = EnemyMovement.GetVectorForHeading(heading);
        var position = tileGridPosition + vect;
        return controller.GetTile(position);
    }

    private EnemyMovement.Heading GetNextHeadingDirection()
    {
		if(_MoveBehaviour == MoveBehaviour.WallHunt)
		{
			// There is no heading yet, so a clockwise step gives the starting heading.
			if(CurHeading == EnemyMovement.Heading.None)
			{
				CurHeading = EnemyMovement.ClockwiseHeading(CurHeading);
			}
		
			TileSet checkTs = GetTilesAtHeading (CurHeading);
			// A cell holding a player counts as open even if it cannot be entered, which is how
			// the firefly heads straight for the player.
			if (checkTs.HasDynamic<TilePlayer>() || CheckIfSelfCanMoveToTileSet (checkTs))
			{
				return CurHeading;
			}
			else
			{
				// The heading is blocked, so the firefly switches to WallHug and steps clockwise.
				// The WallHug block below then runs in the same call.
				_MoveBehaviour = MoveBehaviour.WallHug;
				CurHeading = EnemyMovement.ClockwiseHeading(CurHeading);
			}
		}

		if(_MoveBehaviour == MoveBehaviour.WallHug)
		{
			// With no heading, the turn starts from North. Otherwise it starts from the
			// anticlockwise neighbour of the current heading.
			var original = CurHeading == EnemyMovement.Heading.None ?
				DefaultStartHeading : EnemyMovement.AntiClockwiseHeading (CurHeading);
			
			EnemyMovement.Heading currentHeading = original;

			// Prefer turning left
			TileSet tsAhead = GetTilesAtHeading(currentHeading);
			
			// This cell sits at the new heading's vector minus the old heading's vector, relative
			// to the firefly. The turn is taken only if this cell and the cell ahead are both
			// enterable.
			IntVector2 areaAhead = EnemyMovement.GetVectorForHeading(currentHeading) - EnemyMovement.GetVectorForHeading(CurHeading);
			TileSet tsIn = controller.GetTile(areaAhead + tileGridPosition);

			if(CheckIfSelfCanMoveToTileSet(tsAhead) && CheckIfSelfCanMoveToTileSet(tsIn))
			{
				// Curves count as wall hunting...
				_MoveBehaviour = MoveBehaviour.WallHunt;
				return currentHeading;
			}

			// The search checks up to four headings clockwise, starting from the anticlockwise
			// heading, and stops at the first one that holds a player or can be entered.
			do
			{
				TileSet checkTs = GetTilesAtHeading (currentHeading);

				if (checkTs.HasDynamic<TilePlayer>() || CheckIfSelfCanMoveToTileSet (checkTs))
				{
					return currentHeading;
				}
				else
				{
					currentHeading = EnemyMovement.ClockwiseHeading (currentHeading);
				}
			} while(currentHeading != original);
		}

		// The clockwise sweep found no heading.
		if(_MoveBehaviour != MoveBehaviour.WallHug)
		{
			Debug.LogError ("Unexpected move behaviour (Firefly not in WallHug)!");
		}

			// With no heading found, UpdateAndWalkHeadingDirection stores None and walks by None's
			// vector.
			return EnemyMovement.Heading.None;
    }

    private IntVector2 UpdateAndWalkHeadingDirection()
    {
        CurHeading = GetNextHeadingDirection();
        return tileGridPosition + EnemyMovement.GetVectorForHeading (CurHeading);
    }

    protected override IntVector2 OnResolveTilePosition()
    {
		IntVector2 nextPosition = tileGridPosition;
        if (!IsFrozen)
        {
            // The heading chosen is stored in CurHeading, so the next cycle continues from it.
            nextPosition = UpdateAndWalkHeadingDirection();
		}

        return nextPosition;
    }

    protected override float OnKilled()
    {
		// The pooled shockwave is placed at the firefly's position. ExplodeTiles then gets its
		// grid cell and 3, and the base class adds score and returns the kill delay.
		var shockwave = ObjectPool.Instance.GetObjectForType("VFX_Shockwave", false);
		shockwave.transform.position = transform.position;

        controller.ExplodeTiles(tileGridPosition, 3);
        return base.OnKilled();
    }

    // Ignore this call
    public override void OnBuried() { }


	/// <summary>
	/// Runs after AnimateTile has cleared the self offset, so the wiggle is set fresh each frame
	/// instead of adding up.
	/// </summary>
	protected override void OnAnimateTileFinish(Vector2 positionDelta)
	{
		if(!IsFrozen)
		{
			// Wiggle up and down
			_tileVisualPositionOffsetFromSelf += new Vector2(0, Amplitude * Mathf.Cos (Frequency * Time.time));

			// Rotate left or right
			float sx = positionDelta.x == 0 ? 0 : Mathf.Sign(positionDelta.x);
			float sy = positionDelta.y == 0 ? 0 : Mathf.Sign(positionDelta.y);
			Vector3 angles = transform.localEulerAngles;
			
			// Horizontal motion takes priority. Moving left (negative x) sets yaw to 40, and
			// moving right sets -40. Up sets 40 and down sets -40. With no motion, the last yaw is
			// kept.
			if(sx != 0)
			{
				angles.y = sx * -40f;
			}
			else if(sy != 0)
			{
				angles.y = sy * 40f;
			}
			
			transform.localEulerAngles = angles;
		}
	}

	void OnDrawGizmos()
	{
		// Draws an editor icon that shows the current movement mode.
		if(_MoveBehaviour == MoveBehaviour.WallHug)
			Gizmos.DrawIcon(transform.position, "IconWallHug.png");
		else if(_MoveBehaviour == MoveBehaviour.WallHunt)
			Gizmos.DrawIcon(transform.position, "IconWallHunt.png");
	}
}
