/*
 * Floating token bubble: its parts are hidden at Start, and SetPosition shows them at a game-world
 * point converted to UI space and restarts a rise-and-scale animation. FinishAnimation hides the
 * parts again.
 */
using UnityEngine;

public class TokenBubble : MonoBehaviour 
{
	public	UILabel Number;
	public	UILabel X;
	public	UISprite Icon;

	private Vector3 _sourcePosition;

	void Start()
	{
		Number.enabled = false;
		X.enabled = false;
		Icon.enabled = false;
	}

	public void SetPosition(Vector2 newPosition)
	{
		Number.enabled = true;
		X.enabled = true;
		Icon.enabled = true;

		_sourcePosition = newPosition;

		transform.position = UIController.GetInstance().TransformGameWorldPositionToUIScreenPosition(_sourcePosition);
		TweenPosition translation = GetComponent<TweenPosition>();
		// The tween runs from the local position just set to 200 units above it, and both ends are
		// set before ResetToBeginning so that the restart uses the new path.
		translation.from = transform.localPosition;
		translation.to = transform.localPosition + (Vector3.up * 200f);

		translation.ResetToBeginning();
		translation.enabled = true;

		TweenScale scale = GetComponent<TweenScale>();
		scale.ResetToBeginning();
		scale.enabled = true;
	}

	public void FinishAnimation()
	{
		Number.enabled = false;
		X.enabled = false;
		Icon.enabled = false;
	}

}
