using UnityEngine;

public class TutorialDynamite : TutorialOverlay 
{
	public	UISprite	HandDown;
	public	UILabel		Instructions;

	private	bool		_waitingForPowerup;

	protected override void Start () 
	{
		base.Start();

		HideHand(HandDown.gameObject);

		_waitingForPowerup = false;
	}

	public	override void ResetStep()
	{
		base.ResetStep();

		HideHand(HandDown.gameObject);		
		_waitingForPowerup = false;
	}
	
	public override void Trigger()
	{
		// Each call runs the current step and then advances it; dismissing a popup calls Trigger
		// again to go on.
		if (step == 0)
		{
			// Show the initial popup
			UIController.GetInstance().LoadTutorial("Tutorial Dynamite Intro", OnDismissTutorial);
		}
		else if (step == 1)
		{
			// Show the hand 
			Controller.GetInstance().PauseTime();

			// If this is the first time we're going to use the dynamite, give the player a free one.
			if (GameController.GetInstance().GetPowerUpManager().IsAvailable(TileId.Dynamite) == false)
			{
				GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.Dynamite);
			}
			else
			{
				if (InventoryManager.GetInstance().GetItemCount(TileId.Dynamite) < 1)
				{
					InventoryManager.GetInstance().AddItem(TileId.Dynamite, 1);
				}
			}

			GameController.GetInstance().RefreshPowerUps();
			// Only the last power-up slot stays enabled and all input but dynamite is ignored
			// until it is used.
			GameController.GetInstance().EnablePowerUpsInHUD(false, false, false, true);
			ShowHand(HandDown.gameObject);
			// Subscribed here once (taken off first, for a replay) and handled once through
			// _waitingForPowerup; the handler is removed when the overlay is destroyed.
			PowerUpManager.PowerupTriggerEvent -= PowerupTriggered;
			PowerUpManager.PowerupTriggerEvent += PowerupTriggered;
			GameController.GetInstance().GetPlayer().IgnoreInputsExcept(TilePlayer.InputMask.DYNAMITE);
			_waitingForPowerup = true;
		}
		else if (step == 2)
		{
			// Show the end instructions to finish the jog.
			UIController.GetInstance().LoadTutorial("Tutorial Dynamite Outro", OnDismissTutorial);
		}
		
		step++;
	}

	public void PowerupTriggered(TileId powerupType)
	{
		// Other power-ups are ignored so the tutorial only resumes on dynamite.
		if ((_waitingForPowerup) && (powerupType == TileId.Dynamite))
		{
			HideHand(HandDown.gameObject);
			GameController.GetInstance().EnablePowerUpsInHUD(true, true, true, true);
			GameController.GetInstance().GetPlayer().IgnoreInputs(TilePlayer.InputMask.NONE);
			_waitingForPowerup = false;
			Controller.GetInstance().ResumeTime();
		}
	}

	void OnDismissTutorial()
	{
		Trigger();
	}

	void OnDestroy()
	{
		PowerUpManager.PowerupTriggerEvent -= PowerupTriggered;
	}

	public override void SetupForVirtualDPadControls(bool dpadOnLeft)
	{
		SetupSides(dpadOnLeft);
	}
	
	public override void SetupForSlideControls(bool dpadOnLeft)
	{
		SetupSides(dpadOnLeft);
	}
	
	private void SetupSides(bool dpadOnLeft)
	{
		Vector3 scale = Vector3.one;
		if (dpadOnLeft)
		{
			// Mirrors the overlay when the d-pad is on the left; the instructions get the same
			// scale.
			scale.x = -1;
		}
		gameObject.transform.localScale = scale;
		Instructions.gameObject.transform.localScale = scale;
	}

	public	void Update()
	{
		if (InputManager.GetButtonDown("PowerupRed"))
		{
			InputManager.Consume("PowerupRed");
			// The red power-up button fires dynamite directly during this tutorial.
			GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.Dynamite);
		}

	}
}
