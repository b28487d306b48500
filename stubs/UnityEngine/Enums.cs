// Stand-in for the small UnityEngine enums the code names: SendMessageOptions, Space, SystemLanguage, DeviceType.
namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public enum Space { World, Self }

	// Names are what DetectLanguage turns into a language name with ToString().
	public enum SystemLanguage
	{
		Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Spanish, Unknown
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }
}
