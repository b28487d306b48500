/*
 * Teaches digging and then grabbing with a step machine. Steps 0, 2 and 4 open dialogs whose
 * dismissal calls Trigger again. Step 1 waits for a dig to the right and step 3 for a grab to the
 * left. A waiting step records the player's tile and a deadline and shows hands, instructions and
 * either the d-pad or the slide hint, chosen by the controls configuration. Update polls the
 * player every frame and hides all hints once the action is seen, the player passes the recorded
 * tile, or the deadline passes. None of these outcomes changes step.
 */
using UnityEngine;

public class TutorialGrab : TutorialOverlay
{
	/// <summary>
	/// Seconds a waiting step allows before its hints are hidden anyway.
	/// </summary>
	const float _delayTime = 30;
	
	public UISprite HandDown;
	public UISprite HandUp;
	public UILabel Instructions;
	public TutorialSlideOverlay Slide;
    public TutorialDpadOverlay Dpad;

	bool _WaitingForDig;
	bool _waitingForGrab;
	bool _waitingForResult;
	float _delayFinish;
	/// <summary>
	/// Player tile when a waiting step began; passing its x in the taught direction counts as done.
	/// </summary>
	IntVector2 _triggerSpot;
	/// <summary>
	/// Latches true once the player passes _triggerSpot and stays true until a waiting step or a
	/// reset clears it, so stepping back does not restore the hints.
	/// </summary>
	bool _movedAway;

	protected override void Start()
	{
		base.Start();
		this.ResetHelper();
	}

	public override void ResetStep()
	{
		base.ResetStep();
		this.ResetHelper();
	}

	/// <summary>
	/// Shared by Start and ResetStep so both leave every hint hidden and no wait active.
	/// </summary>
	private void ResetHelper()
	{
		this.HandDown.gameObject.SetActive(false);
		this.HandUp.gameObject.SetActive(false);
		this.Instructions.gameObject.SetActive(false);
        this.Dpad.SetDirection(Vector2.zero);
		this.Slide.SetDirection(Vector2.zero);
        this.Dpad.Hide();
        this.Slide.Hide();
		this._WaitingForDig = false;
		this._waitingForGrab = false;
		this._movedAway = false;
	}
	
	#region TutorialOverlay
	public override void Trigger()
	{
		if (this.step == 0)
		{
			UIController.GetInstance().LoadTutorial("Tutorial Dig Intro", this.OnDismissTutorial);
		}
		else if (this.step == 1)
		{
			this._WaitingForDig = true;
			this._movedAway = false;
			this._triggerSpot = GameController.GetInstance().GetPlayer().tileGridPosition;
			// Based on Time.time: a step started at 12.5 s gives up after 42.5 s.
			this._delayFinish = Time.time + _delayTime;
			this.HandDown.gameObject.SetActive(true);
			this.HandUp.gameObject.SetActive(true);
			this.Instructions.gameObject.SetActive(true);
			this.Slide.SetDirection(Vector2.right);
            this.Dpad.SetDirection(Vector2.right);
            // Only one of the two direction hints is visible, the one matching the configured
            // controls.
            if (GameController.GetInstance().Controls == GameController.ControlsConfiguration.DPAD)
            {
                this.Dpad.Show();
                this.Slide.Hide();
            }
            else
            {
                this.Dpad.Hide();
                this.Slide.Show();
            }
		}
		else if (this.step == 2)
		{
			UIController.GetInstance().LoadTutorial("Tutorial Grab Intro", this.OnDismissTutorial);
		}
		else if (this.step == 3)
		{
			this.HandDown.gameObject.SetActive(true);
			this.HandUp.gameObject.SetActive(true);
			this.Instructions.gameObject.SetActive(true);
			this._waitingForGrab = true;
			this._movedAway = false;
			// A negative x direction points the hint left, the direction Update checks for a grab.
			this.Slide.SetDirection(-Vector2.right);
            this.Dpad.SetDirection(-Vector2.right);
            if (GameController.GetInstance().Controls == GameController.ControlsConfiguration.DPAD)
            {
                this.Dpad.Show();
                this.Slide.Hide();
            }
            else
            {
                this.Dpad.Hide();
                this.Slide.Show();
            }
			this._triggerSpot = GameController.GetInstance().GetPlayer().tileGridPosition;
			this._delayFinish = Time.time + _delayTime;
		}
		else if (this.step == 4)
		{
			UIController.GetInstance().LoadTutorial("Tutorial Grab Outro", this.OnDismissTutorial);
		}
		
		this.step++;
	}
	#endregion

	void Update()
	{
		if (this._WaitingForDig)
		{
			TilePlayer player = GameController.GetInstance().GetPlayer();
			// Only moving right of the recorded tile counts; moving left keeps the hint up.
			if (player.tileGridPosition.x > this._triggerSpot.x)
			{
				this._movedAway = true;
			}
			
			// A grab counts only with a positive x axis, the direction the hint shows.
			if ((player.IsGrabbing() && player.GrabAxis.x > 0) ||
			    this._movedAway)
			{
				// The player dug or moved on, hide the hints
				this.HandDown.gameObject.SetActive(false);
				this.HandUp.gameObject.SetActive(false);
				this.Instructions.gameObject.SetActive(false);
                this.Dpad.Hide();
                this.Slide.Hide();
				this._WaitingForDig = false;
			}
			else if (Time.time > this._delayFinish)
			{
				// Time is up, we missed them doing it, so lets just finish it anyway
				this.HandDown.gameObject.SetActive(false);
				this.HandUp.gameObject.SetActive(false);
				this.Instructions.gameObject.SetActive(false);
                this.Dpad.Hide();
                this.Slide.Hide();
				this._WaitingForDig = false;
			}
		}
		else if (this._waitingForGrab)
		{
			TilePlayer player = GameController.GetInstance().GetPlayer();
			if (player.tileGridPosition.x < this._triggerSpot.x)
			{
				this._movedAway = true;
			}
			
			// Mirror of the dig check: a grab with negative x axis, or a move left of the recorded
			// tile.
			if ((player.IsGrabbing() && player.GrabAxis.x < 0) ||
			    this._movedAway)
			{
				// The player grabbed or moved on, hide the hints
				this.HandDown.gameObject.SetActive(false);
				this.HandUp.gameObject.SetActive(false);
				this.Instructions.gameObject.SetActive(false);
                this.Dpad.Hide();
                this.Slide.Hide();
				this._waitingForGrab = false;
			}
			else if (Time.time > this._delayFinish)
			{
				// Time is up, we missed them doing it, so lets just finish it anyway
				this.HandDown.gameObject.SetActive(false);
				this.HandUp.gameObject.SetActive(false);
				this.Instructions.gameObject.SetActive(false);
                this.Dpad.Hide();
                this.Slide.Hide();
				this._waitingForGrab = false;
			}
		}
	}

	#region ScriptedEventPlayer
    /// <summary>
    /// Shows the d-pad hint even when no waiting step is active.
    /// </summary>
    public override void SetupForVirtualDPadControls(bool dpadOnLeft)
    {
        this.Dpad.Show();
		this.Slide.Hide();
		this.SetupSides(dpadOnLeft);
    }

    public override void SetupForSlideControls(bool dpadOnLeft)
    {
        this.Dpad.Hide();
		this.Slide.Show();
		this.SetupSides(dpadOnLeft);
    }

	/// <summary>
	/// Hands and instructions get the opposite flag from the d-pad and slide widgets, so the two
	/// groups are flipped in opposite cases.
	/// </summary>
	void SetupSides(bool dpadOnLeft)
	{
		UIController.FlipWidget(this.HandDown.gameObject.GetComponent<UIWidget>(), !dpadOnLeft);
		UIController.FlipWidget(this.HandUp.gameObject.GetComponent<UIWidget>(), !dpadOnLeft);
        UIController.FlipWidget(this.Dpad.gameObject.GetComponent<UIWidget>(), dpadOnLeft);
		UIController.FlipWidget(this.Slide.gameObject.GetComponent<UIWidget>(), dpadOnLeft);
		UIController.FlipWidget(this.Instructions.gameObject.GetComponent<UIWidget>(), !dpadOnLeft);
	}
	#endregion

	void OnDismissTutorial()
	{
		this.Trigger();
	}
}
