/*
 * Shows a two-step tutorial for the FreeFloat powerup. The first Trigger opens the intro tutorial,
 * and dismissing it calls Trigger again through OnDismissTutorial. The second step pauses time and
 * makes sure FreeFloat can be used. It then narrows the HUD and player input to the spyglass,
 * shows the hand, and waits. PowerupTriggered ends the wait when a FreeFloat event arrives, while
 * Update turns the PowerupGreen button into a FreeFloat trigger.
 */
using UnityEngine;

public class TutorialSpyglass : TutorialOverlay
{
	public UISprite HandDown;

	public UILabel Instructions;

	private bool _waitingForPowerup;

	protected override void Start()
	{
		base.Start();
		HandDown.gameObject.SetActive(false);
		// The wait flag starts cleared, so powerup events before step 1 are ignored.
		_waitingForPowerup = false;
	}

	public override void ResetStep()
	{
		base.ResetStep();
		HandDown.gameObject.SetActive(false);
		_waitingForPowerup = false;
	}

	public override void Trigger()
	{
		if (step == 0)
		{
			UIController.GetInstance().LoadTutorial("Tutorial Spyglass Intro", OnDismissTutorial);
		}
		else if (step == 1)
		{
			Controller.GetInstance().PauseTime();
			// If FreeFloat is locked it is unlocked; if it is already unlocked but the inventory
			// holds none, exactly one is added.
			if (!GameController.GetInstance().GetPowerUpManager().IsAvailable(TileId.FreeFloat))
			{
				GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.FreeFloat);
			}
			else if (InventoryManager.GetInstance().GetItemCount(TileId.FreeFloat) < 1)
			{
				InventoryManager.GetInstance().AddItem(TileId.FreeFloat, 1);
			}
			GameController.GetInstance().RefreshPowerUps();
			// Only the first HUD flag is on during the wait; PowerupTriggered turns all four back
			// on.
			GameController.GetInstance().EnablePowerUpsInHUD(true, false, false, false);
			// Taken off first, so a reset and re-trigger leave one handler; it is removed when the
			// overlay is destroyed.
			PowerUpManager.PowerupTriggerEvent -= PowerupTriggered;
			PowerUpManager.PowerupTriggerEvent += PowerupTriggered;
			HandDown.gameObject.SetActive(true);
			GameController.GetInstance().GetPlayer().IgnoreInputsExcept(TilePlayer.InputMask.SPYGLASS);
			_waitingForPowerup = true;
		}
		step++;
	}

	public void PowerupTriggered(TileId powerupType)
	{
		// Other powerup types, and any event outside the wait, leave the overlay as it is.
		if (_waitingForPowerup && powerupType == TileId.FreeFloat)
		{
			HandDown.gameObject.SetActive(false);
			// Input is opened fully again with the NONE mask, undoing the spyglass-only
			// restriction.
			GameController.GetInstance().GetPlayer().IgnoreInputs(TilePlayer.InputMask.NONE);
			GameController.GetInstance().EnablePowerUpsInHUD(true, true, true, true);
			_waitingForPowerup = false;
		}
	}

	private void OnDismissTutorial()
	{
		Trigger();
	}

	private void OnDestroy()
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
		Vector3 localScale = Vector3.one;
		// With the d-pad on the left the overlay is mirrored by an x scale of -1; otherwise the
		// scale is (1,1,1).
		if (dpadOnLeft)
		{
			localScale.x = -1f;
		}
		base.gameObject.transform.localScale = localScale;
		// Instructions gets the same scale as the overlay itself.
		Instructions.gameObject.transform.localScale = localScale;
	}

	public void Update()
	{
		if (InputManager.GetButtonDown("PowerupGreen"))
		{
			// The press is consumed before the player triggers FreeFloat.
			InputManager.Consume("PowerupGreen");
			GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.FreeFloat);
		}
	}
}
