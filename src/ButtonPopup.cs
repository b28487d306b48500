/*
 * Popup button with five colour styles: SetType sets the frame sprites, the click sound and the
 * outline colour of the first child label, and SetLabel changes that label's text. Start sends the
 * inspector FunctionName and applies the inspector Type.
 */
using UnityEngine;

public class ButtonPopup : ButtonBase
{
    public enum ButtonType
    {
        GREEN = 0,
        RED,
        BLACK,
        GOLD,
        BLUE,
    };
	
    public string FunctionName;
    public ButtonType Type = ButtonType.GREEN;

    protected override void Start( )
    {
        base.Start();
        _functionName = FunctionName;
        SetType(Type);
	}

    public void SetType( ButtonType type )
    {
        Type = type;
        if (Type == ButtonType.RED) {
            _spriteName = "btn_basic_large_red";
            _spriteNamePress = "btn_basic_large_red_press";
            _sfx = "UI/SFX/Cancel";
            // RED is the only type with the cancel sound; the other types use the select sound.
            SetLabelColor(new Color(0.51f, 0.13f, 0.13f));
        } else if (Type == ButtonType.BLACK) {
            _spriteName = "btn_basic_black";
            _spriteNamePress = "btn_basic_black_press";
            _sfx = "UI/SFX/Select";
            SetLabelColor(new Color(0.0f, 0.0f, 0.0f));
        } else if (Type == ButtonType.GOLD) {
            _spriteName = "btn_basic_large_gold";
            _spriteNamePress = "btn_basic_large_gold_press";
            _sfx = "UI/SFX/Select";
            SetLabelColor(new Color(0.46f, 0.29f, 0.07f));
        } else if (Type == ButtonType.BLUE) {
            _spriteName = "btn_basic_large_blue";
            _spriteNamePress = "btn_basic_large_blue_press";
            _sfx = "UI/SFX/Select";
            SetLabelColor(new Color(0.03f, 0.42f, 0.75f));
        } else { // GREEN
            _spriteName = "btn_basic_large_green";
            _spriteNamePress = "btn_basic_large_green_press";
            _sfx = "UI/SFX/Select";
            SetLabelColor(new Color(0.16f, 0.39f, 0.11f));
        }
        // Applies the new sprites at once, so a type change shows even while the button is idle.
        Refresh();
    }

    private void SetLabelColor( Color color )
    {
        // GetComponentInChildren also checks this object and takes the first label found; with
        // none, the colour and text stay unchanged.
        UILabel label = transform.GetComponentInChildren<UILabel>();
        if (label != null) {
            label.effectColor = color;
        }
    }

    public void SetLabel( string text )
    {
        UILabel label = transform.GetComponentInChildren<UILabel>();
        if (label != null) {
            label.text = text;
        }
    }
}
