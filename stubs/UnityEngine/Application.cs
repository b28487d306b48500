// Stand-in for UnityEngine's Application: the save folder, the device language, URLs the game opens
// (recorded in OpenedUrls, nothing is opened) and Quit (sets QuitRequested; the host stops).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		// Host-facing (EngineHost.DataPath reads and sets it): the folder for PlayerPrefs and saved files.
		public static string DataPath = Path.Combine(Path.GetTempPath(), "game-data");

		public static string persistentDataPath { get { return DataPath; } }

		public static bool isEditor { get { return false; } }

		// Host-settable.
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;

		public static void OpenURL(string url) { OpenedUrls.Add(url); }

		public static void Quit() { QuitRequested = true; }
	}
}
