/*
 * Character selection screen. Start builds one preview panel in the scroll grid for each character
 * that is not dev-only, records which one is currently chosen and shows it. ShowCharacter swaps in
 * a 3D model, and ShowInfo fills the name, description, bonus text and lock state. UpdateButton
 * then turns that lock state into the select button look and the preview highlights.
 * ActionSelectCharacter stores the choice on CharacterManager only when the shown character is
 * unlocked. Opening the screen clears the new-character flag and subscribes the back button, which
 * is removed in OnDestroy.
 */
using UnityEngine;

public class ScreenCharacter : ScreenBase
{
    private Character _characterList;
    private GameObject _prefab;
    private GameObject[] _panels;
    private int _curIndex;
    
    private bool _isLocked = false;
    
    public UIGrid ScrollContent;
    public UIScrollView ScrollView;
    
    public UILabel NameLabel;
    public UILabel DescriptionLabel;
    public GameObject CharacterModel;
    public ButtonPopup SelectButton;
    public UISprite LockSprite;
    public UILabel ButtonLabel;
    
    public UISprite LeftArrow;
    public UISprite RightArrow;

    public GameObject LimitedInfo;
    public UILabel LimitedTime;
    
    public StatContainer Collection;
    
    public UILabel BonusLabel;
    
    // Use this for initialization
    void Start()
    {
        // Starting at -1 makes the first ShowCharacter call pass its index-changed check, even for
        // index 0.
        _curIndex = -1;
        _prefab = (GameObject)Resources.Load("UI/Prefabs/Character Preview", typeof(GameObject));
        _characterList = CharacterManager.GetInstance().CharacterList;
        // The array is sized to the full character list so panel indices match character indices.
        // Slots for dev-only characters stay null, and both loops over the array skip them with
        // the same IsDevOnly test.
        _panels = new GameObject[_characterList.characters.Length];

        ScrollView.ResetPosition();
        // If no character matches the current selection, the screen opens on index 0.
        int current = 0;
        for (int index = 0; index < _panels.Length; ++index)
        {
            if (Character.IsDevOnly(_characterList.characters[index].type))
            {
                continue;
            }

            bool isSelected = IsCharacterSelected(_characterList.characters[index].ID);
            string stat;
            int goal;
            int collected;
            bool isLocked = IsCharacterLocked(_characterList.characters[index].ID, out stat, out goal, out collected);
            bool isLimitedTime = IsCharacterLimitedTime(_characterList.characters[index].ID);
            _panels[index] = NGUITools.AddChild(ScrollContent.gameObject, _prefab);
            CharacterPreview preview = _panels[index].GetComponent<CharacterPreview>();
            preview.SetInfo(index, _characterList.characters[index].preview, isSelected, isLocked, isLimitedTime);
            preview.SetParent(this);

            if (isSelected)
            {
                current = index;
            }

        }

        // The grid is repositioned after all children are added, then the scroll view is reset
        // again so it fits the new content.
        ScrollContent.Reposition();
        ScrollView.ResetPosition();
        ShowCharacter(current);

        FlurryListener.onCharacterSelectOpen();
        CharacterManager.GetInstance().NewCharacterAvailable = false;
        InputManager.backPressedEvent += ActionBack;
    }

    void Update()
    {
        UpdateScrollButtons();
    }

    bool IsCharacterSelected(string id)
    {
        Character.CharacterInfo info = CharacterManager.GetInstance().CurCharacterInfo;
        return id == info.ID;
    }

    /// <summary>
    /// Locked means the gacha reward with this id is not yet unlocked; the out values come straight
    /// from that call.
    /// </summary>
    bool IsCharacterLocked(string id, out string file, out int required, out int collected)
    {
        return !GachaManager.GetInstance().IsRewardUnlocked(id, out file, out required, out collected);
    }

    bool IsCharacterLimitedTime(string id)
    {
        return false;
    }

    public void ActionBack()
    {
        Destroy(CharacterModel);
        MoveBackward();
    }
    
    void ShowInfo()
    {
        Character.CharacterInfo info = _characterList.characters[_curIndex];

        NameLabel.text = Localization.Get(info.displayName) + Localization.Get("STR_TM");
        DescriptionLabel.text = Localization.Get(info.description);

        string file;
        int required, collected;
        // _isLocked is set here before UpdateButton reads it, and ActionSelectCharacter also
        // relies on it.
        _isLocked = IsCharacterLocked(info.ID, out file, out required, out collected);
        LimitedInfo.SetActive(IsCharacterLimitedTime(info.ID));

        Collection.gameObject.SetActive(_isLocked);
        if (_isLocked)
        {
            Collection.SetCollection(0, info.ID);
            Collection.RefreshLayout();
        }

        SelectButton.gameObject.SetActive(!_isLocked);

        BonusLabel.text = Character.BonusInfoString(info);

        UpdateButton();
    }

    void UpdateButton()
    {
        Character.CharacterInfo info = _characterList.characters[_curIndex];
        
        // There are three states: the character already chosen shows a red Selected button, a
        // locked one shows a black button with the lock sprite, and any other shows a green Select
        // button.
        if (info.ID == CharacterManager.GetInstance().CharacterID)
        {
            ButtonLabel.text = Localization.Get("STR_SELECTED");
            SelectButton.SetType(ButtonPopup.ButtonType.RED);

            LockSprite.enabled = false;
        }
        else
        {
            if (_isLocked)
            {
                SelectButton.SetType(ButtonPopup.ButtonType.BLACK);

                LockSprite.enabled = true;
            }
            else
            {
                ButtonLabel.text = Localization.Get("STR_SELECT");
                SelectButton.SetType(ButtonPopup.ButtonType.GREEN);
                
                LockSprite.enabled = false;
            }
        }

        // Update all of the previews, too
        for (int index = 0; index < _panels.Length; ++index)
        {
            if (Character.IsDevOnly(_characterList.characters[index].type))
            {
                continue;
            }

            bool isSelected = (CharacterManager.GetInstance().CharacterID == _characterList.characters[index].ID);
            bool isCurrent = index == _curIndex;
            CharacterPreview preview = _panels[index].GetComponent<CharacterPreview>();
            preview.SetSelected(isSelected);
            preview.SetCurrent(isCurrent);
        }
    }
    
    public void ShowCharacter(int index)
    {
        if (_curIndex != index)
        {
            _curIndex = index;
            
            GameObject oldModel = CharacterModel;
            Character.CharacterInfo info = _characterList.characters[index];
            GameObject character = Resources.Load("DE_Default/Prefabs/" + info.prefab) as GameObject;
            Vector3 newPosition = CharacterModel.transform.position;
            // The new model keeps the old model's x, y and rotation but is placed at z 2 and
            // scaled by 1.75.
            newPosition.z = 2.0f;
            CharacterModel = Instantiate(character, newPosition, CharacterModel.transform.rotation) as GameObject;
            CharacterModel.transform.localScale = new Vector3(1.75f, 1.75f, 1.75f);
            // Every child is moved as well, since a layer set on a parent does not carry over to
            // its children.
            MoveToLayer(CharacterModel.transform, LayerMask.NameToLayer("3D UI"));
            Animator animator = (Animator)CharacterModel.GetComponentInChildren(typeof(Animator));
            animator.SetTrigger("CharacterSelect");

            // The old model is destroyed only after the new one exists, since its transform was
            // read to place the replacement.
            if (oldModel != null)
            {
                Destroy(oldModel);
            }

            ShowInfo();
        }
    }

    /// <summary>
    /// Recurses depth first over the whole transform hierarchy.
    /// </summary>
    private void MoveToLayer(Transform root, int layer)
    {
        root.gameObject.layer = layer;
        foreach (Transform child in root)
        {
            MoveToLayer(child, layer);
        }
    }
    
    public void ActionSelectCharacter()
    {
        if (!_isLocked)
        {
            CharacterManager.GetInstance().CharacterID = _characterList.characters[_curIndex].ID;
            UpdateButton();
            
            FlurryListener.onCharacterSelected(_characterList.characters[_curIndex].ID, "Character Select Screen");
        }
        else
        {
            FlurryListener.onLockedCharacterClicked(_characterList.characters[_curIndex].ID);
        }
    }

    public void UpdateScrollButtons()
    {
        UIScrollBar bar = (UIScrollBar)ScrollView.horizontalScrollBar;
        // Each arrow hides within 5% of its end of the scroll range: a value of 0.03 hides the
        // left arrow, and 0.97 hides the right one.
        LeftArrow.enabled = bar.value > 0.05F;
        RightArrow.enabled = bar.value < 0.95F;
    }

    void OnDestroy()
    {
        InputManager.backPressedEvent -= ActionBack;
    }
}
