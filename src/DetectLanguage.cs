/*
 * The system language is used only when no "Language" preference has been saved. It is validated
 * and then assigned to Localization.language; a saved value is only logged.
 */
using UnityEngine;

public class DetectLanguage : MonoBehaviour 
{
	void Awake() 
	{
		string systemLanguage = PlayerPrefs.GetString("Language", string.Empty);
		if (systemLanguage == string.Empty)
		{
			systemLanguage = Application.systemLanguage.ToString();
			
			Debug.Log("System language set to " + systemLanguage);
			
			Debug.Log("Default language set to " + (Localization.language = ScreenLanguage.ValidateLanguage(systemLanguage)));
		}
		else
		{
			Debug.Log("Default language saved as " + systemLanguage);
		}
	}
}
