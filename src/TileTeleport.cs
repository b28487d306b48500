/*
 * A teleporter paired by colour type. A mover can enter it only if it is teleportable and the
 * first other teleporter of the same type is on a cell holding exactly one dynamic tile. On
 * trigger it moves the tile there and plays a sound. A tile arriving on its destination has its
 * TeleportDestination cleared instead of being sent on again. Update spins the core parts and
 * swirls.
 */
using UnityEngine;

public class TileTeleport : TileDynamic
{
	private string TeleportSound = "DE_Default/SFX/BDAud_Teleport";
	public enum TeleporterTypes { BLUE, RED };
	public TeleporterTypes TeleporterType;
	
	public GameObject InnerCore;
	public GameObject MidCore;
	public GameObject OuterCore;
	public GameObject[] Swirls;
	public ParticleSystem Particles;

	public override bool CanOtherMoveIntoSelf(TileDynamic mover)
	{
		bool moveToDest = false;

		TileBasic dest = FindTeleportDst ();
		if (dest == null) {
			return false;
		}
		var destTiles = controller.GetTile (dest.tileGridPosition);
		// A count of one means the paired teleporter is the only dynamic tile on its cell.
		if (destTiles.dynamicTiles.Count == 1) {
			moveToDest = mover.isTeleportable;
		}
		return moveToDest;
	}

	/// <summary>
	/// Scans row by row from y = 0 and, within a row, from x = 0, skipping this cell. With more
	/// than two teleporters of one type, the first match in scan order wins. Returns null when none
	/// is found.
	/// </summary>
	TileBasic FindTeleportDst()
	{
		for (int dstY = 0; dstY < controller.gridSizeY; dstY++) {
			for (int dstX = 0; dstX < controller.gridSizeX; dstX++) {
				if (dstX == tileGridPosition.x && dstY == tileGridPosition.y) {
					continue;
				}
				var tiles = controller.GetTile (new IntVector2 (dstX, dstY));
				foreach (var dyno in tiles.dynamicTiles) {
					if (dyno is TileTeleport && TeleporterType == dyno.GetComponent<TileTeleport> ().TeleporterType) {
						return tiles.staticTile;
					}
				}
			}
		}
		return null;
	}
	void OnTriggerEnter(Collider other)
	{
		var tile = other.gameObject.GetComponent<TileDynamic> ();
		// The sparkle is spawned for every collider, including ones without a TileDynamic.
		var bling = ObjectPool.Instance.GetObjectForType ("Teleport Sparkle",false);
		bling.transform.position = transform.position;
		if (tile != null) {
			// A tile whose TeleportDestination equals this cell has reached its destination here.
			// It is reset to (-1, -1) rather than teleported onward.
			if (tile.TeleportDestination != tileGridPosition) {
				TileBasic dest = FindTeleportDst ();
				if (dest == null) {
					return;
				}
				var destTiles = controller.GetTile (dest.tileGridPosition);
				if (destTiles.dynamicTiles.Count == 1) {
					tile.TeleportTo (dest.tileGridPosition);
					SoundManager.PlaySfx(TeleportSound);
				}
			} else {
				tile.TeleportDestination = new IntVector2 (-1, -1);
			}
		}
	}

	public override void Update() {
		base.Update ();

		Vector3 alpha = new Vector3 (0, 0, 1);
		float modulator = 1f;
		OuterCore.transform.localEulerAngles  += (alpha *  60.0f * Time.deltaTime);
		MidCore.transform.localEulerAngles    -= (alpha * 960.0f * Time.deltaTime);
		InnerCore.transform.localEulerAngles  += (alpha * 960.0f * Time.deltaTime * 2f);
		// Swirl directions alternate starting with the first at -480 degrees per second, then
		// +480, and so on. The inner core turns at 1920.
		foreach(var swirl in Swirls)
		{
			modulator *= -1.0f;
			swirl.transform.localEulerAngles += (alpha * 480.0f * modulator *  Time.deltaTime);
		}
		transform.localEulerAngles += (alpha * 30.0f * Time.deltaTime);
	}
}
