// Stand-in for NGUI's UISprite: a widget that keeps the name of its sprite and the atlas it comes from.
using UnityEngine;

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName = "";
}
