// Stand-in for NGUI's UIWidget: a rectangle with colour, alpha, depth and size, kept as set (nothing renders).
using UnityEngine;

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	// A widget's alpha is the alpha of its colour.
	public override float alpha
	{
		get { return color.a; }
		set { color.a = Mathf.Clamp01(value); }
	}

	// Anchors all four sides to the edges of t (stretched over it, no offsets).
	public void SetAnchor(Transform t)
	{
		SetSide(leftAnchor, t, 0f);
		SetSide(rightAnchor, t, 1f);
		SetSide(bottomAnchor, t, 0f);
		SetSide(topAnchor, t, 1f);
	}

	private static void SetSide(AnchorPoint side, Transform t, float relative)
	{
		side.target = t;
		side.relative = relative;
		side.absolute = 0;
	}
}
