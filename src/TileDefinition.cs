/*
 * Holds the data for one kind of tile: its id, its symbol, its prefab path and a library flag.
 */
using UnityEngine;

public class TileDefinition
{
	public TileId Id;
	public string Symbol;
	public string PrefabPath;
	public bool IsLibrary;
}
