/*
 * Reads four ButtonDpad arrows, turns the current one into a unit direction and reports any
 * non-zero direction to Controller; Reset clears all highlights.
 */
using UnityEngine;

public class Dpad : MonoBehaviour
{
    public ButtonDpad Left;
    public ButtonDpad Right;
    public ButtonDpad Up;
    public ButtonDpad Down;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Reset()
    {
        Left.UnHighlight();
        Right.UnHighlight();
        Up.UnHighlight();
        Down.UnHighlight();
    }

    public Vector2 ProcessUpdate()
    {
        Vector2 velocity = Vector2.zero;
        // Only one direction wins, in the order up, down, left, right, so Up and Left both current
        // give (0, 1).
        if (Up.IsCurrent()) {
            velocity = Vector2.up;
        } else if (Down.IsCurrent()) {
            velocity = -Vector2.up;
        } else if (Left.IsCurrent()) {
            velocity = -Vector2.right;
        } else if (Right.IsCurrent()) {
            velocity = Vector2.right;
        }
        if (velocity != Vector2.zero) {
            Controller.GetInstance().SetDPad(velocity, true);
        }
        return velocity;
    }
}
