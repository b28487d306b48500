/*
 * Sets a back button's action name, normal and pressed sprites and sound after base setup.
 */
using UnityEngine;

public class ButtonBack : ButtonBase {
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
		
		_functionName = "ActionBack";
		_spriteName = "btn_back";
		_spriteNamePress = "btn_back_press";
		_sfx = "UI/SFX/Cancel";
	}
}
