/*
 * Drives the in-game heads-up display. It mirrors score, diamonds, chests and the countdown clock
 * into labels, places the slide or D-pad thumb each frame, plays the hurry-up and cooldown cues,
 * and switches HUD parts between play and cooldown. Reset prepares a level. Start caches the
 * widgets' base depths, which the Deemphasize methods write back. Tapping a powerup with none in
 * inventory pauses time and starts a chain of store callbacks (price list, a yes/no popup, then
 * the purchase result), and that chain runs until one of its steps resumes time.
 */
using UnityEngine;

public class ScreenHUD : ScreenBase {
	
	/// <summary>
	/// StarsCollected at or above this value selects the short exit-opened message in
	/// ShowDoorOpened.
	/// </summary>
	public const int MIN_STARS_FOR_SHORT_MESSAGE = 20;
	
	public UILabel Score;
	public UILabel Diamonds;
	public UILabel Clock;
    
	public UIWidget Powerups;
	
    public UISprite PowerupBlue;
    public UISprite PowerupBlueIcon;
	public UILabel PowerupBlueLabel;
	
    public UISprite PowerupYellow;
    public UISprite PowerupYellowIcon;
    public UILabel PowerupYellowLabel;
	
    public UISprite PowerupRed;
    public UISprite PowerupRedIcon;
    public UILabel PowerupRedLabel;
	
    public UILabel PowerupGreenLabel;
    public UISprite PowerupGreen;
    public UISprite PowerupGreenIcon;
	
    public UISprite DiamondIcon;
    public UISprite ClockIcon;
    public UILabel ScoreLabel;
    public UISprite TreasureChestIcon;
	
	/// <summary>
	/// Limits HurryUpALot to one showing per level; only Reset clears it.
	/// </summary>
	private bool _hurryUpTriggered = false;
    
    public UILabel Message;
	
    public UISprite Star1;
    public UISprite Star2;
    public UISprite Star3;
    
    public UISprite Grab;
	
	public UIWidget ControlDirection;
	public UIWidget ControlArrow;
	public UISprite ControlArrowUp;
	public UISprite ControlArrowDown;
	public UISprite ControlArrowLeft;
	public UISprite ControlArrowRight;
	public UISprite ControlThumb;
	
	public UISprite Score2x;
	
	public Dpad Dpad;
	public UISprite DpadThumb;
	
	public UILabel TreasureChests;
	
	public ScoreBar ScoreMeter;

	public UILabel ContinueMessage;
	
	public AudioClip TimeUpSFX;
	public AudioClip[] HurryUpSFX;
	/// <summary>
	/// Next HurryUpSFX slot for TickTock; it wraps to 0 after the last clip and Reset sets it back
	/// to 0.
	/// </summary>
	private int _tickTockSoundIndex;
	
	/// <summary>
	/// SetForCooldown sets this and SetForGame clears it; while it is true, Update keeps the slide
	/// arrow hidden even during a touch.
	/// </summary>
	private bool _inCooldown = false;
	
	/// <summary>
	/// Product id and localization key for the pending store prompt. NoPowerUpInInventory sets them
	/// and the later price and purchase callbacks read them.
	/// </summary>
	private string _purchaseItem;
	private string _purchaseText;
	
	/// <summary>
	/// Depths captured in Start. The Emphasize methods add 1000 to a widget's depth and the
	/// Deemphasize methods assign these values back.
	/// </summary>
	private int _scoreBaseDepth;
	private int _diamondBaseDepth;
	private int _chestBaseDepth;
	private int _clockBaseDepth;
	private int _starBaseDepth;
	
	/// <summary>
	/// Last second that played a count-up sound in CooldownCountdown, so each value sounds only
	/// once; Reset sets it to 0.
	/// </summary>
	private int _cooldownSecondsPrev;
	
	/// <summary>
	/// Puts every readout into its zero state before the first frame. Reset with a zero diamond
	/// total makes the diamond label show a bare count.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		
		SetScore(0);
		SetDiamonds(0, 0);
		Reset(0, 0, 0, 0, 0);
		SetStars(0);
		HideMessage();
		GrabRelease();
		SetTreasureChests(0);
	}
	
	/// <summary>
	/// Runs after Awake, so the cached depths are the scene's own values before any Emphasize call.
	/// </summary>
	private void Start() {
		
		RefreshPowerUps();
		_scoreBaseDepth = Score.depth;
		_diamondBaseDepth = Diamonds.depth;
		_chestBaseDepth = TreasureChests.depth;
		_clockBaseDepth = Clock.depth;
		_starBaseDepth = Star1.depth;
		
		// Unsubscribed in OnDestroy, so a destroyed HUD stops receiving back presses.
		InputManager.backPressedEvent += ActionPause;
	}
	
	/// <summary>
	/// Shows each powerup button only if PowerUpManager reports it available, and sets its count
	/// label from the inventory, including counts of zero.
	/// </summary>
	public void RefreshPowerUps() {
		PowerUpManager powerUpManager = GameController.GetInstance().GetPowerUpManager();
		PowerupGreen.gameObject.SetActive(powerUpManager.IsAvailable( TileId.FreeFloat ));
		PowerupRed.gameObject.SetActive(powerUpManager.IsAvailable( TileId.Dynamite ));
		PowerupBlue.gameObject.SetActive(powerUpManager.IsAvailable( TileId.StopTime ));
		PowerupYellow.gameObject.SetActive(powerUpManager.IsAvailable( TileId.Score2x ));
		SetPowerupBlueLabel( InventoryManager.GetInstance().GetItemCount(TileId.StopTime) );
		SetPowerupYellowLabel( InventoryManager.GetInstance().GetItemCount(TileId.Score2x) );
		SetPowerupRedLabel( InventoryManager.GetInstance().GetItemCount(TileId.Dynamite) );
		SetPowerupGreenLabel( InventoryManager.GetInstance().GetItemCount(TileId.FreeFloat) );
	}
	
	/// <summary>
	/// Each frame the controller first receives a zero D-pad direction. Then either the slide arrow
	/// follows the touch or the D-pad thumb follows Dpad.ProcessUpdate.
	/// </summary>
	void Update() {
		
		if (UIController.GetInstance().InEditor()) {
			return;
		}
		
		Vector2 dpadDirection = Vector2.zero;
		
		GetController().SetDPad(Vector2.zero, false);
		
		// This direction drives the D-pad thumb; in slide mode the touch direction below replaces
		// it.
		dpadDirection = Dpad.ProcessUpdate();
		
		TilePlayer player = GameController.GetInstance().PlayerCharacter;
		Vector3 temp = player.TouchStart;

		// Slide mode with a finger down: the arrow is centred on the touch start and the thumb is
		// offset along the swipe.
		if (GameController.GetInstance().Controls == GameController.ControlsConfiguration.SLIDE && player.Touching == true) {
			
			ControlArrow.transform.position = UIController.GetInstance().TransformScreenPositionToUIScreenPosition(temp);

			// The offset is direction × touchThumbDelta × the arrow's scale. With direction (1,0),
			// a delta of 40 and a scale of 1.5, the thumb sits 60 units to the right.
			Vector2 delta = player.TouchDirection * player.touchThumbDelta * ControlArrow.transform.localScale.x;
			Vector3 position = new Vector3(delta.x, delta.y, 0f);
			ControlThumb.gameObject.transform.position = ControlArrow.transform.position + position;
			
			dpadDirection = player.TouchDirection;
			
			ControlArrowRight.enabled = false;
			ControlArrowLeft.enabled = false;
			ControlArrowUp.enabled = false;
			ControlArrowDown.enabled = false;
			
			// Only one arrow lights, and x takes precedence over y: a direction of (0.3, -0.9)
			// lights the right arrow, not the down one.
			if (dpadDirection.x > 0) {
				ControlArrowRight.enabled = true;
			} else if (dpadDirection.x < 0) {
				ControlArrowLeft.enabled = true;
			} else if (dpadDirection.y > 0) {
				ControlArrowUp.enabled = true;
			} else if (dpadDirection.y < 0) {
				ControlArrowDown.enabled = true;
			}
			
			bool visible = !_inCooldown;
			ControlArrow.gameObject.SetActive(visible);
		}
		else {
			
			// The D-pad thumb uses the same offset rule with the Dpad's scale, and the slide arrow
			// is hidden whenever no slide touch is active.
			Vector2 delta = dpadDirection * player.touchThumbDelta * Dpad.transform.localScale.x;
			Vector3 position = new Vector3(delta.x, delta.y, 0f);
			DpadThumb.gameObject.transform.position = Dpad.transform.position + position;
			
			ControlArrow.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Prepares the HUD for a new attempt. The clock shows the whole seconds of timeToComplete
	/// (45.9 shows "45"), and diamonds read 0/total. Messages, clock tweens, the 2x badge and the
	/// hurry-up state are cleared, all available powerups return, and the score bar receives the
	/// three star thresholds.
	/// </summary>
	public void Reset(float timeToComplete, int diamondsToComplete, int star1Threshold, int star2Threshold, int star3Threshold) {
		Clock.text = ( (int) timeToComplete ).ToString();
		Clock.color = Color.white;
		
		HideMessage();
		ResetClockAnimation();
		SetDiamonds(0, diamondsToComplete);
		
		_hurryUpTriggered = false;
		
		Score2x.enabled = false;
		
		_tickTockSoundIndex = 0;
		
		EnablePowerups(true, true, true, true);
		
		Dpad.Reset();
		
		// The slide arrow's size follows the player's touchScale, and Update also uses that scale
		// when it offsets the thumb.
		ControlArrow.gameObject.transform.localScale = Vector3.one * GameController.GetInstance().GetPlayer().touchScale;
		
		ScoreMeter.Reset(star1Threshold, star2Threshold, star3Threshold);
		
		ContinueMessage.enabled = false;
		_cooldownSecondsPrev = 0;
	}
	
	/// <summary>
	/// Any configuration other than DPAD gets slide controls.
	/// </summary>
	public void ResetControllerConfig(GameController.ControlsConfiguration config, bool dpadOnLeft) {
		if (config == GameController.ControlsConfiguration.DPAD) {
			SetupForVirtualDPadControls(dpadOnLeft);
		} else {
			SetupForSlideControls(dpadOnLeft);
		}
	}
	
	public void SetupForVirtualDPadControls(bool dpadOnLeft) {
		Dpad.gameObject.SetActive(true);
		SetupSides(dpadOnLeft);
	}
	
	public void SetupForSlideControls(bool dpadOnLeft) {
		Dpad.gameObject.SetActive(false);
		SetupSides(dpadOnLeft);
	}
	
	/// <summary>
	/// Powerups and the grab button are flipped with the negated flag, which puts them on the side
	/// opposite the D-pad.
	/// </summary>
	private void SetupSides(bool dpadOnLeft) {
		UIController.FlipWidget(Powerups, !dpadOnLeft);
		UIController.FlipWidget(Grab, !dpadOnLeft);
		UIController.FlipWidget(Dpad.gameObject.GetComponent<UIWidget>(), dpadOnLeft);
	}
	
	public void SetScore(int score) {
		Score.text = score.ToString();
		ScoreMeter.SetScore(score);
	}
	
	/// <summary>
	/// A total of 0 shows only the count: (3, 10) gives "3/10" and (3, 0) gives "3".
	/// </summary>
	public void SetDiamonds(int current, int total) {
		if (total == 0) {
			Diamonds.text = current.ToString();
		} else {
			Diamonds.text = current.ToString() + "/" + total.ToString();
		}
	}
	
	public void SetPowerupBlueLabel(int num) {
		PowerupBlueLabel.text = num.ToString();
	}
	
	public void SetPowerupYellowLabel(int num) {
		PowerupYellowLabel.text = num.ToString();
	}
	
	public void SetPowerupRedLabel(int num) {
		PowerupRedLabel.text = num.ToString();
	}
	
	public void SetPowerupGreenLabel(int num) {
		PowerupGreenLabel.text = num.ToString();
	}
	
	/// <summary>
	/// During CompletedCooldown only the text is updated. The cues fire at exact values: 19 calls
	/// HurryUp, 9 calls HurryUpALot and 0 calls TimesUp, so a clock that jumps past one of those
	/// values skips its cue.
	/// </summary>
	public void SetClock(int seconds, bool timeStopped) {
		
		if (GameController.GetInstance().currentState != GameController.State.CompletedCooldown) {

			if (seconds == 0)
			{
				TimesUp();
			}
			else if (seconds == 9)
			{
				HurryUpALot();
			}
			else if (seconds == 19)
			{
				HurryUp();
			}
			
			// Comparing against the text still on the label gives one tick per change of second:
			// after "16", repeated calls with 15 tick once. This check must stay before the text
			// is updated below.
			if (seconds <= 19 && seconds.ToString() != Clock.text) {
				TickTock();
			}
			
			// Cyan for stopped time takes priority over the red used below 20 seconds.
			if (timeStopped)
			{
				Clock.color = Color.cyan;
			}
			else if (seconds < 20)
			{
				Clock.color = Color.red;
			}
			else
			{
				Clock.color = Color.white;
			}
		}
		
		Clock.text = seconds.ToString();
	}
	
	/// <summary>
	/// This method has no guard, so each call restarts the slow one-second message pulse and every
	/// tween on the clock icon.
	/// </summary>
	public void HurryUp() {
		Message.enabled = true;
		Message.text = Localization.Get("STR_HUD_HURRYUP");
		
		UITweener tweener = Message.GetComponent<UITweener>();

		tweener.style = UITweener.Style.PingPong;
		tweener.duration = 1f;
		tweener.enabled = true;
		tweener.ResetToBeginning();
		
		UITweener[] clockTweeners = ClockIcon.GetComponents<UITweener>();
		for (int i = 0; i < clockTweeners.Length; ++i) {
			clockTweeners[i].enabled = true;
			clockTweeners[i].ResetToBeginning();
		}
	}
	
	/// <summary>
	/// Shows the same message with a faster 0.2 s pulse, once per level until Reset.
	/// </summary>
	public void HurryUpALot() {
		if (_hurryUpTriggered == false) {
			Message.enabled = true;
			Message.text = Localization.Get("STR_HUD_HURRYUP");
	        
			UITweener tweener = Message.GetComponent<UITweener>();
	
			tweener.style = UITweener.Style.PingPong;
			tweener.duration = .2f;
			tweener.enabled = true;
			tweener.ResetToBeginning();
			
			_hurryUpTriggered = true;
		}
	}
	
	/// <summary>
	/// Plays the message tween once instead of ping-pong, together with the time-up sound.
	/// </summary>
	public void TimesUp() {
		Message.enabled = true;
		Message.text = Localization.Get("STR_HUD_TIMESUP");
		
		UITweener tweener = Message.GetComponent<UITweener>();

		tweener.style = UITweener.Style.Once;
		tweener.duration = 1f;
		tweener.enabled = true;
		tweener.ResetToBeginning();
		
		SoundManager.PlaySfx(TimeUpSFX);
	}

	public void ShowDoorOpened() {
		Message.enabled = true;
		if ( this.GetController().StarsCollected >= MIN_STARS_FOR_SHORT_MESSAGE )
			Message.text = Localization.Get("STR_HUD_EXITOPENED_SHORT");
		else
			Message.text = Localization.Get("STR_HUD_EXITOPENED");
		
		UITweener tweener = Message.GetComponent<UITweener>();

		tweener.style = UITweener.Style.Once;
		tweener.duration = 1f;
		tweener.enabled = true;
		tweener.ResetToBeginning();
	}
	
	/// <summary>
	/// Checks for a missing tweener on Message; the show methods above do not make that check.
	/// </summary>
	public void HideMessage() {
		Message.enabled = false;
		
		UITweener tweener = Message.GetComponent<UITweener>();
		
		if (tweener != null) {
			tweener.enabled = false;
		}
	}
	
	/// <summary>
	/// Stops every clock-icon tween and returns the icon to unit scale and no rotation.
	/// </summary>
	public void ResetClockAnimation() {
		UITweener[] clockTweeners = ClockIcon.GetComponents<UITweener>();
		for (int i = 0; i < clockTweeners.Length; ++i) {
			clockTweeners[i].enabled = false;
			ClockIcon.transform.localScale = Vector3.one;
			ClockIcon.transform.localRotation = Quaternion.identity;
		}
	}
	
	/// <summary>
	/// Zero or less hides the continue message. The values 3, 2 and 1 each play their own count-up
	/// clip once, guarded by _cooldownSecondsPrev. Larger values only update the text, which starts
	/// with a line break.
	/// </summary>
	public void CooldownCountdown(int seconds) {
		if (seconds <= 0) {
			ContinueMessage.enabled = false;
		} else {
			ContinueMessage.enabled = true;
			ContinueMessage.text = "\n" + seconds.ToString();
			
			if (_cooldownSecondsPrev != seconds)
			{
				_cooldownSecondsPrev = seconds;
				
				if (seconds == 1)
				{
					SoundManager.PlaySfx("DE_Default/SFX/BDAud_CountUp01");
				}
				else if (seconds == 2)
				{
					SoundManager.PlaySfx("DE_Default/SFX/BDAud_CountUp02");
				}
				else if (seconds == 3)
				{
					SoundManager.PlaySfx("DE_Default/SFX/BDAud_CountUp03");
				}
			}
		}
	}
	
	public void SetStars(int numStars) {
	}
	
	public void SetTreasureChests(int chests) {
		TreasureChests.text = chests.ToString();
	}
	
	/// <summary>
	/// Tints the score and its label yellow while the 2x bonus is active, and white otherwise.
	/// </summary>
	public void SetScore2x(bool active) {
		
		Score2x.enabled = active;
		
		if (active == true) {
			Score.color = Color.yellow;
			ScoreLabel.color = Color.yellow;
		} else {
			Score.color = Color.white;
			ScoreLabel.color = Color.white;
		}
	}
	
	/// <summary>
	/// Pauses only when UIController allows it. The back button and OnApplicationPause both use
	/// this method.
	/// </summary>
	private void ActionPause()
	{
		if (UIController.GetInstance().CanPause()) {
			UIController.GetInstance().Pause();
		}
	}
	
	/// <summary>
	/// When the trigger fails, the store prompt opens only if the inventory is empty; a failure
	/// with items left does nothing here. The other three powerup actions follow the same pattern.
	/// </summary>
	private void ActionPowerupBlue()
	{
		bool activated = GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.StopTime);
		if (activated == true) {
			PowerupBlueIcon.GetComponent<TweenScale>().PlayForward();
			PowerupBlueIcon.GetComponent<TweenAlpha>().PlayForward();

		} else {
			
			if (InventoryManager.GetInstance().GetItemCount( TileId.StopTime ) <= 0)
			{
				NoPowerUpInInventory("STR_NO_POWER_UP_FREEZE", "Freezes");
			}
		}
	}
	
	private void ActionPowerupYellow()
	{
		bool activated = GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.Score2x);
		if (activated == true) {
			PowerupYellowIcon.GetComponent<TweenScale>().PlayForward();
			PowerupYellowIcon.GetComponent<TweenAlpha>().PlayForward();

		} else {
			
			if (InventoryManager.GetInstance().GetItemCount( TileId.Score2x ) <= 0)
			{
				NoPowerUpInInventory("STR_NO_POWER_UP_SCOREX2", "ScoreX2s");
			}
		}
	}
	
	private void ActionPowerupRed() {
		bool activated = GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.Dynamite);
		if (activated == true) {
			PowerupRedIcon.GetComponent<TweenScale>().PlayForward();
			PowerupRedIcon.GetComponent<TweenAlpha>().PlayForward();

		} else {
			if (InventoryManager.GetInstance().GetItemCount( TileId.Dynamite ) <= 0) {
				NoPowerUpInInventory("STR_NO_POWER_UP_DYNAMITE", "Dynamites");
			}
		}
	}
	
	private void ActionPowerupGreen()
	{
		bool activated = GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.FreeFloat);
		if (activated == true) {
			PowerupGreenIcon.GetComponent<TweenScale>().PlayForward();
			PowerupGreenIcon.GetComponent<TweenAlpha>().PlayForward();

		} else {
			if (InventoryManager.GetInstance().GetItemCount( TileId.FreeFloat ) <= 0)
				NoPowerUpInInventory("STR_NO_POWER_UP_SPYGLASS", "FreeFloats");
		}
	}
	
	/// <summary>
	/// Starts the purchase chain: it stores the key and product id, pauses time, then listens for
	/// the price list. Time stays paused until PricesRequestFailed, PurchasePowerup(false) or
	/// PurchaseComplete resumes it.
	/// </summary>
	private void NoPowerUpInInventory(string text, string item)
	{
		_purchaseText = text;
		_purchaseItem = item;
		Controller.GetInstance().PauseTime();
		StoreKitListener.priceListSucceedsEvent += PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent += PricesRequestFailed;
		StoreKitListener.GetPrices();
		
	}
	
	/// <summary>
	/// A flag can only hide a powerup; a true flag still requires IsAvailable.
	/// </summary>
	public void EnablePowerups(bool green, bool blue, bool yellow, bool red)
	{
		PowerUpManager powerUpManager = GameController.GetInstance().GetPowerUpManager();
		PowerupGreen.gameObject.SetActive(green && powerUpManager.IsAvailable( TileId.FreeFloat ));
		PowerupBlue.gameObject.SetActive(blue && powerUpManager.IsAvailable( TileId.StopTime ));
		PowerupYellow.gameObject.SetActive(yellow && powerUpManager.IsAvailable( TileId.Score2x ));
		PowerupRed.gameObject.SetActive(red && powerUpManager.IsAvailable( TileId.Dynamite ));
	}
	
	/// <summary>
	/// Press and release swap the grab sprite and set the controller's grab flag to match.
	/// </summary>
	private void GrabPress() {
		Grab.spriteName = "btn_pickup_hold";
		GetController().SetGrab(true);
	}
	
	private void GrabRelease() {
		Grab.spriteName = "btn_pickup";
		GetController().SetGrab(false);
	}
	
	public void Show() {
		this.renderer.enabled = true;
	}
	
	public void Hide() {
		this.renderer.enabled = false;
	}
	
	/// <summary>
	/// Restores the play widgets. The D-pad is not reactivated here; SetupForVirtualDPadControls
	/// does that.
	/// </summary>
	public void SetForGame() {
		
		_inCooldown = false;
		
		Powerups.gameObject.SetActive(true);
		Grab.gameObject.SetActive(true);
		
		UIController.GetInstance().ShowOverlay();
	}
	
	/// <summary>
	/// Hides every control during cooldown and sets _inCooldown so that Update keeps the slide
	/// arrow hidden.
	/// </summary>
	public void SetForCooldown() {
		
		_inCooldown = true;
		
		Powerups.gameObject.SetActive(false);
		ControlArrow.gameObject.SetActive(false);
		Dpad.gameObject.SetActive(false);
		Grab.gameObject.SetActive(false);
		
		UIController.GetInstance().HideOverlay();
	}
	
	/// <summary>
	/// Each call adds another 1000, so two calls raise the depth by 2000. Deemphasize returns to
	/// the cached base instead of subtracting.
	/// </summary>
	public void EmphasizeDiamonds() {
		Diamonds.depth += 1000;
		DiamondIcon.depth += 1000;
	}
	
	public void DeemphasizeDiamonds() {
		Diamonds.depth = _diamondBaseDepth;
		DiamondIcon.depth = _diamondBaseDepth;
	}
	
	public void EmphasizeClock() {
		Clock.depth += 1000;
		ClockIcon.depth += 1000;
	}
	
	public void DeemphasizeClock() {
		Clock.depth = _clockBaseDepth;
		ClockIcon.depth = _clockBaseDepth;
	}
	
	public void EmphasizeScore() {
		Score.depth += 1000;
		ScoreLabel.depth += 1000;
		Star1.depth += 1000;
		Star2.depth += 1000;
		Star3.depth += 1000;
	}
	
	/// <summary>
	/// Score and its label return to the score base depth, and the stars return to Star1's base
	/// depth.
	/// </summary>
	public void DeemphasizeScore() {
		Score.depth = _scoreBaseDepth;
		ScoreLabel.depth = _scoreBaseDepth;
		Star1.depth = _starBaseDepth;
		Star2.depth = _starBaseDepth;
		Star3.depth = _starBaseDepth;
	}
	
	public void EmphasizeTreasureChests() {
		TreasureChests.depth += 1000;
		TreasureChestIcon.depth += 1000;
	}
	
	public void DeemphasizeTreasureChests() {
		TreasureChests.depth = _chestBaseDepth;
		TreasureChestIcon.depth = _chestBaseDepth;
	}
	
	public void DeemphasizeAll() {
		DeemphasizeTreasureChests();
		DeemphasizeScore();
		DeemphasizeClock();
		DeemphasizeDiamonds();
	}
	
	/// <summary>
	/// Steps through HurryUpSFX in order and wraps around: with three clips, the ticks play 0, 1,
	/// 2, 0 and so on.
	/// </summary>
	private void TickTock() {
		SoundManager.PlaySfx(HurryUpSFX[_tickTockSoundIndex++]);
		if (_tickTockSoundIndex >= HurryUpSFX.Length) {
			_tickTockSoundIndex = 0;
		}
	}
	
	/// <summary>
	/// Shows the MTX screen, listens for the purchase result and starts the purchase of the given
	/// product id.
	/// </summary>
	private void _setupForMTX(string item)
	{
		_purchaseItem = item;
		
		UIController.GetInstance().LoadMTX();
		
		StoreKitListener.purchaseFailsEvent += PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent += PurchaseSucceedsDelegate;
		StoreKitListener.Purchase(item);
	}
	
	/** If 'value' is true, we are free to buy the powerup. */
	
	private void PurchasePowerup(bool value)
	{
		if (value == true) {
			_setupForMTX(_purchaseItem);
		} else {
			// Declining the offer resumes the time paused in NoPowerUpInInventory.
			Controller.GetInstance().ResumeTime();
		}
	}
	
	private void PurchaseSucceedsDelegate()
	{
	    Debug.Log("Purchase was complete!");
        // Both purchase handlers remove both subscriptions, so the next purchase starts with
        // exactly one listener of each kind.
        StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
        StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;
		
		UIController.GetInstance().UnloadMTX();
		UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK", null, PurchaseComplete);
		
		// Refreshes powerups through the game controller so the bought items appear.
		GetController().GetGameController().RefreshPowerUps();
		FlurryListener.onPurchaseComplete("HUD", _purchaseItem);
	}

	private void PurchaseFailsDelegate(bool cancelled, string error)
	{
	    Debug.Log("Purchase failed!");
        StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
        StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;
        
        UIController.GetInstance().UnloadMTX();

		// An error text containing "cancel" in any letter case, such as "User Cancelled", counts
		// as a cancellation even when the flag is false.
		if (error != null && error.ToLowerInvariant().Contains("cancel"))
		{
			cancelled = true;
		}
		
		if (cancelled) {
            UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_CANCELLED", "STR_OK", null, PurchaseComplete);
			FlurryListener.onPurchaseFail("HUD", _purchaseItem, "Cancelled", null);
		} else {
			// Other errors show the localized error message with the raw error text on a new line.
			string errormessage = Localization.Get("STR_PURCHASE_ERROR");
			if (error != null) {
				errormessage = errormessage + "\n" + error;
			}
            UIController.GetInstance().LoadPopup("STR_TRANSACTION", errormessage, "STR_OK", null, PurchaseComplete);
			FlurryListener.onPurchaseFail("HUD", _purchaseItem, "Error", error);
		}
	}
	
	/// <summary>
	/// Pressing OK on any purchase result popup resumes time.
	/// </summary>
	private void PurchaseComplete(bool value)
	{
	    Controller.GetInstance().ResumeTime();
	}

	/// <summary>
	/// Fills the localized prompt: {0} gets powerupsPerPack and {1} gets the price stored under the
	/// lower-case product id, so "Freezes" is looked up as "freezes". The popup's answer goes to
	/// PurchasePowerup.
	/// </summary>
	private void PricesReceivedEvent(System.Collections.Generic.Dictionary<string, string> list) {

	    StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
	    StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
		
		UIController.GetInstance().UnloadMTX();
		
		string value = Localization.Get(_purchaseText);
		
		string item = _purchaseItem;
		item = _purchaseItem.ToLowerInvariant();
		
		value = string.Format(value, StoreKitListener.powerupsPerPack.ToString(), list[item]);
		
        UIController.GetInstance().LoadPopup("STR_NO_POWER_UP", value, "STR_YES", "STR_NO", PurchasePowerup);
	}

	/// <summary>
	/// Without prices no prompt is shown, and time resumes at once.
	/// </summary>
	private void PricesRequestFailed() {
        Debug.Log("PricesReceivedEvent: failed ");
        StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
        StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
        
        UIController.GetInstance().UnloadMTX();
		
		Controller.GetInstance().ResumeTime();
	}

	private void OnDestroy()
	{
		InputManager.backPressedEvent -= ActionPause;
	}
	
	/// <summary>
	/// When the application is paused, the game pauses too, if pausing is allowed.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (paused == true)
		{
			ActionPause();
		}
	}
	
}
