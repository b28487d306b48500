/*
 * Language choice button that keeps a language code next to its visible label and switches between
 * a gold checked look and a plain unchecked look.
 */
using UnityEngine;

public class LanguageButton : ButtonBase
{
	public UILabel Label;

	private string _language;
	public UISprite Checkmark;

	private bool _isStarted;

	// Use this for initialization
	protected override void Start ()
	{
		base.Start();

		_functionName = "ActionSelect";
		// The sprite is only defaulted when it is empty, so a Check called before Start keeps its
		// gold sprite.
		if (_spriteName == null)
		{
			_spriteName = "btn_level";
		}
		_spriteNamePress = "btn_level_press";
	    _sfx = "UI/SFX/Select";

		_isStarted = true;
		Refresh();
	}

	public void SetLanguage(string label, string language)
	{
		Label.text = label;
		_language = language;
	}
	
	public string GetLanguage()
	{
		return _language;
	}

	public void Check()
	{
		Checkmark.enabled = true;
		SetLabelColor(new Color(0.46f, 0.29f, 0.07f));
		_spriteName = "btn_level_gold";
		// Before Start the sprite name is only stored; Start applies it through Refresh.
		if (_isStarted)
		{
			Refresh();
		}
	}
	
	public void Uncheck()
	{
		Checkmark.enabled = false;
		SetLabelColor(new Color(0.11f, 0.34f, 0.45f));
		_spriteName = "btn_level";
		if (_isStarted)
		{
			Refresh();
		}
	}

	private void SetLabelColor(Color color)
	{
        UILabel label = transform.GetComponentInChildren<UILabel>();
        if (label != null)
        {
            label.effectColor = color;
        }
	}
}
