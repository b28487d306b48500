/*
 * Maps relative file paths to a Resources folder under the persistent data path and falls back to
 * bundled Unity Resources assets, with LitJson for object round trips. LoadText prefers the disk
 * copy, and SaveStream always writes to disk, so a saved file overrides the bundled asset on the
 * next load. Callers own and dispose the returned readers and writers.
 */
using System.Collections.Generic;
using System;
using System.IO;
using LitJson;

public class ResourceManager
{
	static string _resourcesPath = UnityEngine.Application.persistentDataPath + "/Resources/";
	public static bool FileExists(string filePath)
	{
		string fullPath = _resourcesPath + filePath;
		// Resources.Load takes paths without an extension, so "levels/a.json" becomes "levels/a".
		// A path with no dot makes LastIndexOf return -1, and Remove throws.
		string resourcePath = filePath.Remove(filePath.LastIndexOf('.'));
		
		return File.Exists(fullPath) || UnityEngine.Resources.Load(resourcePath) != null;
	}
	
	// loading a text file (using textasset right now)
	public static TextReader LoadText(string filePath)
	{
		TextReader reader = null;
		
		string fullPath = _resourcesPath + filePath;
		if(File.Exists(fullPath))
		{
			reader = new StreamReader(fullPath);
		}
		
		if(reader == null)
		{
			string resourcePath = filePath.Remove(filePath.LastIndexOf('.'));
			UnityEngine.TextAsset text = (UnityEngine.TextAsset)UnityEngine.Resources.Load(resourcePath, typeof(UnityEngine.TextAsset));	
			if(text != null)
			{
				reader = new StringReader(text.text);
			}
		}

		return reader;
	}
	
	public static StreamWriter SaveStream(string filePath)
	{
		StreamWriter writer = null;
		FileInfo info = new FileInfo(_resourcesPath + filePath);
		
		// An existing file is overwritten, not appended to. Otherwise the missing directory chain
		// is created first.
		if(info.Exists)
		{
			writer = new StreamWriter(_resourcesPath + filePath, false);
		}
		else
		{
			info.Directory.Create();
			writer = info.CreateText();
		}
		
		return writer;
	}
		
    public static T DeserializeFromTextFile<T>(string path)
    {
		T obj = default(T);
		// A null reader is allowed inside using: C# skips Dispose for null, and the method returns
		// default(T) when neither source exists.
		using(TextReader reader = ResourceManager.LoadText(path))
		{
			if (reader == null)
			{
				return default(T);
			}
			
			string data = reader.ReadToEnd();
			obj = JsonMapper.ToObject<T>(data);	
		}
		
		return obj;
    }	
	
    public static bool SerializeToTextFile(string path, object obj)
    {
		using(TextWriter writer = ResourceManager.SaveStream(path))
		{
			if (writer == null)
			{
				return false;	
			}
			
			// Disposing the writer at the end of the using block flushes the JSON to disk before
			// true is returned.
			JsonMapper.ToJson(obj, new JsonWriter(writer));
		}

		return true;
	}
}
