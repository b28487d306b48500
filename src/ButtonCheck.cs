/*
 * Level-style button with a checkmark: checking shows the mark with a gold frame, and unchecking
 * hides it and restores the plain frame. Start fixes the press sprite and the select sound.
 */
using UnityEngine;

public class ButtonCheck : ButtonBase
{	
    public string FunctionName;
    public UISprite Checkmark;
    private bool _isStarted = false;

    protected override void Start( )
    {
        base.Start();
        _functionName = FunctionName;
        // Keeps a Check or Uncheck made before Start instead of resetting it.
        if (_spriteName == null) {
            _spriteName = "btn_level";
        }
        _spriteNamePress = "btn_level_press";
        _sfx = "UI/SFX/Select";
        _isStarted = true;
        Refresh();
	}

    public void Check( )
    {
        Checkmark.enabled = true;
        _spriteName = "btn_level_gold";
        if (_isStarted) {
            Refresh();
        }
    }

    public void Uncheck( )
    {
        Checkmark.enabled = false;
        _spriteName = "btn_level";
        if (_isStarted) {
            Refresh();
        }
    }
}
