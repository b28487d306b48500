/*
 * Restarts a particle effect by toggling its object off and on, then playing it.
 */
using UnityEngine;

public class VFXUtils
{
	public static void PlayVFX(GameObject vfx)
	{
		vfx.SetActive(false);
		vfx.SetActive(true);
		vfx.particleSystem.Play();
	}
}
