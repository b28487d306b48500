// Stand-in for NGUI's TweenAlpha, TweenPosition, TweenRotation and TweenScale: tweens (see UITweener) of the
// alpha of the UIRect on the same object, and of the local position, rotation (Euler angles) and scale.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float t, bool isFinished)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null)
			rect.alpha = Mathf.Lerp(from, to, t);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float t, bool isFinished)
	{
		transform.localPosition = Vector3.Lerp(from, to, t);
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float t, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, t));
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float t, bool isFinished)
	{
		transform.localScale = Vector3.Lerp(from, to, t);
	}
}
