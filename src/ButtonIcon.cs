/*
 * Button whose frame sprites come from the inspector icon names; OverrideIcon replaces the idle
 * icon.
 */
using UnityEngine;

public class ButtonIcon : ButtonBase
{	
    public string IconName;
    public string IconNamePress;
    public string FunctionName;
    private bool _isStarted = false;

    protected override void Start( )
    {
        base.Start();
        _functionName = FunctionName;
        // Keeps an icon set by OverrideIcon before Start instead of IconName.
        if (_spriteName == null) {
            _spriteName = IconName;
        }
        _spriteNamePress = IconNamePress;
        _sfx = "UI/SFX/Select";
        _isStarted = true;
        Refresh();
	}

    public void OverrideIcon( string name )
    {
        _spriteName = name;
        if (_isStarted) {
            Refresh();
        }
    }
}
