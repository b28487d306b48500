// Stand-in for the Fisheye image effect of Unity's Standard Assets: a component on the game camera that Spyglass
// turns on and off and whose strengths it animates. Image effects are the renderer's part, which is not rebuilt:
// the values are only stored and nothing is drawn.
using UnityEngine;

public class Fisheye : MonoBehaviour
{
	public float strengthX;
	public float strengthY;
}
