/*
 * Groups what sits in one grid cell: one static tile plus any number of dynamic tiles, with a type
 * query over the dynamic ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileSet
{
	public TileBasic staticTile;
	public List<TileDynamic> dynamicTiles;

	public TileSet()
	{
		dynamicTiles = new List<TileDynamic> ();
	}
	
	/// <summary>
	/// Returns true as soon as any dynamic tile is a T or a subclass of it; a null or empty list
	/// gives false.
	/// </summary>
	public bool HasDynamic<T>() where T : TileDynamic
	{
		bool hasIt = false;
		if (dynamicTiles != null) {
			for(int i=0;i<dynamicTiles.Count;i++) {
				var d = dynamicTiles[i];
				if (d is T) {
					hasIt = true;
					break;
				}
			}
		}
		return hasIt;
	}
}
