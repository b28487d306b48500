/*
 * Moves a grid enemy one cell per move after a start delay, choosing each heading by a two-mode
 * wall-following rule. In WallHunt it keeps its heading while the next cell is open or holds the
 * player. When blocked it turns and switches to WallHug, which follows the obstacle and returns to
 * WallHunt once the wall-hug cell and a second check cell are both open. CurHeading and
 * _MoveBehaviour carry over from one move to the next, and Init resets them on start and on
 * enable.
 */
using UnityEngine;

/// <summary>
/// Replicates Firefly movement, but visually resembles a ghost.
/// Gets spawned by TileGhostSpawn
/// </summary>
public class TileGhost : TileEnemy 
{
    public float Amplitude = 0.03f;
    public float Frequency = 20f;

    private IntVector2 CurDir;
    private EnemyMovement.Heading CurHeading = EnemyMovement.Heading.None;

    private static EnemyMovement.Heading DefaultStartHeading = EnemyMovement.Heading.North;

    private MoveBehaviour _MoveBehaviour;
    private Animator Anim;
    /// <summary>
    /// Init schedules the first move _moveDelay seconds after start or enable. Only Init sets
    /// _moveTime, so once that moment passes every unfrozen resolve takes a step.
    /// </summary>
    private float _moveDelay = 1.5f;
    private float _moveTime;

    public enum MoveBehaviour
    {
        WallHunt,
        WallHug
    };
    
    protected override void Start()
    {
		base.Start();
		
        Init();

        Anim = (Animator)gameObject.GetComponentInChildren(typeof(Animator));
        Vector3 euler = transform.localEulerAngles;
        euler.y = 0f;
        transform.localEulerAngles = euler;
    }

    protected override void OnEnable()
    {
        // State is reset before the base enable runs, so each re-enable restarts in WallHunt with
        // no heading and a fresh move delay.
        Init();
        base.OnEnable();
    }

    private void Init()
    {
        _killed = false;
        _MoveBehaviour = MoveBehaviour.WallHunt;
        CurHeading = EnemyMovement.Heading.None;
        _moveTime = Time.time + _moveDelay;
    }

    private TileSet GetTilesAtHeading(EnemyMovement.Heading heading)
    {
        IntVector2 headingPos = tileGridPosition + EnemyMovement.GetVectorForHeading(heading);
        return controller.GetTile(headingPos);
    }

    private EnemyMovement.Heading GetNextHeadingDirection()
    {
        if (_MoveBehaviour == MoveBehaviour.WallHunt) // Check if heading direction is valid, otherwise switch behaviour & attempt again
        {
            // A ghost with no heading yet takes one clockwise step from None to get the first
            // heading to try.
            if (CurHeading == EnemyMovement.Heading.None)
                CurHeading = EnemyMovement.ClockwiseHeading(CurHeading);

            TileSet headingTiles = GetTilesAtHeading(CurHeading);

            // The player's cell counts as open even when CheckIfSelfCanMoveToTileSet refuses it,
            // so the ghost walks into the player.
            if(headingTiles.HasDynamic<TilePlayer>() || CheckIfSelfCanMoveToTileSet(headingTiles) )
            {
                return CurHeading;
            }
            else
            {
                _MoveBehaviour = MoveBehaviour.WallHug;
                CurHeading = EnemyMovement.ClockwiseHeading(CurHeading);
            }
        }

        if(_MoveBehaviour == MoveBehaviour.WallHug)
        {
            // determine our wall hug heading, based on whether we've arrived 
            // at this point from a move behaviour transition or not
            EnemyMovement.Heading wallHugHeading = (CurHeading == EnemyMovement.Heading.None) ?
                                        DefaultStartHeading : EnemyMovement.AntiClockwiseHeading(CurHeading);

            // Coming straight from WallHunt, CurHeading has just been turned clockwise, so
            // stepping back anticlockwise retries toward the blocked side. With no heading yet,
            // the search starts from DefaultStartHeading instead.
            EnemyMovement.Heading startHeading = wallHugHeading;

            TileSet wallHugTiles = GetTilesAtHeading(startHeading);
            // The second cell sits at the difference between the wall-hug step and the current
            // heading's step. WallHunt resumes only when both it and the wall-hug cell are open,
            // which means the wall has ended.
            IntVector2 oldAndNewHeadingDiff = EnemyMovement.GetVectorForHeading(startHeading) - EnemyMovement.GetVectorForHeading(CurHeading);
            TileSet secondaryWallHugTile = controller.GetTile(oldAndNewHeadingDiff + tileGridPosition);

            // check for valid move in both the wall hug direction and the secondary direction
            // if both check out then switch back to wall hunt behaviour
            if ( CheckIfSelfCanMoveToTileSet(wallHugTiles) && CheckIfSelfCanMoveToTileSet(secondaryWallHugTile) )
            {
                _MoveBehaviour = MoveBehaviour.WallHunt;
                return startHeading;
            }
            else // check new directions
            {
                // Searches clockwise from wallHugHeading and takes the first heading that is open
                // or holds the player. If no heading qualifies, the loop comes back round to
                // wallHugHeading and control falls through to the final return of None.
                do
                {
                    TileSet headingTiles = GetTilesAtHeading(startHeading);
                    if (headingTiles.HasDynamic<TilePlayer>() || CheckIfSelfCanMoveToTileSet(headingTiles))
                    {
                        return startHeading;
                    }
                    else
                    {
                        startHeading = EnemyMovement.ClockwiseHeading(startHeading);
                    }
                } while (startHeading != wallHugHeading);
            }
        }

        if (_MoveBehaviour != MoveBehaviour.WallHug)
        {
            Debug.LogError("Unexpected move behaviour (Firefly not in WallHug)!");
        }

        return EnemyMovement.Heading.None;  // shouldn't get here (even with no possible moves we should check 360deg back to the start)
    }

    private IntVector2 UpdateAndWalkHeadingDirection()
    {
        CurHeading = GetNextHeadingDirection();
        return tileGridPosition + EnemyMovement.GetVectorForHeading(CurHeading);
    }

    protected override IntVector2 OnResolveTilePosition()
    {
        IntVector2 rtnVal = tileGridPosition; // default is to stay where we are

        // While frozen or still inside the start delay, the ghost stays on its cell.
        if (!_isFrozen && Time.time >= _moveTime)
        {
            rtnVal = UpdateAndWalkHeadingDirection();
        }

        return rtnVal;
    }

    protected override float OnKilled()
    {
        GameObject deathVFX = ObjectPool.Instance.GetObjectForType("GhostDeath",false);
        deathVFX.transform.position = transform.position;

        return base.OnKilled();
    }

    public override void OnBuried()
    {
        // Burying swaps the ghost back to a spawner tile, the reverse of TileGhostSpawn inserting
        // a Ghost when it is buried.
        controller.InsertTile(tileGridPosition, TileId.GhostSpawn, TileDirection._urdl);        
    }

    protected override void OnAnimateTileFinish(Vector2 positionDelta)
    {
        if( !_isFrozen )
        {
            _tileVisualPositionOffsetFromSelf += new Vector2(0f, Amplitude * Mathf.Cos(Frequency * Time.time));
            
            // Only horizontal motion updates VelX, so during vertical steps the animator keeps its
            // last left or right value.
            float dir = (positionDelta.x == 0f) ? 0f : Mathf.Sign(positionDelta.x);
            if( dir != 0f && Anim != null )
            {
                Anim.SetFloat("VelX", dir);
            }
        }
    }

    private void OnDrawGizmos()
    {		
        if ( _MoveBehaviour == MoveBehaviour.WallHug)
		{
			Gizmos.DrawIcon (transform.position, "IconWallHug.png", true);
		}
		else if( _MoveBehaviour == MoveBehaviour.WallHunt)
		{
			Gizmos.DrawIcon (transform.position, "IconWallHunt.png", true);
		}
	}
}
