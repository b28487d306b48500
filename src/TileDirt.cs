/*
 * Provides a dirt tile that only diggers may enter, with a dirt burst and a random dig sound both
 * when entered and when killed.
 */
using UnityEngine;

public class TileDirt : TileBasic 
{
	public GameObject DirtBurst;

	// The order we're trying in now.
	string[] DigSoundClips = {"DE_Default/SFX/DE_DigDirt_001",
							"DE_Default/SFX/DE_DigDirt_002",
							"DE_Default/SFX/DE_DigDirt_003",
							"DE_Default/SFX/DE_DigDirt_004",
							"DE_Default/SFX/DE_DigDirt_005", 
							"DE_Default/SFX/DE_DigDirt_006",
							"DE_Default/SFX/DE_DigDirt_007",
							"DE_Default/SFX/DE_DigDirt_008",
							"DE_Default/SFX/DE_DigDirt_009",
							"DE_Default/SFX/DE_DigDirt_010"};
	
	public override void OnDynamicTileEnter(TileDynamic objectEntering)
	{
		VFXPoolManager.GetInstance().TriggerDirt(this.transform.position, Quaternion.Euler(0f, 180f, -20f));
		// Picks one of the ten clips at random and plays it at volume 0.4.
		SoundManager.PlaySfx(DigSoundClips[UnityEngine.Random.Range(0, DigSoundClips.Length)], 0.4f);
       
	}
	
	override protected float OnKilled()
	{

		VFXPoolManager.GetInstance().TriggerDirt(this.transform.position, Quaternion.Euler(0f, 180f, -20f));
		SoundManager.PlaySfx(DigSoundClips[UnityEngine.Random.Range(0, DigSoundClips.Length)], 0.4f);
		
		// After the effects, the controller is asked to refine the tiles around this cell.
		controller.RefineSurroundingTiles(tileGridPosition);
		return 0;
	}
	
	public override bool CanOtherMoveIntoSelf(TileDynamic mover)
	{
		if(mover != null)
		{
			return mover.isDigger;
		}
		
		return false;
	}

	override public void OnGrab(TilePlayer player)
	{
		// Grabbing kills the dirt through the controller with no killer, whatever the player's
		// digger flag.
		controller.Kill(this, null);
	}
}
