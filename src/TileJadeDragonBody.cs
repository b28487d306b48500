/*
 * Implements one tail segment of TileJadeDragon. It stays on its cell until the head calls MoveTo,
 * faces the heading the head passes in, and eases its model scale toward a target set by
 * SetBodyIndex. Reset prepares the segment for a new cell, and SetHead links it to the head, which
 * it notifies through OnBodySegmentKilled when it dies.
 */
using UnityEngine;

public class TileJadeDragonBody : TileEnemy 
{
    public float GROW_TIME = 0.2f;
    public float UPDATE_TIME = 3.2f;
    private const float FULL_SCALE = 1f;

    private float _curScale;
    private float _targetScale;

    public GameObject _model;

    private IntVector2 _moveToGridPos;
    private EnemyMovement.Heading _curHeading;

    protected TileJadeDragon _dragonHead;

    public EnemyMovement.Heading Heading { get { return _curHeading; } }

    protected override void Start()
    {
		base.Start();
    }

    public void SetHead(TileJadeDragon head)
    {
        _dragonHead = head;
    }

    public void Reset(IntVector2 position)
    {
        _killed = false;
        // A new segment starts at zero scale and grows toward FULL_SCALE.
        _model.transform.localScale = Vector3.zero;
        _curScale = 0f;
        _targetScale = FULL_SCALE;
        _tileGridPosition = position;
        _tileGridPositionNext = position;
        _tileWorldPosition = position;
        _moveToGridPos = position;
        transform.position = tileWorldPosition;
        _dragonHead = null;

    }
    protected override void OnAnimateTileFinish(Vector2 positionDelta)
	{
        float delta = 0f;

        // Growing to full scale uses GROW_TIME; any other target uses UPDATE_TIME. With
        // Time.deltaTime at 0.02, a grow step is 0.1 per call and any other step is 0.00625.
        if (_targetScale == FULL_SCALE)
        {
            delta = Time.deltaTime / GROW_TIME;
        }
        else
        {
            delta = Time.deltaTime / UPDATE_TIME;
        }

		// Steps toward the target from either side and clamps on arrival so the scale never
		// overshoots.
		if(_curScale  < _targetScale)
		{
			_curScale += delta;
			if(_curScale >= _targetScale)
			{
				_curScale = _targetScale;
			}
		}
		else if(_curScale > _targetScale)
		{
			_curScale -= delta;
			if(_curScale <= _targetScale)
			{
				_curScale = _targetScale;
			}
		}
        _model.transform.localScale = new Vector3(_curScale, _curScale, _curScale);
	}

    protected override float OnKilled()
    {
        GameObject go = ObjectPool.Instance.GetObjectForType("VFX_Shockwave",false);
        go.transform.position = transform.position;

        // remove self from head
        if (_dragonHead != null)
        {
            // The head then kills the segments behind this one and clears this slot.
            _dragonHead.OnBodySegmentKilled(this);
        }

        //  send shockwave
        controller.ExplodeTiles(tileGridPosition, 1);     

        return base.OnKilled();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnBuried()
    {
        controller.SpawnTiles(tileGridPosition, 1, TileId.Diamond_Blue);     
    }

    public override bool CanOtherMoveIntoSelf(TileDynamic mover)
    {
        if (mover != null)
        {
            TileFalling tileFalling = mover as TileFalling;
            if (tileFalling != null)
            {
                // i.e. falling rocks, diamonds, splitter, etc
                if (tileFalling.isFalling && tileFalling.tileGridPosition == this.tileGridPosition + IntVector2.up)
                    return true;
                
                return false;                
            }

            if (mover is TileSumo)
                return true; 

            return false;
        }

        // Unlike the head, this segment accepts a null mover and refuses the player.
        return true;
    }

    protected override IntVector2 OnResolveTilePosition()
    {
        // Only a position set by MoveTo is taken; while frozen the segment stays put.
        return IsFrozen ? tileGridPosition : _moveToGridPos;
    }

    protected override void OnTriggerEnter(Collider other)
    {
        if (_killed)
            return;

        // Its own head and the player are ignored. Any other collider, including another segment,
        // makes the segment Suicide.
        TileJadeDragon dragon = other.gameObject.GetComponent<TileJadeDragon>();
        if (dragon != null && dragon == _dragonHead)
            return;

        TilePlayer player = other.gameObject.GetComponent<TilePlayer>();
        if (player != null)
            return;

        Suicide();
    }

    public void MoveTo(IntVector2 pos, EnemyMovement.Heading heading)
    {
        _moveToGridPos = pos;
        OrientBody(heading);
    }

    public void OrientBody(EnemyMovement.Heading heading)
    {
        // The rotation is rewritten only when the heading changes.
        if (_curHeading != heading)
        {
            _curHeading = heading;

            if (heading == EnemyMovement.Heading.East)
            {
                _model.transform.eulerAngles = new Vector3(0f, 0, -90f);
            }
            else if (heading == EnemyMovement.Heading.West)
            {
                _model.transform.eulerAngles = new Vector3(180f, 0f, 90f);
            }
            else if (heading == EnemyMovement.Heading.South)
            {
                _model.transform.eulerAngles = new Vector3(0f, 0f, 180f);
            }
            else if (heading == EnemyMovement.Heading.North)
            {
                _model.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            }
        }
    }

    // get how far along the tail it is
    public void SetBodyIndex(int index, int length, int tailSize)
    {
        // With length 5 and tailSize 4, indices 0 and 1 get full scale. Index 2 targets 0.5 +
        // 0.125 * 3 = 0.875, and index 3 targets 0.75.
        if (index <= length - tailSize)
        {
            _targetScale = FULL_SCALE;
        }
        else
        {
            const float HALF_SCALE = 0.5f;
            float increment = HALF_SCALE / tailSize;
            _targetScale = HALF_SCALE + increment * (length - index);

        }
    }
}
