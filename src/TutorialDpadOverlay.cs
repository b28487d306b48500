/*
 * Highlights one d-pad arrow: SetDirection enables and activates only the sprite whose direction
 * exactly equals the vector passed, so a zero, diagonal or non-unit vector shows none. Show and
 * Hide toggle the whole overlay.
 */
using UnityEngine;

public class TutorialDpadOverlay : MonoBehaviour 
{
	public	UISprite Up;
	public	UISprite Down;
	public	UISprite Left;
	public	UISprite Right;

	void Awake()
	{
		// Zero matches no direction, so all four arrows start hidden.
		SetDirection(Vector2.zero);
	}

	void Start() 
	{
	}

	public	void	SetDirection(Vector2 direction)
	{
		Up.enabled = (direction == Vector2.up);
		Down.enabled = (direction == -Vector2.up);
		Right.enabled = (direction == Vector2.right);
		Left.enabled = (direction == -Vector2.right);

		Up.gameObject.SetActive((direction == Vector2.up));
		Down.gameObject.SetActive((direction == -Vector2.up));
		Right.gameObject.SetActive((direction == Vector2.right));
		Left.gameObject.SetActive((direction == -Vector2.right));
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
