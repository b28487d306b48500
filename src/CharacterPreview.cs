/*
 * Character slot in a selection grid: SetInfo fills its picture, lock, limited-time badge and
 * check, and a click asks the owning ScreenCharacter to show this slot's index.
 */
using UnityEngine;

public class CharacterPreview : ButtonBase
{
    public UISprite Preview;
    public UISprite Background;
    public UISprite Lock;
    public GameObject LimitedTime;
    public UISprite Checked;
    private ScreenCharacter _parent;
    private int _index;

    protected override void Start( )
    {
        base.Start();
        if (_spriteName == null) {
            _spriteName = "btn_level";
        }
        if (_spriteNamePress == null) {
            _spriteNamePress = "btn_level_press";
        }
        // Uses the Background sprite as the frame, replacing the sprite that base.Start found on
        // this object.
        _frame = Background;
        _sfx = "UI/SFX/Select";
        Refresh();
	}

    public void SetInfo( int index, string name, bool isSelected, bool isLocked, bool isLimited )
    {
        Preview.spriteName = name;
        _index = index; 
        // A locked character shows as a black silhouette with the lock icon.
        if (isLocked) {
            Preview.color = Color.black;
            Lock.enabled = true;
        } else {
            Preview.color = Color.white;
            Lock.enabled = false;
        }
        LimitedTime.SetActive(isLimited);
        // SetCurrent reads Lock.enabled, so the lock has to be set before this call.
        SetSelected(isSelected);
        SetCurrent(isSelected);
    }

    public void SetCurrent(bool current)
    {
        if (current) {
            _spriteName = "btn_level_gold";
        } else if (Lock.enabled) {
            _spriteName = "btn_level_locked";
        } else {
            _spriteName = "btn_level";
        }
        Refresh();
    }

    public void SetSelected(bool selected)
    {
        Checked.enabled = selected;
    }

    public void SetParent( ScreenCharacter parent )
    {
        _parent = parent;
    }

    /// <summary>
    /// Needs SetParent first, because _parent is null until then.
    /// </summary>
    public void OnClick( )
    {
        _parent.ShowCharacter(_index);
        SoundManager.PlaySfx(_sfx);
    }
}
