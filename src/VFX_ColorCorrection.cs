/*
 * Write-only property that tints this object's particle material through its _TintColor shader
 * property.
 */
using UnityEngine;

public class VFX_ColorCorrection : MonoBehaviour 
{
	public Color particleColor
	{
		set
		{
			particleSystem.renderer.material.SetColor("_TintColor", value);
		}
	}
}
