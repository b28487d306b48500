/*
 * Runs an enemy that rises one cell at a time once the cell above has stayed open long enough, and
 * kills any player or enemy it touches.
 */
using UnityEngine;

public class TileMiasma : TileEnemy 
{
    public float maxHoverTime = 0.25f;
    float _groundEmptyTime = 0;

    private string FloatAudio = "DE_Default/SFX/BDAud_Miasma_Rise_01";

    protected override IntVector2 OnResolveTilePosition()
    {
        IntVector2 rtnVal = tileGridPosition; // default is to stay where we are

        if (!_isFrozen)
        {
            // The hover time shrinks with speed; maxHoverTime 0.25 with SpeedMultiplier 2 gives
            // 0.125 seconds.
            float validMaxHoverForSpeedMulti = maxHoverTime / SpeedMultiplier;
            IntVector2 dir = controller.GetDestinationForDirection(this, IntVector2.up);

            TileSet destinationTiles = controller.GetTile(dir);

            if (destinationTiles.HasDynamic<TileEnemy>() || CheckIfSelfCanMoveToTileSet(destinationTiles))
            {
                _groundEmptyTime += Time.deltaTime;
                if (_groundEmptyTime > validMaxHoverForSpeedMulti)
                {
                    rtnVal = dir;
                    // This is true only on the call that crosses the threshold, so the rise sound
                    // plays once per open stretch. The timer is not reset after a move, so later
                    // calls keep rising while the cell above stays open.
                    if (_groundEmptyTime - Time.deltaTime <= validMaxHoverForSpeedMulti)
                    {
                        SoundManager.PlaySfx(FloatAudio);
                    }
                }
            }
            else
            {
                _groundEmptyTime = 0f;
            }
        }
        return rtnVal;
    }

    protected override void OnTriggerEnter(Collider other)
	{
		if(!IsFrozen && !_killed)
		{
			TilePlayer player = other.gameObject.GetComponent<TilePlayer>();
			controller.Kill(player, this);

            TileEnemy enemy = other.gameObject.GetComponent<TileEnemy>();
			controller.Kill(enemy, this);
		}
	}

	protected override float OnKilled()
    {
        GameObject go = ObjectPool.Instance.GetObjectForType("VFX_MiasmaPoof",false);
        go.transform.position = transform.position;

        return base.OnKilled();
    }

    public override bool CanOtherMoveIntoSelf(TileDynamic mover)
    {
        if (mover != null )
        {
            if (IsFrozen)
            {
                // While frozen, only a pusher may enter; otherwise any non-null mover may.
                return mover.isPusher;
            }
            else
            {
                return true;
            }
        }
        return false;
    }
}
