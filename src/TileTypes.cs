/*
 * Loads tile and decoration prefabs from Resources into a shared instance and creates tile objects
 * from them. A static table maps each listed TileId to a default prefab path, and per-id override
 * paths from the level flow are tried first, with the default used when the override is absent or
 * fails to load. Loading runs in coroutines on the instance set in Awake, yielding a frame between
 * assets and raising asyncLoadInProgress while it works. CreateTile and CreateDecoration read the
 * cached prefabs, so the common load must finish before they are used, and the unload methods drop
 * the references and ask Resources to free unused assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TileTypes : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; every static entry point reaches the coroutines and caches through it, so it
	/// must exist before any of them is called.
	/// </summary>
	public static TileTypes instance;
	
	/// <summary>
	/// Filled partly by the common load and then on demand by the level load and CreateTile; the
	/// unload sets it to null.
	/// </summary>
	[HideInInspector]
	public Dictionary<TileId, GameObject> tilePrefabs; // runtime cache of tile prefabs
	/// <summary>
	/// Indexed by the TileDirection value cast to int, with one slot per enum value; a slot stays
	/// null when no prefab loads for that direction.
	/// </summary>
	[HideInInspector]
	public GameObject[] tilePrefabsEmpty;
	/// <summary>
	/// Same direction layout as the empty tile array, used for Wall tiles.
	/// </summary>
	[HideInInspector]
	public GameObject[] tilePrefabsWall;
	/// <summary>
	/// Four entries whose slots come from MapTileDirectionToRampIndex, not from the raw direction
	/// value.
	/// </summary>
	[HideInInspector]
	public GameObject[] tilePrefabsSlant;	// ramps
	/// <summary>
	/// Written only by the static constructor; looking up an id that has no entry here throws from
	/// the dictionary indexer.
	/// </summary>
	private static Dictionary<TileId, string> tilePrefabsDefault; // for loading default prefabs if no overrides defined
	
	/// <summary>
	/// Set at the end of the common tile load; LoadTileDecorationAssets reads its paths, so it
	/// needs that load to have completed.
	/// </summary>
	public static Decorations decorations;
	/// <summary>
	/// Indexed by the slot number carried in each decoration path entry, not by entry order.
	/// </summary>
	[HideInInspector]
	public GameObject[] decorationPrefabs;
	
	/// <summary>
	/// Shared by both loading coroutines; each sets it when it starts its work and clears it when
	/// done.
	/// </summary>
	public static bool asyncLoadInProgress = false;
	
	
	// Constructor
	static TileTypes()
	{
		// Runs once before the type is first used. Several ids share one path: the four diamonds
		// share one, and Token, Token_Reward, Token_Purchase and Premium share another. The Empty,
		// Wall and Slant paths act as prefixes that get a direction name appended.
		DebugLogging("TileTypes::Constructor");
		tilePrefabsDefault = new Dictionary<TileId, string>();
		
		tilePrefabsDefault[TileId.Player] = "DE_Default/Prefabs/playerTile";
		
		tilePrefabsDefault[TileId.Empty] = "DE_Default/Prefabs/dirt";
		tilePrefabsDefault[TileId.Dirt] = "DE_Default/Prefabs/dirt_urdl";
		
		tilePrefabsDefault[TileId.Wall] = "DE_Default/Prefabs/wall";
		tilePrefabsDefault[TileId.Wall_Destruct] = "DE_Default/Prefabs/wallDestructibleTile";
		
		tilePrefabsDefault[TileId.End] = "DE_Default/Prefabs/endTile";
		tilePrefabsDefault[TileId.EndClosed] = "DE_Default/Prefabs/endTileClosed";
		
		tilePrefabsDefault[TileId.Slant] = "DE_Default/Prefabs/slant";
		
		tilePrefabsDefault[TileId.Boulder] = "DE_Default/Prefabs/boulderTile";
		tilePrefabsDefault[TileId.BoulderUnpushable] = "DE_Default/Prefabs/boulderUnpushableTile";
		
		tilePrefabsDefault[TileId.Diamond_Blue] = "DE_Default/Prefabs/diamondTile";
		tilePrefabsDefault[TileId.Diamond_Yellow] = "DE_Default/Prefabs/diamondTile";
		tilePrefabsDefault[TileId.Diamond_Green] = "DE_Default/Prefabs/diamondTile";
		tilePrefabsDefault[TileId.Diamond_Red] = "DE_Default/Prefabs/diamondTile";
		
		tilePrefabsDefault[TileId.Teleport_Blue] = "DE_Default/Prefabs/teleportTileBlue";
		tilePrefabsDefault[TileId.Teleport_Red] = "DE_Default/Prefabs/teleportTileRed";
		
		tilePrefabsDefault[TileId.Token] = "DE_Default/Prefabs/tokenTile";
		
		tilePrefabsDefault[TileId.DynamiteStick] = "DE_Default/Prefabs/dynamiteStickTile";
		tilePrefabsDefault[TileId.MagicWall] = "DE_Default/Prefabs/magicWall";
		tilePrefabsDefault[TileId.Token_Reward] = "DE_Default/Prefabs/tokenTile";
		tilePrefabsDefault[TileId.Token_Purchase] = "DE_Default/Prefabs/tokenTile";
		
		tilePrefabsDefault[TileId.FireFly] = "DE_Default/Prefabs/FireFly";
		tilePrefabsDefault[TileId.OniDemonVertical] = "DE_Default/Prefabs/OniDemonVertical";
		tilePrefabsDefault[TileId.ButterFly] = "DE_Default/Prefabs/ButterFly";
		tilePrefabsDefault[TileId.JadeDragon] = "DE_Default/Prefabs/JadeDragonTile";
		tilePrefabsDefault[TileId.JadeDragonBody] = "DE_Default/Prefabs/JadeDragonBodyTile";
		tilePrefabsDefault[TileId.OniDemon] = "DE_Default/Prefabs/OniDemon";
		
		tilePrefabsDefault[TileId.Sumo] = "DE_Default/Prefabs/SumoTile";
		
		tilePrefabsDefault[TileId.Amoeba] = "DE_Default/Prefabs/AmoebaTile";
		tilePrefabsDefault[TileId.AmoebaBody] = "DE_Default/Prefabs/AmoebaBodyTile";
		tilePrefabsDefault[TileId.AmoebaGlop] = "DE_Default/Prefabs/amoeba_urdlh";
		tilePrefabsDefault[TileId.Miasma] = "DE_Default/Prefabs/MiasmaTile";
		tilePrefabsDefault[TileId.Bat] = "DE_Default/Prefabs/Bat";
		
		tilePrefabsDefault[TileId.Ghost] = "DE_Default/Prefabs/GhostTile";
		tilePrefabsDefault[TileId.GhostSpawn] = "DE_Default/Prefabs/GhostSpawnTile";
		
		tilePrefabsDefault[TileId.StopTime] = "DE_Default/Prefabs/stopTimeTile";
		tilePrefabsDefault[TileId.Score2x] = "DE_Default/Prefabs/score2xTile";
		
		tilePrefabsDefault[TileId.Dynamite] = "DE_Default/Prefabs/dynamiteTile";
		
		tilePrefabsDefault[TileId.FreeFloat] = "DE_Default/Prefabs/FreeFloat";
		tilePrefabsDefault[TileId.TutorialTrigger] = "DE_Default/Prefabs/TutorialTriggerTile";
		tilePrefabsDefault[TileId.Premium] = "DE_Default/Prefabs/tokenTile";
	}

	private void Awake()
	{
		// Assigned unconditionally, so a later TileTypes replaces an earlier one as the shared
		// instance.
		instance = this;
	}



	/// <summary>
	/// The body is empty, so the trace messages passed here produce no output.
	/// </summary>
	private static void DebugLogging(string text)
	{
	}





	// Initial Loading
	public static void LoadCommonTileAssets(string world, LevelFlow caves)
	{
		// Starts the common load as a coroutine and returns at once; asyncLoadInProgress tells
		// callers when it has ended.
		instance.StartCoroutine(instance._LoadCommonTileAssets(world, caves));
	}

	/// <summary>
	/// Runs synchronously and indexes the dictionary created by the common load, so it belongs
	/// after that load has finished.
	/// </summary>
	public static void LoadLevelTileAssets(TileGrid grid) 
	{
		// _LoadLevelTileAssets() no longer uses level overrides.
		instance._LoadLevelTileAssets(grid, null);
	}

	public static void UnloadAllTileAssets()
	{
		instance._UnloadAllTileAssets();
	}


	public static void LoadTileDecorationAssets()
	{
		// Reads decorations, which the common load sets, so this must follow that load.
		instance.StartCoroutine(instance._LoadTileDecorationAssets(decorations.decorationPrefabPaths));
	}

	public static void UnloadAllDecorationAssets()
	{
		instance._UnloadAllDecorationAssets();
	}





	// Loading, return the prefab, not cached in dictionary
	private GameObject _LoadTileAsset(TileId id, Dictionary<TileId, string> tilePrefabPaths)
	{
		// Tries the override path first and falls back to the default table entry when the
		// override is absent or Resources.Load returns null. The result is still null when neither
		// path loads. Example: Diamond_Green with no override loads the shared diamondTile prefab.
		DebugLogging("TileTypes:: "+id.ToString());
		GameObject result = null;
		string tilePrefabPath = string.Empty;
		
		// Look for an override of the asset first, if no overrides rely on caves default to provide us the prefab name we need to load
		if(tilePrefabPaths != null && tilePrefabPaths.TryGetValue(id, out tilePrefabPath))
		{
			DebugLogging("Found Tile Override!");
			result = Resources.Load(tilePrefabPath, typeof(GameObject)) as GameObject;
		}
		
		if(result == null)
		{
			result = Resources.Load(tilePrefabsDefault[id], typeof(GameObject)) as GameObject;
		}
		
		return result;
	}

	private GameObject[] _LoadTileDirectionalAsset(TileId id, Dictionary<TileId, string> tilePrefabPaths)
	{
		// Builds one slot per TileDirection value and stores each prefab at the value cast to int,
		// so the enum values must run from zero without gaps.
		DebugLogging("TileTypes::_LoadTileDirectionalAsset "+id.ToString());
		
		TileDirection[] tileDirections = (TileDirection[])Enum.GetValues( typeof(TileDirection) );
		GameObject[] tileDirectionArray = new GameObject[tileDirections.Length];
		
		// Cache the level path to our empty tile
		string levelTilePathPrefix = string.Empty;
        if (tilePrefabPaths != null)
        {
            tilePrefabPaths.TryGetValue(id, out levelTilePathPrefix);
        }

        // get the default path
        string defaultTilePathPrefix = tilePrefabsDefault[id];
		
		// Loop through directional tiles in our enum and load!
		foreach(TileDirection dir in tileDirections)
		{
			if(levelTilePathPrefix != string.Empty)
			{
				string path = levelTilePathPrefix + dir.ToString();
				tileDirectionArray[(int)dir] = (GameObject)Resources.Load(path, typeof(GameObject));
			}
			
			if(tileDirectionArray[(int)dir] == null)
			{
				// Example: Wall with direction _urdl loads DE_Default/Prefabs/wall_urdl.
				string path = defaultTilePathPrefix + dir.ToString();
				
				tileDirectionArray[(int)dir] = Resources.Load(path, typeof(GameObject)) as GameObject;
			}
			
			// Directions with no prefab at either path keep a null slot; only loaded prefabs get
			// their direction written.
			if(tileDirectionArray[(int)dir] != null)
			{
				TileBasic tile = tileDirectionArray[(int)dir].GetComponent<TileBasic>();
				// This sets the direction on the loaded prefab itself, not on an instance.
				tile.direction = dir;
			}
		}
		
		return tileDirectionArray;
	}

	private GameObject[] _LoadTileSlantedAsset(TileId id, Dictionary<TileId, string> tilePrefabPaths)
	{
		DebugLogging("TileTypes::_LoadTileSlantedAsset "+id.ToString());
		// Only these four ramp directions are loaded; the mapping puts _ur00 in slot 3 and _00dl
		// in slot 0.
		TileDirection[] tileDirections = new TileDirection[]{
			TileDirection._ur00, TileDirection._u00l, TileDirection._0rd0, TileDirection._00dl
		};
		GameObject[] tileDirectionArray = new GameObject[tileDirections.Length];


		// Cache the level path to our empty tile
		string levelTilePathPrefix = string.Empty;
        if (tilePrefabPaths != null)
        {
            tilePrefabPaths.TryGetValue(id, out levelTilePathPrefix);
        }

        // get the default path
        string defaultTilePathPrefix = tilePrefabsDefault[id];


		// Loop through directional tiles in our enum and load!
		foreach(TileDirection dir in tileDirections)
		{
			int dirIdx = MapTileDirectionToRampIndex(dir);
			
			if(levelTilePathPrefix != string.Empty)
			{
				string path = levelTilePathPrefix + dir.ToString();
				tileDirectionArray[dirIdx] = (GameObject)Resources.Load(path, typeof(GameObject));
			}
			
			if(tileDirectionArray[dirIdx] == null)
			{
				string path = defaultTilePathPrefix + dir.ToString();
				tileDirectionArray[dirIdx] = (GameObject)Resources.Load(path, typeof(GameObject));
			}
			
			if(tileDirectionArray[dirIdx] != null)
			{
				TileBasic tile = tileDirectionArray[dirIdx].GetComponent<TileBasic>();
				tile.direction = dir;
			}
		}
		
		return tileDirectionArray;
	}
	

		
	// Loading all tiles (async)
	private IEnumerator _LoadCommonTileAssets(string world, LevelFlow caves)
	{
		// Yielding this null value pauses the coroutine for one frame between assets, spreading
		// the loads over several frames.
		WaitForSeconds wait = null;
		
		DebugLogging("TileTypes::LoadAllTileAssets");
		asyncLoadInProgress = true;
		
		Dictionary<TileId, string> tilePrefabPaths = caves.GetTilePrefabPaths();
		// A new dictionary replaces any earlier cache, so prefabs cached by an earlier load or
		// level load are dropped here.
		tilePrefabs = new Dictionary<TileId, GameObject>();


		tilePrefabs[TileId.Player] = this._LoadTileAsset(TileId.Player, tilePrefabPaths);
		yield return wait;
				
		// Nine shared materials are loaded and recoloured from the level flow's colours before the
		// dirt, empty, wall and slant prefabs load. SetColor changes the loaded material assets
		// themselves, so renderers sharing them show the new colours; the array is only a local
		// holder.
		Material[] overrides = new Material[9];
		int mat = 0;
		// The particle material is loaded but gets no colour here.
		overrides[mat] = Resources.Load<Material>("DE_Default/Level Objects/DR_Dirt/Materials/DR_Particle");
		mat++;
		overrides[mat] = Resources.Load<Material>("DE_Default/Level Objects/DR_Dirt/Materials/DR_TileBack");
		overrides[mat].SetColor("_BackColor", caves.backColor);
		overrides[mat].SetColor("_DepthColor", caves.backdepthColor);
		mat++;
		overrides[mat] = Resources.Load<Material>("DE_Default/Level Objects/DR_Dirt/Materials/DR_TileFront");
		overrides[mat].SetColor("_DirtColor", caves.dirtColor);
		overrides[mat].SetColor("_RockColor", caves.rockColor);
		mat++;
		overrides[mat] = Resources.Load<Material>("DE_Default/Level Objects/DR_Dirt/Materials/DR_TileSide");
		overrides[mat].SetColor("_DirtColor", caves.dirtColor);
		overrides[mat].SetColor("_RockColor", caves.rockColor);
		overrides[mat].SetColor("_DepthColor", caves.depthColor);
		mat++;
		overrides[mat] = Resources.Load<Material>("DE_Default/Level Objects/DR_Dirt/Materials/DR_TileFloor");
		overrides[mat].SetColor("_DirtColor", caves.dirtColor);
		overrides[mat].SetColor("_DepthColor", caves.depthColor);
		mat++;
		overrides[mat] = Resources.Load<Material>("DE_Default/Level Objects/BR_Bedrock/Materials/BR_Front");
		overrides[mat].SetColor("_RockColor", caves.rockColor);
		mat++;
		overrides[mat] = Resources.Load<Material>("DE_Default/Level Objects/BR_Bedrock/Materials/BR_Slant");
		overrides[mat].SetColor("_RockColor", caves.rockColor);
		mat++;
		overrides[mat] = Resources.Load<Material>("DE_Default/Level Objects/BR_Bedrock/Materials/BR_SlantSide");
		overrides[mat].SetColor("_RockColor", caves.rockColor);
		mat++;
		overrides[mat] = Resources.Load<Material>("DE_Default/Level Objects/RO_Rock/Materials/RO_Tile");
		overrides[mat].SetColor("_DirtColor", caves.dirtColor);
		overrides[mat].SetColor("_RockColor", caves.rockColor);
		mat++;
		
		tilePrefabs[TileId.Dirt] = this._LoadTileAsset(TileId.Dirt, tilePrefabPaths);
		yield return wait;				

		// Empty and Wall load as direction arrays and Slant as the four-slot ramp array;
		// CreateTile reads these arrays instead of the dictionary for those ids.
		tilePrefabsEmpty = _LoadTileDirectionalAsset(TileId.Empty, tilePrefabPaths);
		yield return wait;	
		
		tilePrefabsWall  = _LoadTileDirectionalAsset(TileId.Wall, tilePrefabPaths);
		yield return wait;
		
		tilePrefabsSlant = _LoadTileSlantedAsset(TileId.Slant, tilePrefabPaths);
		yield return wait;
		
		// Clear previous overrides
		overrides = null;

		// Only a subset of ids is preloaded; the others reach the cache through the level load or
		// through CreateTile.
		tilePrefabs[TileId.Wall_Destruct] = this._LoadTileAsset(TileId.Wall_Destruct, tilePrefabPaths);
		yield return wait;
		
		tilePrefabs[TileId.End] = this._LoadTileAsset(TileId.End, tilePrefabPaths);
		yield return wait;
		
		tilePrefabs[TileId.EndClosed] = this._LoadTileAsset(TileId.EndClosed, tilePrefabPaths);
		yield return wait;
		

		
		tilePrefabs[TileId.Boulder] = this._LoadTileAsset(TileId.Boulder, tilePrefabPaths);
		yield return wait;
		
		tilePrefabs[TileId.BoulderUnpushable] = this._LoadTileAsset(TileId.BoulderUnpushable, tilePrefabPaths);
		yield return wait;
		
	
		
		tilePrefabs[TileId.Token] = this._LoadTileAsset(TileId.Token, tilePrefabPaths);
		yield return wait;
		
		tilePrefabs[TileId.DynamiteStick] = this._LoadTileAsset(TileId.DynamiteStick, tilePrefabPaths);
		yield return wait;		

		tilePrefabs[TileId.JadeDragonBody] = this._LoadTileAsset (TileId.JadeDragonBody, tilePrefabPaths);
		yield return wait;
		
		
		
		// TILEDECORATIONS
		decorations = Decorations.Load();
		
	
		// The flag clears only after decorations is set, so a caller waiting on it can then call
		// LoadTileDecorationAssets.
		asyncLoadInProgress = false;
	}
	
	
	
			

	
	// Loading a full level (sync)
	private void _LoadLevelTileAssets(TileGrid grid, Dictionary<TileId, string> tilePrefabPaths)
	{
		// Scans every cell and loads each distinct id once, skipping ids already cached. Example:
		// a grid holding only Dirt, Boulder and Diamond_Red makes one new load, for Diamond_Red,
		// since the common load cached the other two.
		DebugLogging("TileTypes::_LoadLevelTileAssets");
		for(int ii=0; ii<grid.width; ii++)
		{
			for(int jj=0; jj<grid.height; jj++)
			{
				TileId id = grid.GetTile(new IntVector2(ii,jj));
				if(!tilePrefabs.ContainsKey(id))
				{
					tilePrefabs[id] = _LoadTileAsset(id, tilePrefabPaths);
				}
			}
		}
	}
	
	
	
	// Unloading tiles
	private void _UnloadAllTileAssets()
	{
		// Clears each array slot and the dictionary, then calls Resources.UnloadUnusedAssets so
		// assets no longer referenced can be freed. The dictionary must exist when this runs, and
		// afterwards CreateTile and the level load need the common load to run again.
		DebugLogging("TileTypes::_UnloadAllTileAssets");
		if(this.tilePrefabsEmpty != null)
		{
			for(int ii=0; ii<tilePrefabsEmpty.Length; ii++)
			{
				tilePrefabsEmpty[ii] = null;
			}
		}
		tilePrefabsEmpty = null;
		
		if(this.tilePrefabsWall != null)
		{
			for(int ii=0; ii<tilePrefabsWall.Length; ii++)
			{
				tilePrefabsWall[ii] = null;
			}
		}
		tilePrefabsWall = null;
		
		if(this.tilePrefabsSlant != null)
		{
			for(int ii=0; ii<tilePrefabsSlant.Length; ii++)
			{
				tilePrefabsSlant[ii] = null;
			}
		}
		tilePrefabsSlant = null;
		
		foreach(TileId id in Enum.GetValues( typeof(TileId) ))
		{
			if(this.tilePrefabs.ContainsKey(id))
			{
				if( this.tilePrefabs[id] != null)
					tilePrefabs[id] = null;
			}
		}
		tilePrefabs = null;

		Resources.UnloadUnusedAssets();
	}

	

	
	
	// Tile Decorations
	private IEnumerator _LoadTileDecorationAssets(sKeyValuePair<int, string>[] decorationPrefabPaths)
	{
		// Each entry pairs a slot number (Key) with a path (Value), and the array gets one slot
		// per entry. Negative keys are skipped, keys at or past the length are logged and skipped,
		// and a repeated key is logged and then overwritten by the later path. Example: entries
		// (1,A), (0,B), (1,C) fill slot 0 from B and slot 1 from C, and slot 2 stays null.
		WaitForSeconds wait = null;
		
		DebugLogging("TileTypes::LoadTileDecorations");
		
		// Quick out if no setting
		if(decorationPrefabPaths == null || decorationPrefabPaths.Length == 0)
		{
			// Decorations are cleared and asyncLoadInProgress is left as it was; the coroutine
			// yields once and then ends.
			this.decorationPrefabs = null;
			yield return true;
		
			// Bail!
			yield break;
		}
		
		asyncLoadInProgress = true;
		
		// Make the array of prefabs
		this.decorationPrefabs = new GameObject[ decorationPrefabPaths.Length ];
		for(int ii = 0; ii < decorationPrefabPaths.Length; ii++)
		{
			// Pour them in!
			int index = decorationPrefabPaths[ii].Key;
			string path = decorationPrefabPaths[ii].Value;
			
			// Ignore _null entries, usually from editor not inserting allocated items
			if(index < 0)
			{
				continue;
			}
			
			// Check array bounds: an index at or past the length is logged and skipped.
			if(index >= decorationPrefabPaths.Length)
			{
				Debug.LogError("Index " + index.ToString() + " outside the boundaries of the prefab array of size " + this.decorationPrefabs.Length.ToString() );
				continue;
			}
			
			// Determine duplicates and load 
			GameObject duplicate = this.decorationPrefabs[index];
			if(duplicate != null)
			{
				Debug.LogError("Duplicate decoration entry for index " + index.ToString());
			}
			
			// Load!
			this.decorationPrefabs[index] = Resources.Load(path, typeof(GameObject)) as GameObject;
			
			// One asset per frame; skipped entries do not yield.
			yield return wait;
		}
		
		asyncLoadInProgress = false;
	}
	
	private void _UnloadAllDecorationAssets()
	{
		// Handles an array that is already null, then asks Resources to free unreferenced assets.
		DebugLogging("TileTypes::_UnloadAllDecorationAssets");
		if(this.decorationPrefabs != null)
		{
			for(int ii=0; ii<this.decorationPrefabs.Length; ii++)
			{
				this.decorationPrefabs[ii] = null;
			}
		}
		this.decorationPrefabs = null;
			
		Resources.UnloadUnusedAssets();
	}




	
		

		


	// Miscellaneous
	// CREATE A TILE AND RETURN ITS TILEBASIC COMPONENT
	public static TileBasic CreateTile(GameController controller, IntVector2 cellPos, TileId tileId, TileDirection tileDir = TileDirection._urdl)
	{
		// Grid cell (x, y) maps to world (x, y, 0); the terrain branches add 0.5 on z, so cell
		// (3,5) becomes (3,5,0.5) for a wall, while pooled and other tiles stay at z 0.
		Vector3 creationPos = new Vector3((float)cellPos.x, (float)cellPos.y, 0);
		
		GameObject tempCreatedGameObject = null;
		
		// Handle special case tiles that aren't in the pool
		if (tileId == TileId.Empty)
		{
			// The default direction is mapped to the _urdlh variant instead of _urdl, so callers
			// that omit the direction get that variant.
			if (tileDir == TileDirection._urdl)
			{
				// Use the default _urdl tile
				tempCreatedGameObject = (GameObject)GameObject.Instantiate(TileTypes.instance.tilePrefabsEmpty[(int)TileDirection._urdlh],
					creationPos + Vector3.forward * 0.5f, Quaternion.identity);
			}
			else
			{
				// Use existing direction
				tempCreatedGameObject = (GameObject)GameObject.Instantiate(TileTypes.instance.tilePrefabsEmpty[(int)tileDir],
					creationPos + Vector3.forward * 0.5f, Quaternion.identity);
			}
		}
		else if (tileId == TileId.Wall)
		{
			// Walls index the array by the raw direction value, with no remapping.
			tempCreatedGameObject = (GameObject)GameObject.Instantiate(TileTypes.instance.tilePrefabsWall[(int)tileDir],
				creationPos + Vector3.forward * 0.5f, Quaternion.identity);
		}
		else if (tileId == TileId.Slant)
		{
			// Ramps use the four-slot mapping, and any non-ramp direction falls to slot 0.
			int directionIndex = MapTileDirectionToRampIndex(tileDir);
			tempCreatedGameObject = (GameObject)GameObject.Instantiate(TileTypes.instance.tilePrefabsSlant[directionIndex],
				creationPos + Vector3.forward * 0.5f, Quaternion.identity);
		}
		else if (tileId == TileId.Dirt
			|| tileId == TileId.End || tileId == TileId.EndClosed ||
			tileId == TileId.Wall_Destruct
			)
		{
			// These ids are read straight from the dictionary with no on-demand load, so the
			// common load must have cached them.
			tempCreatedGameObject = (GameObject)GameObject.Instantiate(TileTypes.instance.tilePrefabs[tileId],
				creationPos + Vector3.forward * 0.5f, Quaternion.identity);
		}
		else if (tileId == TileId.Diamond_Red || tileId == TileId.Diamond_Blue || tileId == TileId.Diamond_Green
			|| tileId == TileId.Diamond_Yellow)
		{
			// All four diamond colours come from one pooled object type named diamondTile and are
			// tinted afterwards; the cached diamond prefabs are not used here.
			tempCreatedGameObject = ObjectPool.Instance.GetObjectForType("diamondTile", false);
			tempCreatedGameObject.transform.position = creationPos;
			
			// Manually set the diamond color
			MeshRenderer meshRenderer = 
				tempCreatedGameObject.GetComponentInChildren<MeshRenderer>();
			if (tileId == TileId.Diamond_Blue)
			{
				// Reading material through the renderer gives this object its own material copy,
				// so tinting one diamond leaves the others unchanged. Every colour branch sets a
				// tint, so a reused pooled diamond never keeps its earlier one.
				meshRenderer.renderer.material.color = new Color(0.8f, 0.84f, 0.85f, 1.0f);
			}
			else if (tileId == TileId.Diamond_Green)
			{
				meshRenderer.renderer.material.color = new Color(0.0f, 0.5f, 0.0f, 1.0f);
			}
			else if (tileId == TileId.Diamond_Red)
			{
				meshRenderer.renderer.material.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
			}
			else if (tileId == TileId.Diamond_Yellow)
			{
				meshRenderer.renderer.material.color = new Color(1.0f, 0.8f, 0.2f, 1.0f);
			}
			
		}
		else
		{
			// Ids not yet cached are loaded here with no override map, so only default paths
			// apply.
			if(!instance.tilePrefabs.ContainsKey(tileId))
			{
				// Beware, editor only, should not attempt to instantiate a tile that isn't
				// already in the object pool
				Debug.LogWarning("Loading "+tileId.ToString()+" at creation time! Make sure this is happening in the level editor!");
				instance.tilePrefabs[tileId] = instance._LoadTileAsset(tileId, null);
			}
			
			// The pool is keyed by the prefab's name; when that name is pooled the object is
			// reused, otherwise a new instance is made.
			string objectIdentifier = instance.tilePrefabs[tileId].name;
			if (ObjectPool.Instance.IsPooled(objectIdentifier))
			{
				// Create from the pool
				tempCreatedGameObject = ObjectPool.Instance.GetObjectForType(objectIdentifier, false);
				tempCreatedGameObject.transform.position = creationPos;	
			}
			else
			{
				// Create the tile the old fashioned way, like with the instantiate function
				tempCreatedGameObject = (GameObject)GameObject.Instantiate(TileTypes.instance.tilePrefabs[tileId],
					creationPos, Quaternion.identity);
			}
		}

        // The created object must carry a TileBasic component.
        TileBasic returnVal = tempCreatedGameObject.GetComponent<TileBasic>();
        returnVal.tileType = tileId;
        returnVal.controller = controller;
        returnVal.refine = true;	// always want tiles to be added to slant refinement buffer

        // Check if the tile is non-static (is a dynamic tile)
        if (TileTypeIsDynamic(tileId))
        {
            // Start the falling tiles' initial deadlock time on load
            TileDynamic dynamicTile = tempCreatedGameObject.GetComponent<TileDynamic>();
            // Dynamic tiles get their grid position and are registered with the controller; static
            // tiles only get their grid position.
            dynamicTile.InitializeGridPosition(cellPos);
            controller.RegisterDynamicTile(dynamicTile);
        }
        else
        {
            // Static tiles still need to know their position
            returnVal.InitializeGridPosition(cellPos);
        }

        return returnVal;
	}
	
	
	// Create the tile decoration for the given index at the given position
	public static GameObject CreateDecoration(IntVector2 cellPos, int decorationIndex, Vector3 scale)
	{
		// Returns null when decorations were never loaded or have been unloaded. Out-of-range
		// indices are clamped rather than rejected: with 5 prefabs, index 9 uses slot 4 and -2
		// uses slot 0.
		if(instance.decorationPrefabs == null || instance.decorationPrefabs.Length <= 0)
		{
			
			return null;
		}
		
		// Clamp the index bounds
		int index = Mathf.Clamp(decorationIndex, 0, instance.decorationPrefabs.Length-1);
		// A slot left empty (a skipped entry or a failed load) has nothing to create.
		if(instance.decorationPrefabs[index] == null)
		{
			return null;
		}
		
		Vector3 creationPos = new Vector3((float)cellPos.x, (float)cellPos.y, 0);
		// The rotation is copied from the prefab's local rotation.
		GameObject decoration = (GameObject) GameObject.Instantiate(instance.decorationPrefabs[index], creationPos, instance.decorationPrefabs[index].transform.localRotation);

		if(decoration != null)
		{
			TileDecoration decorationComponent = decoration.GetComponent<TileDecoration>();
			decorationComponent.InitializeGridPosition(cellPos);
			// The root is scaled, then each descendant's local position is divided by the same
			// factor per axis, so direct children keep their unscaled offsets. Example: scale
			// (2,2,1) moves a child at (1,0.5,0) to (0.5,0.25,0), which the parent's scale brings
			// back to an offset of (1,0.5,0). A zero scale component gives infinite or NaN
			// positions.
			decoration.transform.localScale = scale;
			Transform[] allTransforms = decoration.gameObject.GetComponentsInChildren<Transform>();
			for (int i = 0; i < allTransforms.Length; i++)
			{
				if (allTransforms[i] != decoration.transform)
				{
					Vector3 newPosition = allTransforms[i].localPosition;
					Vector3 scaledPosition = new Vector3(
						newPosition.x / scale.x,
						newPosition.y / scale.y,
						newPosition.z / scale.z);
					allTransforms[i].localPosition = scaledPosition;
				}
			}
			return decoration;
		}
		
		return null;
	}
	
	
	

	/// <summary>
	/// Lists the ids that CreateTile treats as dynamic, giving them a TileDynamic lookup and
	/// controller registration. Every other id, such as Dirt, Empty, Wall, Slant, End, EndClosed,
	/// Wall_Destruct, Token_Reward, Token_Purchase, AmoebaGlop, FreeFloat and Premium, is treated
	/// as static.
	/// </summary>
	public static bool TileTypeIsDynamic(TileId tileId)
	{
        switch (tileId)
        {
            case TileId.Boulder:
            case TileId.BoulderUnpushable:
            case TileId.Diamond_Blue:
            case TileId.Diamond_Yellow:
            case TileId.Diamond_Green:
            case TileId.Diamond_Red:
            case TileId.Teleport_Blue:
            case TileId.Token:
            case TileId.DynamiteStick:
            case TileId.MagicWall:
            case TileId.Teleport_Red:
            case TileId.FireFly:
            case TileId.OniDemonVertical:
            case TileId.ButterFly:
            case TileId.JadeDragon:
            case TileId.JadeDragonBody:
            case TileId.OniDemon:
            case TileId.Sumo:
            case TileId.Amoeba:
            case TileId.AmoebaBody:
            case TileId.Miasma:
            case TileId.Bat:
            case TileId.Ghost:
            case TileId.GhostSpawn:
            case TileId.StopTime:
            case TileId.Score2x:
            case TileId.Dynamite:
            case TileId.TutorialTrigger:
            case TileId.Player:
                return true;
        }
        return false;
	}




    /// <summary>
    /// Defines the slot order of tilePrefabsSlant for both loading and creation, so both stay in
    /// step; non-ramp directions map to slot 0.
    /// </summary>
    private static int MapTileDirectionToRampIndex(TileDirection direction)
    {
        switch (direction)
        {
            case TileDirection._00dl: return 0;
            case TileDirection._0rd0: return 1;
            case TileDirection._u00l: return 2;
            case TileDirection._ur00: return 3;
            default: return 0;
        }
    }
	
}
