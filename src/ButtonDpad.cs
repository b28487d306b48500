/*
 * One arrow of an on-screen pad: pressing it or dragging onto it highlights it and marks it
 * current, which Dpad reads to pick a direction, and releasing or dragging off clears it. IsDpad
 * chooses between ring-segment and edge-arrow sprites.
 */
using UnityEngine;

public class ButtonDpad : MonoBehaviour
{
    public UISprite Arrow;
    public bool IsDpad = false;
    private bool _isCurrent = false;

    private void Start( )
    {
        UnHighlight();
    }

    public bool IsCurrent( )
    {
        return _isCurrent;
    }

    public void Highlight( )
    {
        _isCurrent = true;
        if (IsDpad) {
            Arrow.spriteName = "joystick_ring_segment_highlight";
        } else {
            Arrow.spriteName = "edge_control_arrow_press";
        }
    }

    public void UnHighlight( )
    {
        _isCurrent = false;
        if (IsDpad) {
            Arrow.spriteName = "joystick_ring_segment";
        } else {
            Arrow.spriteName = "edge_control_arrow";
        }
    }

    private void OnPress( bool isPressed )
    {
        if (isPressed) {
            Highlight();
        } else {
            UnHighlight();
        }
    }

    private void OnDragEnd( )
    {
        UnHighlight();
    }

    private void OnDragOut( GameObject dragged )
    {
        UnHighlight();
    }

    /// <summary>
    /// Moves the highlight from the segment where the drag began to this one, so sliding a finger
    /// across segments keeps one lit.
    /// </summary>
    private void OnDragOver( GameObject dragged )
    {
        ButtonDpad dpad = dragged.GetComponent<ButtonDpad>();
        if (dpad != null) {
            dpad.UnHighlight();
        }
        Highlight();
    }
}
