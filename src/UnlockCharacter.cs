using UnityEngine;

/// <summary>
/// Popup shown when a charm set is completed and unlocks a character: the character's picture and
/// name, and the set that unlocked it. Closes through UIController.UnloadUnlockCharacter.
/// </summary>
public class UnlockCharacter : MonoBehaviour
{
	public UISprite Preview;
	public UILabel Name;
	public UILabel Message;
	public UILabel CollectionName;

	void Start()
	{
		InputManager.backPressedEvent += ActionBack;
	}

	void OnDestroy()
	{
		InputManager.backPressedEvent -= ActionBack;
	}

	/// <summary>
	/// charm is the completed set's name, already localised by the caller.
	/// </summary>
	public void SetInfo(string characterID, string charm)
	{
		Character.CharacterInfo info = CharacterManager.GetInstance().GetInfo(characterID);
		string characterName = characterID;
		if (info != null) {
			characterName = Localization.Get(info.displayName);
			Preview.spriteName = info.preview;
		}

		Name.text = characterName;
		Message.text = string.Format(Localization.Get("STR_YOU_UNLOCKED_X"), characterName);
		CollectionName.text = charm;
	}

	void ActionOk()
	{
		UIController.GetInstance().UnloadUnlockCharacter();
	}

	void ActionBack()
	{
		ActionOk();
	}
}
