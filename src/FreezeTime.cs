using UnityEngine;

/// <summary>
/// Freezes every enemy (frozen enemies can be pushed), stops the level clock and switches gravity
/// off, so falling tiles freeze too, for as long as it lasts.
/// </summary>
public class FreezeTime : PowerupDef {

	public FreezeTime() {
		PowerUpType = TileId.StopTime;
		_duration += CharacterBonus("freeze");
	}

	protected override void OnPowerUpStart() {
		GameController controller = GameController.GetInstance();
		controller.FreezeAllEnemies();
		controller.StopTime = true;
		controller.ApplyGravity = false;
	}

	protected override void OnPowerUpUpdate() {
		// Enemies that appear during the freeze (spawners) are frozen as well, so the unfreeze at
		// the end finds every enemy frozen.
		GameController.GetInstance().FreezeAllEnemies();
	}

	protected override void OnPowerUpEnd() {
		GameController controller = GameController.GetInstance();
		controller.UnfreezeAllEnemies();
		controller.StopTime = false;
		controller.ApplyGravity = true;
	}
}
