using UnityEngine;

/// <summary>
/// Enemy base class.  Handles player death and common enemy fall through controller
/// </summary>
public class TileEnemy : TileDynamic
{
	// When we kill something what sound do we play?
	public string DeathSound;

	// Is this enemy effectively dead?  Can't kill frozen guys
	protected bool _isFrozen;
	
	public float delayOnKill = 0.125f;
	public int Points = 0;

	protected Animator _animator;
	protected GameObject _freezeShell;
	
	public bool IsFrozen
	{
		get { return _isFrozen;}
	}

	protected override void Start()
	{
		base.Start();
		_animator = (Animator)gameObject.GetComponentInChildren(typeof(Animator));
	}

	protected virtual void OnEnable()
	{
		// A pooled enemy re-enabled while unfrozen returns any leftover shell to the pool.
		if(!_isFrozen)
		{
			if(_freezeShell != null)
			{
				// Detached first so the pooled shell no longer follows this enemy.
				_freezeShell.transform.parent = null;
				ObjectPool.Instance.PoolObject(_freezeShell);
				_freezeShell = null;
			}
		}
	}
	
	public virtual void Freeze()
	{
		_isFrozen = true;
		
		// Only one shell per enemy. It is parented so it moves with the body, and spun to a random
		// x angle.
		if(_freezeShell == null)
		{
			_freezeShell = ObjectPool.Instance.GetObjectForType("FreezeShell", false);
			_freezeShell.transform.position = transform.position;
			_freezeShell.transform.parent = transform;
			
			Vector3 angles = _freezeShell.transform.localEulerAngles;
			angles.x = Random.Range(0f,360f);
			_freezeShell.transform.localEulerAngles = angles;
			
			VFX_ScriptStart vStart = _freezeShell.GetComponent<VFX_ScriptStart>();
			vStart.ScriptStart();
		}
		
		// Stopping the animator holds the frozen pose.
		if(_animator != null)
			_animator.enabled = false;
	}
	
	public virtual void Unfreeze()
	{
		_isFrozen = false;
		ObjectPool.Instance.PoolObject(_freezeShell);
		_freezeShell = null;

		if(_animator != null)
			_animator.enabled = true;
	}

	protected override float OnKilled ()
	{
		// Add score
		var multiplier = (int)controller.ScoreMultiplier;
		controller.IncrementScore(Points * multiplier);

		SoundManager.PlaySfx(DeathSound);
		BubbleManager.GetInstance().CreateScoreBubble(Points, transform.position, 0, 0, multiplier);

		return delayOnKill;
	}
	
	/// <summary>
	/// Eats players, other things, are eaten by freeze (if not frozen)
	/// </summary>
	/// <param name="other"></param>
	protected virtual void OnTriggerEnter(Collider other)
	{
		// Frozen or already killed enemies don't kill on contact.
		if(!IsFrozen && !_killed)
		{
			TilePlayer incomingPlayer = other.gameObject.GetComponent<TilePlayer>();
			controller.Kill(incomingPlayer, this);
		}
	}
	
	/// <summary>
	/// Enemies can be killed
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance can another move into itself the specified mover; otherwise, <c>false</c>.
	/// </returns>
	/// <param name="mover">Mover.</param>
	public override bool CanOtherMoveIntoSelf (TileDynamic mover)
	{
		if(mover != null)
		{
			if(IsFrozen)
			{
				// While frozen only pushers may enter, which is how it gets pushed.
				return mover.isPusher;
			}
			else
			{
				// While unfrozen, falling tiles, heavy tiles and the player may enter.
				return (mover is TileFalling || mover.isHeavy || (mover is TilePlayer));
			}
		}
		return false;
	}
	
	/// <summary>
	/// If I'm frozen you can push me
	/// </summary>
	/// <param name="mover"></param>
	/// <returns></returns>
	public override bool TryOtherMovingIntoSelf (TileDynamic mover)
	{
		if(!CanOtherMoveIntoSelf(mover))
			return false;
		
		if(_isFrozen)
		{
			// Figure out which direction we're being pushed
			IntVector2 difference = tileGridPosition - mover.tileGridPosition;
			if(difference.x != 0 && difference.y != 0)
				difference.y = 0;
			
			IntVector2 pushDir = controller.GetDestinationForDirection(this, difference);
			
			// If we're being pushed, move in the pushed direction (if possible)
			TileSet ts = controller.GetTile(pushDir);
			
			// The push succeeds only if the destination accepts this enemy. pusherBackup is set
			// after the move so the slide uses the pusher's speed.
			if(TryMovingSelfToTileSet(ts))
			{
				ResolveMoveToTile(pushDir);
				this.pusherBackup = mover;
				return true;
			}
			else
			{
				return false;
			}
		}
		else if(mover is TilePlayer)
		{
			return true;
		}
		
		return false;
	}
}
