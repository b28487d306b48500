// Stand-in for NGUI's UITweener: the base of the Tween* components. While enabled it moves its factor from 0
// to 1 over duration seconds (after delay; in real time when ignoreTimeScale is set, else in game time) and
// applies it. Once stops at the end, disables itself and sends callWhenFinished to eventReceiver (to its own
// object when that is not set); Loop starts over; PingPong goes back and forth.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public GameObject eventReceiver;
	public string callWhenFinished;

	private float mFactor;
	private bool mForward = true;
	private bool mStarted;
	private float mStartTime;

	void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? RealTime.time : Time.time;
		if (!mStarted) {
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime)
			return;

		float step = duration > 0f ? delta / duration : 1f;
		mFactor += mForward ? step : -step;
		bool finished = false;
		if (style == Style.Loop) {
			mFactor -= Mathf.Floor(mFactor);
		} else if (style == Style.PingPong) {
			if (mFactor > 1f) {
				mFactor = Mathf.Clamp01(2f - mFactor);
				mForward = false;
			} else if (mFactor < 0f) {
				mFactor = Mathf.Clamp01(-mFactor);
				mForward = true;
			}
		} else if (mFactor > 1f || mFactor < 0f) {
			mFactor = Mathf.Clamp01(mFactor);
			finished = true;
		}
		Sample(mFactor, finished);

		if (finished) {
			enabled = false;
			if (!string.IsNullOrEmpty(callWhenFinished)) {
				GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
				receiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void PlayForward()
	{
		mForward = true;
		enabled = true;
	}

	// Back to the start (of the current direction), applied at once; the delay counts again.
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mForward ? 0f : 1f;
		Sample(mFactor, false);
	}

	protected void Sample(float factor, bool isFinished)
	{
		float t = Mathf.Clamp01(factor);
		if (method == Method.EaseIn)
			t = t * t;
		else if (method == Method.EaseOut)
			t = 1f - (1f - t) * (1f - t);
		else if (method == Method.EaseInOut)
			t = t * t * (3f - 2f * t);
		OnUpdate(t, isFinished);
	}

	// Applies the tween at t (0 = from, 1 = to).
	protected abstract void OnUpdate(float t, bool isFinished);
}
