/*
 * Runs one tile-grid level as a finite state machine. Its handlers are named after the State
 * values, leading from Idle through Initialize to Playing, and then either to the Failed, continue
 * and resume sequence or to the CompletedCooldown and Completed sequence. InitLevel builds
 * _gridTiles, where each cell holds one static tile and a list of dynamic tiles, and creates
 * _dynamicTiles, the flat list that RegisterDynamicTile fills and ResolveBoard walks; DeinitLevel
 * tears both down. In Playing, each frame advances the clock, resolves movement, drains the
 * time-ordered kill queue, animates tiles and, when flagged, re-derives tile shapes from their
 * neighbours. Results fields feed the HUD and, on completion, PlayerPrefs records and world
 * unlocks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Core;

public partial class GameController : FiniteStateMachine<GameController.State> {
	
	/// <summary>
	/// One queued removal: the tile is buried once Time.time reaches killTime; _killList keeps
	/// these entries sorted by killTime, earliest first.
	/// </summary>
	struct KillObj
	{
		public float killTime;
		public TileBasic tile;
	};

	public enum ControlsConfiguration {
		DPAD,
		SLIDE
	}
	
	public enum State {
		Idle,
		Initialize,
		Playing,
		Failed,
		FailedCooldown,
		WaitForContinue,
		ContinueCooldown,
		CompletedCooldown,
		Completed
	}

	public enum RespawnCondition {
		OUTOFTIME,
		KILLED
	}

	/// <summary>
	/// Spin rate in degrees per second for the dead player's y-rotation, scaled down by the
	/// remaining dead time in Failed_Update.
	/// </summary>
	private const float _deadVelocityRotation = 2000.0f;
	
	private ControlsConfiguration _controls = ControlsConfiguration.SLIDE;
	/// <summary>
	/// The first read loads both control settings from PlayerPrefs; the setter writes both settings
	/// back even when the value is unchanged.
	/// </summary>
	public ControlsConfiguration Controls {
		get {
			if (!_mConfigLoaded) {
				LoadControlsConfiguration();
			}
			return _controls;
		} 
		set {
			if (_controls != value) {
				_controls = value;
			}
			SaveControlsConfiguration();
		}
	}
	
	/// <summary>
	/// Set by both load and save, so once either has run, later reads use the in-memory values and
	/// never reload from PlayerPrefs.
	/// </summary>
	private bool _mConfigLoaded = false;
	private bool _dpadOnLeft = false;
	/// <summary>
	/// Unlike Controls, this setter only saves when the value actually changes.
	/// </summary>
	public bool DPadOnLeft {
		get {
			if (!_mConfigLoaded) {
				LoadControlsConfiguration();
			}
			return _dpadOnLeft;
		} 
		set {
			if (_dpadOnLeft != value) {
				_dpadOnLeft = value;
				SaveControlsConfiguration ();
			}
		}
	}

	/// <summary>
	/// A missing "controls" key yields SLIDE and a missing "dpadOnLeft" key yields 0, so a first
	/// run gets slide controls with the D-pad on the right.
	/// </summary>
	private void LoadControlsConfiguration ()
	{
		_controls = (ControlsConfiguration)PlayerPrefs.GetInt ("controls", (int)ControlsConfiguration.SLIDE);
		_dpadOnLeft = PlayerPrefs.GetInt ("dpadOnLeft", 0) == 1;
		_mConfigLoaded = true;
	}

	/// <summary>
	/// Both keys are always written together, as 1/0 for the bool, so the stored pair stays
	/// consistent with the fields.
	/// </summary>
	private void SaveControlsConfiguration ()
	{
		PlayerPrefs.SetInt ("controls", (int)_controls);
		PlayerPrefs.SetInt ("dpadOnLeft", _dpadOnLeft ? 1 : 0);
		_mConfigLoaded = true;
	}

	/// <summary>
	/// Seconds the dead player spins in Failed before FailedCooldown starts.
	/// </summary>
	private const float Level_DeadTotal = 2.50f;
	
	public GameObject DoorBurst;
	public CameraController mainCamera;
	
	private TileSet[,] _gridTiles;
	private Level _level;
	
	// Score.
	private float _lastUpdateTime = 0;
	private float _elapsedTime = 0;
	/// <summary>
	/// Seconds of post-continue protection; while it is above zero, a death in Failed_Start is
	/// undone at once. It is set to 2 after a continue and counts down with the clock.
	/// </summary>
	private float _graceTimeLeft = 0;
	public string LevelName {
		get {
			return _level.name;
		}
	}
	
	// Kill Queue.
	private List<KillObj> _killList;
	
	// Character.
	private GameObject _characterTileObj;
	private TilePlayer _characterTileScript;
	
	// Results.
	private int Results_NumDiamonds = 0;
	private int Results_Score = 0;
	private int Results_LastHighScore;
	private int Results_Tokens = 0;
	private int Results_Stars = 0;
	private bool Results_FirstWin;
	private string Results_NewWorldUnlocked;
	
	// Exit
	private IntVector2 _endTileCoordinates = IntVector2.zero;

	// Failed 
	private float Level_DeadStart;
	private float Level_CooldownStart;
	private float Level_ContinueCooldownStart;
	
	private bool _applyGravity = true;
	private bool _grabButtonPressed = false;
	private Vector2 _dpadButtonPressed = Vector2.zero;
	// a List of every dynamic tile for traversal purposes
	private List<TileDynamic> _dynamicTiles;
	
	// for performance
	bool _isBoardRefinementNeeded = false;
	
	// PowerUps
	private PowerUpManager _powerUpManager;
	private bool _stopTime = false;
	private float _scoreMultiplier = 1;

	// Following methods and variables reference HUD module

	public void Score2x(bool enable) {
		// The multiplier becomes 2 or 1; it is read when points are awarded, such as the time
		// bonus in CompletedCooldown_Update. The HUD badge and the player's VFX are each toggled
		// only if present.
		SetMultiplier(enable?2:1);
		
		if(myHud != null)
			myHud.SetScore2x(enable);
		
		if(_characterTileScript != null && _characterTileScript.Score2xVFX != null) {
			if(enable)
				_characterTileScript.Score2xVFX.particleSystem.Play();
			else
				_characterTileScript.Score2xVFX.particleSystem.Stop();
		}
	}
	
	private ScreenHUD myHud;

	// Following methods and variables reference SoundManager module
	string DoorOpen = "DE_Default/SFX/BDAud_Exit_Open";
	string TimeUpSFX = "DE_Default/SFX/BDAud_TimeUpBell";
	string LevelCompleteSFX = "DE_Default/SFX/BDAud_LevelComplete01";
	string WootSFX = "DE_Default/SFX/BDAud_ExitWoot01";

	// Controls variables
	public bool ApplyGravity {
		get { return _applyGravity; }
		set { _applyGravity = value; }
	}
	public bool StopTime {
		get { return _stopTime; }
		set { _stopTime = value; }
	}
	public float ScoreMultiplier {
		get { return _scoreMultiplier; }
	}
	public TilePlayer PlayerCharacter {
		get { return _characterTileScript; }
	}

	/// <summary>
	/// Seconds spent in CompletedCooldown after the time bonus has finished counting, in
	/// FailedCooldown before the continue screen, and for the continue countdown (2.99 makes the
	/// HUD show 3, 2, 1).
	/// </summary>
	private float CooldownTimeCompleted  = 2.0f;
	private float CooldownTimeFailed     = 0.5f;
	private float ContinueCooldownTime   = 2.99f;
	public WorldsInfo WorldInfo {
		get {
			return _worldInfo;
		}
	}
	
	/// <summary>
	/// Whole seconds left at the last time-bonus tick; CompletedCooldown_Update awards points for
	/// the difference each time the count drops.
	/// </summary>
	private int _prevTimeLeft = 0;
	private float _scoreVelocity = 0;

	private static GameController _instance;
	
	private WorldsInfo _worldInfo;
	private bool _resetGraceCounter;

	/// <summary>
	/// Keeps the first instance as the singleton; any later one destroys its whole GameObject and
	/// stops before overwriting _instance.
	/// </summary>
	protected void Awake() {
		if (_instance != null && _instance != this) {
			Destroy(this.gameObject);
			return;
		}
		_instance = this;
	}
	
	public static GameController GetInstance() {
		return _instance;
	}
	
	protected GameController() {}
	
	/// <summary>
	/// Starts in Idle and caches the PowerUpManager on the same GameObject and the world data that
	/// SaveRecords later checks for unlocks.
	/// </summary>
	protected override void Start() {
		base.Start();
		currentState = State.Idle;
		_powerUpManager = GetComponent<PowerUpManager>();
		_worldInfo = WorldsInfo.Load ();
	}
	
	public void SetCamera() {
		// Camera limits are now set in real world coordinates instead of grid coordinates
		Vector2 boundsMin = new Vector2 ();
		Vector2 boundsMax = new Vector2 ();
		GetLevelBounds (ref boundsMin, ref boundsMax);
		mainCamera.SetLevelBounds (boundsMin, boundsMax);
		mainCamera.SetDarkenedCornersColor (Color.black);
	}
	/// <summary>
	/// Returns to Idle and draws the HUD once with the freshly reset results.
	/// </summary>
	public void ReadyToStart() {
		currentState = State.Idle;
		RenderHUD();
	}
	
	/// <summary>
	/// Stays in Idle until the camera's pan target has reached the player, then moves on to
	/// Initialize so play begins only after the intro pan.
	/// </summary>
	protected void Idle_Update() {
		if ( mainCamera.CurrentTarget == PanTarget.Player ) {
			currentState = State.Initialize;
		}
		RenderHUD();
	}
	
	/// <summary>
	/// Reports the level start, then resets the clock, multiplier, gravity, time stop and grace
	/// timer before entering Playing. It requires _level and myHud to be set already, that is,
	/// after InitLevel and SetHUD.
	/// </summary>
	protected void Initialize_Start() {
		Controller controller = GetComponent<Controller> ();
		
		Character.CharacterInfo cInfo = CharacterManager.GetInstance ().CurCharacterInfo;

		FlurryListener.onBeginLevel (_level.name, cInfo.prefab, controller.GetCave (), controller.GetLevel ());

		_applyGravity = true;
		_scoreMultiplier = 1.0f;
		_elapsedTime = 0.0f;
		_stopTime = false;

		_graceTimeLeft = 0.0f;

		myHud.SetForGame();
		ResetControllerConfig ();
		currentState = State.Playing;
	}

	/// <summary>
	/// Seeds the frame timer so the first Playing_Update measures from the moment play began and
	/// not from an older timestamp.
	/// </summary>
	protected void Playing_Start() {
		_lastUpdateTime = Time.time;
	}
	
	/// <summary>
	/// Per-frame order: advance the clock, check for timeout, move tiles, bury due kills, animate,
	/// refine the board, redraw the HUD.
	/// </summary>
	protected void Playing_Update() {
		// The delta comes from Time.time against _lastUpdateTime rather than Time.deltaTime, so it
		// covers the whole gap since Playing_Start or the previous Playing frame.
		float deltaTime = Time.time - _lastUpdateTime;
		_lastUpdateTime = Time.time;

		// While StopTime is on, both the level clock and the grace timer freeze.
		if ( !_stopTime ) {
			_elapsedTime += deltaTime;
			_graceTimeLeft -= deltaTime;
		}
		
		// check for level failure
		if( (int)_elapsedTime >= _level.timeToComplete ) {
			// Timeout compares whole seconds: with timeToComplete 60, an elapsed 59.9 truncates to
			// 59 and play continues, while 60.0 fails. The player is killed and the method returns
			// without resolving the board this frame.
			Controller controller = GetComponent<Controller>();

			RenderHUD ();
			IntVector2 pos = _characterTileScript.tileGridPosition;
			FlurryListener.onLevelFail (_level.name, "Out of Time", pos.x, pos.y, controller.GetCave(), controller.GetLevel());

			SoundManager.PlaySfx(TimeUpSFX);

			_characterTileScript.KillTile();
			return;
		}
		
		
		// Movement runs before kills so tiles that reach their death time this frame are removed
		// after they move; animation then shows the settled positions.
		ResolveBoard();
		ResolveKills();
		ResolveAnimation();
		
		// Refinement requested during the frame (for example by dug dirt via
		// RefineSurroundingTiles) is batched into one RefineBoard pass here.
		if( _isBoardRefinementNeeded ) {
			RefineBoard();
			_isBoardRefinementNeeded = false;
		}
		RenderHUD();
	}

	protected void Playing_End() {
	}

	/// <summary>
	/// Power-ups are cleaned and the inventory saved on every death, before the grace check. If
	/// time remains and the grace window is still open, the surrounding tiles are blasted, the
	/// player is revived and play resumes without the death sequence.
	/// </summary>
	protected void Failed_Start() {
		
		Level_DeadStart = Time.time;
		GetPowerUpManager().Clean( true );
		InventoryManager.GetInstance().SaveInventory();
		
		if ( GetTimeLeft() > 0 && _graceTimeLeft > 0.0f ) {
			DivineProtection();
			_characterTileScript.Revive ();
			currentState = State.Playing;
		}
		
	}
	
	/// <summary>
	/// The spin slows linearly as deadTime approaches Level_DeadTotal: at 0 s it turns at 2000 ×
	/// 2.5 = 5000 degrees per second, and at 2 s at 1000 degrees per second. The modulo keeps the
	/// angle within 0–360.
	/// </summary>
	protected void Failed_Update() {
		
		float deadTime = Time.time - Level_DeadStart;
		Vector3 euler = _characterTileObj.gameObject.transform.localEulerAngles;
		euler.y = (euler.y + _deadVelocityRotation * Time.deltaTime*(Level_DeadTotal-deadTime)) % 360.0f;
		_characterTileObj.gameObject.transform.localEulerAngles = euler;
		
		// After 2.5 s of spinning the state passes to FailedCooldown.
		if ( deadTime > Level_DeadTotal ) {
			currentState = State.FailedCooldown;
		}
		
	}
	
	protected void FailedCooldown_Start() {
		Level_CooldownStart = Time.time;
	}
	
	/// <summary>
	/// After the 0.5 s failed cooldown, switches to WaitForContinue and asks the UI to open the
	/// "continue" screen; WaitForContinue itself does nothing, so leaving it depends on a state
	/// change made elsewhere.
	/// </summary>
	protected void FailedCooldown_Update() {
		if( Time.time >= (Level_CooldownStart + CooldownTimeFailed) ) {
			currentState = State.WaitForContinue;
			
			UIController.GetInstance().MoveForward("continue");
		}
	}
	
	protected void WaitForContinue_Start() {
	}
	
	protected void WaitForContinue_Update() {
		
	}
	
	/// <summary>
	/// The player stays dead through the countdown, so the blast at its end spares it (as in
	/// Failed_Start); it is revived right after the blast, and play resumes.
	/// </summary>
	protected void ContinueCooldown_Start() {
		Level_ContinueCooldownStart = Time.time;
	}
	
	
	/// <summary>
	/// The HUD is redrawn every frame so RenderHUD can show the countdown for this state.
	/// </summary>
	protected void ContinueCooldown_Update() {
		RenderHUD();
		if( Time.time >= (Level_ContinueCooldownStart + ContinueCooldownTime) ) {
			// Clears the tiles around the player before play resumes.
			DivineProtection();
			_characterTileScript.Revive ();
			// The grace window is reopened only when RespawnPlayer asked for it, and the flag is
			// consumed so a later continue must ask again.
			if(_resetGraceCounter) {
				_graceTimeLeft = 2f;
				_resetGraceCounter = false;
			}
			currentState = State.Playing;
		}
	}
	
	/// <summary>
	/// Plays the completion sounds, zooms in, reports the result and seeds _prevTimeLeft with the
	/// whole seconds left, so the first bonus tick counts from the true remaining time.
	/// </summary>
	protected void CompletedCooldown_Start() {
		Controller controller = GetComponent<Controller> ();
		SoundManager.PlaySfx(LevelCompleteSFX, 0.6f);
		SoundManager.PlaySfx(WootSFX, 0.6f);
		mainCamera.ZoomIn = true;
		
		int timeLeft = (int)( _level.timeToComplete - (int)_elapsedTime );

		FlurryListener.onLevelComplete (_level.name, timeLeft, Results_Score, Results_Tokens, controller.GetCave (), controller.GetLevel ());
		FlurryListener.GrabStats (_level.name, PlayerCharacter.GrabUsed);

		_prevTimeLeft = timeLeft;

		myHud.SetForCooldown();
	}
	
	/// <summary>
	/// Turns leftover time into score. The clock is eased toward timeToComplete and each drop in
	/// whole seconds pays 10 points per second times the multiplier; for example, a frame going
	/// from 30 to 27 seconds left with the 2× multiplier adds 10 × 3 × 2 = 60.
	/// </summary>
	protected void CompletedCooldown_Update() {
		
		ResolveAnimation();
		int timeLeft = (int)( _level.timeToComplete - (int)_elapsedTime );

		// For each second left on the clock, issue 'timeScoreValue' points.
		if ( timeLeft != _prevTimeLeft ) {
			IncrementScore( (int)(_timeScoreValue * (_prevTimeLeft - timeLeft) * _scoreMultiplier) );
			RenderHUD();
			_prevTimeLeft = timeLeft;
		}
		
		if ( timeLeft > 0 ) {
			// SmoothDamp with a 0.5 s smoothing time runs the clock out quickly, and the snap once
			// it is within 0.25 s lets the count reach exactly zero instead of approaching it
			// forever.
			_elapsedTime = Mathf.SmoothDamp( _elapsedTime, _level.timeToComplete, ref _scoreVelocity, .5f );
			if ( _level.timeToComplete-_elapsedTime < .25f ) {
				_elapsedTime = _level.timeToComplete;
			}
			
			RenderHUD();
			// Restarting the cooldown timestamp every frame while seconds remain makes the 2 s
			// completed cooldown begin only after the bonus count reaches zero.
			Level_CooldownStart = Time.time;
		} else if( Time.time >= (Level_CooldownStart + CooldownTimeCompleted) ) {
			
			// Awards the collected tokens to the inventory, saves it and the level records, then
			// fades out; FinishCompleteCooldown runs once the fade is done.
			GetPowerUpManager().Clean( true );
			InventoryManager.GetInstance().AddItem(TileId.Token,Results_Tokens);
			InventoryManager.GetInstance().SaveInventory();
			SaveRecords();
			
			UIController.GetInstance().FadeToBlack(FinishCompleteCooldown);
			currentState = State.Completed;
		}
	}

	private const float _scoreCountdownTick = 0.05f;
	private const int _timeScoreValue = 10;

	void FinishCompleteCooldown() {
		UIController.GetInstance().FinishLevel();
	}
	
	protected void Completed_Start() {
	}
	
	/// <summary>
	/// Debug check: walks every cell, logs any dynamic tile missing from _dynamicTiles, and logs an
	/// error if the cell total differs from the list's count.
	/// </summary>
	void ValidateDynamicTileList () {
		// Check to see if all the dynamic tiles are accounted for in the _dynamicTiles list.
		IntVector2 gridPos = IntVector2.zero;
		int countDynamicTiles = 0;
		for( gridPos.x = 0; gridPos.x < gridSizeX; gridPos.x++ ) {
			for( gridPos.y = 0; gridPos.y < gridSizeY; gridPos.y++ ) {
				if( _gridTiles[gridPos.x, gridPos.y] != null && _gridTiles[gridPos.x, gridPos.y].dynamicTiles.Count > 0 ) {
					countDynamicTiles += _gridTiles[gridPos.x, gridPos.y].dynamicTiles.Count;
					foreach( TileDynamic tile in _gridTiles[gridPos.x,gridPos.y].dynamicTiles ) {
						if( !_dynamicTiles.Contains(tile) ) {
							Debug.Log ("Found TileDynamic unaccounted for in _dynamicTiles: " + tile);
						}
					}
				}
			}
		}
		if( countDynamicTiles != _dynamicTiles.Count ) {
			Debug.LogError("Count mismatch in _dynamicTiles: excepted " + _dynamicTiles.Count + " and found " + countDynamicTiles);
		}
	}
	/// <summary>
	/// The player always resolves input and position first, so other dynamic tiles react to its new
	/// position in the same frame.
	/// </summary>
	void ResolveBoard() {
		
		_characterTileScript.ResolveInput();
		_characterTileScript.ResolveTilePosition();
		
		// Indexing and re-reading Count each pass means tiles registered during this loop are also
		// resolved this frame; the player is skipped because it was handled above.
		for( int i=0; i<_dynamicTiles.Count; i++ ) {
			TileDynamic tile = _dynamicTiles[i];
			if ( tile.gameObject != _characterTileObj ) {
				tile.ResolveTilePosition();
			}
		}
	}
	
	/// <summary>
	/// Unlike ResolveBoard, animation walks the grid cells instead of _dynamicTiles, so it reaches
	/// every dynamic tile stored in a cell, registered or not; the player is animated first and
	/// skipped in the loop.
	/// </summary>
	void ResolveAnimation() {
		
		_characterTileScript.AnimateTile();
		
		IntVector2 gridPos = IntVector2.zero;
		for( gridPos.x = 0; gridPos.x < gridSizeX; gridPos.x++ ) {
			for( gridPos.y = 0; gridPos.y < gridSizeY; gridPos.y++ ) {
				for( int d=0; d<_gridTiles[gridPos.x, gridPos.y].dynamicTiles.Count; ++d ) {
					if( _gridTiles[gridPos.x, gridPos.y].dynamicTiles[d].gameObject != _characterTileObj ) {
						_gridTiles[gridPos.x, gridPos.y].dynamicTiles[d].AnimateTile();
					}
				}
			}
		}
	}


	/// <summary>
	/// Relies on _killList being sorted by killTime: it stops at the first entry still in the
	/// future, then removes all processed entries in one RemoveRange call.
	/// </summary>
	void ResolveKills() {
		int killIndex;
		for( killIndex=0; killIndex<_killList.Count; killIndex++ ) {
			KillObj obj = _killList[killIndex];
			
			if ( obj.killTime > Time.time ) {
				break;
			}
			
			// Cast into a dynamic tile, if it works and there is a valid entry, remove it.
			if( obj.tile is TileDynamic ) {
				IntVector2 pos = obj.tile.tileGridPosition;
				if( _gridTiles[pos.x, pos.y].dynamicTiles != null ) {
					_gridTiles[pos.x,pos.y].dynamicTiles.Remove(obj.tile as TileDynamic);
				}
			} else {
				// Replace the static tile with a new empty one.
				SetTile(obj.tile.tileGridPosition, TileId.Empty, TileDirection._0000);
			}

			
			// Each buried tile is notified, then returned to the object pool (and unregistered) if
			// its name is pooled, or destroyed otherwise.
			obj.tile.OnBuried();
			if( ObjectPool.Instance.IsPooled(obj.tile.name) ) {
				UnregisterDynamicTile(obj.tile as TileDynamic);
				ObjectPool.Instance.PoolObject(obj.tile.gameObject);
			} else {
				UnityEngine.Object.Destroy(obj.tile.gameObject);
			}
		}
		if( killIndex > 0 ) {
			_killList.RemoveRange(0, killIndex);
		}
	}
	/// <summary>
	/// Freezes every registered dynamic tile that carries a TileEnemy component; it does nothing
	/// before a level exists or after DeinitLevel.
	/// </summary>
	public void FreezeAllEnemies ()
	{
		if( _dynamicTiles == null ) { return; }
		for( int i=0; i<_dynamicTiles.Count; i++ ) {
			TileEnemy enemy = _dynamicTiles[i].GetComponent<TileEnemy>();
			if( enemy != null ) {
				enemy.Freeze();
			}
		}
	}
	public void UnfreezeAllEnemies ()
	{
		if( _dynamicTiles == null ) { return; }
		for( int i=0; i<_dynamicTiles.Count; i++ ) {
			TileEnemy enemy = _dynamicTiles[i].GetComponent<TileEnemy>();
			if( enemy != null ) {
				enemy.Unfreeze();
			}
		}
	}
	
	public Level GetLevel() {
		return _level;
	}

	public PowerUpManager GetPowerUpManager () {
		return _powerUpManager;
	}

	/// <summary>
	/// Ignores null tiles and tiles already killed. The player dies at once, with the killer
	/// reported (its "(Clone)" suffix removed); any other tile is queued to be buried after the
	/// delay KillTile returns.
	/// </summary>
	public void Kill( TileBasic t, TileBasic killer = null ) {
		if ( t != null && !t.killed ) {
			float deathTime = t.KillTile();
			
			if( t is TilePlayer ) {
				if( killer != null ) {
					string killName = killer.name.Replace( "(Clone)", string.Empty );
					ReportPlayerKilled( killName );
				}
			} else {
				KillObj newObj = new KillObj();
				newObj.killTime = Time.time + deathTime;
				newObj.tile = t;

				// most cases this will be at the end of the list..unless this is faster bomb
				int i;
				// Walks back from the end to the last entry with a strictly earlier killTime. For
				// example, killing a tile due at 4 into [1, 3, 5] stops after 3 and gives [1, 3,
				// 4, 5]; an entry due at the same time as existing ones goes in front of them.
				for( i=_killList.Count; i > 0; --i ) {
					if( _killList[i-1].killTime < newObj.killTime ) {
						break;
					}
				}
				_killList.Insert(i, newObj);
			}
		}
	}

	// Does a check to see whether a tile exists
	bool ValidateTileCoords( IntVector2 v ) {
		// Bounds check for both grid axes; gridSizeX and gridSizeY read the array, so it must only
		// be called while _gridTiles exists.
		return( v.x >= 0 && v.y >= 0 && v.x < gridSizeX && v.y < gridSizeY );
	}

	/// <summary>
	/// Positions off the board yield a new TileSet rather than an error, so neighbour lookups at
	/// edges such as v+IntVector2.up can be made without bounds checks.
	/// </summary>
	public TileSet GetTile( IntVector2 pos ) {
		if( ValidateTileCoords(pos) ) {
			return _gridTiles[pos.x, pos.y];
		} else {
			return new TileSet();
		}
	}

	public void RegisterDynamicTile( TileDynamic tile ) {
		_dynamicTiles.Add(tile);
	}
	
	public void UnregisterDynamicTile( TileDynamic tile ) {
		if( _dynamicTiles != null ) {
			_dynamicTiles.Remove( tile );
		}
	}
	
	// Places the passed in tileType in at pos.
	public TileBasic SetTile( IntVector2 pos, TileId tileID, TileDirection tileDir = TileDirection._urdl ) {
		// Replaces a cell's content of one kind. A dynamic tile ID pools or destroys every dynamic
		// tile already in the cell and leaves the new tile as its only entry; a static ID destroys
		// the old static tile. It returns the new tile, or null off the board.
		if( !ValidateTileCoords(pos) ) {
			Debug.LogError("Tile out of the board (pos = " + pos + " gridsizex = " + gridSizeX + " gridsizey = " + gridSizeY);
			return null;
		}

		TileBasic returnTile = null;
		TileSet thisTile = _gridTiles[pos.x, pos.y];
		
		if ( TileTypes.TileTypeIsDynamic(tileID) ) {
			List<TileDynamic> dynamicTiles = thisTile.dynamicTiles;
			if( dynamicTiles != null ) {
				for( int i = 0; i < dynamicTiles.Count; ++i ) {
					TileDynamic tile = dynamicTiles[i];
					if( ObjectPool.Instance.IsPooled(tile.gameObject.name) ) {
						UnregisterDynamicTile(tile);
						ObjectPool.Instance.PoolObject(tile.gameObject);
					} else {
						UnityEngine.Object.Destroy(tile.gameObject);
					}
				}
				dynamicTiles.Clear();
			} else {
				dynamicTiles = new List<TileDynamic>();
			}
			returnTile = TileTypes.CreateTile( this, pos, tileID, tileDir );
			dynamicTiles.Add(returnTile as TileDynamic);
			thisTile.dynamicTiles = dynamicTiles;
		} else {
			if ( thisTile.staticTile != null ) {
				UnityEngine.Object.Destroy(thisTile.staticTile.gameObject);
				thisTile.staticTile = null;
			}
			returnTile = TileTypes.CreateTile( this, pos, tileID, tileDir );
			thisTile.staticTile = returnTile;
		}
		
		return returnTile;
	}

	/// <summary>
	/// Adds a dynamic tile beside any already in the cell, creating the list if needed; static IDs
	/// create nothing and return null, as does an off-board position.
	/// </summary>
	public TileBasic InsertTile( IntVector2 pos, TileId tileID, TileDirection tileDir = TileDirection._urdl ) {
		if( !ValidateTileCoords(pos) ) {
			Debug.LogError("Tile out of the board (pos = " + pos + " gridsizex = " + gridSizeX + " gridsizey = " + gridSizeY);
			return null;
		}
		TileBasic tile = null;
		if( TileTypes.TileTypeIsDynamic(tileID) ) {
			if( _gridTiles[pos.x,pos.y].dynamicTiles == null ) {
				_gridTiles[pos.x,pos.y].dynamicTiles = new List<TileDynamic>();
			}
			tile = TileTypes.CreateTile( this, pos, tileID, tileDir );
			_gridTiles[pos.x,pos.y].dynamicTiles.Add(tile as TileDynamic);
		}
		return tile;
	}
	
	/// <summary>
	/// Clears one side flag of a dirt or empty tile for a single-axis step: positive y clears
	/// _00d0, positive x clears _000l, negative y clears _u000 and negative x clears _0r00. For
	/// example, _urdl with a (0, 1) step becomes _urdl without its _00d0 bit.
	/// </summary>
	private TileDirection CalculateNextDirtState(TileDirection dirtBefore, IntVector2 Direction) {
		int iDirt = (int)dirtBefore;
		
		// A zero direction can indicate a slip into a hole, just skip it.
		if (Direction.x != 0 || Direction.y != 0) {
			int dirc = 0;
			
			if (Direction.y > 0) {
				dirc = ~((int)TileDirection._00d0);
			} else if (Direction.x > 0) {
				dirc = ~((int)TileDirection._000l);
			} else if (Direction.y < 0) {
				dirc = ~((int)TileDirection._u000);
			} else if (Direction.x < 0) {
				dirc = ~((int)TileDirection._0r00);
			}
			
			iDirt = iDirt & dirc;
		}
		
		return (TileDirection)iDirt;
	}
	
	/// <summary>
	/// Moves a dynamic tile one step in the grid, calls the exit and enter hooks on every tile it
	/// passes, and clears the matching dirt sides unless the destination holds a TileEnd. The
	/// checks at the top reject off-board moves, zero-length moves and a source cell with no
	/// dynamic list.
	/// </summary>
	public void MoveTile( TileDynamic tile, IntVector2 next ) {
	
		if( !ValidateTileCoords( next ) ) {
			Debug.LogError("FIXME: Tile trying to move outside the grid");
			return;
		}
		if( tile.tileGridPosition == next ) {
			Debug.LogError("FIXME: Trying to dig the same tile");
			return;
		}
		if( _gridTiles[tile.tileGridPosition.x, tile.tileGridPosition.y].dynamicTiles == null ) {
			Debug.LogError("FIXME : Object about to be moved could not be found");
			return;
		}
		
		IntVector2 direction = next - tile.tileGridPosition;
		// A diagonal step is split into two straight legs through an intermediate cell, so hooks
		// and dirt updates happen as if the tile went around the corner.
		if( direction.x != 0 && direction.y != 0 ) {
			// Diagonal path
			IntVector2 pathDir1 = direction, pathDir2 = direction;
			
			IntVector2 from = tile.tileGridPosition;
			IntVector2 to = next;
			
			IntVector2 inter;
			TileSlant slant = _gridTiles[tile.tileGridPosition.x, tile.tileGridPosition.y].staticTile as TileSlant;
			// On a slant the slant tile picks the intermediate cell; if it shares the tile's x,
			// the first leg is vertical and the second horizontal, otherwise the reverse.
			if (slant != null) {
				inter = slant.GetIntermediateTile(direction);
				
				if( tile.tileGridPosition.x == inter.x ) {
					pathDir1.x = 0;
					pathDir2.y = 0;
				} else {
					pathDir1.y = 0;
					pathDir2.x = 0;
				}
			} else {
				// Without a slant, the first leg is always horizontal: from (2,2) to (3,3),
				// pathDir1 is (1,0), pathDir2 is (0,1) and the tile passes through (3,2).
				pathDir1.y = 0;
				pathDir2.x = 0;
				inter = tile.tileGridPosition + pathDir1;
			}
			
			TileSet fromTile = GetTile(tile.tileGridPosition);
			TileSet toTile = GetTile(next);
			TileSet interTile = GetTile(inter);
			
			OnDynamicTileExit( tile, fromTile );
			OnDynamicTileEnter( tile, interTile );
			
			OnDynamicTileExit( tile, interTile );
			OnDynamicTileEnter( tile, toTile );
			
			// Update the Dirt state if required.
			if( !(toTile.staticTile is TileEnd) )
			{
				// Update from pos's facing in the path1 direction.
				UpdateDirtDirection(tile, from, pathDir1, false);
				
				// Update inter pos's facing in the opposite of path 1 direction.
				UpdateDirtDirection(tile, inter, -pathDir1, true);
				
				// Update inter pos's facing in the path2 direction.
				UpdateDirtDirection(tile, inter, pathDir2, false);
				
				// Update next pos's facing in the opposite of path 2 direction.
				UpdateDirtDirection(tile, to, -pathDir2, true);
			}
		} else {
			// Straight line path
			TileSet fromTile = GetTile(tile.tileGridPosition);
			TileSet toTile = GetTile(next);
			
			OnDynamicTileExit( tile, fromTile );
			OnDynamicTileEnter( tile, toTile );
			
			if( !(toTile.staticTile is TileEnd) )
			{
				// Update from pos's facing in the direction.
				UpdateDirtDirection(tile, tile.tileGridPosition, direction, false);
				
				// Update next pos's facing in the opposite of direction.
				UpdateDirtDirection(tile, next, -direction, true);
			}
		}

		// Bookkeeping comes last and in this order: the old cell is found through
		// tile.tileGridPosition, so it must be removed before SetTileGridPosition changes that
		// position.
		_gridTiles[next.x, next.y].dynamicTiles.Add(tile);
		_gridTiles[tile.tileGridPosition.x, tile.tileGridPosition.y].dynamicTiles.Remove(tile);
		tile.SetTileGridPosition(next, false);
	}
	
	/// <summary>
	/// Tells the cell's static tile, then each of its dynamic tiles, that a dynamic tile arrived;
	/// the static tile is dereferenced without a check, so the cell must have one.
	/// </summary>
	public void OnDynamicTileEnter( TileDynamic enteringTile, TileSet location ) {
		// Call OnDynamicTileEnter on its StaticTile.
		location.staticTile.OnDynamicTileEnter(enteringTile);
		
		// Call OnDynamicTileEnter of its DynamicTiles.
		if( location.dynamicTiles != null ) {
			for ( int i = 0; i < location.dynamicTiles.Count; i++ ) {
				location.dynamicTiles[i].OnDynamicTileEnter(enteringTile);
			}
		}
	}
	
	public void OnDynamicTileExit( TileDynamic enteringTile, TileSet location ) {
		// Call OnDynamicTileExit on its StaticTile.
		location.staticTile.OnDynamicTileExit(enteringTile);
		
		// Call OnDynamicTileExit of its DynamicTiles.
		if( location.dynamicTiles != null ) {
			for ( int i = 0; i < location.dynamicTiles.Count; i++ ) {
				location.dynamicTiles[i].OnDynamicTileExit(enteringTile);
			}
		}
	}
	
	/// <summary>
	/// Moves the tile straight to its tileGridPositionNext, firing only the exit hook on the source
	/// and the enter hook on the destination, with no dirt updates. The position is then set with
	/// the flag true, where MoveTile passes false.
	/// </summary>
	public void TeleportTile(TileDynamic tile, IntVector2 pos) {
		if( !ValidateTileCoords( pos ) ) {
			Debug.LogError("FIXME: Tile trying to move outside the grid");
			return;
		}
		if( tile.tileGridPosition == pos ) {
			Debug.LogError("FIXME: Trying to dig the same tile");
			return;
		}
		if( _gridTiles[tile.tileGridPosition.x, tile.tileGridPosition.y].dynamicTiles == null ) {
			Debug.LogError("FIXME : Object about to be moved could not be found");
			return;
		}
		
		// Straight line path
		TileSet fromTile = GetTile(tile.tileGridPosition);
		TileSet toTile = GetTile(tile.tileGridPositionNext);
		
		OnDynamicTileExit( tile, fromTile );
		OnDynamicTileEnter( tile, toTile );
		
		_gridTiles[tile.tileGridPositionNext.x, tile.tileGridPositionNext.y].dynamicTiles.Add(tile);
		_gridTiles[tile.tileGridPosition.x, tile.tileGridPosition.y].dynamicTiles.Remove(tile);
		tile.SetTileGridPosition(tile.tileGridPositionNext, true);
	}

	/// <summary>
	/// Asks the current cell's static tile where the mover leaves for this direction; the mover's
	/// own cell is returned when there is no static tile or when a free-floating mover is not yet
	/// at a cell edge facing that way.
	/// </summary>
	public IntVector2 GetDestinationForDirection(TileDynamic mover, IntVector2 direction) {
		IntVector2 destination = mover.tileGridPosition;
		
		if( mover.isFreeFloat ) {
			// not using this method for free floating diagonal movement. cannot gurantee passed in destination is accurate
			if (direction.x != 0 && direction.y != 0) {
				Debug.LogError("Using GetDestinationForDirection with a diagonal direction " + direction);
			}
			
			// diff points from the mover's world position back to its grid cell. For example, a
			// mover at world x 2.3 in cell x 2 has diff (-0.3, 0).
			Vector2 diff = (Vector2)mover.tileGridPosition - mover.tileWorldPosition;
			Vector2 diffx = diff, diffy = diff;
			diffx.y = 0.0f;
			diffy.x = 0.0f;
			
			Vector2 dir = (Vector2)direction;
			Vector2 dirx = dir, diry = dir;
			dirx.y = 0.0f;
			diry.x = 0.0f;
			
			// Move to the edge of the grid corresponds to the direction when 
			// 1. it is not currently on the edge; or
			// 2. it is resolved horizontally along the edge but direction is vertical (may be the other way around); or
			// 3. it is in middle of the grid and direction is diagonal
			bool flag = false;
			// Continuing the example, a step of (1,0) gives a dot of -0.3, so the mover is asked
			// to leave the cell; a step of (-1,0) gives 0.3 with a zero y term, so no case matches
			// and the mover heads back to the centre of its own cell.
			if( diff.sqrMagnitude < 0.0001f ) { flag = true; }
			else if( Vector2.Dot(diffx, dirx) < 0.0f ) { flag = true; }
			else if( Vector2.Dot(diffy, diry) < 0.0f ) { flag = true; }
			else if( Vector2.Dot(diffx, dirx) == 0.0f && Vector2.Dot(diffy, diry) == 0.0f ) { flag = true; }
			
			if( flag ) {
				TileSet myTile = GetTile(mover.tileGridPosition);
				if( myTile.staticTile != null ) {
					destination = myTile.staticTile.ExitTo(mover, direction);
				}
			}
		} else {
			// Grid-locked movers always ask the static tile directly.
			TileSet myTile = GetTile(mover.tileGridPosition);
			if( myTile.staticTile != null ) {
				destination = myTile.staticTile.ExitTo(mover, direction);
			}
		}
		
		return destination;
	}

	/// <summary>
	/// Only dirt and empty static tiles have side flags; if the step changes them, the tile is
	/// destroyed and rebuilt as Empty with the new flags, and its 3×3 neighbourhood is flagged for
	/// refinement.
	/// </summary>
	void UpdateDirtDirection(TileDynamic tile, IntVector2 position, IntVector2 direction, bool enter) {
		TileSet available = _gridTiles[position.x, position.y];
		
		TileBasic nextTile = available.staticTile;
		TileId nextTileType = nextTile.tileType;
		if( nextTileType==TileId.Dirt || nextTileType==TileId.Empty ) {
			TileDirection newState = CalculateNextDirtState(nextTile.direction, direction);
			if (newState != nextTile.direction) {
				UnityEngine.Object.Destroy(nextTile.gameObject);
				SetTile(position, TileId.Empty, newState);
				RefineSurroundingTiles(position);
			}
		}
	}
	
	
	// Destroys any and all dynamic tiles at any position.
	public void DestroyDynamicTile(IntVector2 dstPos) {
		// Pools or destroys every dynamic tile at the cell, then gives the cell a new empty list.
		TileSet available = _gridTiles[dstPos.x, dstPos.y];
		if (available.dynamicTiles != null) {
			for( int i=0; i<available.dynamicTiles.Count; i++ ) {
				TileDynamic tile = available.dynamicTiles[i];
				if( ObjectPool.Instance.IsPooled(tile.gameObject.name) ) {
					UnregisterDynamicTile(tile);
					ObjectPool.Instance.PoolObject(tile.gameObject);
				} else {
					UnityEngine.Object.Destroy(tile.gameObject);
				}
			}
		}
		_gridTiles[dstPos.x, dstPos.y].dynamicTiles = new List<TileDynamic>();
	}

	public void ShowHUD() {
		myHud.gameObject.SetActive(true);
	}
	
	public void HideHUD() {
		myHud.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Caches the HUD's ScreenHUD component, then resets the HUD to the current level and pushes
	/// the saved control layout to the UI; _level must already be set.
	/// </summary>
	public void SetHUD(GameObject theHud) {
		myHud = theHud.GetComponent<ScreenHUD>();
		ResetHUD();
		ResetControllerConfig ();
	}
	
	/// <summary>
	/// Loads the level's time limit, diamond target and three score thresholds into the HUD and
	/// releases the D-pad state so no direction carries over.
	/// </summary>
	public void ResetHUD() {
		myHud.Reset(_level.timeToComplete, _level.diamondsToComplete, _level.scoreThreshold[0], _level.scoreThreshold[1], _level.scoreThreshold[2]);
		SetDpadState (Vector2.zero);
	}

	public void ResetControllerConfig ()
	{
		UIController.GetInstance ().ResetControllerConfig (Controls, DPadOnLeft);
	}

	public void DestroyHUD() {
		GameObject.Destroy(myHud.gameObject);
		myHud = null;
	}
	
	public void RefreshPowerUps () {
		myHud.RefreshPowerUps ();
	}
	
	public void EnablePowerUpsInHUD (bool green, bool blue, bool yellow, bool red) {
		myHud.EnablePowerups (green, blue, yellow, red);
	}
	
	/// <summary>
	/// Skips everything while no HUD is attached. The power-up labels show the inventory counts of
	/// the StopTime, Score2x, Dynamite and FreeFloat items.
	/// </summary>
	void RenderHUD() {
		
		if ( myHud != null ) {
			myHud.SetScore(Results_Score);
			myHud.SetTreasureChests(Results_Tokens);
			// Has to be done after the time left is calculated.
			myHud.SetClock(GetTimeLeft(), StopTime);
			myHud.SetDiamonds(Results_NumDiamonds, _level.diamondsToComplete);
			InventoryManager inventory = InventoryManager.GetInstance();
			myHud.SetPowerupBlueLabel( inventory.GetItemCount(TileId.StopTime) );
			myHud.SetPowerupYellowLabel( inventory.GetItemCount(TileId.Score2x) );
			myHud.SetPowerupRedLabel( inventory.GetItemCount(TileId.Dynamite) );
			myHud.SetPowerupGreenLabel( inventory.GetItemCount(TileId.FreeFloat) );
			
			// Shows the continue countdown rounded up: with 2.99 s total, 0.5 s in shows 3, 1.5 s
			// in shows 2, 2.5 s in shows 1.
			if( currentState == State.ContinueCooldown ) {
				float time = ContinueCooldownTime - (Time.time-Level_ContinueCooldownStart);
				myHud.CooldownCountdown(Mathf.CeilToInt( time ));
			}
		}

	}
	
	// Start the level over again
	// expansion: expand to each side by this many tiles, maintaining the level border
	public void ResetLevel( Level lvl, int expansion = 0 ) {
		// Power-ups are cleaned and the inventory saved before the old board is torn down, then
		// the grid is expanded and its tile assets loaded before InitLevel builds the new board
		// from it.
		_powerUpManager.Clean( true );
		InventoryManager.GetInstance().SaveInventory();
		
		DeinitLevel();
		lvl.grid.ExpandBy( expansion );
		TileTypes.LoadLevelTileAssets( lvl.grid );
		InitLevel(lvl);
		
		mainCamera.ZoomOutInstant();
		
		if ( myHud != null ) {
			ResetHUD();
		}
	}
	
	// Invoked to cycle through the level once.
	public void InitLevel( Level lvl ) {
		// Apply level settings.
		ApplyGravity = true;
		// The grid array is sized from the level before any loop, because gridSizeX and gridSizeY
		// read its dimensions.
		_level = lvl;
		_gridTiles = new TileSet[_level.grid.width, _level.grid.height];
		IntVector2 pos = new IntVector2();
		_dynamicTiles = new List<TileDynamic>();
		
		// Load all the tiles in.
		for( pos.y = 0; pos.y < gridSizeY; pos.y++ ) {
			for( pos.x = 0; pos.x < gridSizeX; pos.x++ ) {
				TileId tileId = _level.grid.GetTile(pos);
				
				_gridTiles[pos.x, pos.y] = new TileSet();
				// A dynamic tile is created first and then an Empty static tile beneath it; the
				// Empty uses the default _urdl direction until the refine passes below fix its
				// shape.
				if( TileTypes.TileTypeIsDynamic(tileId) ) {
					// Need to create the static underlayer, too.
					SetTile(pos, tileId);
					SetTile(pos, TileId.Empty);
					// Instead of loading an invalid pointer below it, set the field
					// manually since we know its the only dynamic tile.
					if( tileId == TileId.Player ) {
						_characterTileObj = _gridTiles[pos.x, pos.y].dynamicTiles[0].gameObject;
						_characterTileScript = _gridTiles[pos.x, pos.y].dynamicTiles[0] as TilePlayer;
					}
				} else {
					// Both exit variants are normalised by the diamond target: any target above
					// zero makes the exit start closed, and zero makes it open.
					if( tileId == TileId.End || tileId == TileId.EndClosed ) {
						if( lvl.diamondsToComplete > 0 ) {
							tileId = TileId.EndClosed;
						} else {
							tileId = TileId.End;
						}
					}
					
					TileDirection direction = TileDirection._urdl;
					if (tileId == TileId.Empty)
						direction = TileDirection._0000;
					
					SetTile(pos, tileId, direction);
					// Each dirt cell may hide a token, with a chance of tokenPctChance.
					if( tileId == TileId.Dirt ) {
						HideToken( pos, false );
					}
					// Exit tile specific manipulation.
					if( tileId == TileId.EndClosed || tileId == TileId.End ) {
						_endTileCoordinates = pos;
						// Tell the end tile how many diamonds till its a winner.
						TileEnd exitTile = _gridTiles[pos.x,pos.y].staticTile.GetComponent<TileEnd>();
						if( exitTile != null ) {
							exitTile.DiamondsToComplete = _level.diamondsToComplete;
						} else {
							Debug.LogError("Exit tile is an invalid tile " + pos);
							Debug.Break();
						}
						
					}
				}
			}
		}
		
		// load inanimate decorations
		if (_level.grid.decorations != null)
		{
			for (int i = 0; i < _level.grid.decorations.Length; i++)
			{
				TileTypes.CreateDecoration(_level.grid.decorations[i].Value.gridPos, _level.grid.decorations[i].Key, _level.grid.decorations[i].Value.scale);
			}
		}
		
		if( _characterTileObj == null || _characterTileScript == null ) {
			Debug.LogError("There is no player in this level.");
		}
		
		// Refine passes 
		for( pos.y = 0; pos.y < gridSizeY; pos.y++ ) {
			// Cells holding dynamic tiles are refined unconditionally first, then RefineBoard
			// handles any cell whose static tile has its refine flag set.
			for( pos.x = 0; pos.x < gridSizeX; pos.x++ ) {
				if( _gridTiles[pos.x, pos.y].dynamicTiles.Count > 0 ) {
					RefineTile(pos);
				}
			}
		}
		RefineBoard();
		
		// Begin Scorekeeping and Game Configuration.
		_killList = new List<KillObj>();
		// Results are zeroed, and IncrementScore(0) then recomputes the star count for a score of
		// zero against the new thresholds.
		mainCamera.SetPlayer(_characterTileObj);
		mainCamera.ZoomOutInstant();
		Results_NumDiamonds = 0;
		Results_Score = 0;
		Results_Tokens = 0;
		Results_Stars = 0;
		Results_FirstWin = false;
		Results_NewWorldUnlocked = null;
		IncrementScore(0);

		if ( _characterTileScript != null ) {
			_characterTileScript.EnterLevel();
		}

		_elapsedTime = 0.0f;
		_lastUpdateTime = Time.time;
		_stopTime = false;
		
		SetCamera();
	}
	
	// called cleanup
	public void DeinitLevel() {
		
		// Unregister the dynamic tiles
		if (_dynamicTiles != null) {
			// Since _dynamicTiles is nulled here, the UnregisterDynamicTile calls in the loop
			// below do nothing.
			_dynamicTiles.Clear ();
			_dynamicTiles = null;
		}
		
		if( _gridTiles != null ) {
			for( int y=0; y<gridSizeY; ++y ) {
				for( int x=0; x<gridSizeX; ++x ) {
					// static tile will never be null
					Destroy(_gridTiles[x,y].staticTile.gameObject);
					_gridTiles[x,y].staticTile = null;
					
					// Each dynamic tile in every cell is pooled if its name is pooled and
					// destroyed otherwise, before the cell's list is dropped.
					foreach( TileDynamic tile in _gridTiles[x,y].dynamicTiles ) {
						if( ObjectPool.Instance.IsPooled(tile.gameObject.name) ) {
							UnregisterDynamicTile(tile);
							ObjectPool.Instance.PoolObject(tile.gameObject);
						} else {
							UnityEngine.Object.Destroy(tile.gameObject);
						}
					}
					_gridTiles[x,y].dynamicTiles = null;
				}
			}
		}
		_gridTiles = null;
		
		TileDecoration.DestroyAll();
		
		_killList = null;
		if ( _characterTileObj != null ) {
			UnityEngine.Object.Destroy(_characterTileObj.gameObject);
		}
		_characterTileObj = null;
		_characterTileScript = null;
		
		mainCamera.SetPlayer(null);
		
		// Flush old, deleted objects from memory.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Adds a token as an extra dynamic tile in the cell. With tokenPctChance 0.25, roughly one
	/// cell in four gets one; force always adds it.
	/// </summary>
	public void HideToken ( IntVector2 pos, bool force ) {
		if( UnityEngine.Random.Range( 0.0f, 1.0f ) < _level.tokenPctChance || force ) {
			_gridTiles[pos.x,pos.y].dynamicTiles.Add(TileTypes.CreateTile( this, pos, TileId.Token ) as TileDynamic);
		}
	}

	

	/// <summary>
	/// Only sets a flag; the work happens once at the end of the current Playing_Update.
	/// </summary>
	public void RequestBoardRefinement() {
		_isBoardRefinementNeeded = true;
	}
	
	/// <summary>
	/// Refines only cells whose static tile has its refine flag set; RefineTile clears the flag, so
	/// each request is handled once.
	/// </summary>
	public void RefineBoard() {
		
		IntVector2 pos = new IntVector2 ();
		
		// Walls, tunnels, and other boarders -------------------------------------------
		for( pos.y = 0; pos.y < gridSizeY; pos.y++ ) {
			for( pos.x = 0; pos.x < gridSizeX; pos.x++ ) {
				if( _gridTiles[pos.x,pos.y].staticTile.refine ) {
					RefineTile(pos);
				}
			}
		}
	}
	
	/// <summary>
	/// Flags the cell and its neighbours, clamped to the board: v = (0,0) flags only (0,0), (1,0),
	/// (0,1) and (1,1).
	/// </summary>
	public void RefineSurroundingTiles( IntVector2 v ) {
		
		int endpointLeft = Mathf.Max( 0, v.x-1 );
		int endpointRight = Mathf.Min( gridSizeX-1, v.x+1 );
		int endpointTop = Mathf.Max( 0, v.y-1 );
		int endpointBottom = Mathf.Min( gridSizeY-1, v.y+1 );
		
		// Walls, tunnels, and other boarders -------------------------------------------
		for( v.y = endpointTop; v.y <= endpointBottom; v.y++ ) {
			for( v.x = endpointLeft; v.x <= endpointRight; v.x++ ) {
				_gridTiles[v.x,v.y].staticTile.refine = true; 
			}
		}
		
		RequestBoardRefinement();
	}
	
	// This never will refine tunnels, it would causes problems.
	void RefineTile( IntVector2 v ) {
		
		// Recomputes a static tile's side flags from its four neighbours and rebuilds it only when
		// they change; tile types other than Empty, Wall and Slant keep their shape and only lose
		// the flag.
		TileBasic tileNeedingRedirect = _gridTiles[v.x,v.y].staticTile;
		
		if( tileNeedingRedirect.tileType == TileId.Empty ) {
			// An Empty tile gets one flag for each neighbour that is dirt, a wall or an exit; a
			// neighbour that is an empty static tile, or any other kind, adds nothing.
			TileSet up = GetTile(v+IntVector2.up), right = GetTile(v+IntVector2.right),
					down = GetTile(v+IntVector2.down), left = GetTile(v+IntVector2.left);
			
			TileDirection dir = 0;
			
			if(  (hasDirtFacing(up, IntVector2.down)) ) {
				dir |= TileDirection._u000;
			} 
			
			if(	(hasDirtFacing(right, IntVector2.left)) ) {
				dir |= TileDirection._0r00;
			} 
			
			if(	(hasDirtFacing(down, IntVector2.up)) ) {
				dir |= TileDirection._00d0;
			}
			
			if(	(hasDirtFacing(left, IntVector2.right)) ) {
				dir |= TileDirection._000l;
			}

			TileDirection newdir = dir;

			// A tile with all four neighbours solid is given the _urdlh variant instead of _urdl.
			if ( newdir == TileDirection._urdl ) {
				newdir = TileDirection._urdlh;
			}
			
			// Are we switching on the dirt tile?  If so do this:
			if( (tileNeedingRedirect.direction != newdir) ) {
				// SetTile builds a new static tile here, so the flag cleared at the end is the new
				// tile's.
				SetTile( v, TileId.Empty, newdir );
			}
		
		} else if( tileNeedingRedirect.tileType == TileId.Wall ) {
			
			TileSet up = GetTile(v+IntVector2.up), right = GetTile(v+IntVector2.right),
					down = GetTile(v+IntVector2.down), left = GetTile(v+IntVector2.left);
			
			// Walls and slants each get one flag for each neighbour that is a solid,
			// non-destructible wall or a slant whose angle faces this tile.
			TileDirection dir = 0;
			
			if(  HasSolidWallFacing(up, IntVector2.down) ) {
				dir |= TileDirection._u000;
			} 
			
			if(	HasSolidWallFacing(right, IntVector2.left) ) {
				dir |= TileDirection._0r00;
			} 
			
			if(	HasSolidWallFacing(down, IntVector2.up) ) {
				dir |= TileDirection._00d0;
			}
			
			if(	HasSolidWallFacing(left, IntVector2.right) ) {
				dir |= TileDirection._000l;
			}
			
			if( tileNeedingRedirect.direction != dir ) {
				SetTile( v, TileId.Wall, dir );
			}
		
		} else if (tileNeedingRedirect.tileType == TileId.Slant) {
			
			TileSet up = GetTile(v+IntVector2.up), right = GetTile(v+IntVector2.right),
					down = GetTile(v+IntVector2.down), left = GetTile(v+IntVector2.left);
			
			TileDirection dir = 0;
			
			if(  HasSolidWallFacing(up, IntVector2.down) ) {
				dir |= TileDirection._u000;
			} 
			
			if(	HasSolidWallFacing(right, IntVector2.left) ) {
				dir |= TileDirection._0r00;
			} 
			
			if(	HasSolidWallFacing(down, IntVector2.up) ) {
				dir |= TileDirection._00d0;
			}
			
			if(	HasSolidWallFacing(left, IntVector2.right) ) {
				dir |= TileDirection._000l;
			}
			
			if ( tileNeedingRedirect.direction != dir ) {
				SetTile( v, TileId.Slant, dir );
			}
		}
	
		_gridTiles[v.x,v.y].staticTile.refine = false;
	}
	
	/// <summary>
	/// direction points from the neighbour back toward the tile being refined. Any wall counts
	/// unless it is destructible, and a slant counts only on the two sides its angle covers; for
	/// example, _0rd0 counts when asked with down or right.
	/// </summary>
	bool HasSolidWallFacing( TileSet tp, IntVector2 direction ) {
		if( tp.staticTile is TileWall ) {
			return !(tp.staticTile is TileWallDestructible);
		} else if( tp.staticTile is TileSlant ) {
			if( tp.staticTile.direction == TileDirection._0rd0 ) {
				if( direction == IntVector2.down ) { return true; }
				if( direction == IntVector2.right ) { return true; }
			} else if( tp.staticTile.direction == TileDirection._ur00 ) {
				if( direction == IntVector2.up ) { return true; }
				if( direction == IntVector2.right ) { return true; }
			} else if( tp.staticTile.direction == TileDirection._u00l ) {
				if( direction == IntVector2.up ) { return true; }
				if( direction == IntVector2.left ) { return true; }
			} else if( tp.staticTile.direction == TileDirection._00dl ) {
				if( direction == IntVector2.down ) { return true; }
				if( direction == IntVector2.left ) { return true; }
			} 
		}
		
		return false;
	} 
	
	/// <summary>
	/// Re-shapes the amoeba in the 3×3 block around v, clamped to the board.
	/// </summary>
	public void RefineAmoebaTiles( IntVector2 v ) {
		int endpointLeft = Mathf.Max( 0, v.x-1 );
		int endpointRight = Mathf.Min( gridSizeX-1, v.x+1 );
		int endpointTop = Mathf.Max( 0, v.y-1 );
		int endpointBottom = Mathf.Min( gridSizeY-1, v.y+1 );
		for( v.y = endpointTop; v.y <= endpointBottom; v.y++ ) {
			for( v.x = endpointLeft; v.x <= endpointRight; v.x++ ) {
				RefineAmoebaTile(v);
			}
		}
	}
	

	/// <summary>
	/// Passes the four-neighbour amoeba flags to each amoeba or amoeba body in the cell. An Empty
	/// cell with no amoeba that has amoeba on all four sides is filled with AmoebaGlop, and its
	/// neighbourhood is re-checked, so fully enclosed gaps fill in a chain; a filled cell is no
	/// longer Empty, so it is never converted twice.
	/// </summary>
	void RefineAmoebaTile( IntVector2 v ) {
		
		TileSet thisTile = _gridTiles[v.x, v.y];
		
		TileSet up = GetTile(v+IntVector2.up), right = GetTile(v+IntVector2.right),
				down = GetTile(v+IntVector2.down), left = GetTile(v+IntVector2.left);
		
		TileDirection dir = 0;
		
		if( HasAmoebaFacing(up, IntVector2.down) ) {
			dir |= TileDirection._u000;
		} 
		
		if( HasAmoebaFacing(right, IntVector2.left) ) {
			dir |= TileDirection._0r00;
		} 
		
		if( HasAmoebaFacing(down, IntVector2.up) ) {
			dir |= TileDirection._00d0;
		}
		
		if( HasAmoebaFacing(left, IntVector2.right) ) {
			dir |= TileDirection._000l;
		}
		
		TileDirection newdir = dir;
		
		bool hasAmoeba = false;
		foreach( TileDynamic dynTile in thisTile.dynamicTiles ) {
			if( dynTile.tileType == TileId.Amoeba ) {
				TileAmoeba tileAmoeba = dynTile.GetComponent<TileAmoeba>();
				if( tileAmoeba != null ) {
					hasAmoeba = true;
					tileAmoeba.RefineTile( newdir, false );
				}
			} else if( dynTile.tileType == TileId.AmoebaBody ) {
				TileAmoebaBody tileAmoebaBody = dynTile.GetComponent<TileAmoebaBody>();
				if( tileAmoebaBody != null ) {
					hasAmoeba = true;
					tileAmoebaBody.RefineTile( newdir, false );
				}
			}
		}
		if( !hasAmoeba && thisTile.staticTile.tileType == TileId.Empty && newdir == TileDirection._urdl ) {
			SetTile( v, TileId.AmoebaGlop, newdir );
			RefineAmoebaTiles(v);
		}
	}
	bool HasAmoebaFacing( TileSet tp, IntVector2 direction ) {
		if( tp.staticTile is TileAmoebaGlop ) { return true; }
		foreach( TileDynamic tile in tp.dynamicTiles ) {
			TileAmoeba amoeba = tile.GetComponent<TileAmoeba>();
			TileAmoebaBody amoebaBody = tile.GetComponent<TileAmoebaBody>();
			return amoeba != null || amoebaBody != null;
		}
		return false;
	}
	
	/// <summary>
	/// True for dirt, wall or exit static tiles; the direction argument does not change the result.
	/// </summary>
	bool hasDirtFacing( TileSet tp, IntVector2 dir ) {
		if( tp.staticTile is TileEmpty ) {
			return false;
		} else if( tp.staticTile is TileDirt ) {
			return true;
		} else if( tp.staticTile is TileWall ) {
			return true;
		} else if( tp.staticTile is TileEnd ) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Kills the static tiles, and the explodable dynamic tiles, in a square centred on pos,
	/// clipped to the board. halfSize = (size-1)/2, so size 3 covers 3×3, size 1 only pos, and an
	/// even size 4 also covers 3×3.
	/// </summary>
	public void ExplodeTiles(IntVector2 pos, int size) {
			IntVector2 it = new IntVector2();
			int halfSize = (size-1)/2;
			
			for (it.y = pos.y - halfSize; it.y <= pos.y + halfSize; it.y++ ) {
				for (it.x = pos.x - halfSize; it.x <= pos.x + halfSize; it.x++ ) {
					if ( ValidateTileCoords(it) ) {
						TileSet t = GetTile(it);
						// && binds tighter than ||: walls, slants, exits and teleports are spared,
						// except that a TileWallDestructible is always let through.
						if (!(t.staticTile is TileWall) && !(t.staticTile is TileSlant) && 
							!(t.staticTile is TileEnd) && !(t.staticTile is TileTeleport)
							|| (t.staticTile is TileWallDestructible) ) {
							// Static tiles are queued through Kill and later replaced by Empty in
							// ResolveKills, so the blast shows after each tile's death delay.
							Kill(t.staticTile, null);
							if( t.dynamicTiles != null ) {
								foreach ( TileDynamic dynamicTile in t.dynamicTiles ) {
									if( dynamicTile.canExplode ) {
										Kill(dynamicTile, null);
									}
								}
							}
						}
					}
				}
			}
	}
	
	/// <summary>
	/// Clears the same square as ExplodeTiles, though teleports are not spared here, and inserts
	/// tileType only in cells without any dynamic tile. The old static tile is only queued for
	/// removal, so the new tile can appear before that static tile is buried.
	/// </summary>
	public void SpawnTiles(IntVector2 pos, int size, TileId tileType) {
			IntVector2 it = new IntVector2();
			int halfSize = (size-1)/2;
			
			// Spawn tile at specific grid position
			for (it.y = pos.y - halfSize; it.y <= pos.y + halfSize; it.y++ ) {
				for (it.x = pos.x - halfSize; it.x <= pos.x + halfSize; it.x++ ) {
					if ( ValidateTileCoords(it) ) {
						TileSet t = GetTile(it);
						if(!(t.staticTile is TileWall) && !(t.staticTile is TileSlant) && 
							!(t.staticTile is TileEnd) || (t.staticTile is TileWallDestructible) ) {
							Kill(t.staticTile, null);
							
							// Only spawn if nothing else is there (even things traversible, like tokens)
							if(t.dynamicTiles == null || t.dynamicTiles.Count == 0) {
								TileBasic newTile = InsertTile( it, tileType );
								// A static type (e.g. Empty) inserts nothing, so there is nothing to show.
								if( newTile != null ) {
									newTile.TriggerAppearVFX();
								}
							}
						}
					}
				}
			}
	}

	public TilePlayer GetPlayer() {
		return _characterTileScript;
	}
	
	/// <summary>
	/// Grid dimensions come straight from the array, so they are only valid between InitLevel and
	/// DeinitLevel.
	/// </summary>
	public int gridSizeX { 
		get { 
			return _gridTiles.GetLength(0);
		} 
	}
	
	public int gridSizeY { 
		get { 
			return _gridTiles.GetLength(1);
		} 
	}
	
	// Score control functions.
	public void IncrementScore(int delta) {
		// Callers apply the score multiplier themselves; the total is clamped at zero.
		Results_Score += delta;
		// Stars follow from the clamped total: with thresholds 100/200/300, a score of 250 gives 2
		// stars and 300 or more gives 3.
		if( Results_Score < 0 ) {
			Results_Score = 0;
		}
		if( Results_Score >= _level.scoreThreshold[2]) {
			Results_Stars = 3;
		} else if( Results_Score >= _level.scoreThreshold[1]) {
			Results_Stars = 2;
		} else if( Results_Score >= _level.scoreThreshold[0]) {
			Results_Stars = 1;
		} else {
			Results_Stars = 0;
		}
	}

	public void SetMultiplier(float multiplier) {
		_scoreMultiplier = multiplier;
	}
	
	public void IncrementToken(int delta) {
		Results_Tokens += delta;
	}
	
	/// <summary>
	/// Opens the exit only on the increment that first reaches the target. For example, with 5
	/// needed, going from 4 to 5 turns the exit into End and plays the sound, while a later step
	/// from 5 to 6 fails the second test and does nothing.
	/// </summary>
	public void IncrementDiamonds(int delta) {
		Results_NumDiamonds += delta;
		
		// Show diamond door opening
		if ( Results_NumDiamonds >= _level.diamondsToComplete &&
			 Results_NumDiamonds - delta < _level.diamondsToComplete ) {
			
			SetTile (_endTileCoordinates, TileId.End);
			myHud.ShowDoorOpened();
			
			SoundManager.PlaySfx(DoorOpen);
		}
	}
	
	
	
	/// <summary>
	/// Uses the same threshold that opens the door in IncrementDiamonds.
	/// </summary>
	public bool CanEndLevel() {
		return Results_NumDiamonds >= _level.diamondsToComplete;
	}

	/// <summary>
	/// Switches to CompletedCooldown first, so the time bonus starts with the player's exit.
	/// </summary>
	public void EndLevel()
	{
		currentState = State.CompletedCooldown;

		_characterTileScript.ExitLevel ();
	}
	
	

	/// <summary>
	/// Writes the level's best stars and best score and checks world unlocks; prevStars ends up
	/// holding the number of stars gained by this run, not the old count.
	/// </summary>
	void SaveRecords() {
		int prevStars = 0;
		
		// Compare to prior record
		Controller controller = GetComponent<Controller>();
		string keyStars = controller.GetLevelFlow().GetStarsKey(controller.GetLevel());
		string keyScore = controller.GetLevelFlow().GetScoreKey(controller.GetLevel());
		
		// For example, a stored 1 with 3 earned gives prevStars 2 and stores 3; no improvement
		// leaves prevStars at 0; no record at all marks a first win and counts every star.
		if( PlayerPrefs.HasKey(keyStars) ) {
			if( PlayerPrefs.GetInt(keyStars) < Results_Stars ) {
				prevStars = Results_Stars - PlayerPrefs.GetInt(keyStars);
				PlayerPrefs.SetInt(keyStars, Results_Stars);
			}
		} else {
			Results_FirstWin = true;
			prevStars = Results_Stars;
			PlayerPrefs.SetInt(keyStars, Results_Stars);
		}
		
		// The high score shown is the larger of the top star threshold and the stored best, where
		// -1 means none; the stored best is replaced only when beaten.
		Results_LastHighScore = _level.scoreThreshold[2];
		int prevScore = PlayerPrefs.HasKey(keyScore) ?PlayerPrefs.GetInt(keyScore) : -1;
		if( Results_LastHighScore < prevScore ) {
			Results_LastHighScore = prevScore;
		}
		if ( prevScore < Results_Score ) {
			PlayerPrefs.SetInt(keyScore, Results_Score);
		}

		// Did completing the level unlock any world achievments?
		controller.RefreshTotalStars ();
		int totalStars = controller.StarsCollected;
		// totalStars - prevStars is the total before this run, so a cave is reported as newly
		// unlocked only when this run crossed its requirement. For example, with 10 required, 9
		// before and 2 gained, it unlocks and is reported.
		foreach (CaveInfo cave in _worldInfo.caves) {
			if (CaveInfo.IsStarUnlock (cave.type)) {
				if (totalStars >= cave.GetStarsRequired ()) {
					WorldsInfo.Unlock (cave.name);
					if (totalStars-prevStars < cave.GetStarsRequired()) {
						Results_NewWorldUnlocked = cave.displayName;
					}
				}
			}
		}
		// powerups earned are saved externally.
		PlayerPrefs.Save();
	}
	
	public bool WonLevel() {
		return currentState == State.Completed;
	}
	
	//
	// Mobile controls.
	public void SetGrabButtonState(bool grab) {
		_grabButtonPressed = grab;
	}
	
	public bool GetGrabButtonState() {
		return _grabButtonPressed;
	}
	
	public void SetDpadState(Vector2 dpad) {
		_dpadButtonPressed = dpad;
	}
	
	public Vector2 GetDpadState() {
		return _dpadButtonPressed;
	}
	
	//
	// Accessors for HUD.
	public float GetTimeToCompleteLevel() {
		return _level.timeToComplete;
	}
	/// <summary>
	/// Counts whole seconds and never goes below zero: with a limit of 60, an elapsed 61.5
	/// truncates to 61, gives -1 and is shown as 0.
	/// </summary>
	public int GetTimeLeft() {
		int res = (int)( _level.timeToComplete - (int)_elapsedTime );
		res = Mathf.Max(0, res);
		return res;
	}
	public int GetDiamonds() {
		return Results_NumDiamonds;
	}
	public int GetDiamondsToComplete()
	{
		return _level.diamondsToComplete;
	}
	public int GetScore() { 
		return Results_Score;
	}
	public int GetHighScore() {
		return Results_LastHighScore;
	}
	public int GetTokens() {
		return Results_Tokens;
	}
	public int GetStars() {
		return Results_Stars;
	}
	public bool IsFirstWin() {
		return Results_FirstWin;
	}
	public string NewWorldUnlocked() {
		return Results_NewWorldUnlocked;
	}

	/// <summary>
	/// Reports a kill only while time remains; once the clock has run out, Playing_Update reports
	/// the failure as "Out of Time" itself.
	/// </summary>
	public void ReportPlayerKilled( string killer ) {
		if( (int)_elapsedTime < _level.timeToComplete ) {
			Controller controller = GetComponent<Controller>();
			IntVector2 pos = _characterTileScript.tileGridPosition;
			FlurryListener.onLevelFail (_level.name, killer, pos.x, pos.y, controller.GetCave(), controller.GetLevel());
		}
	}

	/// <summary>
	/// Buys another minute by moving the clock back 60 s: an elapsed 120 on a 120 s level becomes
	/// 60, leaving 60 seconds. The grace request is stored for ContinueCooldown_Update to apply.
	/// </summary>
	public void RespawnPlayer (bool resetCounter)
	{
		_resetGraceCounter = resetCounter;
		_elapsedTime -= 60.0f;
		
		myHud.ResetClockAnimation();
		myHud.HideMessage ();
	}
	
	/// <summary>
	/// Clears a 3×3 area around the player with a pooled explosion effect, a camera shake and a
	/// sound; ExplodeTiles does the actual clearing.
	/// </summary>
	void DivineProtection() {

		GameObject _FX = ObjectPool.Instance.GetObjectForType("Dynamite_Explosion", false);
		_FX.transform.position = PlayerCharacter.transform.position;
		VFXUtils.PlayVFX(_FX);
		ExplodeTiles( PlayerCharacter.tileGridPosition, 3 );
		mainCamera.GetComponent<CameraController>().ExecuteCameraShake();
		SoundManager.PlaySfx("DE_Default/SFX/DY_Explode");

	}
}
