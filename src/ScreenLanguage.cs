/*
 * Builds the language picker with one button per available language from three parallel arrays,
 * checking the current language's button. Selecting a button sets Localization.language and
 * broadcasts OnLocalize so that labels refresh. ValidateLanguage maps any unknown or unavailable
 * name to the first entry.
 */
using UnityEngine;

public class ScreenLanguage : ScreenBase {
	
	public UIGrid Grid;
	public UISprite Scrim;
	
	private GameObject _prefab;
	private GameObject[] _children;
	/// <summary>
	/// Display labels, matched by index with _languages and _availability; all three arrays must
	/// keep the same order and length.
	/// </summary>
	private string[] _labels = { 
		"ENGLISH",
        "PORTUGU\x00CAS",
        "FRAN\x00C7AIS",
        "\x65E5本語",  
        "ITALIANO",  
        "中国的",
        "DEUTSCH",
        "한국의",
        "ESPA\x00D1OL",
	};
	
	private static string[] _languages = { 
		"English",
		"Portuguese",
		"French",
		"Japanese",
		"Italian",
		"Chinese",
		"German",
		"Korean",
		"Spanish" };
	
	private static bool[] _availability = { 
		true,
		true,
		true,
		false,
		true,
		false,
		true,
		false,
		true };
		
	void Start() {
		// The scrim is shown only when the picker is opened from pause.
		Scrim.enabled = UIController.GetInstance().InPause();
		
		_prefab = (GameObject)Resources.Load("UI/Prefabs/Language Button", typeof(GameObject));
		_children = new GameObject[_labels.Length];
		
		for (int i = 0; i < _children.Length; ++i) {
			bool active = _availability[i];
			
			if (active == true) {
				_children[i] = NGUITools.AddChild(Grid.gameObject, _prefab);
				LanguageButton button = _children[i].GetComponent<LanguageButton>();
				button.SetLanguage(_labels[i], _languages[i]);
				
				if (_languages[i] == Localization.language) {
					button.Check();
				} else {
					button.Uncheck();
				}
			} else {
				// Unavailable languages get no button and leave a null slot, which ActionSelect
				// skips.
				_children[i] = null;
			}
		}
		
		InputManager.backPressedEvent += ActionBack;
	}
	
	void OnDestroy() {
		_children = null;
		_prefab = null;
		
		InputManager.backPressedEvent -= ActionBack;
	}

    private void ActionBack()
    {
        MoveBackward();
    }
	
	public void ActionSelect(GameObject source) {
		foreach (GameObject child in _children) {
			if (child != null) {
				LanguageButton b = child.GetComponent<LanguageButton>();
				b.Uncheck();
			}
		}
		
		LanguageButton button = source.GetComponent<LanguageButton>();
		button.Check();
		Debug.Log("Set the language to " + button.GetLanguage());
		

		Localization.language = button.GetLanguage();
		UIRoot.Broadcast("OnLocalize");
	}
	
	/// <summary>
	/// Returns the name unchanged only if it is listed and available; "Japanese" or an unknown name
	/// returns "English".
	/// </summary>
	public static string ValidateLanguage(string language) {
		for (int i = 0; i < _languages.Length; i += 1) {
			if (language == _languages[i] && _availability[i]) {
				return language;
			}
		}
		return _languages[0];
	}
}
