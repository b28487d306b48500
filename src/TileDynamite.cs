/*
 * Powerup tile whose Start gives it a new Dynamite as its definition.
 */
using UnityEngine;

public class TileDynamite : TilePowerup
{
	protected override void Start ()
	{
		base.Start();

		this.def = new Dynamite ();
	}
}
