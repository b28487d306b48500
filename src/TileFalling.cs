/*
 * Gravity for a tile, decided once per board cycle. OnResolveTilePosition returns the cell to move
 * to, and TileDynamic.ResolveTilePosition turns that into a move. The tile drops straight down
 * into an open cell, falls off a slant, or rolls diagonally as a curved fall off another falling
 * tile or a destructible wall. Before any fall starts, the tile must hover over open space for a
 * while, unless it is already falling. Each tile publishes isUnstable so that neighbours can test
 * it through HasUnstable. Freezing follows the game controller's ApplyGravity flag, and a pooled
 * shell shows while the tile is frozen.
 */
using UnityEngine;

/// <summary>
/// Tile falling.
/// 
/// Falling tile is a dynamic that moves when there's no tile beneath it by a static
/// non-wall tile.
/// </summary>
public class TileFalling : TileDynamic
{
	public float maxHoverTime = 0.25f;
	
	// Can be frozen in place by a falling tile
	protected float _groundEmptyTime = 0.0f;
	protected bool _isFalling = false;
	protected bool _isUnstable = false;

	protected bool _isFrozen = false;
	protected GameObject _freezeShell;

	public bool isFalling
	{
		get { return _isFalling; }
		set { _isFalling = value; }
	}

	public bool isUnstable
	{
		get { return _isUnstable; }
	}

	public bool IsFrozen
	{
		get { return _isFrozen;}
	}

	/// <summary>
	/// When the tile is enabled again while not frozen, any shell it still holds is detached and
	/// returned to the pool.
	/// </summary>
	protected virtual void OnEnable()
	{
		if(!_isFrozen)
		{
			if(_freezeShell != null)
			{
				_freezeShell.transform.parent = null;
				ObjectPool.Instance.PoolObject(_freezeShell);
				_freezeShell = null;
			}
		}
	}

	/// <summary>
	/// Does the tileset hold a player (outside an exit) or an unstable falling tile
	/// </summary>
	/// <returns>True if there's a tile <c>true</c>, there's no tile <c>false</c> false.</returns>
	private bool HasUnstable(TileSet ts)
	{
		// A player counts as unstable unless the cell's static tile is End or EndClosed. A falling
		// tile counts only if its own isUnstable is set. An empty list counts as stable.
		if(ts.dynamicTiles != null)
		{
			for(int i=0;i<ts.dynamicTiles.Count;i++)
			{
				TileDynamic td = ts.dynamicTiles[i];
				if(td is TilePlayer && ts.staticTile.tileType != TileId.End && ts.staticTile.tileType != TileId.EndClosed)
				{
					return true;
				}
				else if(td is TileFalling && ((TileFalling)td).isUnstable)
				{
					return true;
				}
			}
		}
		
		return false;
	}

	protected override IntVector2 OnResolveTilePosition ()
	{
		// This is the hover time scaled by speed: 0.25 / 0.7 gives about 0.357 seconds of open
		// ground before a fall begins.
		float maxHover = (maxHoverTime / SpeedMultiplier);

		// Freezing follows ApplyGravity: the tile freezes when gravity is off and unfreezes when
		// it comes back on.
		if(!_isFrozen && !GameController.GetInstance().ApplyGravity)
		{
			Freeze();
		}
		else if(_isFrozen && GameController.GetInstance().ApplyGravity)
		{
			Unfreeze();
		}
		
		// The tile is still frozen but has no shell attached, so the shell is created again.
		if(_isFrozen && _freezeShell == null)
		{
			Freeze();
		}
		
		IntVector2 fallProject = IntVector2.zero;
		// Cleared every cycle and set again below, so neighbours only see instability from this
		// cycle.
		_isUnstable = false;

		bool isPushed = false;

		TileSet myPosTileSet = controller.GetTile(tileGridPosition);
		
		// If I'm on top of a slant watch out for unstable algorithms
		if(myPosTileSet.staticTile is TileSlant)
		{
			// This is an absolute cell from the controller. Below, it is turned into an offset by
			// subtracting the current cell, or zeroed if the tile should not fall yet.
			fallProject = controller.GetDestinationForDirection(this, IntVector2.down);
			TileSet toBeOn = controller.GetTile(fallProject);

			// On a slant the tile is always unstable, and its hover timer always grows.
			_isUnstable = true;
			_groundEmptyTime += Time.deltaTime;
			if((!_isFrozen) && (isFalling || _groundEmptyTime > maxHover))
			{
				fallProject -= tileGridPosition;
			}
			else
			{
				fallProject = IntVector2.zero;
			}

			if(CheckIfSelfCanMoveToTileSet(toBeOn))
			{
				TileSlant slant = myPosTileSet.staticTile as TileSlant;

				// The cell the slant passes through on the way down. If that cell is blocked, its
				// dynamic tiles are killed, except this tile and players.
				IntVector2 extantProject = slant.GetIntermediateTile(IntVector2.down);
				TileSet extantBlockTS = controller.GetTile(extantProject);
				
				if(!CheckIfSelfCanMoveToTileSet(extantBlockTS))
				{
					if(extantBlockTS.dynamicTiles != null)
					{
						for(int i=0;i<extantBlockTS.dynamicTiles.Count;i++)
						{
							TileDynamic extant = extantBlockTS.dynamicTiles[i];
							if(extant != this && !(extant is TilePlayer))
							{
								controller.Kill(extant, this);
							}
						}
					}

					pusherBackup = null;
				}
				else
				{
					// Backup if we are destroyed
					pusherBackup = null;
				}
			}
			else
			{
				// This runs once per dynamic tile below. The falling flag and hover timer reset
				// only when at least one dynamic tile is there.
				for(int i=0;toBeOn.dynamicTiles != null && i<toBeOn.dynamicTiles.Count;i++)
				{
					TileDynamic extant = toBeOn.dynamicTiles[i];
					if(extant == this.pusherBackup)
						isPushed = true;

					_isFalling = false;
					_groundEmptyTime = 0.0f;
				}

				// If the tile below was not the one that pushed this tile, explodable non-player
				// tiles there are killed. The cell is then checked again.
				if(!isPushed)
				{
					if(toBeOn.dynamicTiles != null)
					{
						for(int i=0;i<toBeOn.dynamicTiles.Count;i++)
						{
							TileDynamic extant = toBeOn.dynamicTiles[i];
							if(extant != this && !(extant is TilePlayer) && extant.canExplode)
							{
								controller.Kill(extant, this);
							}
						}
					}
					
					// You can't go there so don't fall
					if(!CheckIfSelfCanMoveToTileSet(toBeOn))
					{
						fallProject = IntVector2.zero;
						curvedFall = false;
					}
				}
				else
				{
					// The tile pushed by what is beneath it stays put instead of falling onto its
					// pusher.
					fallProject = IntVector2.zero;
					curvedFall = false;
				}
			}
		}
		else
		{
			// On flat ground the cell directly below is tested, without asking the controller for
			// a destination.
			TileSet realBeneath = controller.GetTile(tileGridPosition + IntVector2.down);
			if(CheckIfSelfCanMoveToTileSet(realBeneath))
			{
				_isUnstable = true;
				_groundEmptyTime += Time.deltaTime;
				if((!_isFrozen))
				{
					// The tile drops if it is already falling, if a player pushed it from its own
					// row or above, or if the hover time has run out. The pusher is then
					// forgotten.
					if(isFalling || (pusherBackup is TilePlayer && pusherBackup.tileGridPosition.y >= tileGridPosition.y) || _groundEmptyTime > maxHover)
					{
						fallProject = IntVector2.down;
						curvedFall = false;
						pusherBackup = null;
					}
				}
			}
			else
			{
				if(HasUnstable(realBeneath))
				{
					_isUnstable = true;
				}
				
				// A diagonal roll is possible only from on top of another falling tile or a
				// destructible wall.
				if(realBeneath.HasDynamic<TileFalling>() || realBeneath.staticTile.tileType == TileId.Wall_Destruct)
				{
					_groundEmptyTime += Time.deltaTime;
					TileSet left = controller.GetTile(tileGridPosition + IntVector2.left);
					TileSet right = controller.GetTile(tileGridPosition + IntVector2.right);
					TileSet downLeft = controller.GetTile(tileGridPosition + IntVector2.downLeft);
					TileSet downRight = controller.GetTile(tileGridPosition + IntVector2.downRight);

					// The tile becomes unstable when a neighbour beside or diagonally below is
					// unstable and the matching diagonal or side cell is free for this tile.
					if(HasUnstable(left) && CheckIfSelfCanMoveToTileSet(downLeft) ||
					   HasUnstable(right) && CheckIfSelfCanMoveToTileSet(downRight) ||
					   HasUnstable(downLeft) && CheckIfSelfCanMoveToTileSet(left) ||
					   HasUnstable(downRight) && CheckIfSelfCanMoveToTileSet(right))
					{
						_isUnstable = true;
					}
					
					// Check if we can curved fall left or right
					if(CheckIfSelfCanMoveToTileSet(left) && CheckIfSelfCanMoveToTileSet(downLeft))
					{
						// Re-affirm since a curved fall could start this way
						_isUnstable = true;
						
						if((!_isFrozen))
						{
							if(isFalling || _groundEmptyTime > maxHover)
							{
								// Left is tried before right. For example, a tile at (5,5) rolling
								// left targets (4,4), and AnimateTile draws the arc around (5,4).
								fallProject = IntVector2.left + IntVector2.down;
								curvedFall = true;
							}
						}
					}
					else if(CheckIfSelfCanMoveToTileSet(right) && CheckIfSelfCanMoveToTileSet(downRight))
					{
						// Re-affirm since a curved fall could start this way
						_isUnstable = true;

						if((!_isFrozen))
						{
							if(isFalling || _groundEmptyTime > maxHover)
							{
								fallProject = IntVector2.right + IntVector2.down;
								curvedFall = true;
							}
						}

					}
					else
					{
						// No roll is possible either way, so the hover timer starts over.
						_groundEmptyTime = 0.0f;
					}
				}
				else
				{
					_groundEmptyTime = 0.0f;
				}
			}
		}
		
		// A straight or diagonal drop counts as falling. On a slant, running out of hover time
		// also counts, even while frozen with a zero offset.
		_isFalling = fallProject.y < 0;
		_isFalling = _isFalling || (myPosTileSet.staticTile is TileSlant && _groundEmptyTime > maxHover);
		
		// If the cell returned is the current one, ResolveTilePosition makes no move.
		return tileGridPosition + fallProject;
	}
	
	protected virtual void Freeze()
	{
		_isFrozen = true;
		
		if(_freezeShell == null)
		{
			// The shell is parented to the tile so that it follows the tile's movement. It gets a
			// random x rotation.
			_freezeShell = ObjectPool.Instance.GetObjectForType("FreezeShell", false);
			_freezeShell.transform.position = transform.position;
			_freezeShell.transform.parent = transform;

			Vector3 angles = _freezeShell.transform.localEulerAngles;
			angles.x = Random.Range(0f,360f);
			_freezeShell.transform.localEulerAngles = angles;
			
			VFX_ScriptStart vStart = _freezeShell.GetComponent<VFX_ScriptStart>();
			vStart.ScriptStart();
		}
	}
	
	protected virtual void Unfreeze()
	{
		_isFrozen = false;
		// The shell goes back to the pool and the tile drops its reference, so the next Freeze
		// fetches a fresh one.
		ObjectPool.Instance.PoolObject(_freezeShell);
		_freezeShell = null;
	}
}
