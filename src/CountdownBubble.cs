/*
 * Floating count label: once SetPosition gives it a world point, each frame it is placed there in
 * UI space and tweened 200 units upward, and FinishAnimation destroys it.
 */
using UnityEngine;

public class CountdownBubble : MonoBehaviour
{
    public UILabel Count;
    private bool _initialized = false;
    private Vector3 _sourcePosition;

    void Start( )
    {
        Count.enabled = false;
    }

    void Update( )
    {
        if (_initialized) {
            Count.enabled = true;
            // Redone every frame, so the tween's start is reset to the converted source point each
            // time.
            transform.position = UIController.GetInstance().TransformGameWorldPositionToUIScreenPosition(_sourcePosition);
            TweenPosition tween = GetComponent<TweenPosition>();
            tween.from = transform.localPosition;
            tween.to = transform.localPosition + Vector3.up*200.0f;
            tween.enabled = true;
        }
    }

    public void SetPosition( Vector2 newPosition )
    {
        _initialized = true;
        _sourcePosition = newPosition;
    }

    public void SetCount( int count )
    {
        Count.text = count.ToString();
    }

    public void FinishAnimation( )
    {
        Destroy(gameObject);
    }
}
