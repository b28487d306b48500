/*
 * Base for tutorial overlays. It holds a step counter that each Trigger override reads and
 * advances, set to 0 by Start and ResetStep, plus empty control-layout hooks and hand helpers.
 */
using UnityEngine;

public abstract class TutorialOverlay : MonoBehaviour
{
	protected int step;

	protected virtual void Start()
	{
		this.step = 0;
	}

	/*
	 * Scripted Event Player
	 */
	public abstract void Trigger();

	public virtual void ResetStep()
	{
		this.step = 0;
	}

	public virtual void SetupForVirtualDPadControls(bool dpadOnLeft)
	{
	}

	public virtual void SetupForSlideControls(bool dpadOnLeft)
	{
	}

	/// <summary>
	/// Restarts every tweener on the hand from its start so the animation replays on each show.
	/// </summary>
	protected void ShowHand(GameObject hand)
	{
		hand.SetActive(true);
		UITweener[] tweeners = hand.GetComponents<UITweener>();
		for (int i=0; i<tweeners.Length; i++)
		{
			tweeners[i].ResetToBeginning();
			tweeners[i].PlayForward();
		}
	}

	protected void HideHand(GameObject hand)
	{
		hand.SetActive(false);
	}
}
