/*
 * Animates a slide hint made of a hand, a streak and a touch marker, rotated or mirrored to point
 * in one of four directions. Show runs the touch phase through tween group 0. StartSlide switches
 * to group 1, lights the touch marker and starts the streak. Hide deactivates the object and stops
 * the streak.
 */
using UnityEngine;

public class TutorialSlideOverlay : MonoBehaviour
{
	public UISprite Hand;
	public UISprite Streak;
	public UISprite Touched;

	Vector3 defaultHandPosition;
	float defaultY;
	int step;
	
	/// <summary>
	/// Rest values are read here, before any SetDirection call moves the object; SetDirection
	/// measures against defaultY.
	/// </summary>
	void Awake()
	{
		this.defaultHandPosition = this.Hand.transform.localPosition;
		this.defaultY = this.transform.localPosition.y;
	}
	
	public void SetDirection(Vector2 direction)
	{
		// Down mirrors the height, so a default y of 40 puts the hint at -40; every other
		// direction restores the default y. A direction matching no branch, such as zero, keeps
		// the current scale and rotation.
		float y = this.defaultY;
		if (direction == Vector2.up)
		{
			this.transform.localScale = new Vector3(1, 1, 1);
			this.transform.localRotation = Quaternion.Euler(0, 0, 90);
		}
		else if (direction == -Vector2.up)
		{
			this.transform.localScale = new Vector3(1, 1, 1);
			y = -this.defaultY;
			this.transform.localRotation = Quaternion.Euler(0, 0, -90);
		}
		else if (direction == Vector2.right)
		{
			this.transform.localScale = new Vector3(1, 1, 1);
			this.transform.localRotation = Quaternion.Euler(0, 0, 0);
		}
		else if (direction == -Vector2.right)
		{
			// Left reuses the right-facing rotation with a negative x scale. Rotating 180 degrees
			// instead would also turn the hand upside down.
			this.transform.localScale = new Vector3(-1, 1, 1);
			this.transform.localRotation = Quaternion.Euler(0, 0, 0);
		}
		
		Vector3 pos = this.transform.localPosition;
		pos.y = y;
		this.transform.localPosition = pos;
	}

	public void StartTouch()
	{
		this.enabled = true;
		
		this.Hand.transform.localPosition = this.defaultHandPosition;
		this.Touched.enabled = false;

		this.StopStreak();

		this.Hand.spriteName = "hand_icon";
		this.Hand.alpha = 0.0f;

		StartTweenGroupForSprite(0, this.Hand);
	}

	public void StartSlide()
	{		
		this.Touched.enabled = true;

		this.StartStreak();

		this.Hand.spriteName = "hand_down_icon";
		this.Hand.alpha = 1.0f;

		StartTweenGroupForSprite(1, this.Hand);
	}

	public void StartLift()
	{
	}

	/// <summary>
	/// Disables tweens outside the group so only the chosen phase animates on the sprite.
	/// </summary>
	void StartTweenGroupForSprite(int group, UISprite target)
	{
		UITweener[] tweens = target.GetComponents<UITweener>();
		foreach (UITweener tween in tweens)
		{
			if (tween.tweenGroup == group)
			{
				tween.ResetToBeginning();
				tween.enabled = true;
				tween.PlayForward();
			}
			else
			{
				tween.enabled = false;
			}
		}
	}

	void StartStreak()
	{
		UITweener tween = this.Streak.GetComponent<UITweener>();
		tween.ResetToBeginning();
		tween.enabled = true;
		tween.PlayForward();
		this.Streak.enabled = true;
	}
	
	/// <summary>
	/// Streak must carry a UITweener; otherwise GetComponent returns null and the next line throws.
	/// </summary>
	void StopStreak()
	{
		UITweener tween = this.Streak.GetComponent<UITweener>();
		tween.ResetToBeginning();
		tween.enabled = false;
		this.Streak.enabled = false;
	}

	public void Show()
	{
		enabled = true;
        gameObject.SetActive(true);
		// Each Show restarts from the touch phase with the hand at alpha 0.
		this.StartTouch();
	}
	
	public void Hide()
	{
		enabled = false;
        gameObject.SetActive(false);
		this.StopStreak();
	}
}
