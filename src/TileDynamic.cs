using UnityEngine;

/// <summary>
/// Dynamic tile class.  This is a parent class for all tile types whose can 
/// move, change, or otherwise only exist in certain places over time
/// 
/// Assigning its position gives direction of travel.  Moves are decided when
/// an object updates.
/// 
/// The object can only move in one direction on each move, and should stop
/// and wait until it can move again.
/// </summary>
public class TileDynamic : TileBasic
{
	/// <summary>
	/// Speed multiplier so we don't have to go change everyones speeds :)
	/// </summary>
	public const float SpeedMultiplier = 0.7f;

	/// <summary>
	/// When used with TileFalling, the falling tile will fall in a curve if able
	/// </summary>
	[HideInInspector]
	public bool curvedFall;

	/// <summary>
	/// Can I fall in a curved fall
	/// </summary>
    public bool allowCurvedFall;

	/// <summary>
	/// Track a pusher for things that can be edged off
	/// </summary>
	[HideInInspector]
	public TileDynamic pusherBackup = null;

	/// <summary>
	/// Can this dynamic tile grab a powerup (used for player mostly)
	/// </summary>
	public bool isPowerUpCollector = false;

	/// <summary>
	/// Can this dynamic tile collect diamonds
	/// </summary>
	public bool isCollector = false;

	/// <summary>
	/// Can this collect while digging (player)
	/// </summary>
	public bool isDigger = false;

	/// <summary>
	/// Can this object push other objects
	/// </summary>
	public bool isPusher = false;

	/// <summary>
	/// Can this object teleport to a destination
	/// </summary>
	public bool isTeleportable = false;

	/// <summary>
	/// Can this tile be pushed by another
	/// </summary>
	public bool isHeavy = false;

    /// <summary>
    /// Can this object float in open air (no tile necessary)
    /// </summary>
    [HideInInspector]
    public bool isFreeFloat = false;

	/// <summary>
	/// Base speed (for enemies this should be genuinely lower than player to even the odds)
	/// </summary>
	public float speed = 5.0f;

	/// <summary>
	/// You can only teleport to one place, which should be provided on scene load
	/// </summary>
	[HideInInspector]
	public IntVector2 TeleportDestination = new IntVector2(-1, -1);

	/// <summary>
	/// Can this tile explode?
	/// </summary>
	public bool canExplode = true;
	
	/// <summary>
	/// Logical position in world units; it slides toward the grid cell each frame, and the visual
	/// offsets are only added when writing transform.position.
	/// </summary>
	protected Vector2 _tileWorldPosition;
	protected Vector2 _tileVisualPositionOffsetFromSelf;
	protected Vector2 _tileVisualPositionOffsetFromLevel;
	protected Vector2 _tileWorldDirection;
	private IntVector2 _tileGridPositionLast;
	protected IntVector2 _tileGridPositionNext;

	public Vector2 tileWorldPosition
	{
		get { return _tileWorldPosition; }
		set { _tileWorldPosition = value; }
	}
	
	public Vector2 tileWorldDirection
	{
		get { return _tileWorldDirection; }
		set { _tileWorldDirection = value; }
	}
	
	public IntVector2 tileGridPositionLast
	{
		get { return _tileGridPositionLast; }
	}
	
	public IntVector2 tileGridPositionNext
	{
		get { return _tileGridPositionNext; }
	}

	/// <summary>
	/// Free-floating tiles compare against the next cell, because their grid position is committed
	/// only when the animation reaches it. A curved fall counts as moving even at rest.
	/// </summary>
	public bool isMoving
	{
		get
		{
            Vector2 delta;
            if (isFreeFloat)
                delta = tileGridPositionNext - _tileWorldPosition;
            else
                delta = tileGridPosition - _tileWorldPosition;

			// A squared threshold of 0.0001 means within 0.01 units of the target counts as
			// arrived.
			return delta.sqrMagnitude >= 0.0001f || this.curvedFall;
		}
	}

	/// <summary>
	/// Should only be called on scene creation
	/// </summary>
	/// <param name="position">Position in grid coordinates</param>
	public override void InitializeGridPosition(IntVector2 position)
	{
		_tileGridPosition = position;
		_tileGridPositionNext = position;

		_tileWorldPosition = position;
		transform.position = _tileWorldPosition;
	}
	
	/// <summary>
	/// With immediate false only the grid cell changes, and AnimateTile slides the world position
	/// there over the following frames.
	/// </summary>
	public void SetTileGridPosition(IntVector2 position, bool immediate)
	{
		_tileGridPosition = position;
		
		if(immediate)
		{
			_tileWorldPosition = position;
			transform.position = _tileWorldPosition;
		}
	}
	
	public void SetTileDirection(Vector2 direction)
	{
		_tileWorldDirection = direction;
		_tileGridPositionNext = _tileGridPosition + (IntVector2)_tileWorldDirection;
	}
	
	protected virtual void Start()
	{
		
	}

	public virtual void Update()
	{
		
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void Suicide()
	{
		controller.Kill(this, null);
	}

	protected virtual void OnAnimateTileFinish(Vector2 positionDelta)
	{

	}

	/// <summary>
	/// Update the visual position of this tile
	/// </summary>
	public void AnimateTile()
	{
		Vector2 delta;
		float velocity, t, u;
		float speedA = speed;

		// A pushed tile moves at its pusher's speed so both arrive together. For example, speed 5
		// × 0.7 gives 3.5 units per second.
		if(pusherBackup)
			speedA = pusherBackup.speed;

		speedA *= SpeedMultiplier;

		Vector3 visPos = transform.position;

		// Check to see if we are just now coming to rest on a slanted tile
		Vector2 offsetLevel = _tileVisualPositionOffsetFromLevel;
		// The previous frame's level offset is kept in offsetLevel for the slant check further
		// down.
		_tileVisualPositionOffsetFromLevel = Vector2.zero;
		_tileVisualPositionOffsetFromSelf = Vector2.zero;

		Vector2 posDelta = Vector2.zero;

		if(isMoving)
		{
			if(curvedFall && this.allowCurvedFall)
			{
				IntVector2 ti = tileGridPosition, tl = tileGridPositionLast;
				Vector2 directionW = (Vector2)(tileGridPosition - tileGridPositionLast);
				float maxMagnitude = directionW.SqrMagnitude();

				Vector2 entryPosW = (Vector2)ti;
				Vector2 entryDelta = entryPosW - _tileWorldPosition;
				float currentMagnitude = entryDelta.SqrMagnitude();
				// Ratio of squared remaining distance to squared full step. For a diagonal step it
				// starts at 2/2 = 1 and drops to 0 at the target.
				float percent = currentMagnitude / maxMagnitude;
				if(percent > 1)
				{
					Debug.LogWarning("Curved fall percentage overflow (" + currentMagnitude + "/" + maxMagnitude + "=" +
					                 percent + ")");
				}

				velocity = speedA * 0.5f;

				// Direction is not normalized, so a diagonal (1,-1) step covers √2 × half speed
				// per second.
				posDelta = tileWorldDirection * velocity * Time.deltaTime;
				
				// Do we skip the end position?
				Vector2 moveDelta = entryPosW - (_tileWorldPosition + posDelta);
				// A positive dot product means the target is still ahead after this step.
				// Otherwise snap to the cell and end the curve.
				if (Vector2.Dot(tileWorldDirection, moveDelta) > 0)
				{
					_tileWorldPosition += posDelta;
				}
				else // Move until we reach our destination square, then 
				{
					_tileWorldDirection = Vector2.zero;

					//Set to the center of tile at which point the fall tile
					//will test again to verify that its legal to fall below
					_tileWorldPosition = (Vector2)tileGridPosition;
					this.curvedFall = false;
				}
				
				// The arc is a quarter circle of radius 1 centred one cell below the start. At
				// percent 1 the angle is π/2 and the point is the start cell; at percent 0 the
				// angle is 0 and the point is start + (±1, -1), the target.
				IntVector2 xyRotPointVector = tileGridPositionLast + IntVector2.down;
				float falloff = 1.0f;
				float curvePercent = percent;
				float angle;

				if(tileGridPosition.x < tileGridPositionLast.x)
					falloff = -1f;
				
				//Circle defined as x^2 + y^2 = r^2
				//x = r * cos(angle)
				//y = r * sin(angle)

				angle = (Mathf.PI / 2f) * curvePercent;
				Vector2 pointOffset = Vector2.zero;
				pointOffset.x = xyRotPointVector.x + (falloff * Mathf.Cos(angle));
				pointOffset.y = xyRotPointVector.y + (Mathf.Sin(angle));

				// The world position stays on the straight diagonal while only the sprite follows
				// the arc.
				_tileVisualPositionOffsetFromLevel = pointOffset - _tileWorldPosition;
			}
			else
			{
			
				IntVector2 nextP = tileGridPositionNext;
				Vector2 dirW = (Vector2)nextP - _tileWorldPosition;
				
				delta = dirW.normalized * speedA * Time.deltaTime;
	
				// Do we skip the end position?
				Vector2 moveDelta = (Vector2)nextP - (_tileWorldPosition + delta);
				
				// The step would overshoot the next cell, so it lands exactly on it instead.
				bool willSkip = moveDelta.sqrMagnitude < delta.sqrMagnitude;
				if (Vector2.Dot(tileWorldDirection, moveDelta) > 0 && !willSkip)
				{
					_tileWorldPosition += delta;
				}
				else if(Vector2.Dot(tileWorldDirection, moveDelta) > 0 && willSkip)
				{
					_tileWorldPosition = (Vector2)nextP;
					this._tileWorldDirection = Vector2.zero;
					this.curvedFall = false;
				}
				else // Move until we reach our destination square, then 
				{
					_tileWorldDirection = Vector2.zero;
	
					//Set to the center of tile at which point the fall tile
					//will test again to verify that its legal to fall below
					_tileWorldPosition = (Vector2)tileGridPosition;
					this.curvedFall = false;
				}
			}
		}

		// Round to the nearest cell to find which tile the body is currently over.
		IntVector2 tilePos = new IntVector2(Mathf.RoundToInt(_tileWorldPosition.x), Mathf.RoundToInt(_tileWorldPosition.y));
		TileSet ts = controller.GetTile(tilePos);
		
		// If we're falling and got decremented before the animation hit the square, continue the falling animation to it.
		if(isFreeFloat && tileGridPositionNext != tileGridPosition && tilePos == tileGridPositionNext)
		{
			controller.MoveTile(this, tilePos);
		}

		TileSlant slant = ts.staticTile as TileSlant;		
		if(slant != null)
		{
			_tileVisualPositionOffsetFromLevel += slant.AdjustDynamicPositionVisually(_tileWorldPosition);
		}
		else if(ts.staticTile != null)
		{
			_tileVisualPositionOffsetFromLevel += ts.staticTile.AdjustDynamicPositionVisually(_tileWorldPosition);
		}
		
		// When the level offset disappears this frame, fold the old offset into the world position
		// so the sprite does not jump back.
		if(offsetLevel != Vector2.zero && _tileVisualPositionOffsetFromLevel == Vector2.zero)
		{
			_tileWorldPosition += offsetLevel;
		}

		OnAnimateTileFinish(posDelta);

		Vector3 newVisualPosition = (Vector3)(_tileWorldPosition + _tileVisualPositionOffsetFromLevel + _tileVisualPositionOffsetFromSelf);
		// transform.position is only written when the visual position actually changed.
		if(newVisualPosition != visPos)
			transform.position = newVisualPosition;
	}
	
	public void Log(string text)
	{
	}

    /// <summary>
    /// Need a visual offset for something like water that's meant to represent a dynamic object
    /// </summary>
    /// <param name="dynamicWorldPosition"></param>
    /// <returns></returns>
    public override Vector2 AdjustDynamicPositionVisually(Vector2 dynamicWorldPosition)
    {
        return Vector2.zero;
    }

	/// <summary>
	/// Place holder for fall right now (fall) and enemy move (various)
	/// </summary>
	/// <returns></returns>
	protected virtual IntVector2 OnResolveTilePosition()
	{
		return tileGridPosition;
	}
	
	/// <summary>
	/// Call back from controller (and implemented by child tiles) to respond to being chosen
	/// to update.  This sets it into motion.  Whether it moves or not, this is called once
	/// every board cycle.
	/// 
	/// Can't do this if I'm moving, but I also can't be frozen in fall
	/// </summary>
	public void ResolveTilePosition()
	{
		// Mid-animation tiles skip resolution so each one-cell move finishes before the next is
		// chosen. Free-floaters may re-decide while moving.
		if (killed || (isMoving && !isFreeFloat))
			return;

		// Try to move to new position.  This is reverted
		IntVector2 nextPosition = OnResolveTilePosition();
		
		_tileGridPositionNext = nextPosition;
        // Cleared every resolve, so the pusher's speed only applies to the step the push started.
        pusherBackup = null;

		// Don't do anything else if we're not moving
		if(nextPosition != tileGridPosition)
		{	
			// Intended direction we're moving in
			_tileWorldDirection = (Vector2)(_tileGridPositionNext - _tileGridPosition);
			// The last cell is only recorded on real moves. The curved fall arc is built from it.
			_tileGridPositionLast = _tileGridPosition;
			
			// Move during this step
			if(!isFreeFloat)
				controller.MoveTile(this, _tileGridPositionNext);
		}
	}
	
	/// <summary>
	/// Telling a tile to go somewhere during resolution should set the grid position but
	/// let the resolution move your body over a few frames
	/// </summary>
	/// <param name="nextGridPos">Where should I go</param>
	protected void ResolveMoveToTile(IntVector2 nextGridPos)
	{
		// Unlike ResolveTilePosition this leaves _tileGridPositionLast unchanged.
		_tileGridPositionNext = nextGridPos;
		_tileWorldDirection = (Vector2)(tileGridPositionNext - tileGridPosition);
		
		controller.MoveTile(this, nextGridPos);
	}

	/// <summary>
	/// Teleport way faster than usual
	/// </summary>
	/// <param name="pos"></param>
	public void TeleportTo(IntVector2 pos)
	{
		TeleportDestination = pos;
		_tileGridPositionNext = pos;
		
		controller.TeleportTile(this, pos);
	}
	
	/// <summary>
	/// Can I move into you
	/// </summary>
	/// <param name="mover">Eater is what's eating you</param>
	/// <returns>
	/// <c>true</c> if this instance can another move into itself the specified mover; otherwise, <c>false</c>.
	/// </returns>
	public override bool CanOtherMoveIntoSelf (TileDynamic mover)
	{
		return false;
	}
	
	/// <summary>
	/// Exactly like TileBasic.CanMoveToTile except with dynamic tiles you can't ask
	/// what is at this position yet (tilegridPosition)
	/// </summary>
	/// <param name="pos"></param>
	/// <returns></returns>
	public bool CheckIfSelfCanMoveToPosition(IntVector2 pos)
	{
		bool canMove = false;
		
		TileSet ts = controller.GetTile(pos);
		
		// Am I allowed in there at all?
		canMove = CheckIfSelfCanMoveToTileSet(ts);
		
		// If I am, is the tile I'm leaving going to let me leave?
		if(canMove)
		{
			TileSet ts2 = controller.GetTile(tileGridPosition);
			canMove &= _CheckCanExitTileSet(ts2, pos);
		}
		
		return canMove;
	}
	
	/// <summary>
	/// Dynamic version of CanMoveToTile (static version) but allows dynamic tiles
	/// to void the CanOtherMoveIntoSelf check.
	/// </summary>
	/// <param name="ts">tileset I w</param>
	/// <returns>
	/// <c>true</c> if this instance can move to tile set the specified position; otherwise, <c>false</c>.
	/// </returns>
	public bool CheckIfSelfCanMoveToTileSet(TileSet ts)
	{
		bool canMove = true;
		
		// The static tile is asked first. Dynamic occupants are only asked when it allows entry,
		// and any one refusal blocks. A null list allows entry.
		if(ts.staticTile != null && !ts.staticTile.CanOtherMoveIntoSelf(this))
		{
			canMove = false;
		}
		else if(ts.dynamicTiles != null)
		{
			for(int i=0;i<ts.dynamicTiles.Count;i++)
			{
				TileDynamic td = ts.dynamicTiles[i];
				if(!td.CanOtherMoveIntoSelf(this))
				{
					canMove = false;
					break;
				}
			}
		}
		
		return canMove;
	}
	
	private bool _CheckCanExitTileSet(TileSet ts, IntVector2 destination)
	{
		bool canExit = false;

		// A null static tile allows exit. Every dynamic occupant is asked and all must agree.
		if (ts.staticTile == null || ts.staticTile.CanExitTile (destination))
		{
			canExit = true;
			if (ts.dynamicTiles != null)
			{
				for (int i = 0; i < ts.dynamicTiles.Count; i++)
				{
					TileDynamic td = ts.dynamicTiles [i];
					canExit &= td.CanExitTile (destination);
				}
			}
		}
		
		return canExit;
	}

	/// <summary>
	/// Go into a tileset as a mover.  Override this if you have special behaviors for particular classes of
	/// movers.  E.G. static tiles can only move into you
	/// </summary>
	/// <returns><c>true</c>, if moving into tile set was tryed, <c>false</c> otherwise.</returns>
	/// <param name="ts">Ts.</param>
	public virtual bool TryMovingSelfToTileSet(TileSet ts)
	{
		bool canMove = false;
		
		// `&=` always evaluates its right side, so every occupant gets TryOtherMovingIntoSelf and
		// its side effects (pushes, kills) even after one has refused.
		if(ts.staticTile == null || ts.staticTile.TryOtherMovingIntoSelf(this))
		{
			canMove = true;
			if(ts.dynamicTiles != null)
			{
				// Need to copy to array because the list will change when we attack an enemy
				TileDynamic[] collection = ts.dynamicTiles.ToArray();
				
				for(int i=0;i<collection.GetLength(0);i++)
				{
					TileDynamic td = collection[i];
					canMove &= td.TryOtherMovingIntoSelf(this);
				}
			}
		}
		
		return canMove;
	}
}
