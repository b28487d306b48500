using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's item counts (premium coins, treasure-chest tokens, power-ups), keyed by TileId.
/// Sits on the controller object. The counts are read from PlayerPrefs when it wakes and written
/// back by SaveInventory, which callers run after a change that must survive a crash.
/// </summary>
public class InventoryManager : MonoBehaviour
{
	private const string KeyPrefix = "Inventory.";

	private static InventoryManager _instance;

	private Dictionary<TileId, int> _items = new Dictionary<TileId, int>();

	protected InventoryManager() {}

	/// <summary>
	/// Null until the controller object has woken.
	/// </summary>
	public static InventoryManager GetInstance()
	{
		return _instance;
	}

	protected void Awake()
	{
		_instance = this;
		LoadInventory();
	}

	void OnDestroy()
	{
		if (_instance == this) {
			_instance = null;
		}
	}

	// Changes not yet saved (purchases, chest prizes) are kept when the app is left or closed.
	void OnApplicationPause(bool paused)
	{
		if (paused) {
			SaveInventory();
		}
	}

	void OnApplicationQuit()
	{
		SaveInventory();
	}

	public int GetItemCount(TileId item)
	{
		int count = 0;
		_items.TryGetValue(item, out count);
		return count;
	}

	public void AddItem(TileId item, int count)
	{
		_items[item] = GetItemCount(item) + count;
	}

	/// <summary>
	/// Callers check the count first; the count never goes below zero.
	/// </summary>
	public void ConsumeItem(TileId item, int count)
	{
		_items[item] = Mathf.Max(0, GetItemCount(item) - count);
	}

	public void SaveInventory()
	{
		foreach (KeyValuePair<TileId, int> item in _items) {
			PlayerPrefs.SetInt(KeyPrefix + item.Key.ToString(), item.Value);
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Empties the inventory and its saved counts (reset game).
	/// </summary>
	public void ResetAll()
	{
		foreach (TileId item in Enum.GetValues(typeof(TileId))) {
			PlayerPrefs.DeleteKey(KeyPrefix + item.ToString());
		}
		_items.Clear();
		PlayerPrefs.Save();
	}

	private void LoadInventory()
	{
		_items.Clear();
		foreach (TileId item in Enum.GetValues(typeof(TileId))) {
			string key = KeyPrefix + item.ToString();
			if (PlayerPrefs.HasKey(key)) {
				_items[item] = PlayerPrefs.GetInt(key);
			}
		}
	}
}
