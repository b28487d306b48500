/*
 * Runs a dragon head enemy that alternates between waiting and moving one cell, growing a tail of
 * up to TAIL_LENGTH TileJadeDragonBody segments behind it. _moveBehaviour goes from WAITING to
 * CHOMPOPEN when _nextMove passes, then to MOVESTART when the jaw animation calls OnChompEvent. It
 * reaches MOVING when OnResolveTilePosition finds an open heading, and returns to WAITING in
 * OnAnimateTileFinish, which also adds a segment on the cell just left. _bodySegments runs from
 * the segment nearest the head, is filled from index 0 with no gaps, and TailLength, KillTail and
 * OnBodySegmentKilled all rely on that order. Killing or burying the head kills the tail too.
 */
using UnityEngine;

public class TileJadeDragon : TileEnemy 
{
    private const int TOTAL_LENGTH = 5;
    private const int TAIL_LENGTH = TOTAL_LENGTH - 1;

    private float WaitTime;

    private EnemyMovement.Heading _curHeading;
    /// <summary>
    /// Sets the rotation direction of the heading search and is flipped after every completed move.
    /// </summary>
    private bool _clockwiseTurn;

    private MoveBehaviour _moveBehaviour;
    private float _nextMove;

	public GameObject _model;
	private Vector3 _temp;

    private TileJadeDragonBody[] _bodySegments;

    private string[] MoveSounds = { "DE_Default/SFX/BDAud_Dragon_Move_01", "DE_Default/SFX/BDAud_Dragon_Move_02", "DE_Default/SFX/BDAud_Dragon_Move_03", "DE_Default/SFX/BDAud_Dragon_Move_04", 
                                      "DE_Default/SFX/BDAud_Dragon_Move_05", "DE_Default/SFX/BDAud_Dragon_Move_06", "DE_Default/SFX/BDAud_Dragon_Move_07"};

    private enum MoveBehaviour
    {
		WAITING,
		CHOMPOPEN,
		MOVESTART,
		MOVING
    };

    private static EnemyMovement.Heading DefaultStartHeading = EnemyMovement.Heading.North;
    protected override void Start()
    {
		base.Start();

        // The model starts with a local y rotation of 180; OrientHead overwrites its world
        // rotation on each turn.
        Vector3 euler = _model.transform.localEulerAngles;
        euler.y = 180;
        _model.transform.localEulerAngles = euler;

        _curHeading = DefaultStartHeading;
        _moveBehaviour = MoveBehaviour.WAITING;
        _nextMove = Time.time + WaitTime;
        _clockwiseTurn = true;

        _bodySegments = new TileJadeDragonBody[TAIL_LENGTH];
        for (int i = 0; i < _bodySegments.Length; i++)
        {
            _bodySegments[i] = null;
        }
    }

    private TileSet GetTilesAtHeading(EnemyMovement.Heading heading)
    {
        IntVector2 headingPos = tileGridPosition + EnemyMovement.GetVectorForHeading(heading);
        return controller.GetTile(headingPos);
    }
    
    protected override IntVector2 OnResolveTilePosition()
    {
        EnemyMovement.Heading headingDirection = _curHeading; // start in cur Trajectory
        EnemyMovement.Heading prevHeadingDirection = _curHeading;
        IntVector2 rtnVal = tileGridPosition; // default is to stay where we are

        if(IsFrozen)
            return rtnVal;

        // if we're already moving, do nothing, and if we need to check where we should try to turn/start moving
        if( _moveBehaviour == MoveBehaviour.WAITING)
        {
            // The timer only opens the jaw. The actual step waits for the chomp animation event.
            if (Time.time >= _nextMove)
            {
                _moveBehaviour = MoveBehaviour.CHOMPOPEN;
                if (_animator != null)
                {
                    _animator.SetBool("StartChomp", true);
                }
            }
            // if we're at the movestart here it means we're in between tiles (or just started and haven't determined if we're able to move yet)
        }
        else if( _moveBehaviour == MoveBehaviour.MOVESTART)
        {
            bool foundValidMove = false;
            do
            {
                // With a tail, the reverse of the current heading is skipped so the head never
                // turns back into its first segment. The loop ends when it comes round to
                // _curHeading, so each heading is tried at most once.
                if (TailLength() == 0 || headingDirection != EnemyMovement.OppositeHeading(_curHeading)) // skip trying to turn back on ourselves if we have a tail
                {
                    TileSet headTile = GetTilesAtHeading(headingDirection);
                    
                    if (CheckIfSelfCanMoveToTileSet(headTile))
                    {
                        _curHeading = headingDirection; // switch to new heading
                        foundValidMove = true;
                        break;
                    }
                }

                // otherwise keep checking
                headingDirection = _clockwiseTurn ? EnemyMovement.ClockwiseHeading(headingDirection) : EnemyMovement.AntiClockwiseHeading(headingDirection);
            } while (headingDirection != _curHeading);

            if (foundValidMove)
            {
                IntVector2 headMovePosition = tileGridPosition + EnemyMovement.GetVectorForHeading(_curHeading);
                rtnVal = headMovePosition;

                // update model orientation here
                if (_curHeading != prevHeadingDirection)
                    OrientHead(_curHeading);

                _moveBehaviour = MoveBehaviour.MOVING;

                // get our tail length
                int length = TailLength();

                // start the body segments moving
                if (length > 0)
                {
                    // loop through tail
                    if (length >= TAIL_LENGTH)
                    {
                        // Segments follow the head only once the tail is full; while it is
                        // shorter, OnAnimateTileFinish inserts a new segment on the head's last
                        // cell and the existing segments stay put. Each segment moves to where the
                        // one in front was and takes that one's old heading. With the head at A
                        // and segments at B and C, segment 0 goes to A with the head's pre-turn
                        // heading and segment 1 goes to B.
                        IntVector2 targetPosition = tileGridPosition; // they follow us!
                        // loop through tail length
                        for (int b = 0; b < _bodySegments.Length; b++)
                        {
                            if (_bodySegments[b] == null)
                                break;

                            // cache our current position
                            IntVector2 currentPos = _bodySegments[b].tileGridPosition;
                            EnemyMovement.Heading currentHeading = _bodySegments[b].Heading;
                            _bodySegments[b].MoveTo(targetPosition, prevHeadingDirection);
                            targetPosition = currentPos;
                            prevHeadingDirection = currentHeading;

                        }
                    }

                    // change the scale on our body pieces to improve the illusion of movement
                    for (int b = 0; b < _bodySegments.Length; b++)
                    {
                        if (_bodySegments[b] != null)
                            _bodySegments[b].SetBodyIndex(b, TOTAL_LENGTH, TAIL_LENGTH);
                    }
                }
            }
            else
            {
                // When boxed in, the last segment is destroyed and the head waits again. With no
                // tail it stays in MOVESTART and retries on the next resolve.
                int tailLength = TailLength();

                if (tailLength > 0)
                {
                    KillTail(tailLength - 1);
                    _moveBehaviour = MoveBehaviour.WAITING;
                }
            }
           
        }
        return rtnVal;
    }

    public override bool CanOtherMoveIntoSelf(TileDynamic mover)
    {
        if (mover != null)
        {
            TileFalling tileFalling = mover as TileFalling;
            // A falling object may enter only while it is falling and sits at IntVector2.up from
            // the head; any other falling object is refused.
            if (tileFalling != null)
            {
                // i.e. falling rocks, diamonds, splitter, etc
                if (tileFalling.isFalling && tileFalling.tileGridPosition == this.tileGridPosition + IntVector2.up)
                    return true;

                return false; 
            }

            if (mover is TileSumo)
                return true;

            // Apart from falling objects, only TileSumo and the player may enter; a null mover is
            // refused.
            return mover is TilePlayer;


        }

        return false;
    }

    protected override float OnKilled()
    {
        GameObject go = ObjectPool.Instance.GetObjectForType("VFX_Shockwave",false);
        go.transform.position = transform.position;

        // The whole tail is killed before the explosion. ExplodeTiles gets 3 here, compared with 1
        // for a lone segment.
        KillTail(0);
        controller.ExplodeTiles(tileGridPosition, 3);

        return base.OnKilled();
    }

    public void OnBodySegmentKilled(TileJadeDragonBody deadSegment)
    {
        for (int i = 0; i < _bodySegments.Length; i++)
        {
            if (deadSegment == _bodySegments[i])
            {
                // Every segment behind the dead one is killed and its own slot cleared, keeping
                // the array gap-free. Losing segment 1 of four kills segments 2 and 3 and leaves
                // TailLength at 1.
                KillTail(i + 1);
                _bodySegments[i] = null;
            }
        }
    }

    private void KillTail(int from)
    {
        for (int i = from; i < _bodySegments.Length; i++)
        {
            if (_bodySegments[i] != null)
            {
                controller.Kill(_bodySegments[i], null);
                _bodySegments[i] = null;
            }
        }
    }

    public override void OnBuried()
    {
        // Burying a head that was not killed logs an error and runs the kill effects first, so the
        // tail and the explosion still happen.
        if (!_killed)
        {
            Debug.LogError("DRAGON NOT DEAD");

            OnKilled();
        }

        controller.SpawnTiles(tileGridPosition, 3, TileId.Diamond_Blue);     
    }

    protected override void OnAnimateTileFinish(Vector2 positionDelta)
    {
        if(!_isFrozen && _moveBehaviour == MoveBehaviour.MOVING)
        {
            // clockwise or not
            _clockwiseTurn = !_clockwiseTurn;

            // get from and to positions
            int tailLength = TailLength();

            // Growth needs a free tail slot and a cell with no dynamic tiles where the head just
            // was. If that cell is occupied, the whole tail is killed instead.
            if (tailLength < TAIL_LENGTH)
            {
                IntVector2 prevHeadPosition = tileGridPositionLast;
                TileSet bodyDestinationTile = controller.GetTile(prevHeadPosition);
                if (bodyDestinationTile.dynamicTiles == null || bodyDestinationTile.dynamicTiles.Count == 0)
                {
                    // spawn the body part prefab
                    TileJadeDragonBody body = (TileJadeDragonBody)controller.InsertTile(prevHeadPosition, TileId.JadeDragonBody, TileDirection._urdl);

                    // move body parts in array
                    for (int b = _bodySegments.Length - 1; b > 0; b--)
                    {
                        // Shifts segments back one slot, so [s0, s1, null, null] becomes [new, s0,
                        // s1, null]. Nothing falls off the end because this runs only while the
                        // tail is below TAIL_LENGTH.
                        _bodySegments[b] = _bodySegments[b - 1];
                    }
                    _bodySegments[0] = body;

                    // Reset clears _dragonHead, so SetHead must come after it or the segment would
                    // not report its death to this head.
                    body.Reset(tileGridPositionLast);
                    body.SetHead(this);

                    body.OrientBody(_curHeading);
                }
                else
                {
                    KillTail(0);
                }
            }

            // play sfx
            PlayAmbientSfx();

            // update move behaviour
            _moveBehaviour = MoveBehaviour.WAITING;
        }
    }

    private void OrientHead(EnemyMovement.Heading heading)
    {
        // Each heading maps to a fixed world rotation of _model; any other heading leaves the
        // rotation unchanged.
        if (heading == EnemyMovement.Heading.East)
        {
            SetEulerAngles(0f, 210f, 90f);
        }
        else if (heading == EnemyMovement.Heading.West)
        {
            SetEulerAngles(0f, -30f, 90f);
        }
        else if (heading == EnemyMovement.Heading.South)
        {
            SetEulerAngles(0f, 200f, 180f);
        }
        else if (heading == EnemyMovement.Heading.North)
        {
            SetEulerAngles(0f, 160f, 0f);
        }
    }

	private void SetEulerAngles(float x, float y, float z)
	{
		_temp.x = x;
		_temp.y = y;
		_temp.z = z;
		
        _model.transform.eulerAngles = _temp;
	}

	//this function is called from an animation event on the dragons jaw opening
	public void OnChompEvent()
	{
		// Chomp events outside CHOMPOPEN are ignored. The next wait is timed from this event, not
		// from the end of the move.
		if(_moveBehaviour == MoveBehaviour.CHOMPOPEN)
		{
			_moveBehaviour = MoveBehaviour.MOVESTART;
            _nextMove = Time.time + WaitTime;
            if (_animator != null)
            {
                _animator.SetBool("StartChomp", false);
            }
		}
	}

    public int TailLength()
    {
        // Returns the index of the first null slot; two segments give 2, and a full array gives
        // TAIL_LENGTH.
        for (int i = 0; i < _bodySegments.Length; i++)
        {
            if(_bodySegments[i] == null)
            {
                return i;
            }
        }
        return _bodySegments.Length;
    }

    private void PlayAmbientSfx()
    {
        // play sfx - multiple moves per frame will play multiple sounds
        TilePlayer player = controller.GetPlayer();

        // The distance to the player in tile units, the two thresholds and a minimum of 0.1 go to
        // GetVolumeAttenuation to scale the move sound.
        float distanceToMove = Vector3.Distance(player.tileWorldPosition, tileWorldPosition);

        float tooFarForFullVolumeThreshold = 3; // in tiles
        float tooCloseForAttenuationThreshold = 10; // in tiles
        float minVolumeScaleValue = 0.1f;

        float volumeMod = SoundManager.GetVolumeAttenuation(distanceToMove, tooFarForFullVolumeThreshold, 
                                                            tooCloseForAttenuationThreshold, minVolumeScaleValue);

        // The integer overload of Random.Range excludes its upper bound, so every one of the seven
        // clips can be picked.
        SoundManager.PlaySfx(MoveSounds[UnityEngine.Random.Range(0, MoveSounds.Length)], volumeMod);
    }
}
