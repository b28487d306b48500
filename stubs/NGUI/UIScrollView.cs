// Stand-in for NGUI's UIScrollView: the scrolled position is the value of its horizontal scroll bar
// (0 = start, 1 = end). Nothing moves on screen.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public UIProgressBar horizontalScrollBar;

	// Back to the start of the content.
	public void ResetPosition()
	{
		if (horizontalScrollBar != null)
			horizontalScrollBar.value = 0f;
	}

	// Would move the content to match the scroll bar; the scroll bar's value is already the position here.
	public void UpdatePosition()
	{
	}
}
