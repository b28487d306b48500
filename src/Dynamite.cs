using UnityEngine;

/// <summary>
/// Drops a lit dynamite stick in the player's cell (the cell TilePlayer.TriggerPowerup checks for a
/// stick already there). The stick keeps its own fuse, so the power-up itself ends at once.
/// </summary>
public class Dynamite : PowerupDef {

	public Dynamite() {
		_duration = 0.1f;
		PowerUpType = TileId.Dynamite;
	}

	protected override void OnPowerUpStart() {
		GameController controller = GameController.GetInstance();
		TilePlayer player = controller.GetPlayer();
		if (player == null) {
			return;
		}

		TileDynamiteStick stick = controller.InsertTile(player.tileGridPositionNext, TileId.DynamiteStick) as TileDynamiteStick;
		if (stick != null) {
			stick.LightFuse();
		}
	}
}
