// Stand-in for NGUI's UIRect: the base of widgets and panels. It keeps alpha and the anchors as they are set;
// nothing is laid out or drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// One side's anchor: the transform it follows, the relative point on it (0 = left/bottom, 1 = right/top)
	// and the pixel offset from that point.
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }
}
