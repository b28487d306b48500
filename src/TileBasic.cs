/*
 * The base component for every board tile. It holds the tile type, grid position, killed flag and
 * owning GameController, and provides virtual hooks for entering, leaving, grabbing, burial and
 * kills that subclasses override. Changing the type marks the tile for refinement.
 */
using UnityEngine;

public class TileBasic : MonoBehaviour 
{
	[HideInInspector]
	public TileDirection direction;
	protected bool _killed;
	protected IntVector2 _tileGridPosition;
	
	public bool killed
	{
		get
		{
			return _killed;
		}
	}
	
	public GameController controller
	{	
		get;
		set;
	}
	
	/// <summary>
	/// Starts at (TileId)(-1), so the first assignment of any other value counts as a change and
	/// fires OnTileTypeChanged.
	/// </summary>
	private TileId _tileType = (TileId)(-1);
	public TileId tileType
	{
		get
		{
			return _tileType;
		}
		set
		{
			if (_tileType != value)
			{
				_tileType = value;
				OnTileTypeChanged();
			}
		}
	}

	public virtual bool refine
	{
		get;
		set;
	}

	// Avoids property setter being called when deserializing the object.
	public virtual void InitializeGridPosition(IntVector2 position)
	{
		_tileGridPosition = position;
	}

	public virtual IntVector2 tileGridPosition
	{
		get
		{
			return _tileGridPosition;
		}
	}

	public virtual void OnTileTypeChanged()
	{
		refine = true; //Weird - tilemanager update its refined tiles during an update all, which happens after board generation
	}

	public virtual void OnDynamicTileExit (TileDynamic objectEntering)
	{
	}
	
	public virtual void OnDynamicTileEnter (TileDynamic objectEntering)
	{
	}

	public float KillTile()
	{
		// _killed is set before OnKilled runs, so overrides already see the tile as killed. The
		// result is whatever OnKilled returns, which is 0 by default.
		_killed = true;
		return OnKilled();
	}

	protected virtual float OnKilled ()
	{
		return 0.0f;
	}

	protected virtual void OnDestroy ()
	{
		if (controller!=null)
		{
			// For a tile without a TileDynamic component, GetComponent returns null and that null
			// is passed on.
			controller.UnregisterDynamicTile (GetComponent<TileDynamic>());
		}
	}

	public virtual void OnBuried ()
	{
	}
	
	public virtual void OnGrab(TilePlayer player)
	{
	}

	public virtual bool CanOtherMoveIntoSelf (TileDynamic mover)
	{
		// Generally speaking if we are static and something wants to move in, it is allowed to.
		return true;
	}
	
	public virtual bool TryOtherMovingIntoSelf (TileDynamic mover)
	{
		return CanOtherMoveIntoSelf(mover);
	}

	public virtual bool CanExitTile(IntVector2 position)
	{
		return true;
	}

	public virtual Vector2 AdjustDynamicPositionVisually(Vector2 dynamicWorldPosition)
	{
		return Vector2.zero;
	}

	// This is more for the Fungus' sake who needs to know where there is a free position to move to
	public virtual IntVector2 ExitTo (TileDynamic mover, IntVector2 direction)
	{
		// Only the four unit directions step to a neighbour. Example: at (2,3), moving up gives
		// (2,3) plus up. Any other vector returns the tile's own position.
		if (direction == IntVector2.up)
		{
			return tileGridPosition + direction;
		}
		else if (direction == IntVector2.down)
		{
			return tileGridPosition + direction;
		}
		else if (direction == IntVector2.left)
		{
			return tileGridPosition + direction;
		}
		else if (direction == IntVector2.right)
		{
			return tileGridPosition + direction;
		}

		return tileGridPosition;
	}

	public virtual void TriggerAppearVFX()
	{
	}
}
