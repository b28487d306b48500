/*
 * Full-screen sprite used for fades. FadeToBlack and FadeFromBlack restart only the TweenAlpha
 * components in their tween group, disable the rest and mark a fade as running. EndFade tells
 * UIController the fade is over and clears the flag. SetToClear drops the alpha to zero without a
 * tween.
 */
using UnityEngine;

public class ScreenScrim : MonoBehaviour {
	/// <summary>
	/// Tween groups matched against TweenAlpha.tweenGroup: 0 fades to black, 1 fades from black.
	/// </summary>
	private const int TweenGroupFadeToBlack = 0;
	private const int TweenGroupFadeFromBlack = 1;
	
	private bool _isFading;
	
	
	private void Start () {
		
	}
	
	private void Update () {
	
	}
	
	public void SetToClear() {
		UISprite sprite = GetComponent<UISprite>();
		sprite.alpha = 0.0f;
		_isFading = false;		
	}
	
	private void InitializeFade(int group) {
		TweenAlpha[] tweens = GetComponents<TweenAlpha>();
		
		foreach (TweenAlpha tween in tweens) {
			if (tween.tweenGroup == group) {
				tween.enabled = true;
				tween.ResetToBeginning();
				tween.PlayForward();
			} else {
				// Disabling the other group's tweens stops an opposite fade that is still running.
				tween.enabled = false;	
			}
		}
		
		_isFading = true;
	}
	
	public void FadeToBlack() {
		InitializeFade(TweenGroupFadeToBlack);
	}
	
	public void FadeFromBlack() {
		InitializeFade(TweenGroupFadeFromBlack);
	}
	
	public void EndFade() {
		// UIController is notified before the flag is cleared.
		UIController.GetInstance().EndFade();	
		_isFading = false;
	}
	
	public bool IsFading() {
		return _isFading;
	}
	
	public float GetOpacity() {
		UISprite sprite = GetComponent<UISprite>();
		return sprite.alpha;
	}
}
