/*
 * Level select tile that shows a zero-based level as a one-based number, up to three filled stars
 * and a locked state. Clicks on unlocked tiles are forwarded to the owning level select screen set
 * through SetParent.
 */
using UnityEngine;

public class LevelPanel : ButtonBase
{
	private ScreenLevelSelect _parent;

	private int _level;
	private bool _locked;

	public UILabel Level;
	public UILabel LevelShadow;
	public UISprite Star1;
	public UISprite Star2;
	public UISprite Star3;
	public UISprite Locked;
	public UISprite Background;
	
	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
		if (_spriteName == null)
		{
			_spriteName = "btn_level";
		}
		if (_spriteNamePress == null)
		{
			_spriteNamePress = "btn_level_press";
		}
		_frame = Background;
	    _sfx = "UI/SFX/Select";
		Refresh();
	}

	public void SetParent(ScreenLevelSelect parent)
	{
		_parent = parent;
	}

	public void SetLevel(int level, int stars, bool locked, bool premium)
	{
        // Add one so the player number matches
        int temp = level + 1;
        Level.text = temp.ToString();
        LevelShadow.text = Level.text;
		_level = level;

		// Stars fill from the first: 2 stars makes Star1 and Star2 filled, and 3 or more fills all
		// three.
		if (stars > 2)
		{
			Star3.spriteName = "icn_star";
		}
		if (stars > 1)
		{
			Star2.spriteName = "icn_star";
		}
		if (stars > 0)
		{
			Star1.spriteName = "icn_star";
		}
		_locked = locked;

		// Locked tiles use the same sprite for normal and pressed, so pressing shows no change.
		if (_locked)
		{
			_spriteName = "btn_level_locked";
			_spriteNamePress = "btn_level_locked";
		}
		else
		{
			_spriteName = "btn_level";
			_spriteNamePress = "btn_level_press";
		}
		Refresh();
		
		Star1.enabled = !_locked;
		Star2.enabled = !_locked;
		Star3.enabled = !_locked;
		Level.enabled = !_locked;
		LevelShadow.enabled = !_locked;
		Locked.enabled = _locked;
	}
	
    void OnClick()
	{
    	// Locked tiles ignore clicks entirely and play no sound.
    	if (!_locked)
    	{
			_parent.ActionLevelSelect(_level);
		    SoundManager.PlaySfx(_sfx);
    	}
    }
}
