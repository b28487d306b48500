/*
 * Turns a boulder that passes through the wall into a falling diamond in the cell below, and a
 * diamond into a falling boulder, killing any enemy in that cell. CanOtherMoveIntoSelf lets the
 * object in, OnDynamicTileEnter plays the effect, and OnDynamicTileExit does the swap.
 */
using UnityEngine;

public class TileMagicWall : TileDynamic 
{
    public Animator anim;
    public GameObject TriggerVFX;

    private bool _magicIsActive;

    private string TriggerSFX = "DE_Default/SFX/BDAud_MagicWall";
    private string MagicSFX = "DE_Default/SFX/BDAud_MagicWall_Magic";

    protected override void Start()
    {
        base.Start();
        _magicIsActive = true;
    }

    public override bool CanOtherMoveIntoSelf(TileDynamic mover)
    {
        if (_magicIsActive && GameController.GetInstance().ApplyGravity && mover != null)
        {
            // Entry needs gravity on and a cell below that the mover can move into. Even then,
            // only a diamond or boulder coming from a higher row is let in.
            if (!mover.CheckIfSelfCanMoveToPosition(new IntVector2(tileGridPosition.x, tileGridPosition.y - 1)))
            {
                return false;
            }
            else if (mover is TileDiamond || mover is TileBoulder)
            {
                return mover.tileGridPosition.y > this.tileGridPosition.y;
            }
        }
        return false;
    }

    public override void OnDynamicTileExit(TileDynamic objectEntering)
    {
        TileFalling tile = null;
		IntVector2 dest = new IntVector2(tileGridPosition.x, tileGridPosition.y - 1);
        if (objectEntering is TileBoulder)
        {
            // despawn boulder
            controller.Kill(objectEntering, null);
            // respawn with new ID
            tile = controller.InsertTile(dest, TileId.Diamond_Blue, TileDirection._urdl) as TileFalling;
            // The replacement starts falling from the wall's own visual position, heading down, so
            // it appears to drop out of the wall.
            tile.isFalling = true;
            tile.tileWorldPosition = tileGridPosition;
            tile.transform.position = transform.position;
            tile.tileWorldDirection = new Vector2(0f, -1f);
        }
        else if(objectEntering is TileDiamond)
        {
            // despawn diamond
            controller.Kill(objectEntering, null);
            // respawn with new ID
            tile = controller.InsertTile(dest, TileId.Boulder, TileDirection._urdl) as TileFalling;
            tile.isFalling = true;
            tile.tileWorldPosition = tileGridPosition;
            tile.transform.position = transform.position;
            tile.tileWorldDirection = new Vector2(0f, -1f);
        }

        // if we have an enemy below, despawn it
        TileSet tiles = controller.GetTile(dest);
        // Enemies under the wall are killed only when a swap actually took place.
        if (tile != null && tiles.dynamicTiles != null)
        {		
            for (int i = 0; i < tiles.dynamicTiles.Count; i++)
            {
                if (tiles.dynamicTiles[i] is TileEnemy)
                {
                    controller.Kill(tiles.dynamicTiles[i], null);
                }
            }
        }
    }

    public override void OnDynamicTileEnter(TileDynamic objectEntering)
    {
        if (objectEntering is TileBoulder || objectEntering is TileDiamond)
        {
            // Particles and sounds need TriggerVFX, but the animator trigger fires either way.
            if (TriggerVFX != null)
            {
                TriggerVFX.particleSystem.Play();
                SoundManager.PlaySfx(TriggerSFX);
                SoundManager.PlaySfx(MagicSFX, 0.6f);
            }
            anim.SetTrigger("Begin");
        }
    }
}
