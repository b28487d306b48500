/*
 * A collectible any mover may enter. When a player touches it, it plays an effect and sound,
 * credits the player and removes itself.
 */
using UnityEngine;

public class TileToken : TileDynamic
{
	private string SFX_TOKEN = "DE_Default/SFX/BDAud_ChestOpen";
	public override bool CanOtherMoveIntoSelf(TileDynamic mover)
	{
		return true;
	}
	/// <summary>
	/// Lets other code forward a collision to the private trigger handler.
	/// </summary>
	public void TriggerEnter(Collider other)
	{
		OnTriggerEnter (other);
	}
	void OnTriggerEnter(Collider other)
	{
		var player = other.gameObject.GetComponent<TilePlayer> ();
		if (player != null) {
			// The effect is placed 0.35 units closer along negative z than the token.
			Vector3 zOffset = new Vector3(0, 0, -0.35f);
			var starDazzle = ObjectPool.Instance.GetObjectForType ("VFX_TokenDazzle", false);
			starDazzle.transform.position = transform.position + zOffset;
			VFXUtils.PlayVFX(starDazzle);
			SoundManager.PlaySfx (SFX_TOKEN, 0.3f);
			player.OnCollectToken ();
			Suicide ();
		}
	}
}
