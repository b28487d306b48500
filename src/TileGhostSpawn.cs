using UnityEngine;

/// <summary>
/// Will check for a clear space every few seconds and spawn a TileGhost once the space check is true
/// </summary>
public class TileGhostSpawn : TileDynamic 
{
    private string _spawnSound = "DE_Default/SFX/BDAud_Teleport";
    private const float spawnDelay = 3f; 
    private float _spawnTime; 

	private void Awake()
    {

    }
    protected void OnEnable()
    {
        Init();
    }

    public void Init()
    {
        _killed = false;
        // The first clear-space check comes spawnDelay seconds after the spawn is enabled.
        _spawnTime = Time.time + spawnDelay; 
    }

    protected override IntVector2 OnResolveTilePosition()
    {
        if(Time.time >= _spawnTime)
        {
            bool canspawn = true;

            TileSet destTile = controller.GetTile(tileGridPosition);
            // is anything else already in the destination tile?
            if (destTile.dynamicTiles != null)
            {
                // Any occupant other than a GhostSpawn blocks spawning, and the timer restarts so
                // the next check is a full spawnDelay later.
                for (int i = 0; i < destTile.dynamicTiles.Count; i++)
                {
                    if (destTile.dynamicTiles[i].tileType != TileId.GhostSpawn)
                    {
                        _spawnTime = Time.time + spawnDelay; // add timer reset here
                        canspawn = false;
                    }
                }
            }

            if (canspawn)
            {
                SoundManager.PlaySfx(_spawnSound);// play sound
                // The ghost is placed at the spawn's position before Suicide removes the spawn.
                GameObject go = ObjectPool.Instance.GetObjectForType("GhostSpawn",false);
                go.transform.position = transform.position;
                Suicide();
            }

        }

        return tileGridPosition;
    }

    public override void OnBuried()
    {
        controller.InsertTile(tileGridPosition, TileId.Ghost, TileDirection._urdl);
    }

    public override bool CanOtherMoveIntoSelf(TileDynamic mover)
    {
        // The spawn never blocks a mover, so a player or enemy can stand on it and hold off the
        // spawn.
        return true;
    }
}
