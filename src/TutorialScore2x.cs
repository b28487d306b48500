/*
 * Runs the double-score tutorial. The first Trigger opens its dialog, and dismissing it calls
 * Trigger again. That second call pauses time, makes sure a Score2x powerup can be used, enables
 * only the third HUD slot, limits input to SCORE2X and shows a hand. PowerupTriggered undoes those
 * limits and resumes time when the event reports Score2x during the wait. Later Trigger calls only
 * increase step.
 */
using UnityEngine;

public class TutorialScore2x : TutorialOverlay
{
	public UISprite HandDown;
	public UILabel Instructions;
	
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
			UIController.GetInstance().LoadTutorial("Tutorial Score2x Intro", this.OnDismissTutorial);
		}
		else if (this.step == 1)
		{
			Controller.GetInstance().PauseTime();
			// Makes the powerup available or, when it already is and the inventory count is below
			// 1, adds one item.
			if (!GameController.GetInstance().GetPowerUpManager().IsAvailable(TileId.Score2x))
			{
				GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.Score2x);
			}
			else if (InventoryManager.GetInstance().GetItemCount(TileId.Score2x) < 1)
			{
				InventoryManager.GetInstance().AddItem(TileId.Score2x, 1);
			}
			
			GameController.GetInstance().RefreshPowerUps();
			GameController.GetInstance().EnablePowerUpsInHUD(false, false, true, false);
			// Taken off first, so a replay leaves one handler; it is removed when the overlay is
			// destroyed.
			PowerUpManager.PowerupTriggerEvent -= this.PowerupTriggered;
			PowerUpManager.PowerupTriggerEvent += this.PowerupTriggered;
			this.HandDown.gameObject.SetActive(true);
			GameController.GetInstance().GetPlayer().IgnoreInputsExcept(TilePlayer.InputMask.SCORE2X);
			this._waitingForPowerup = true;
		}
		
		this.step++;
	}
	#endregion
	
	public void PowerupTriggered(TileId powerupType)
	{
		// Other powerup types, and any event after the wait has ended, leave state unchanged.
		if (this._waitingForPowerup && powerupType == TileId.Score2x)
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
	/// An x scale of -1 mirrors the overlay when the d-pad is on the left. If the label is a
	/// descendant of this object, the two factors cancel and its text reads normally.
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
	/// Checked every frame at any step, so PowerupYellow fires Score2x on the player at any time.
	/// </summary>
	public void Update()
	{
		if (InputManager.GetButtonDown("PowerupYellow"))
		{
			InputManager.Consume("PowerupYellow");
			GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.Score2x);
		}
	}
	#endregion
}
