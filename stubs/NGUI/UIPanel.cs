// Stand-in for NGUI's UIPanel: a rectangle whose alpha applies to everything under it (kept as set).
using UnityEngine;

public class UIPanel : UIRect
{
	private float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}
