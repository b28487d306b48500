// Stand-in for UnityEngine's PlayerPrefs: int, float and string values by key, kept in the file
// PlayerPrefs.json under Application.persistentDataPath and written on every change, so a restart of the
// host keeps them. Reloaded when that folder changes (EngineHost.DataPath / Reset).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		static string _loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Reload()
		{
			_values.Clear();
			_loadedFrom = Application.persistentDataPath;
			string file = FilePath;
			if (!File.Exists(file)) return;
			try
			{
				// Each entry: [type letter i/f/s, value as text].
				var raw = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file));
				foreach (var p in raw)
				{
					string v = p.Value[1];
					if (p.Value[0] == "i") _values[p.Key] = int.Parse(v, CultureInfo.InvariantCulture);
					else if (p.Value[0] == "f") _values[p.Key] = float.Parse(v, CultureInfo.InvariantCulture);
					else _values[p.Key] = v;
				}
			}
			catch (Exception e) { Debug.LogError("PlayerPrefs: cannot read " + file + ": " + e.Message); }
		}

		static Dictionary<string, object> Values
		{
			get { if (_loadedFrom != Application.persistentDataPath) Reload(); return _values; }
		}

		public static void Save()
		{
			var raw = new Dictionary<string, string[]>();
			foreach (var p in Values)
			{
				if (p.Value is int) raw[p.Key] = new[] { "i", ((int)p.Value).ToString(CultureInfo.InvariantCulture) };
				else if (p.Value is float) raw[p.Key] = new[] { "f", ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) };
				else raw[p.Key] = new[] { "s", (string)p.Value };
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(raw, new JsonSerializerOptions { WriteIndented = true }));
		}

		/// <summary>
		/// Every Set, DeleteKey and DeleteAll rewrites the whole file at once. Unity keeps changes
		/// in memory until Save is called or the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}
}
