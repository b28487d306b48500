// Stand-in for NGUI's UILocalize: the prefabs' static captions. It sets its label to the localised text of its key
// at Start and again on "OnLocalize", which ScreenLanguage broadcasts after a language change.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	void Start() { OnLocalize(); }

	void OnLocalize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(key))
			label.text = Localization.Get(key);
	}
}
