/*
 * The controlling cell of an amoeba. It keeps the list of body cells grown from it and checks each
 * frame whether the whole creature should die. When every cell, itself included, is trapped, it
 * suffocates into green diamonds; when it has more than MaxBodySize cells, it implodes into
 * boulders. After _deathDelay seconds it kills every body with that spawn and then itself, while
 * the static _fromDeath fraction drives a gray fade.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Tile/Amoeba")]
public class TileAmoeba : TileAmoebaBody
{
	private enum DeathType
	{
		Suffocated,
		Imploded
	}

	private AudioSource _ambientSource;
	private float _deathDelay = 2.0f;
	public int MaxBodySize = 30;

	private List<TileAmoebaBody> _bodyParts;
	private float _deathTime;
	private bool _isDying;
	/// <summary>
	/// Static, so one value is shared by all amoebas. 1 means no fade, and it falls toward 0 as
	/// death approaches.
	/// </summary>
	private static float _fromDeath;
	private DeathType _deathType;
	
	private string DeathDiamondSound = "DE_Default/SFX/AB_ToGems";
	private string DeathRockSound = "DE_Default/SFX/AB_ToRocks";

	protected override void Awake()
	{
		base.Awake ();
		_bodyParts = new List<TileAmoebaBody>();
		amoebaParent = this;
		DeathSpawn = TileId.Empty;
		_isDying = false;
		_fromDeath = 1.0f;		
		// The parent grows every 0.25 s instead of the body default of 4 to 10 s. This is set in
		// Awake so that base.Start uses it for the first spawn time.
		SpawnTimeMin = 0.25f;
		SpawnTimeMax = 0.25f;
	}

	protected override void Start()
	{
		base.Start ();
		transform.localScale = Vector3.one;
		visuals.renderer.sharedMaterial.SetColor("_Color", Color.white);
		
		// Audio.
		_ambientSource = gameObject.audio;
		if (_ambientSource != null)
		{
			_ambientSource.volume = SoundManager.GetSfxVolume();
			_ambientSource.Play();
		}
	}
	
	protected override IntVector2 OnResolveTilePosition ()
	{
		if (!_isDying)
		{
			// Check for suffocation.
			bool isTrapped = true;

			for (int i = 0; i < _bodyParts.Count; i++)
			{
				TileAmoebaBody body = _bodyParts[i];
				
				if (!body.IsTrapped() )
				{
					isTrapped = false;
					break;
				}
			}
			
			// With no body parts the loop leaves isTrapped true, so only the parent's own
			// neighbours decide.
			if (isTrapped)
			{
				isTrapped = IsTrapped();
			}

			// Kill if suffocated.
			if (isTrapped)
			{
				Suffocate();
			}
			// Or explode if too big.
			else if (_bodyParts.Count > MaxBodySize)
			{
				Implode ();
			}
			
			_fromDeath = 1.0f;
		}
		// Destroy whenever the destruction delay is reached.
		else if (Time.time >= _deathTime)
		{
			// Select spawn.
			if (_deathType == DeathType.Imploded)
			{
				DeathSpawn = TileId.Boulder;
				DeathSound = DeathRockSound;
			}
			else if (_deathType == DeathType.Suffocated)
			{
				DeathSpawn = TileId.Diamond_Green;
				DeathSound = DeathDiamondSound;
			}

			// Kill all other amoeba.
			for (int i = 0; i < _bodyParts.Count; i++)
			{
				TileAmoebaBody body = _bodyParts[i];
				// DeathSpawn is copied before Kill so that each body's OnBuried spawns the same
				// tile.
				body.DeathSpawn = DeathSpawn;
				controller.Kill(body);
			}
			
			// Go extinct.
			Suicide();
			
			_fromDeath = 0f;
		}
		// Color transition.
		else
		{
			// Example: with a 2 s delay and 0.5 s elapsed, (_deathTime - now) / 2 = 0.75, so the
			// colour sits 75% of the way from gray to white.
			_fromDeath = (_deathTime - Time.time) / _deathDelay;
		}
		
		return base.OnResolveTilePosition ();
	}

	public void AddToList(TileAmoebaBody body)
	{
		_bodyParts.Add(body);
	}
	
	public void KillAmoeba()
	{
		_isDying = true;
		// Only arms the timer. The actual kill happens in OnResolveTilePosition once Time.time
		// reaches _deathTime.
		_deathTime = Time.time + _deathDelay;
	}
	
	public void Suffocate()
	{
		_deathType = DeathType.Suffocated;
		DeathSpawn = TileId.Diamond_Green;
		KillAmoeba();
	}
	
	public void Implode()
	{
		_deathType = DeathType.Imploded;
		DeathSpawn = TileId.Boulder;
		KillAmoeba();
	}
	
	public static float FromDeath()
	{
		return _fromDeath;
	}
	
	protected override void OnAnimateTileFinish (Vector2 positionDelta)
	{
		// Set listening volume.
		if (_ambientSource != null)
		{
			_ambientSource.volume = SoundManager.GetSfxVolume();
		}
		
		if (_fromDeath < 1.0f)
		{
			// Writes to the shared material, so the tint applies to every renderer that uses it.
			Color color = Color.Lerp(Color.gray, Color.white, FromDeath());
			visuals.renderer.sharedMaterial.SetColor("_Color", color);
		}
	}
	
	private void AdjustAmbientVolume()
	{
		if (_ambientSource != null)
		{
			const float _sizeAmbiance = 8.0f;
			const float _rangeAmbiance = 16.0f;
			
			// Get player.
			TilePlayer player = controller.GetPlayer();
			
			// Find distance.
			float distance = Vector3.Distance(player.tileWorldPosition, tileWorldPosition);
			float volume = SoundManager.GetVolumeAttenuation(distance, _sizeAmbiance, _rangeAmbiance, 0.1f);
			
			// Set.
			_ambientSource.volume = SoundManager.GetSfxVolume() * volume;
		}
	}
}
