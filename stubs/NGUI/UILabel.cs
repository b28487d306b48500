// Stand-in for NGUI's UILabel: a widget that keeps its text, font size and effect colour.
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
	public Color effectColor = Color.black;
}
