// Stand-in for NGUI's UIAtlas: a sprite sheet loaded as a prefab; a reference atlas points at the atlas of
// the chosen resolution through replacement.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
}
