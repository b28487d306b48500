/*
 * Runs a falling, collectable gem that can be reused from an object pool. Init resets its falling,
 * freezing and scale state both in Awake and on every OnEnable. Movement comes from TileFalling,
 * and the override compares flags before and after it to play a landing sound. Players and
 * collector enemies take the diamond through triggers or OnGrab, which report it to the player and
 * call Suicide. A falling diamond kills any enemy it touches. OnAnimateTileFinish handles the
 * grow-in after TriggerAppearVFX, an unstable wobble, a roll while moving vertically and a sparkle
 * on a timer.
 */
using UnityEngine;

public class TileDiamond : TileFalling
{
	const float _growTime = 0.3f;
	public GameObject VFX_Appear;
    public GameObject VFX_Collected;
	public GameObject VFX_Sparkle;
	/// <summary>
	/// Seconds until the next sparkle. Init sets a whole number from 0 to 9 and later draws use 6
	/// to 9, because Unity's integer Random.Range excludes the maximum.
	/// </summary>
	float _nextSparkle;
	
	MeshRenderer _model = null;

	string DiamondOnDirt = "DE_Default/SFX/BDAud_Gem_Hit_Dirt_01";
	string[] DiamondOnDiamond = new string[] {"DE_Default/SFX/BDAud_GemsOnGems01", "DE_Default/SFX/BDAud_GemsOnGems02", "DE_Default/SFX/BDAud_GemsOnGems03", "DE_Default/SFX/BDAud_GemsOnGems04", "DE_Default/SFX/BDAud_GemsOnGems05"};
	string[] Spawn = new string[4] {"DE_Default/SFX/BDAud_GemAppear01", "DE_Default/SFX/BDAud_GemAppear02", "DE_Default/SFX/BDAud_GemAppear03","DE_Default/SFX/BDAud_GemAppear04"};
	
	float _curScale = 1.0f;

	Vector3 _rotationBackup = Vector3.zero;
	/// <summary>
	/// A value of -1 means the diamond was not wobbling last frame.
	/// </summary>
	float _lastUnstableTime = -1.0f;


	void Awake()
	{
		_model = GetComponentInChildren<MeshRenderer>();
		
		Vector3 euler = _model.transform.localEulerAngles;
		euler.x = Random.Range(0.0f, 360.0f);
		euler.y = 90;
		euler.z = -90;
		_model.transform.localEulerAngles = euler;
		_rotationBackup = euler;
		
		Init();
	}

    private void Init()
    {
        _killed = false;
        _curScale = 1f;

		allowCurvedFall = true;

        _isFrozen = false;
        _isFalling = false;
        _isUnstable = false;
        _lastUnstableTime = -1f;

		allowCurvedFall = true;
        
		_nextSparkle = Random.Range(0,10);
        
		_tileWorldDirection = Vector2.zero;
        // World position and next cell are reset from the grid cell, so a reused diamond does not
        // animate from where it was last used.
        _tileWorldPosition = (Vector2)tileGridPosition;
        _tileGridPositionNext = tileGridPosition;

        if (_model != null)
        {
            _model.transform.localScale = new Vector3(_curScale, _curScale, _curScale);
        }
		

    }

    protected override void OnEnable()
    {
        Init();
        base.OnEnable();
    }

    override protected void OnDestroy()
	{
		base.OnDestroy();

		_model = null;
	}
	
	public int GetPoints()
	{
		// Points come from the level's WorldInfo by colour; any other tile type scores 0.
		if(tileType == TileId.Diamond_Red)
			return controller.WorldInfo.redDiamondPoints;
		else if(tileType == TileId.Diamond_Blue)
			return controller.WorldInfo.blueDiamondPoints;
		else if(tileType == TileId.Diamond_Green)
			return controller.WorldInfo.greenDiamondPoints;
		else if(tileType == TileId.Diamond_Yellow)
			return controller.WorldInfo.yellowDiamondPoints;
		
		return 0;
	}

	//---------------------------------------------------------------------------------------------------
	override protected IntVector2 OnResolveTilePosition()
	{
		bool beforeFalling = isFalling;
		bool beforeCurvedFall = curvedFall; // used to be allowCurvedFall, but I think there's a bug with that flag
		IntVector2 goalPosition = base.OnResolveTilePosition();
		
		// Checked only on the step where falling ends or a curved fall begins. A non-empty static
		// tile below plays the dirt sound; otherwise, if there is a dynamic tile list below, one
		// of the five gem sounds plays at random.
		if ((beforeFalling == true && isFalling == false) || (beforeCurvedFall == false && curvedFall == true))
		{
			TileSet stackTileLanding = controller.GetTile(tileGridPosition + IntVector2.down);
		
			if(stackTileLanding.staticTile.tileType != TileId.Empty)
			{
				SoundManager.PlaySfx(DiamondOnDirt);
			}
			else if(stackTileLanding.dynamicTiles != null)
			{
				SoundManager.PlaySfx(DiamondOnDiamond[UnityEngine.Random.Range(0, DiamondOnDiamond.Length)]);
			}
		}
		
		return goalPosition;
	}

	override protected void OnAnimateTileFinish(Vector2 positionDelta)
	{
		if (_curScale < 1.0f)
		{
			// Grows at 1/0.3 per second, so from 0 after TriggerAppearVFX it reaches full size in
			// 0.3 s.
			float scalePerSec = Time.deltaTime / _growTime;
			_curScale += scalePerSec;
			_curScale = Mathf.Clamp(_curScale, 0.0f, 1.0f);
			
			if(_model != null)
			{
				_model.transform.localScale = new Vector3(_curScale, _curScale, _curScale);

                if (_freezeShell != null)
                {
                    // The freeze shell takes the root transform's scale, not the model's.
                    _freezeShell.transform.localScale = transform.localScale;
                }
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
				float lastTime = Mathf.Sin(_lastUnstableTime * 20.0f) * 6.5f;
				float currentTime = Mathf.Sin(Time.fixedTime * 20.0f) * 6.5f;
				
				// Each frame restores _rotationBackup and applies only the change in 6.5 * sin(20
				// * t) since the previous frame. _rotationBackup is set only in Awake here, so the
				// tilt is a small per-frame step around that rotation.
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
		
		if(Mathf.Abs(positionDelta.y)>0.0001f && _model != null)
		{
			// Rolls only on vertical motion, at 540 degrees per second of SpeedMultiplier-scaled
			// time.
			_model.transform.Rotate(Vector3.back, Mathf.Sign(positionDelta.y) * (Time.deltaTime * SpeedMultiplier) * 360.0f * -1.5f, Space.Self);
			
		}
		
		
		_nextSparkle -= Time.deltaTime;
		if(_nextSparkle < 0)
		{
			VFX_Sparkle.particleSystem.Play();
			_nextSparkle = Random.Range(6,10);
		}
	}

	public override bool CanOtherMoveIntoSelf(TileDynamic mover)
	{
		if(mover == null)
		{
			return false;
		}
		
		// Only movers flagged as collectors may enter the diamond's cell.
		return mover.isCollector;
	}
	
	/// <summary>
	/// Public entry so other code can pass in a collider as if it had hit this diamond's own
	/// trigger.
	/// </summary>
	public void TriggerEnter(Collider other)
	{
		OnTriggerEnter(other);
	}
	
	void OnTriggerEnter(Collider other)
	{
		TileEnemy enemy = other.gameObject.GetComponent<TileEnemy>();
		if(enemy != null)
		{
			// A falling diamond kills the enemy with no killer passed. A resting diamond touched
			// by a collector enemy removes itself without crediting any player.
			if(_isFalling == true)
			{
				controller.Kill(enemy, null);
			}
			else if(enemy.isCollector)
			{
				// Butterfly can collect diamonds
				Suicide();
			}
		}
		
		TilePlayer player = other.gameObject.GetComponent<TilePlayer>();
		if(player != null)
		{
			// The player is credited before Suicide removes the diamond.
			player.OnCollectDiamond(this);
			Suicide();
		}
	}
	
	override public void OnGrab(TilePlayer player)
	{
		player.OnCollectDiamond(this);
		Suicide();
	}
	
	override protected float OnKilled()
	{
		TriggerVFX("VFX_DiamondCollect");
		return 0;
	}

    public void TriggerVFX(string vfx)
    {
		// Shifts the effect 0.35 units along negative z from the diamond.
		Vector3 offset = new Vector3 (0.000f, 0.0f, -0.35f);
		
		GameObject diamondCollect = ObjectPool.Instance.GetObjectForType(vfx, false);
		diamondCollect.transform.position = this.transform.position + offset;
		
		TileDiamond thisDiamond  = this.gameObject.GetComponent<TileDiamond>();
		// Tints both the particle start colour and the material colour. Any other tile type keeps
		// whatever colour the pooled effect already has.
		switch (thisDiamond.tileType)
		{
			case TileId.Diamond_Blue:
				diamondCollect.particleSystem.startColor = new Color(0.8f, 0.84f, 0.85f, 1.0f);
				diamondCollect.particleSystem.renderer.material.SetColor("_Color",  new Color(0.8f, 0.84f, 0.85f, 1.0f));
				break;
			case TileId.Diamond_Yellow:
				diamondCollect.particleSystem.startColor = new Color(1f, 0.8f, 0.2f, 1.0f);
				diamondCollect.particleSystem.renderer.material.SetColor("_Color",  new Color(1f, 0.8f, 0.2f, 1.0f));
				break;
			case TileId.Diamond_Green:
				diamondCollect.particleSystem.startColor = new Color(0.0f, 0.5f, 0.0f, 1.0f);
				diamondCollect.particleSystem.renderer.material.SetColor("_Color",  new Color(0.0f, 0.5f, 0.0f, 1.0f));
				break;
			case TileId.Diamond_Red:
				diamondCollect.particleSystem.startColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
				diamondCollect.particleSystem.renderer.material.SetColor("_Color",  new Color(1.0f, 0.0f, 0.0f, 1.0f));
				break;
		}

    }

	public override void TriggerAppearVFX() 
	{
        // Reuses the collect effect as the appear effect and restarts the grow-in from zero.
        TriggerVFX("VFX_DiamondCollect");
		_curScale = 0f;
		SoundManager.PlaySfx(Spawn[Random.Range(0, Spawn.Length)]);
	}
	

    protected override void Freeze()
	{
		base.Freeze();

	    // Changes the shared material, so every object using that material gets render queue 3001.
	    _freezeShell.renderer.sharedMaterial.renderQueue = 3001;
	}
}
