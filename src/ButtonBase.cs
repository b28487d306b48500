/*
 * Base for NGUI menu buttons: a press swaps the frame sprite and sets a pulsing scale, a click
 * sends a named message up the target's hierarchy and plays a sound, and arrow keys move UI
 * selection to neighbours. Subclasses set the protected names after base.Start and call Refresh to
 * apply them, and Update then eases the scale toward the target. A locked button ignores press,
 * click and key input.
 */
using UnityEngine;

public class ButtonBase : MonoBehaviour
{
    /// <summary>
    /// Neighbours chosen by OnKey; when one is null, that arrow key leaves the selection unchanged.
    /// </summary>
    protected GameObject _up;
    protected GameObject _down;
    protected GameObject _left;
    protected GameObject _right;
	
	protected UISprite _frame;
    protected GameObject _target;
	protected string _functionName;
    protected string _sfx;
	
	protected string _spriteName;
	protected string _spriteNamePress;
	
    private bool _isPressed = false;
    private bool _isLocked = false;
	
    private float _scaleAtRest = 1.0f;
    private float _scaleAtPeek = 1.05f;
    private float _targetScale = 1.0f;

    protected virtual void Start( )
    {
        // With no target set, messages go to the parent object, so the button is expected to have
        // a parent.
        if (_target == null) {
			_target = gameObject.transform.parent.gameObject;
		}
        if (_frame == null) {
			_frame = GetComponent<UISprite>();
		}
	
        _isPressed = false;
        _targetScale = _scaleAtRest;
	}
	
    protected virtual void Update( )
    {
        float currScale = transform.localScale.x;
		
        // Scale moves 0.1 per second, so a full swing from 1.0 to 1.05 takes 0.05 / 0.1 = 0.5 s,
        // about 30 frames at 60 fps.
        float increment = 0.1f*RealTime.deltaTime;
		
        bool check = false;
		
        // A released button always heads back to rest scale, whatever Refresh last set.
        if (!_isPressed) {
            _targetScale = _scaleAtRest;
        }
		
        if (currScale < _targetScale) {
            currScale += increment;
            // Clamps so the scale lands exactly on the target, and check records that it arrived.
            if (currScale >= _targetScale) {
                currScale = _targetScale;
                check = true;
            }
        } else if (currScale > _targetScale) {
            currScale -= increment;
            if (currScale <= _targetScale) {
                currScale = _targetScale;
                check = true;
            }
        }
		
        // While held, each arrival flips the target between peak and rest, so the button keeps
        // pulsing 1.0 ↔ 1.05 until released.
        if (check && _isPressed) {
			if (_targetScale == _scaleAtPeek) {
                _targetScale = _scaleAtRest;
            } else {
                _targetScale = _scaleAtPeek;
            }
        }
		
        transform.localScale = Vector3.one*currScale;
	}
	
    void OnPress (bool isPressed)
    {
        if (enabled) {
            if (!_isLocked) {
                _isPressed = isPressed;
                Refresh();
            }
		}
	}
	
    void OnClick ()
    {
        if (enabled) {
            if (!_isLocked) {
                TriggerAction();
            }
		}
	}

    /// <summary>
    /// Sets the target scale and frame sprite from the pressed flag; the sprite step is skipped
    /// when no frame was found.
    /// </summary>
    public virtual void Refresh( )
    {
        if (_isPressed) {
            _targetScale = 1.05f;
            if (_frame != null) {
                _frame.spriteName = _spriteNamePress;
            }
        } else {
            _targetScale = 1.0f;
            if (_frame != null) {
                _frame.spriteName = _spriteName;
            }
		}	
	}
    protected void TriggerAction ()
    {
        if (string.IsNullOrEmpty(_functionName)) {
			return;
		}
        // The message carries this button's GameObject; DontRequireReceiver avoids an error when
        // no object up the chain has the method.
        _target.SendMessageUpwards(_functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        SoundManager.PlaySfx(_sfx);
	}

    void OnKey(KeyCode key)
    {
        if (enabled && NGUITools.GetActive(gameObject) && !_isLocked) {
            switch (key) {
                case KeyCode.LeftArrow:
                    if (_left != null) {
                        UICamera.selectedObject = _left;
                    }
                    break;
                case KeyCode.RightArrow:
                    if (_right != null) {
                        UICamera.selectedObject = _right;
                    }
                    break;
                case KeyCode.UpArrow:
                    if (_up != null) {
                        UICamera.selectedObject = _up;
                    }
                    break;
                case KeyCode.DownArrow:
                    if (_down != null) {
                        UICamera.selectedObject = _down;
                    }
                    break;
            }
        }
    }

    public void OnSelect( bool isSelected )
    {
    }

    public void SetLocked( bool locked )
    {
        _isLocked = locked;
    }
}
