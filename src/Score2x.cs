using UnityEngine;

/// <summary>
/// Doubles the points scored while it lasts; GameController also shows the HUD badge and the
/// player's glow.
/// </summary>
public class Score2x : PowerupDef {

	public Score2x() {
		PowerUpType = TileId.Score2x;
		_duration += CharacterBonus("score2x");
	}

	protected override void OnPowerUpStart() {
		GameController.GetInstance().Score2x(true);
	}

	protected override void OnPowerUpEnd() {
		GameController.GetInstance().Score2x(false);
	}
}
