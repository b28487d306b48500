/*
 * Floating score popup. SetScore fills in the points and optional bonus, moves the bubble over a
 * game-world position converted to UI screen space, and replays every child tween from its start.
 * FinishAnimation hides both labels.
 */
using UnityEngine;

public class PointsBubble : MonoBehaviour
{
	public UILabel Points;
	public UILabel Bonus;
	private Vector3 _sourcePosition;
	
	// Use this for initialization
	void Start ()
	{
		Points.enabled = false;
		Bonus.enabled = false;
	}

    public void SetScore(int score, int bonus, int maxBonus, int multiplier, Vector2 newPosition)
    {
        // A score of zero or less hides both labels but still moves the bubble and replays the
        // tweens.
        if (score <= 0)
        {
            Points.enabled = false;
            Bonus.enabled = false;
        }
        else
        {
            bool hasBonus = bonus > 0;
            Points.enabled = true;
            Points.text = score.ToString();
            if (hasBonus)
            {
				Bonus.text = "+" + bonus.ToString();
            }
			Bonus.enabled = hasBonus;
        }
        _sourcePosition = newPosition;
        transform.position = UIController.GetInstance().TransformGameWorldPositionToUIScreenPosition(_sourcePosition);

        UITweener[] tweens = GetComponentsInChildren<UITweener>();
        for (int index = 0; index < tweens.GetLength(0); ++index)
        {
            tweens[index].ResetToBeginning();
            tweens[index].PlayForward();
        }
    }
    
    public void FinishAnimation()
    {
        Points.enabled = false;
        Bonus.enabled = false;
    }
}
