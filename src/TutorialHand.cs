/*
 * Flashes a hand sprite between a pressed and a released image every 0.25 s and turns the optional
 * Target sprite on with the pressed image and off with the released one. With AnimatedWhenPaused
 * set it reads NGUI's RealTime.time instead of Time.time, so the flashing does not follow the game
 * clock.
 */
using UnityEngine;

public class TutorialHand : MonoBehaviour
{
	const float _animationDeltaTime = 0.25f;

	float _updateTime;
	bool _pressed;
	UISprite _sprite;
	public UISprite Target;
	
	public bool AnimatedWhenPaused;

	void Start()
	{
		float t = Time.time;
		if (this.AnimatedWhenPaused)
		{
			t = RealTime.time;
		}

		// Starts pressed; from t = 1.0 the first flip comes once t passes 1.25.
		this._updateTime = t + _animationDeltaTime;
		this._sprite = this.GetComponent<UISprite>();
		this._pressed = true;
		this.Refresh();
	}

	void Update()
	{
		float t = Time.time;
		if (this.AnimatedWhenPaused)
		{
			t = RealTime.time;
		}

		if (this._updateTime < t)
		{
			this._pressed = !this._pressed;
			this.Refresh();
			this._updateTime = t + _animationDeltaTime;
		}
	}
	
	private void Refresh()
	{
		if (this._pressed)
		{
			if (this.Target != null)
			{
				this.Target.enabled = true;
			}
			this._sprite.spriteName = "hand_down_icon";
		}
		else
		{
			if (this.Target != null)
			{
				this.Target.enabled = false;
			}
			this._sprite.spriteName = "hand_icon";
		}
	}
}
