/*
 * Runs a falling, pushable boulder: landing effects and sounds, push rules, crushing of enemies
 * and the player, and its grow, wobble and roll visuals. TileFalling's OnResolveTilePosition
 * decides where the boulder goes. The override compares the falling and curved-fall flags before
 * and after that call to detect a landing or the start of a curved fall. Pushes go through
 * CanOtherMoveIntoSelf and then TryOtherMovingIntoSelf, which records the pusher in pusherBackup.
 * That field later decides whether the push-start sound plays and whether a pushed boulder kills
 * an enemy below it. _rotationBackup carries the model's rotation from frame to frame, so wobble
 * and roll build on each other.
 */
using UnityEngine;

public class TileBoulder : TileFalling 
{
    public bool isPushable = false;
	public GameObject Dust;

	/// <summary>
	/// Cleared in OnDestroy; OnAnimateTileFinish returns early while it is null.
	/// </summary>
	MeshRenderer _model = null;

	string CollisionSound = "DE_Default/SFX/BDAud_Boulder_Hit_Boulder_03";
	string BoulderOnDiamond = "DE_Default/SFX/BDAud_GemsOnGems01";
	string BoulderOnBoulder = "DE_Default/SFX/BDAud_Boulder_Hit_Boulder_03";
	string PushStart = "DE_Default/SFX/BDAud_Boulder_Slide_Start";
	
	/// <summary>
	/// Growth from _curScale up to _targetScale runs at 1/_growTime per second. Starting from 0
	/// after TriggerAppearVFX, it reaches 1.5 in 0.3 s.
	/// </summary>
	float _growTime = 0.2f;
	float _curScale = 1.5f;
	float _targetScale = 1.5f;
	
	Vector3 _rotationBackup = Vector3.zero;
	/// <summary>
	/// A value of -1 means the boulder was not wobbling last frame, so the first unstable frame
	/// applies no rotation offset.
	/// </summary>
	float _lastUnstableTime = -1.0f;
	
	
	override protected void Start()
	{
		base.Start();
		
		_model = GetComponentInChildren<MeshRenderer>();
		
		Vector3 euler = _model.transform.localEulerAngles;
		euler.y = Random.Range(0.0f, 360.0f);
		euler.z = 180;
		
		_model.transform.localEulerAngles = euler;
		_rotationBackup = euler;
		
		_lastUnstableTime = -1.0f;
		
		allowCurvedFall = true;
	}
	
	override protected void OnDestroy()
	{
		base.OnDestroy();
		
		_model = null;
	}
	
	//---------------------------------------------------------------------------------------------------
	override protected IntVector2 OnResolveTilePosition()
	{
		bool beforeFalling = isFalling;
		bool beforeCurvedFall = curvedFall; // used to be allowCurvedFall, but I think there's a bug with that flag
		IntVector2 goalPosition = base.OnResolveTilePosition();
		
		// True only on the step where the boulder has just stopped falling or has just entered a
		// curved fall, so the cell below is inspected once rather than on every step.
		if ((beforeFalling == true && isFalling == false) || (beforeCurvedFall == false && curvedFall == true))
		{
			TileSet stackTileLanding = controller.GetTile(tileGridPosition + IntVector2.down);
			TileDirt directlyUnderDirt = stackTileLanding.staticTile as TileDirt;
			TileWall directlyUnderWall = stackTileLanding.staticTile as TileWall;
			if(isFalling == false)
			{
				
				// Shake and dirt burst happen only when the boulder has come to rest on dirt or
				// wall, not when it lands on dynamic tiles or during a curved fall.
				if(directlyUnderDirt != null || directlyUnderWall != null)  //take care falling only ON top of dirt/wall
				{
					controller.mainCamera.GetComponent<CameraController>().ExecuteCameraShake();

					// spawn dirt vfx
					VFXPoolManager.GetInstance().TriggerDirt(this.transform.position, Quaternion.Euler(0f, 180f, -20f));
				}

			}

			if(stackTileLanding.staticTile.tileType != TileId.Empty)
			{
				SoundManager.PlaySfx(CollisionSound, 0.4f);
			}
			else if(stackTileLanding.dynamicTiles != null)
			{
				// One sound plays per matching dynamic tile below, so several diamonds or boulders
				// there play several sounds.
				for(int count = 0; count < stackTileLanding.dynamicTiles.Count; ++count)
				{
					if(stackTileLanding.dynamicTiles[count] is TileDiamond)
					{
						SoundManager.PlaySfx(BoulderOnDiamond);
					}
					else if(stackTileLanding.dynamicTiles[count] is TileBoulder)
					{
						SoundManager.PlaySfx(BoulderOnBoulder, 0.4f);
					}
				}
			}
			
		}
		
		
		return goalPosition;
	}
	//---------------------------------------------------------------------------------------------------

	override protected void OnAnimateTileFinish(Vector2 positionDelta)
	{
		if(_model == null)
		{
			return;
		}
		
		if (_curScale < _targetScale)
		{
			float scalePerSec = Time.deltaTime / _growTime;
			_curScale += scalePerSec;
			_curScale = Mathf.Clamp(_curScale, 0.0f, _targetScale);
			
			if(_model != null)
			{
				_model.transform.localScale = new Vector3(_curScale, _curScale, _curScale);
			}
		}

		if (isUnstable && isFalling == false)
		{
			float offsetRotation = 0.0f;
			if(_lastUnstableTime == -1.0f)
			{
				offsetRotation = 0.0f;
			}
			else
			{
				// Only the change in the sine since last frame is applied, on top of the previous
				// frame's rotation kept in _rotationBackup. The total tilt therefore follows 6.5 *
				// sin(20 * t) instead of growing.
				float lastTime = Mathf.Sin(_lastUnstableTime * 20.0f) * 6.5f;
				float currentTime = Mathf.Sin(Time.fixedTime * 20.0f) * 6.5f;
				
				offsetRotation = currentTime - lastTime;
			}
			
			_lastUnstableTime = Time.fixedTime;
			
			if(_model != null)
			{
				_model.transform.localEulerAngles = _rotationBackup;
				_model.transform.Rotate(Vector3.back, offsetRotation, Space.Self);
			}
				
			_tileVisualPositionOffsetFromSelf += new Vector2(0, Mathf.Sin(Time.fixedTime * 30.0f) * 0.01f);
		}
		else
		{
			_lastUnstableTime = -1.0f;
		}
		
		if(_model != null)
		{
			if(Mathf.Abs(positionDelta.x) > 0.0001f)
			{
				// Rolls 540 degrees per second of SpeedMultiplier-scaled time in the direction of
				// travel. At 60 fps with SpeedMultiplier 1 that is 9 degrees a frame.
				_model.transform.Rotate(Vector3.back, Mathf.Sign(positionDelta.x) * (Time.deltaTime * SpeedMultiplier) * 360.0f * 1.5f, Space.Self);
			}
	
			if(Mathf.Abs(positionDelta.y) > 0.0001f)
			{
				_model.transform.Rotate(Vector3.left, Mathf.Sign(positionDelta.y) * (Time.deltaTime * SpeedMultiplier) * 360.0f * -1.5f, Space.Self);
			}
	
			// Saved so the next frame's wobble starts from the rolled rotation.
			_rotationBackup = _model.transform.localEulerAngles;
		}
	}
	
	public override bool CanOtherMoveIntoSelf(TileDynamic mover)
	{
		if(mover == null)
		{
			return false;
		}
		
		if(isPushable == false)
		{
			return false;
		}
		
		// While falling, only a non-pusher below the boulder may enter its cell.
		if(isFalling)
		{
			return mover.isPusher == false && mover.tileGridPosition.y < this.tileGridPosition.y;
		}

		if(isMoving)
		{
			return false;
		}

		if(mover.isPusher == false)
		{
			return false;
		}
		
		// An unfrozen boulder cannot be pushed up from directly below, nor pushed at all while the
		// cell beneath is free for it to fall into. Frozen boulders skip both rules.
		if(IsFrozen == false)
		{
			if( (mover.tileGridPosition - tileGridPosition) == IntVector2.down)
			{
				return false;
			}
			
			if(CheckIfSelfCanMoveToPosition(tileGridPosition + IntVector2.down))
			{
				return false;
			}
		}

		// A diagonal push becomes horizontal. A mover at (2,3) and a boulder at (3,4) give (1,1),
		// which is trimmed to (1,0).
		IntVector2 moveDir = tileGridPosition - mover.tileGridPosition;
		if(moveDir.x != 0 && moveDir.y != 0)
		{
			//!HACK: default to horizontal movement
			moveDir.y = 0;
		}

		IntVector2 pushDestination = controller.GetDestinationForDirection(this, moveDir);
		TileSet destTileSet = controller.GetTile(pushDestination);
		return CheckIfSelfCanMoveToTileSet(destTileSet);
	}

	public override bool TryOtherMovingIntoSelf(TileDynamic mover)
	{
		if(CanOtherMoveIntoSelf(mover) == false)
		{
			return false;
		}
		
		IntVector2 moveDir = tileGridPosition - mover.tileGridPosition;
		if(moveDir.x != 0 && moveDir.y != 0)
		{
			//!HACK: default to horizontal movement
			moveDir.y = 0;
		}
		
		// Recomputed here because CanOtherMoveIntoSelf does not return the destination.
		IntVector2 pushDestination = controller.GetDestinationForDirection(this, moveDir);
		TileSet destTileSet = controller.GetTile(pushDestination);

		if(TryMovingSelfToTileSet(destTileSet))
		{
			this.ResolveMoveToTile(pushDestination);
			// Set after TryMovingSelfToTileSet, so that call still sees the old pusherBackup when
			// deciding whether to play PushStart.
			this.pusherBackup = mover;

            return true;
		}
		else
		{
			return false;	
		}
	}
	
	override public void OnGrab(TilePlayer player)
	{
		TryOtherMovingIntoSelf(player);
	}
	
	override protected float OnKilled()
	{
		VFXPoolManager.GetInstance().TriggerDirt(this.transform.position, Quaternion.Euler(0f, 180f, -20f));
		
		return 0;
	}
	
	void OnTriggerEnter(Collider other)
	{
		TileDynamic otherDynamic = other.gameObject.GetComponent<TileDynamic>();
		
		bool killOther = false;
		if(otherDynamic is TileEnemy == true)
		{
			// An enemy dies when the boulder falls on it, or when it is below a boulder that has
			// been pushed. The player dies only under a falling boulder, at or below its height.
			if(this.isFalling == true ||
				(other.transform.position.y < this.transform.position.y && this.pusherBackup != null))
			{
				killOther = true;
			}
		}
		else if(isFalling == true && otherDynamic is TilePlayer == true)
		{
			if(other.transform.position.y <= this.transform.position.y)
				killOther = true;
		}
		
		if(killOther == true)
		{
			controller.Kill(otherDynamic, this);
		}
	}

	public override void TriggerAppearVFX()
	{
		VFXPoolManager.GetInstance().TriggerDirt(this.transform.position, Quaternion.Euler(0f, 180f, -20f));
		// Restarts the grow-in from zero in OnAnimateTileFinish.
		_curScale = 0.0f;
	}
	
   	protected override void Freeze()
	{
		base.Freeze();

       // Pushable boulders get a smaller freeze shell (1.1) than fixed ones (1.35).
       if (isPushable)
	    	_freezeShell.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        else
            _freezeShell.transform.localScale = new Vector3(1.35f, 1.35f, 1.35f);
	}

	public override bool TryMovingSelfToTileSet(TileSet ts)
	{
		bool canMove = base.TryMovingSelfToTileSet(ts);
		if(canMove == true && this.pusherBackup == null)
			SoundManager.PlaySfx(PushStart);
			
		return canMove;
	}

}
