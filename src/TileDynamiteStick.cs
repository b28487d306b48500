/*
 * Lit dynamite that never leaves its cell, counts down a fuse and then explodes. LightFuse sets
 * the deadline. On each board cycle OnResolveTilePosition compares Time.time to that deadline and
 * calls Suicide once it has passed, and the kill runs OnKilled to play the explosion and clear the
 * area. While animating, it spawns a countdown bubble each time the whole seconds left change, and
 * it bobs slightly.
 */
using UnityEngine;

/// <summary>
/// Run at a fixed (slower) rate that the player is during resolution (so that the
/// player can often outrun their regular firecracker).
/// If not frozen, does not resolve.  When time elapsed runs out, simulate its death (blow up)
/// </summary>
public class TileDynamiteStick : TileDynamic
{
	private float _boomTime;
	private int _timerDisplay;
	private const float fuseTime = 2.99f;

	public GameObject Explosion_VFX;
	public GameObject CountPrefab;
	public GameObject Throb_VFX;
	
	public AudioClip FuseSound;
	public AudioClip ExplosionSound;

	private void Awake()
	{
		Init();
	}

	protected void OnEnable()
	{
		Init();
	}

	/// <summary>
	/// Awake and OnEnable both run this, so a stick that is enabled again starts unkilled and shows
	/// no count yet.
	/// </summary>
	public void Init()
	{
		_killed = false;
		_timerDisplay = 0;
	}
	
	public void LightFuse()
	{
		_boomTime = Time.time + TileDynamiteStick.fuseTime;
		SoundManager.PlaySfx(FuseSound, 0.5f);
		VFXUtils.PlayVFX(Throb_VFX);
	}

	protected override IntVector2 OnResolveTilePosition ()
	{
		if(Time.time >= _boomTime)
		{
			Suicide();
		}
		
		return tileGridPosition;
	}

	protected override void OnAnimateTileFinish(Vector2 positionDelta)
	{
		// This is the seconds left, rounded up. Just after LightFuse, 2.99 remains and gives 3,
		// and 1.4 left gives 2. Because _timerDisplay starts at 0, the first frame shows 3. A
		// value of 0 or less creates no bubble.
		int displayValue = Mathf.CeilToInt(_boomTime - Time.time);
		if (displayValue != _timerDisplay && displayValue > 0)
		{
			_timerDisplay = displayValue;
			CreateCountBubble(_timerDisplay);
		}

		// AnimateTile clears this offset before calling here, so the bob of at most 0.01 units
		// never builds up across frames.
		_tileVisualPositionOffsetFromSelf += new Vector2(0, Mathf.Sin(Time.fixedTime * 15f) * 0.01f);
	}

	private void CreateCountBubble(int count)
	{
		Vector3 p = transform.position;
		GameObject bubble = Instantiate(CountPrefab, p, Quaternion.identity) as GameObject;
		CountdownBubble cb = bubble.GetComponent<CountdownBubble>();
		cb.SetPosition(p);
		cb.SetCount(count);
		if (count == 1)
			SoundManager.PlaySfx("DE_Default/SFX/BDAud_CountUp01");
		else if (count == 2)
			SoundManager.PlaySfx("DE_Default/SFX/BDAud_CountUp02");
		else if (count == 3)
			SoundManager.PlaySfx("DE_Default/SFX/BDAud_CountUp03");
	}

	protected override float OnKilled ()
	{
		if (Explosion_VFX != null)
		{
			var explosion = ObjectPool.Instance.GetObjectForType("Dynamite_Explosion", false);
			explosion.transform.position = transform.position;
			VFXUtils.PlayVFX(explosion);
		}

		SoundManager.PlaySfx(ExplosionSound);
		// Passes its own grid cell and 3 to the controller's explosion.
		controller.ExplodeTiles(tileGridPosition, 3);
		controller.mainCamera.GetComponent<CameraController>().ExecuteCameraShake();
		return base.OnKilled ();
	}
	
	public override bool CanOtherMoveIntoSelf (TileDynamic mover)
	{
		return true;
	}
}
