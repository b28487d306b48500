// Stand-in for NGUI's UIProgressBar and UIScrollBar: a value from 0 to 1, kept as set (nothing is drawn).
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	private float mValue;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UIScrollBar : UIProgressBar
{
}
