/*
 * One cell of an amoeba that never moves but grows. At random intervals it tries a random
 * neighbour, then the other three clockwise, and turns the first empty, dirt or glop cell into a
 * new body linked to the same TileAmoeba parent. Each body shows one of the direction prefabs
 * loaded in Awake. It explodes when killed and spawns its DeathSpawn tile when buried.
 */
using UnityEngine;

public class TileAmoebaBody : TileEnemy 
{
	protected float SpawnTimeMin = 4.0f;
	protected float SpawnTimeMax = 10.0f;
	private float _spawnTime;
	private string SpawnSound = "DE_Default/SFX/AB_Grow";

	public TileAmoeba amoebaParent;
	
	private TileId _deathSpawn;
	public TileId DeathSpawn
	{
		get
		{
			return _deathSpawn;
		}
		set
		{
			_deathSpawn = value;
		}
	}
	
	private GameObject[] prefabs;
	protected GameObject visuals;
	private bool initialized = false;
	
	[HideInInspector] //WORKAROUND to suppress a serialization error
	public int _fingerprint; // Keeps track of graph updates.
	private static int _nextFingerprint = 0;
	
	protected virtual void Awake()
	{
		// Indexed by (int)TileDirection; the _urdlh slot stays null.
		prefabs = new GameObject[16];
		TileDirection[] directions = (TileDirection[])System.Enum.GetValues(typeof(TileDirection));			
		
		// Starting at _urdlh means the first RefineTile call in Start sees a change and creates
		// the visuals.
		direction = TileDirection._urdlh;
		foreach (TileDirection dir in directions)
		{
			// Fundamental difference from TileAmoebaGlop: we never disable the standing tile, _urdlh (not in 'shape')
			if (dir == TileDirection._urdlh)
			{
				continue;
			}
			
			prefabs[(int)dir] = (GameObject)Resources.Load("DE_Default/Prefabs/amoeba" + dir, typeof(GameObject));
		}
	}
	
	protected override void Start()
	{
		base.Start();
		
		_spawnTime = Time.time + Random.Range(SpawnTimeMin, SpawnTimeMax);
		_deathSpawn = TileId.Empty;
		
		RefineTile(TileDirection._0000, true);
		controller.RefineAmoebaTiles(tileGridPosition);
		
		// Each body takes the next value of a static counter, so fingerprints are unique and
		// increase in the order Start runs.
		_fingerprint = _nextFingerprint; // Compute fast (and not repeat for update Refine... and base constructor)
		_nextFingerprint = _nextFingerprint + 1;
		initialized = true;
	}
	
	protected override void OnDestroy()
	{
		for(int i = 0; i < prefabs.Length; ++i)
		{
			if(prefabs[i] != null)
			{
				prefabs[i] = null;
			}
		}
		
		prefabs = null;

		base.OnDestroy();
	}
	
	protected override IntVector2 OnResolveTilePosition ()
	{
		// Does nothing until Start has run. Bodies always stay at their own grid position.
		if(!initialized)
		{
			return tileGridPosition;
		}
		
		// Frozen bodies do not grow. After a spawn attempt the next time is drawn again from the
		// min-max range, even when the attempt failed.
		if (!_isFrozen && Time.time > _spawnTime)
		{
			_spawnTime = Time.time + Random.Range(SpawnTimeMin, SpawnTimeMax);
			SpawnAmoebaTile();
		}
		
		return tileGridPosition;
	}
	private void SpawnAmoebaTile()
	{
		// Guard against infinite loop.
		bool spawnSucceeded = false;
		
		// Choose a random direction.
		EnemyMovement.Heading searchHeading = EnemyMovement.GetRandomHeading();
		
		// Check the random direction.
		spawnSucceeded = TrySpawning(searchHeading);
		
		// If it fails, check the other three.
		if (!spawnSucceeded)
		{
			// Starts one step clockwise of the random heading and stops on success or on coming
			// back to it, so at most four headings are tried. Example: East first, then South,
			// West and North.
			for (EnemyMovement.Heading heading = EnemyMovement.ClockwiseHeading(searchHeading);
				heading != searchHeading && !spawnSucceeded;
				heading = EnemyMovement.ClockwiseHeading(heading))
			{
				spawnSucceeded = TrySpawning(heading);
			}
		}
	}
	private bool TrySpawning(EnemyMovement.Heading heading)
	{
		bool spawnSucceeded = false;
		
		TileSet tiles = GetTilesAtHeading(heading);
		
		if (CanSpawnAtTileSet(tiles))
		{
			IntVector2 position = tileGridPosition + EnemyMovement.GetVectorForHeading(heading);
			
			// The static tile at the target is killed before the new body is set in its place.
			controller.Kill(tiles.staticTile);
			
			TileAmoebaBody amoeba = (TileAmoebaBody)controller.SetTile(position, TileId.AmoebaBody, TileDirection._urdl);
			// The new body joins this body's parent, so all cells share one TileAmoeba, which uses
			// them for its trapping and size checks.
			amoeba.amoebaParent = amoebaParent;
			amoebaParent.AddToList(amoeba);
			SoundManager.PlaySfx(SpawnSound, 0.5f);
			
			spawnSucceeded = true;
		}
		
		return spawnSucceeded;
	}
	private bool CanSpawnAtTileSet(TileSet tiles)
	{
		// A cell off the board has no static tile, and nothing can grow there.
		if (tiles.staticTile == null)
		{
			return false;
		}
		
		// Check it's not within player range.
		IntVector2 search = tiles.staticTile.tileGridPosition;
		TilePlayer player = controller.GetPlayer();
		
		// Growth is refused onto the player's current or next cell and onto any cell holding
		// dynamic tiles. Only empty, dirt and glop cells can be taken.
		return player.tileGridPosition != search &&
			player.tileGridPositionNext != search &&
				tiles.dynamicTiles.Count == 0 &&
					(tiles.staticTile == null ||
						tiles.staticTile is TileEmpty ||
							tiles.staticTile is TileDirt ||
								tiles.staticTile is TileAmoebaGlop) /*All but body and other slow growing tiles*/;
	}
	
	private bool CanSpawnInDirection(EnemyMovement.Heading heading)
	{
		TileSet tiles = GetTilesAtHeading(heading);
		
		return CanSpawnAtTileSet(tiles);
	}
	
	private TileSet GetTilesAtHeading(EnemyMovement.Heading heading)
	{
		IntVector2 search = tileGridPosition + EnemyMovement.GetVectorForHeading(heading);
		
		return controller.GetTile (search);
	}
	
	public override bool CanOtherMoveIntoSelf (TileDynamic mover)
	{
		// Only enemies that are not amoeba bodies may enter a body cell.
		return mover is TileEnemy && !(mover is TileAmoebaBody);
	}
	
	public bool IsTrapped()
	{
		// Assume true until proven otherwise.
		bool trapped = true;
		
		// The cell counts as trapped only when none of the four neighbours can be grown into.
		trapped &= !CanSpawnInDirection(EnemyMovement.Heading.North);
		trapped &= !CanSpawnInDirection(EnemyMovement.Heading.East);
		trapped &= !CanSpawnInDirection(EnemyMovement.Heading.South);
		trapped &= !CanSpawnInDirection(EnemyMovement.Heading.West);
		
		return trapped;
	}

	protected override float OnKilled ()
	{
		// Calls ExplodeTiles at its own grid position with 3 before the base kill logic runs.
		controller.ExplodeTiles(tileGridPosition, 3);

		// Override kill delay (for remote kills).
		delayOnKill = 0f;
		
		return base.OnKilled ();
	}

	public override void OnBuried ()
	{
		controller.SpawnTiles(tileGridPosition, 1, _deathSpawn);
	}

	protected override void OnTriggerEnter (Collider other)
	{
		// While alive and not frozen, kills the TileEnemy it collides with.
		if(!IsFrozen && !_killed)
		{
			TileEnemy enemy = other.gameObject.GetComponent<TileEnemy>();
			controller.Kill(enemy);
		}
	}
	
	public void RefineTile(TileDirection newDir, bool force)
	{
		// Visuals are rebuilt only when the direction changes. The old child is destroyed and a
		// new prefab instance is parented at zero offset, identity rotation and unit scale.
		if(newDir != direction)
		{
			direction = newDir;
			
			if(visuals != null)
			{
				Destroy(visuals);
			}
			
			visuals = Instantiate(prefabs[(int)newDir]) as GameObject;
			Transform tVisuals = visuals.transform;
			tVisuals.parent = transform;
			tVisuals.localPosition = Vector3.zero;
			tVisuals.localRotation = Quaternion.identity;
			tVisuals.localScale = Vector3.one;
		}
	}		
}
