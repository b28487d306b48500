// Stand-in for NGUI's Localization: strings by key from Resources/Localization.txt, a CSV file whose first
// line is "KEY,<language>,<language>..." and whose other lines are "key,value,value...". Values may be quoted
// ("" is a quote inside quotes) and use \n for a line break. The language is read once from PlayerPrefs "Language"
// and then kept in memory; setting it saves it there too.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	private static TextAsset mAsset;
	private static List<string> mLanguages = new List<string>();
	private static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();

	private static string mLanguage;

	public static string language
	{
		get { return mLanguage ?? (mLanguage = PlayerPrefs.GetString("Language", "English")); }
		set {
			mLanguage = value;
			PlayerPrefs.SetString("Language", value);
			UIRoot.Broadcast("OnLocalize");
		}
	}

	// The value of key in the current language (English when that is empty), or the key itself when missing.
	public static string Get(string key)
	{
		Load();
		string[] values;
		if (key == null || !mDictionary.TryGetValue(key, out values))
			return key;
		int index = mLanguages.IndexOf(language);
		if (index >= 0 && index < values.Length && values[index].Length > 0)
			return values[index];
		if (values.Length > 0 && values[0].Length > 0)
			return values[0];
		return key;
	}

	// Parses the file again whenever Resources hands out another asset for it.
	private static void Load()
	{
		TextAsset asset = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
		if (ReferenceEquals(asset, mAsset))
			return;
		mAsset = asset;
		mLanguages = new List<string>();
		mDictionary = new Dictionary<string, string[]>();
		List<List<string>> rows = asset != null ? ParseCsv(asset.text) : new List<List<string>>();
		if (rows.Count == 0)
			return;
		mLanguages.AddRange(rows[0].GetRange(1, rows[0].Count - 1));
		for (int i = 1; i < rows.Count; ++i) {
			List<string> row = rows[i];
			string[] values = new string[row.Count - 1];
			for (int j = 1; j < row.Count; ++j)
				values[j - 1] = row[j].Replace("\\n", "\n");
			mDictionary[row[0]] = values;
		}
	}

	private static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		text = text.TrimStart('\uFEFF');
		for (int i = 0; i <= text.Length; ++i) {
			char c = i < text.Length ? text[i] : '\n';
			if (quoted) {
				if (c != '"')
					field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') {
					field.Append('"');
					++i;
				} else
					quoted = false;
			} else if (c == '"') {
				quoted = true;
			} else if (c == ',') {
				row.Add(field.ToString());
				field.Length = 0;
			} else if (c == '\n' || c == '\r') {
				row.Add(field.ToString());
				field.Length = 0;
				if (row.Count > 1)
					rows.Add(row);
				row = new List<string>();
			} else {
				field.Append(c);
			}
		}
		return rows;
	}

	// A new start of the game: the language is read from PlayerPrefs again.
	public static void TestReset() { mLanguage = null; }
}
