// Stand-in for NGUI's UIGrid: lays its children out in cells of cellWidth x cellHeight, left to right and
// top to bottom (Horizontal) or top to bottom and left to right (Vertical), maxPerLine to a line (0 = one line).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow = false;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		foreach (Transform child in transform) {
			if (!hideInactive || child.gameObject.activeSelf)
				children.Add(child);
		}
		int along = 0;
		int across = 0;
		foreach (Transform child in children) {
			float z = child.localPosition.z;
			if (arrangement == Arrangement.Horizontal)
				child.localPosition = new Vector3(cellWidth * along, -cellHeight * across, z);
			else
				child.localPosition = new Vector3(cellWidth * across, -cellHeight * along, z);
			if (++along >= maxPerLine && maxPerLine > 0) {
				along = 0;
				++across;
			}
		}
	}
}
