using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on the controller object beside GameController. Keeps which power-ups the player has
/// unlocked (in PlayerPrefs, so they stay across restarts until a reset), runs the power-up
/// definition started by each use for its time, and puts pickups into the inventory.
/// </summary>
public class PowerUpManager : MonoBehaviour
{
	public delegate void PowerupTriggerDelegate(TileId powerupType);

	/// <summary>
	/// Raised on every use, at once, even while time is paused: the power-up tutorials pause the
	/// game and wait for it.
	/// </summary>
	public static event PowerupTriggerDelegate PowerupTriggerEvent;

	private const string AvailableKeySuffix = ".available";

	private static readonly TileId[] _powerupTypes = new TileId[] {
		TileId.StopTime,
		TileId.Score2x,
		TileId.Dynamite,
		TileId.FreeFloat
	};

	private List<PowerupDef> _running = new List<PowerupDef>();

	public bool IsAvailable(TileId type)
	{
		return PlayerPrefs.GetInt(type.ToString() + AvailableKeySuffix, 0) == 1;
	}

	/// <summary>
	/// The first unlock comes with one to use when the stock is empty, as the tutorials expect
	/// ("give the player a free one"). Purchases add their stock first, so they get no extra one.
	/// </summary>
	public void MakeAvailable(TileId type)
	{
		if (IsAvailable(type)) {
			return;
		}
		PlayerPrefs.SetInt(type.ToString() + AvailableKeySuffix, 1);
		PlayerPrefs.Save();

		InventoryManager inventory = InventoryManager.GetInstance();
		if (inventory != null && inventory.GetItemCount(type) < 1) {
			inventory.AddItem(type, 1);
		}
	}

	public void ClearAllAvailable()
	{
		for (int i = 0; i < _powerupTypes.Length; i++) {
			PlayerPrefs.DeleteKey(_powerupTypes[i].ToString() + AvailableKeySuffix);
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Called by TilePlayer.TriggerPowerup after its checks; the caller takes the item from the
	/// inventory.
	/// </summary>
	public void Use(TileId type)
	{
		PowerupDef def = CreateDef(type);
		if (def != null) {
			Run(def);
		}

		if (PowerupTriggerEvent != null) {
			PowerupTriggerEvent(type);
		}
	}

	/// <summary>
	/// A pickup lying in the level goes into the inventory (one more of its type, unlocked so the
	/// HUD shows its button) for the player to use later.
	/// </summary>
	public void Collect(GameObject collector, TilePowerup powerup)
	{
		if (powerup.pickupSound != null) {
			SoundManager.PlaySfx(powerup.pickupSound);
		}
		if (powerup.def == null) {
			return;
		}
		InventoryManager.GetInstance().AddItem(powerup.def.PowerUpType, 1);
		MakeAvailable(powerup.def.PowerUpType);
		GameController.GetInstance().RefreshPowerUps();
	}

	/// <summary>
	/// all: end every running power-up (death, level reset, completion); otherwise end only those
	/// whose time is up.
	/// </summary>
	public void Clean(bool all)
	{
		for (int i = _running.Count - 1; i >= 0; i--) {
			PowerupDef def = _running[i];
			if (all || def.IsFinished) {
				_running.RemoveAt(i);
				def.End();
			}
		}
	}

	void Update()
	{
		// Scaled time: a paused game holds every power-up's time.
		for (int i = 0; i < _running.Count; i++) {
			_running[i].Tick(Time.deltaTime);
		}
		Clean(false);
	}

	/// <summary>
	/// One running definition per type: a second one of a type already running starts that one
	/// again with the new time.
	/// </summary>
	private void Run(PowerupDef def)
	{
		for (int i = 0; i < _running.Count; i++) {
			if (_running[i].PowerUpType == def.PowerUpType) {
				_running[i].Begin(def.Duration);
				return;
			}
		}
		_running.Add(def);
		def.Begin(def.Duration);
	}

	private PowerupDef CreateDef(TileId type)
	{
		switch (type) {
			case TileId.StopTime:
				return new FreezeTime();
			case TileId.Score2x:
				return new Score2x();
			case TileId.Dynamite:
				return new Dynamite();
			case TileId.FreeFloat:
				return new Spyglass();
		}
		return null;
	}
}
