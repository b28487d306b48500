/*
 * Runs a two-round freeze tutorial as a step machine: each Trigger call acts on step and then
 * increases it. Steps 0 and 2 open a dialog through UIController.LoadTutorial with
 * OnDismissTutorial as the callback, so closing the dialog calls Trigger again and runs step 1 or
 * 3 at once. Those steps pause time, make sure a StopTime powerup can be used, limit player and
 * HUD to it, show the hand and wait. PowerupTriggered lifts all of that when the event reports
 * StopTime.
 */
using UnityEngine;

public class TutorialFreeze : TutorialOverlay
{
	const float _resultDelayTime = 2.0f;

	public UISprite HandDown;
	public UILabel Instructions;
	
	/// <summary>
	/// True only between a waiting step and the matching StopTime event, so PowerupTriggered
	/// ignores other types and repeated events.
	/// </summary>
	bool _waitingForPowerup;

	protected override void Start()
	{
		base.Start();

		this.HandDown.gameObject.SetActive(false);
		this._waitingForPowerup = false;
	}

	public override void ResetStep()
	{
		base.ResetStep();

		this.HandDown.gameObject.SetActive(false);
		this._waitingForPowerup = false;
	}

	#region TutorialOverlay
	public override void Trigger()
	{
		if (this.step == 0)
		{
			// First dialog box hasn't been shown yet, load that instead of freezing the game
			UIController.GetInstance().LoadTutorial("Tutorial Freeze Intro", this.OnDismissTutorial);
		}
		else if (this.step == 1)
		{
			// The game is frozen until the player activates powerup
			Controller.GetInstance().PauseTime();
			// If the powerup is not yet available it is made available; if it is but the inventory
			// count is below 1, one item is added. A count of 2, for example, is left as it is.
			if (!GameController.GetInstance().GetPowerUpManager().IsAvailable(TileId.StopTime))
			{
				GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.StopTime);
			}
			else if (InventoryManager.GetInstance().GetItemCount(TileId.StopTime) < 1)
			{
				InventoryManager.GetInstance().AddItem(TileId.StopTime, 1);
			}
			GameController.GetInstance().RefreshPowerUps();
			// Only the second HUD slot is enabled, and below the player's inputs are cut to the
			// FREEZE mask, so play can only continue through this powerup.
			GameController.GetInstance().EnablePowerUpsInHUD(false, true, false, false);
			// Taken off first, so the paused steps and a replay leave one handler; it is removed when
			// the overlay is destroyed.
			PowerUpManager.PowerupTriggerEvent -= this.PowerupTriggered;
			PowerUpManager.PowerupTriggerEvent += this.PowerupTriggered;
			this.HandDown.gameObject.SetActive(true);
			GameController.GetInstance().GetPlayer().IgnoreInputsExcept(TilePlayer.InputMask.FREEZE);
			this._waitingForPowerup = true;
		}
		else if (this.step == 2)
		{
			UIController.GetInstance().LoadTutorial("Tutorial Freeze Outro", this.OnDismissTutorial);
		}
		else if (this.step == 3)
		{
			// Same setup as step 1, run after the outro dialog so the player uses the powerup a
			// second time.
			Controller.GetInstance().PauseTime();
			if (!GameController.GetInstance().GetPowerUpManager().IsAvailable(TileId.StopTime))
			{
				GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.StopTime);
			}
			else if (InventoryManager.GetInstance().GetItemCount(TileId.StopTime) < 1)
			{
				InventoryManager.GetInstance().AddItem(TileId.StopTime, 1);
			}

			GameController.GetInstance().RefreshPowerUps();
			GameController.GetInstance().EnablePowerUpsInHUD(false, true, false, false);
			PowerUpManager.PowerupTriggerEvent -= this.PowerupTriggered;
			PowerUpManager.PowerupTriggerEvent += this.PowerupTriggered;
			this.HandDown.gameObject.SetActive(true);
			GameController.GetInstance().GetPlayer().IgnoreInputsExcept(TilePlayer.InputMask.FREEZE);
			this._waitingForPowerup = true;
		}

		// Steps past 3 match no branch and only increase the counter.
		this.step++;
	}
	#endregion

	/// <summary>
	/// Undoes the waiting step in reverse: hand hidden, full input, all four HUD slots and game
	/// time restored.
	/// </summary>
	public void PowerupTriggered(TileId powerupType)
	{
		if (this._waitingForPowerup && powerupType == TileId.StopTime)
		{
			// We're waiting for this powerup, don't seem to have any other tutorial
			// questions needing answers, unfreeze game, and hide hand
			this.HandDown.gameObject.SetActive(false);
			GameController.GetInstance().GetPlayer().IgnoreInputs(TilePlayer.InputMask.NONE);
			GameController.GetInstance().EnablePowerUpsInHUD(true, true, true, true);
			Controller.GetInstance().ResumeTime();
			this._waitingForPowerup = false;
		}
	}

	void OnDismissTutorial()
	{
		this.Trigger();
	}

	void OnDestroy()
	{
		PowerUpManager.PowerupTriggerEvent -= this.PowerupTriggered;
	}

	#region ScriptedEventPlayer
    public override void SetupForVirtualDPadControls(bool dpadOnLeft)
    {
		this.SetupSides(dpadOnLeft);
    }

    public override void SetupForSlideControls(bool dpadOnLeft)
    {
		this.SetupSides(dpadOnLeft);
    }

	/// <summary>
	/// With the d-pad on the left the overlay is mirrored by an x scale of -1. If Instructions is a
	/// descendant of this object, the two -1 factors multiply to +1 and its text is not mirrored.
	/// </summary>
	void SetupSides(bool dpadOnLeft)
	{
		Vector3 scale = Vector3.one;
		if (dpadOnLeft)
		{
			scale.x = -1.0f;
		}

		this.gameObject.transform.localScale = scale;
		this.Instructions.gameObject.transform.localScale = scale;
	}
	#endregion

	#region MonoBehaviour
	/// <summary>
	/// Checked every frame at any step, so PowerupBlue fires StopTime even outside the waiting
	/// steps.
	/// </summary>
	public void Update()
	{
		if (InputManager.GetButtonDown("PowerupBlue"))
		{
			InputManager.Consume("PowerupBlue");
			GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.StopTime);
		}
	}
	#endregion
}
