/*
 * Walks the player through five slides, showing one direction hint at a time as the d-pad or slide
 * widget, chosen by the controls configuration. Start and ResetStep show the first hint at once,
 * and each later Trigger shows the next.
 */
using UnityEngine;

public class TutorialSlide : TutorialOverlay
{
	public TutorialSlideOverlay Slide;
    public TutorialDpadOverlay Dpad;
	Vector2 currentDirection;

	protected override void Start()
	{
		base.Start();
		this.currentDirection = Vector2.zero;
		this.Trigger();
	}

	public override void ResetStep()
	{
		base.ResetStep();
		this.Trigger();
	}

	#region TutorialOverlay
	public override void Trigger()
	{
		this.currentDirection = Vector2.zero;

		// Hides the widget for the unused control type; the one in use stays visible and only gets
		// a new arrow below.
		if (GameController.GetInstance().Controls == GameController.ControlsConfiguration.DPAD)
		{
			this.Slide.Hide();
		}
		else
		{
            this.Dpad.Hide();
		}

		// The order is right, down, right, up, right. From step 5 on the direction stays zero, so
		// nothing new is set or shown and the widget in use keeps its last arrow.
		if (this.step == 0)
		{
			// First maneuver is a slide to the right
			this.currentDirection = Vector2.right;
		}
		else if (this.step == 1)
		{
			// Second maneuver is a slide down
			this.currentDirection = -Vector2.up;
		}
		else if (this.step == 2)
		{
			// Third maneuver is a slide to the right
			this.currentDirection = Vector2.right;
		}
		else if (this.step == 3)
		{
			// Fourth maneuver is a slide up
			this.currentDirection = Vector2.up;
		}
		else if (this.step == 4)
		{
			// Fifth maneuver is slide to the right
			this.currentDirection = Vector2.right;
		}

		if (this.currentDirection != Vector2.zero)
		{
            this.Dpad.SetDirection(this.currentDirection);
			this.Slide.SetDirection(this.currentDirection);
			if (GameController.GetInstance().Controls == GameController.ControlsConfiguration.DPAD)
			{
                this.Dpad.Show();
			}
			else
			{
				this.Slide.Show();
			}
		}

		this.step++;
	}
	#endregion

	#region ScriptedEventPlayer
    public override void SetupForVirtualDPadControls(bool dpadOnLeft)
    {
        this.Dpad.Show();
		this.Slide.Hide();
		this.SetupSides(dpadOnLeft);
    }

    public override void SetupForSlideControls(bool dpadOnLeft)
    {
        this.Dpad.Hide();
		this.Slide.Show();
		this.SetupSides(dpadOnLeft);
    }

	/// <summary>
	/// Only the d-pad widget is flipped; the slide widget keeps its side.
	/// </summary>
	void SetupSides(bool dpadOnLeft)
	{
        UIController.FlipWidget(this.Dpad.gameObject.GetComponent<UIWidget>(), dpadOnLeft);
	}
	#endregion
}
