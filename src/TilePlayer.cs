/*
 * Turns touch, on-screen d-pad and controller input into one cardinal step per tile resolve, and
 * animates the character that takes it. ResolveInput zeroes the move and grab axes, then touch,
 * d-pad and controller each feed SetInputAxis. That method sends the vector to the grab axis while
 * grab is held and not masked, otherwise to the move axis, and snaps both to a unit direction.
 * OnResolveTilePosition reads those axes to step, to pass a slant's intermediate tile, or to grab
 * the neighbouring tile, so ResolveInput must run before it. OnAnimateTileFinish passes the same
 * axes to the animator, and _inputMask gates movement, grab and each powerup button.
 */
using UnityEngine;

public class TilePlayer : TileDynamic {
    /// <summary>
    /// Bit flags stored in _inputMask, where a set bit ignores that input. SPYGLASS gates the green
    /// button, which triggers FreeFloat.
    /// </summary>
    [System.Flags]
    public enum InputMask : uint {
        NONE = 0, // No input masks. No input is ignored
        MOVE = 1, // Ignore all player movement input
        GRAB = 1 << 1, // Ignore all player grab input
        SPYGLASS = 1 << 2, // Ignore spyglass?
        FREEZE = 1 << 3, // Ignore freeze powerup
        SCORE2X = 1 << 4, // Ignore score2x powerup
        DYNAMITE = 1 << 5, // Ignore dynamite powerup
    }

    /// <summary>
    /// Bounds in seconds for the random delay before the next idle animation is picked.
    /// </summary>
    private const float _idleStateMin = 2.0f;
    private const float _idleStateMax = 5.0f;
    /// <summary>
    /// Seconds without a tile change before CheckForHint runs.
    /// </summary>
    private const float _timeToWaitForHint = 3f;

    /// <summary>
    /// Base touch tuning. The deadzones and SlideSize are fractions of the smaller screen side,
    /// while SlideDragSpeed is the share of the control size that the touch anchor moves per call.
    /// </summary>
    public const float SlideDragSpeed = 0.2f;
    public const float SlideDeadzoneWhileMoving = 0.2f;
    public const float SlideDeadzone = 0.01f;
    public const float SlideSize = 0.02f;
    public const float ThumbDelta = 0.13f;

    /// <summary>
    /// Set by CalculateTouchControlSizeForScreenSize, and it shrinks the touch sizes on larger
    /// screens.
    /// </summary>
    public float touchScale = 1f;

    private float _dragSpeed = SlideDragSpeed;
    private float touchDeadzoneWhileMoving = SlideDeadzoneWhileMoving;
    private float touchDeadzone = SlideDeadzone;
    public float touchControlScreenSize = 0.13f;

    public float touchThumbDelta = 0.02f;
    /// <summary>
    /// Anchor of the current slide in screen pixels, which trails the finger instead of staying
    /// where the touch began.
    /// </summary>
    private Vector2 _touchStart = Vector2.zero;
    /// <summary>
    /// Walking and grab directions for this input pass. ResolveInput zeroes both first, and after
    /// SetInputAxis each one is a unit vector along one axis or zero.
    /// </summary>
    private Vector2 _inputMoveAxis = Vector2.zero;
    private Vector2 _grabMoveAxis = Vector2.zero;
    /// <summary>
    /// The direction chosen on the previous slide sample, which decides when a perpendicular drag
    /// may switch axis.
    /// </summary>
    private Vector2 _touchDirection = Vector2.zero;

    public Vector2 GrabAxis
    {
        get { return _grabMoveAxis; }
    }

    public Vector2 MoveAxis
    {
        get
        {
            return _stableMoveAxis;
        }
    }

    public Vector2 TouchStart
    {
        get { return _touchStart; }
    }

    public Vector2 TouchDirection
    {
        get { return _touchDirection; }
    }

    public void IgnoreInputs(InputMask ignore)
    {
        // Replaces the whole mask instead of adding to it, so IgnoreInputs(InputMask.NONE) turns
        // every input back on.
        _inputMask = (uint)ignore;
    }

    public void IgnoreInputsExcept(InputMask exception)
    {
        // 63 has all six flag bits set, and subtracting the exception clears its bits. For
        // example, IgnoreInputsExcept(MOVE) leaves 62, which blocks everything except movement.
        _inputMask = 63;
        _inputMask -= (uint)exception;
    }

    public bool Touching
    {
        get { return _touching; }
    }

    public int GrabUsed
    {
        get { return _grabUsed; }
    }

    /// <summary>
    /// Multiplier on the combo bonus, set from a character's combo power in EnterLevel.
    /// </summary>
    private float _comboMult = 1.0f;
    /// <summary>
    /// Combo step. It resets to 0 when more than a second passes between pickups, and it grows by
    /// one per pickup up to the world's maxDiamondCombo.
    /// </summary>
    private int CollectionExcitement = 0;
    private float _lastCollectionTime;
    private Animator Anim;
    private float _idleStateChangeTime;
    private bool _grabAnimTrigger = false;
    public GameObject Score2xVFX;
    public GameObject DynamiteTriggerVFX;
    public GameObject FreezeTriggerVFX;
    public GameObject Score2xTriggerVFX;
    public GameObject FreeFloatTriggerVFX;
    public GameObject GrabIndicator;
    /// <summary>
    /// Snapshot of the move axis taken in OnResolveTilePosition and returned by MoveAxis.
    /// </summary>
    private Vector2 _stableMoveAxis;
    private GameObject _skin;
    private uint _inputMask = 0;
    private float _lastMoveTime;
    private bool _shownHint = false;
    private bool _touching = false;
    /// <summary>
    /// Counts grabs, at most once per pending grab animation trigger.
    /// </summary>
    private int _grabUsed = 0;

	void Awake() {
		isFreeFloat = true;

        // Scales the touch sizes to the screen before any input is read.
        CalculateTouchControlSizeForScreenSize();
	}
    // Use this for initialization
    protected override void Start() {
        base.Start();

        Character.CharacterInfo info = CharacterManager.GetInstance().CurCharacterInfo;
        // The skin prefab is chosen by the selected character's prefab name under the Resources
        // folder.
        GameObject prefab = Resources.Load("DE_Default/Prefabs/" + info.prefab) as GameObject;

        _skin = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
        // Parenting the skin makes it follow the player, and it lets the GetComponentInChildren
        // call below find an Animator on the skin.
        _skin.transform.parent = this.transform;

        Anim = this.gameObject.GetComponentInChildren(typeof(Animator)) as Animator;
        _grabAnimTrigger = false;
        GrabIndicator.SetActive(false);

        SetIdleState();

        _lastMoveTime = Time.time;
        _inputMask = 0;

        _grabUsed = 0;
    }

    protected override void OnDestroy()
    {
        Destroy(_skin.gameObject);
        _skin = null;
        base.OnDestroy();
    }

    public void CalculateTouchControlSizeForScreenSize() {
    	// Reset the dpi adjusted values
    	_dragSpeed = SlideDragSpeed;
    	touchDeadzoneWhileMoving = SlideDeadzoneWhileMoving;
    	touchDeadzone = SlideDeadzone;
    	touchControlScreenSize = SlideSize;
    	touchThumbDelta = ThumbDelta;
    	
    	// Screen.dpi is 0 when Unity cannot tell the density, and in that case the base values
    	// stay unscaled.
    	if(Screen.dpi > 0) {
    		float width = (float)Screen.width / Screen.dpi;
    		float height = (float)Screen.height / Screen.dpi;
    		
			// Diagonal in inches. Below 5 inches nothing shrinks; above it the scale is 5 /
			// diagonal, floored at 0.33. For example, 2048x1536 at 256 dpi is 8x6 inches, a
			// 10-inch diagonal, which gives a scale of 0.5.
			float diagonalSize = Mathf.Sqrt(width * width + height * height);
			if(diagonalSize < 5f) {
				touchScale = 1f;
			}
			else {
				touchScale = 5f / diagonalSize;

				// Make sure the touch scale is never too small
				touchScale = Mathf.Max(touchScale, 0.33f);
			}
	
			
			// _dragSpeed stays unscaled because it is a share of the control size, which is
			// already scaled.
			touchControlScreenSize 		*= touchScale;
			touchDeadzone 				*= touchScale;
			touchDeadzoneWhileMoving 	*= touchScale;
			touchThumbDelta 			*= touchScale;
    	}
    }
    private void SetIdleState() {
        // Random.Range with ints excludes 100, so it gives 0 to 99. Values 0-4 pick Idle1, 5-24
        // Idle2 and 25-49 Idle3, and the other half fire no trigger.
        int idleVariation = UnityEngine.Random.Range(0, 100);
        // The next pick comes 2 to 5 seconds later, and OnAnimateTileFinish checks for it.
        _idleStateChangeTime = Time.time + UnityEngine.Random.Range(_idleStateMin, _idleStateMax);

        if(Anim != null) {
            if(idleVariation < 5) { // 5%
                Anim.SetTrigger("Idle1");
            }
            else if (idleVariation < 25) { // 20%
                Anim.SetTrigger("Idle2");
            }
            else if (idleVariation < 50) { // 25%
                Anim.SetTrigger("Idle3");
            }
        }
    }
    public void CreateScoreBubble(int score, Vector3 pos, int bonus, int maxBonus, int multiplier)
    {
        BubbleManager.GetInstance().CreateScoreBubble(score, pos, bonus, maxBonus, multiplier);
    }
    public void CreateTokenBubble(Vector3 pos)
    {
        BubbleManager.GetInstance().CreateTokenBubble(pos);
    }

    private string DieSound = "DE_Default/SFX/DE_Die_002";    
    private string[] CollectSoundClips = {
		"DE_Default/SFX/DE_PickUp_Simple007-03",
		"DE_Default/SFX/DE_PickUp_Simple007-04",
		"DE_Default/SFX/DE_PickUp_Simple007-05",
		"DE_Default/SFX/DE_PickUp_Simple007-06",
		"DE_Default/SFX/DE_PickUp_Simple007-M001",
		"DE_Default/SFX/DE_PickUp_Simple007-M002"
	};
    public void OnCollectDiamond(TileDiamond t)
    {
        // Pickups more than a second apart end the combo.
        if (Time.time - _lastCollectionTime > 1.0f)
        {
            CollectionExcitement = 0;
        }
        _lastCollectionTime = Time.time;
        int mult = (int)controller.ScoreMultiplier;

        // Example: a 10-point diamond at combo step 2, with _comboMult 1 and multiplier 2, scores
        // (10 + 200) * 2 = 420, and the bubble shows 20 base and 400 bonus.
        int score = (t.GetPoints() + (int)( CollectionExcitement * 100 * _comboMult)) * mult;

        // Passes the number of collect clips as the bubble's maxBonus argument.
        CreateScoreBubble(t.GetPoints() *mult, t.transform.position, (int)(CollectionExcitement * 100 * mult*_comboMult), CollectSoundClips.Length, mult);
        controller.IncrementScore(score);
        controller.IncrementDiamonds(1);

        // The clip rises with the combo step and stays on the last clip from step 5 onward.
        SoundManager.PlaySfx(CollectSoundClips[Mathf.Min(CollectionExcitement, CollectSoundClips.Length-1)], 0.4f);


        // The step is raised only after scoring, so the first pickup of a combo earns no bonus.
        if (CollectionExcitement < controller.WorldInfo.maxDiamondCombo)
        {
            CollectionExcitement++;
        }

    }

    public void OnCollectToken()
    {
        CreateTokenBubble(transform.position);
        controller.IncrementToken(1);
    }

    void SetInputAxis(Vector2 axis)
    {
        // Grab held (and not ignored) routes the axis to grab movement; otherwise it drives walking.
        bool bGrabInput = (InputManager.GetButton("Grab") || controller.GetGrabButtonState()) && (_inputMask & (uint)InputMask.GRAB) == 0;

        if (bGrabInput)
        {
            GrabIndicator.SetActive(true);
            _grabMoveAxis = axis;
        }
        else
        {
            GrabIndicator.SetActive(false);
            _inputMoveAxis = axis;
        }
        // Snaps both axes to a single unit direction, not only the one just set.
        ClampMoveAxis();
    }

    private void TouchMethodMostSignificant(Vector2 currPosition) {
        // Only the slide scheme reads touches here, while the d-pad scheme goes through
        // ResolveVirtualDpadInput.
        if(controller.Controls == GameController.ControlsConfiguration.SLIDE) {
            Vector2 touchResult = Vector2.zero;
            // Fractions become pixels of the smaller screen side. On a 1080-pixel side with scale
            // 1, the control is 21.6 px and the deadzone 10.8 px.
            float touchControlSize = touchControlScreenSize * Mathf.Min(Screen.width, Screen.height);
            float touchDeadzone = this.touchDeadzone * Mathf.Min(Screen.width, Screen.height);
            float touchDeadzoneWhileMoving = this.touchDeadzoneWhileMoving * Mathf.Min(Screen.width, Screen.height);
            
            Vector2 dragVector = (currPosition) - _touchStart;
            
            // Drag Code - The very first time the start of the touch will move pretty fast, then slow down
            if(dragVector.sqrMagnitude > (touchControlSize*touchControlSize)) {
            	dragVector.Normalize();

            	// Move the touch start almost where the touch was
            	_touchStart += dragVector * touchControlSize * _dragSpeed;
            	
            	// Recalculate the new drag vector
            	dragVector = (currPosition) - _touchStart;
            }
            
            // Clamp to deadzone for the first set of touches
            if(dragVector.sqrMagnitude < (touchDeadzone*touchDeadzone)) {
            	dragVector = Vector2.zero;
            }
            
            touchResult = dragVector;
            
            if(_touchDirection == Vector2.zero) {
            	// Zero axis do-nothing
            }
            else if(Mathf.Abs(_touchDirection.x) > 0) {
            	// This axis' x is the magnitude going right left
            	// Free up the y
            	if(Mathf.Abs(touchResult.y) > touchDeadzoneWhileMoving) {
            		// A drag across the current direction that passes the moving deadzone switches
            		// to that axis at once. In the example above, it also moves the anchor to
            		// (21.6 - 10.8) / 2 = 5.4 px behind the finger.
            		touchResult = Vector2.up * Mathf.Sign(touchResult.y);
            		
            		// Clamp the diff at 0.5*(size-deadzone)
            		_touchStart = currPosition - (touchResult * (touchControlSize - touchDeadzone) / 2f);
            	}
            }
            else if(Mathf.Abs(_touchDirection.y) > 0) {
            	// This axis's y is the magnitude going up down.
            	// Free up the x
            	if(Mathf.Abs(touchResult.x) > touchDeadzoneWhileMoving) {
            		touchResult = Vector2.right * Mathf.Sign(touchResult.x);
            		
            		// Clamp the diff at 0.5*(size-deadzone)
            		_touchStart = currPosition - (touchResult * (touchControlSize - touchDeadzone) / 2f);
            	}
            }            
            
            // Snaps to the dominant axis. Ties go to the vertical, and a zero drag stays zero.
            if(Mathf.Abs(touchResult.x) > Mathf.Abs(touchResult.y)) {
                touchResult.y = 0;
                touchResult.x = 1f * Mathf.Sign(touchResult.x);
            }
            else {
                touchResult.x = 0;
                touchResult.y = (touchResult.y == 0) ? 0f : 1f * Mathf.Sign(touchResult.y);
            }
            
            // Kept so that the next sample knows the current axis.
            _touchDirection = touchResult;
            SetInputAxis(touchResult);
        }
    }

    void ResolveVirtualDpadInput() {
        // Runs only in the d-pad scheme, and its state goes through the same routing as touch.
        if(controller.Controls == GameController.ControlsConfiguration.DPAD) {
            SetInputAxis(controller.GetDpadState());
        }
    }

    void ResolveTouchInput() {
        _touching = false;
        // Touch samples
        if (InputManager.GetInstance().Touching)
        {
            _touching = true;
            if(InputManager.GetInstance().Pressed) {
                // Initialize the first touch position;
                _touchStart = InputManager.GetInstance().TouchPosition;
                
                // Reset the last direction for clean results
                _touchDirection = Vector2.zero;
            }
            
            Vector2 currPosition = InputManager.GetInstance().TouchPosition;
            
            // Platformer controls: 1st sample is most significant and 2nd/3rd sample can affect less significant axis
            TouchMethodMostSignificant(currPosition);
        }
    }

    void ResolveControllerInput() {
    	
        bool bGrabInput = false;

        // The grab button counts from the controller or from the on-screen button, unless it is
        // masked. This is the same test as in SetInputAxis, so the routing below matches it.
        bGrabInput = InputManager.GetButton("Grab");
        bGrabInput |= controller.GetGrabButtonState();
        bGrabInput &= (_inputMask & (uint)InputMask.GRAB) == 0;

        // Get Input
        if (bGrabInput)
        {
            _grabMoveAxis.x += InputManager.GetAxis("Horizontal");
            _grabMoveAxis.y += InputManager.GetAxis("Vertical");
        }
        else
        {
            // Controller axes add to whatever touch or d-pad left in the axis during this pass,
            // and ClampMoveAxis then snaps the sum.
            _inputMoveAxis.x += InputManager.GetAxis("Horizontal");
            _inputMoveAxis.y += InputManager.GetAxis("Vertical");
        }
                
        bool bInvokePowerup;
        
        // Each coloured button fires its powerup only while its mask bit is clear, and
        // TriggerPowerup makes the remaining checks.
        bInvokePowerup = InputManager.GetButtonDown("PowerupBlue");
        if (bInvokePowerup && (_inputMask & (uint)InputMask.FREEZE) == 0)
        {
            TriggerPowerup(TileId.StopTime);
        }

        bInvokePowerup = InputManager.GetButtonDown("PowerupYellow");
        if (bInvokePowerup && (_inputMask & (uint)InputMask.SCORE2X) == 0)
        {
            TriggerPowerup(TileId.Score2x);
        }

        bInvokePowerup = InputManager.GetButtonDown("PowerupRed");
        if (bInvokePowerup && (_inputMask & (uint)InputMask.DYNAMITE) == 0)
        {
            TriggerPowerup(TileId.Dynamite);
        }

        bInvokePowerup = InputManager.GetButtonDown("PowerupGreen");
        if (bInvokePowerup && (_inputMask & (uint)InputMask.SPYGLASS) == 0)
        {
            TriggerPowerup(TileId.FreeFloat);
        }

        if(InputManager.GetButtonDown("Pause") && UIController.GetInstance().CanPause())
        {
            InputManager.Consume("Pause");
            UIController.GetInstance().Pause();
        }

        if (bGrabInput)
        {
            SetInputAxis(_grabMoveAxis);
        }
        else
        {
            SetInputAxis(_inputMoveAxis);
        }
    }

    public void ResolveInput()
    {
        // Cleared on every pass, so a pass with no input, or one outside Playing, leaves the
        // player still.
        _inputMoveAxis = Vector2.zero;
        _grabMoveAxis = Vector2.zero;

		// Input is read only during play with time running. Touch goes first, then the d-pad, then
		// the controller, which adds to what the earlier ones wrote.
		if(controller.currentState == GameController.State.Playing && Time.timeScale > 0) {
            // Resolve Touch Input
            ResolveTouchInput();
            ResolveVirtualDpadInput();
            ResolveControllerInput();
		}
    }
    private void ClampMoveAxis()
    {
        // Keeps the larger component as ±1. Equal nonzero components pick the vertical, and (0,0)
        // stays (0,0); for example, (0.4, -0.7) becomes (0, -1).
        if (Mathf.Abs(_inputMoveAxis.x) > Mathf.Abs(_inputMoveAxis.y))
        {
            _inputMoveAxis.y = 0;
            _inputMoveAxis.x = 1f * Mathf.Sign(_inputMoveAxis.x);
        }
        else
        {
            _inputMoveAxis.x = 0;
            _inputMoveAxis.y = (_inputMoveAxis.y == 0) ? 0f : 1f * Mathf.Sign(_inputMoveAxis.y);
        }

        // The grab axis follows the same rule.
        if (Mathf.Abs(_grabMoveAxis.x) > Mathf.Abs(_grabMoveAxis.y))
        {
            _grabMoveAxis.y = 0;
            _grabMoveAxis.x = 1f * Mathf.Sign(_grabMoveAxis.x);
        }
        else
        {
            _grabMoveAxis.x = 0;
            _grabMoveAxis.y = (_grabMoveAxis.y == 0) ? 0f : 1f * Mathf.Sign(_grabMoveAxis.y);
        }
    }

    protected override IntVector2 OnResolveTilePosition() {
        bool bIsGrabRelated = false;
        IntVector2 myPosition = tileGridPosition;

        //If we are not allowed to move
        if ((_inputMask & (uint)InputMask.MOVE) != 0) return myPosition;

        IntVector2 tryNextPosition = IntVector2.zero;
        // Snapshot for MoveAxis, taken before any move is tried.
        _stableMoveAxis = _inputMoveAxis;
        // Horizontal is tested first. A step counts only if the destination accepts the player;
        // otherwise tryNextPosition stays zero.
        if (Mathf.Abs(_inputMoveAxis.x) > 0.5f)
        {
            IntVector2 nextPosition = controller.GetDestinationForDirection(this, IntVector2.right * (int)Mathf.Sign(_inputMoveAxis.x));
            if (CheckIfSelfCanMoveToPosition(nextPosition))
            {
                tryNextPosition = nextPosition - tileGridPosition;
            }
        }
        else if (Mathf.Abs(_inputMoveAxis.y) > 0.5f)
        {
            IntVector2 nextPosition = controller.GetDestinationForDirection(this, IntVector2.up * (int)Mathf.Sign(_inputMoveAxis.y));
            if (CheckIfSelfCanMoveToPosition(nextPosition))
            {
                tryNextPosition = nextPosition - tileGridPosition;
            }
        }
        
        // A grab overwrites the matching component with a unit offset and is not checked for
        // passability, and a vertical grab wins over a horizontal one.
        if(Mathf.Abs(_grabMoveAxis.y) > 0.5f) {
            tryNextPosition.y = (int)Mathf.Sign(_grabMoveAxis.y);
            bIsGrabRelated = true;
        }
        else if(Mathf.Abs(_grabMoveAxis.x) > 0.5f) {
            tryNextPosition.x = (int)Mathf.Sign(_grabMoveAxis.x);
            bIsGrabRelated = true;
        }
        if (tryNextPosition != IntVector2.zero)
        {
            IntVector2 nextPosition = tileGridPosition + tryNextPosition;
            TileSet nextTile = controller.GetTile(nextPosition);
            TileSet interTile = null;

            bool canMove = true;
            
            // On a slant, the move must also pass the slant's intermediate tile for that
            // direction. If that tile is blocked, neither a step nor a grab happens.
            TileSet mytile = controller.GetTile(this.tileGridPosition);
            if(mytile.staticTile is TileSlant) {
                TileSlant slant = mytile.staticTile as TileSlant;
                IntVector2 intermediatePosition = slant.GetIntermediateTile(tryNextPosition);
                
                interTile = controller.GetTile(intermediatePosition);
                
                canMove = CheckIfSelfCanMoveToTileSet(interTile);
                
            }
            
            if(canMove) {

                if(!bIsGrabRelated) {
	                // The result of the intermediate move is ignored, and only entering nextTile
	                // changes the returned position.
	                if(interTile != null) {
	                    TryMovingSelfToTileSet(interTile);
	                }
                    if(TryMovingSelfToTileSet(nextTile)) {
                        myPosition = nextPosition;
                    }
                }
                else {
                	// A grab never moves the player. Instead, the target tile's static tile and
                	// each dynamic tile on it receive OnGrab.
                	TileSet grabTile = controller.GetTile(nextPosition);
                	grabTile.staticTile.OnGrab(this);
                    // Copied to an array so that OnGrab handlers can change the tile's list
                    // without disturbing the loop.
                    TileDynamic[] list = grabTile.dynamicTiles.ToArray();
                    for (int i = 0; i < list.GetLength(0); i++)
                    {
                        var dynamic = list[i];
                        dynamic.OnGrab(this);
                    }
                    // _grabAnimTrigger stays set until OnAnimateTileFinish fires the animation, so
                    // repeated grabs in between count once.
                    if(!_grabAnimTrigger) {
                        _grabUsed++;
                    }
                    _grabAnimTrigger = true;
                }
            }
        }
        else if(_tileGridPositionNext != _tileGridPosition) {
            myPosition = _tileGridPositionNext;
        }
                
        // Any change of tile restarts the hint timer, and three seconds without one lets
        // CheckForHint run.
        if(myPosition != tileGridPosition) {
            _lastMoveTime = Time.time;
        }
        if(Time.time > (_lastMoveTime + _timeToWaitForHint)) {
            CheckForHint();
        }
        
        return myPosition;
    }

    protected override void OnAnimateTileFinish(Vector2 positionDelta) {
        // Sign of the horizontal step. The skin turns to a yaw of -30 degrees for rightward moves
        // and +30 for leftward ones, and returns to 0 otherwise.
        float axis = (positionDelta.x == 0) ? 0 : Mathf.Sign(positionDelta.x);

        if (_skin != null)
        {
            Vector3 rot = _skin.transform.localEulerAngles;
            rot.y = -axis * 30;
            _skin.transform.localEulerAngles = rot;
        }
        if(Anim != null) {
            // Rounds away from zero, so 0.3 becomes 1 and -0.3 becomes -1, and any nonzero
            // component reaches the animator as ±1.
            Vector2 modifiedMoveAxis = _inputMoveAxis;
            if(modifiedMoveAxis.x > 0) {
                modifiedMoveAxis.x = Mathf.Ceil(modifiedMoveAxis.x);
            }
            else {
                modifiedMoveAxis.x = Mathf.Floor(modifiedMoveAxis.x);
            }
            if(modifiedMoveAxis.y > 0) {
                modifiedMoveAxis.y = Mathf.Ceil(modifiedMoveAxis.y);
            }
            else {
                modifiedMoveAxis.y = Mathf.Floor(modifiedMoveAxis.y);
            }
            Anim.SetInteger("MoveX", (int)modifiedMoveAxis.x);
            Anim.SetInteger("MoveY", (int)modifiedMoveAxis.y);
            Anim.SetInteger("GrabX", (int)_grabMoveAxis.x);
            Anim.SetInteger("GrabY", (int)_grabMoveAxis.y);
            Anim.SetBool("IsMoving",  modifiedMoveAxis.x != 0 || modifiedMoveAxis.y != 0 || _grabMoveAxis.x != 0 || _grabMoveAxis.y != 0);

            // Fires the grab animation once per grab and clears the flag that limits _grabUsed.
            if(_grabAnimTrigger) {
                Anim.SetTrigger("Grab");
                _grabAnimTrigger = false;
            }

            if (Time.time > _idleStateChangeTime)
            {
                SetIdleState();
            }
        }
    }

	// Did someone move into this tile?
	public override bool CanOtherMoveIntoSelf(TileDynamic mover) {
		// A falling tile may enter only while it is falling from the tile directly above. Every
		// other mover may enter, and so may null.
		if(mover != null) {
            TileFalling fallingSelector = mover as TileFalling;
            if (fallingSelector != null)
            {
                if(fallingSelector.isFalling && fallingSelector.tileGridPosition == (tileGridPosition + IntVector2.up)) {
                    return true;
                }
                
                return false;
            }
				
			return true;
		}
		return true;
    }

    protected override float OnKilled()
    {
        GrabIndicator.SetActive(false);
        SoundManager.PlaySfx(DieSound);
        // Death ends the level by setting the Failed state, and the base OnKilled is not called.
        controller.currentState = GameController.State.Failed;
        return 0;
    }

    public void Revive() {
        // Only the yaw and the killed flag are reset here.
        Vector3 rot = transform.localEulerAngles;
        rot.y = 0;
        transform.localEulerAngles = rot;

        _killed = false;
    }

    public void EnterLevel() {
        Character.CharacterInfo info = CharacterManager.GetInstance().CurCharacterInfo;
        if (info.powerType == "move")
        {
            // powerValue is a percentage string, so "120" multiplies speed by 1.2, and each call
            // multiplies again. float.Parse throws on text that is not a number.
            float mod = float.Parse(info.powerValue) / 100;
            speed *= mod;
        }

        if (info.powerType == "combo")
        {
            // For example, "150" sets the combo bonus multiplier to 1.5.
            _comboMult = float.Parse(info.powerValue) / 100;
        }
    }
    public void ExitLevel() {
        Anim.SetTrigger("LevelComplete");
    }
    
    public bool TriggerPowerup(TileId type)
    {
        bool bDoDynamiteEffectAnyway = true;
        // Fails when the power-up manager reports the type as unavailable, when the inventory
        // holds none, or outside Playing.
        if (!GameController.GetInstance().GetPowerUpManager().IsAvailable(type))
        {
            return false;
        }
        if (InventoryManager.GetInstance().GetItemCount(type) > 0 && controller.currentState == GameController.State.Playing)
        {
            
            if(type == TileId.Dynamite) {
                // Don't trigger dynamite if a stick is in front of us
                TileSet nextTile = controller.GetTile(tileGridPositionNext);
                // A dynamite stick on the next tile blocks the trigger entirely: no effect plays,
                // nothing is used or consumed, and false is returned.
                if(nextTile.dynamicTiles != null) {
                    for(int i = 0; i < nextTile.dynamicTiles.Count; ++i) {
                        if(nextTile.dynamicTiles[i] is TileDynamiteStick) {
                            bDoDynamiteEffectAnyway = false;
                        }
                    }
                }
            }
                
            // Play powerup FX
            if(bDoDynamiteEffectAnyway) {
                if (type == TileId.Dynamite && DynamiteTriggerVFX != null)
                {
                    VFXUtils.PlayVFX(DynamiteTriggerVFX);
                }
                else if (type == TileId.StopTime && FreezeTriggerVFX != null)
                {
                    VFXUtils.PlayVFX(FreezeTriggerVFX);
                }

                else if (type == TileId.Score2x && Score2xTriggerVFX != null)
                {
                    VFXUtils.PlayVFX(Score2xTriggerVFX);
                }
                else if (type == TileId.FreeFloat && FreeFloatTriggerVFX != null)
                {
                    VFXUtils.PlayVFX(FreeFloatTriggerVFX);
                }

                // Reports the trigger with the level name and grid position before the powerup is
                // used and one item is taken from the inventory.
                FlurryListener.onPowerupTrigger(type.ToString(), 
                                                controller.GetLevel().name, 
                                                tileGridPosition.x, 
                                                tileGridPosition.y);
                // Use the Powerup
                controller.GetPowerUpManager().Use(type);
                InventoryManager.GetInstance().ConsumeItem(type, 1);
                
                return true;
            }
        }
        return false;
    }
    
    public void CheckForHint() 
    {
        // The checks run until either the hint manager declines or a hint is shown, and both of
        // these set _shownHint.
        if (_shownHint)
        {
            return;
        }
        if(!HintManager.ShouldTriggerHint()) {
            _shownHint = true;
            return;
        }
        bool bEnableHint = false;
        // Short-circuits as soon as one direction is passable, so a hint loads only when the
        // player cannot move in any of the four directions.
        bEnableHint = bEnableHint || CheckIfSelfCanMoveToPosition(controller.GetDestinationForDirection(this, IntVector2.right));
        bEnableHint = bEnableHint || CheckIfSelfCanMoveToPosition(controller.GetDestinationForDirection(this, IntVector2.left));
        bEnableHint = bEnableHint || CheckIfSelfCanMoveToPosition(controller.GetDestinationForDirection(this, IntVector2.up));
        bEnableHint = bEnableHint || CheckIfSelfCanMoveToPosition(controller.GetDestinationForDirection(this, IntVector2.down));

        if(!bEnableHint) {
            // Enable hint!
            _shownHint = true;
            UIController.GetInstance().LoadHint();
            HintManager.HintTriggered();
        }
    }

    public bool IsGrabbing() {
        // True when the current input pass has set a nonzero grab direction.
        return (_grabMoveAxis.y != 0 || _grabMoveAxis.x != 0);
    }
}
