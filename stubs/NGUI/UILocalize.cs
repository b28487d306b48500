// Stand-in for NGUI's UILocalize: the prefabs' static captions. It sets its label to the localised text of its key
// at Start, again on "OnLocalize", which ScreenLanguage broadcasts after a language change, and when it is enabled
// again after Start (as NGUI's does), so a label hidden during a language change shows the new one.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	bool started;

	void OnEnable() { if (started) OnLocalize(); }

	void Start() { started = true; OnLocalize(); }

	void OnLocalize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(key))
			label.text = Localization.Get(key);
	}
}
