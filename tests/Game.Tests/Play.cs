// Test helper: starts the game through the host's scene builder in a fresh data folder and drives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	public static string DataPath;

	// A fresh data folder, the scene built, and the boot run to the title screen.
	public static void Boot(Action<string> before = null)
	{
		DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Restart(before);
	}

	// The host started again on the same data folder, as a new process: no handler, record or flag is left over
	// from the last run (static delegates cleared, the stand-ins' records reset, no tile load in progress, data files
	// read from this folder).
	public static void Restart(Action<string> before = null)
	{
		EngineHost.DataPath = DataPath;
		EngineHost.Reset();
		typeof(ResourceManager).GetField("_resourcesPath", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, DataPath + "/Resources/");
		foreach (Type type in typeof(Controller).Assembly.GetTypes())
		{
			if (type.ContainsGenericParameters) continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral) field.SetValue(null, null);
			MethodInfo testReset = type.GetMethod("TestReset", BindingFlags.Static | BindingFlags.Public, null, Type.EmptyTypes, null);
			if (testReset != null) testReset.Invoke(null, null);
		}
		TileTypes.asyncLoadInProgress = false;
		InputManager.EnableInputs();
		if (before != null) before(DataPath);
		SceneBuilder.Build(DataPath);
		EngineHost.Run(3);
	}

	// Through the menus into the Tutorial cave's first level, its clock running.
	public static void ToFirstLevel()
	{
		Do("click \"Title Screen\"", "wait 2", "click \"Grid/World Container\" 1", "wait 2", "click \"Grid/Level Container\" 1", "wait 4");
	}

	// A level of these rows (top row first), each glyph a tile of the map; a minute on the clock and one, two and
	// three stars at 10, 20 and 1000 points.
	public static Level Board(IDictionary<char, TileId> tiles, params string[] rows)
	{
		Level level = new Level();
		level.name = "Test";
		level.timeToComplete = 60;
		level.scoreThreshold = new int[] { 10, 20, 1000 };
		level.grid = new TileGrid(rows[0].Length, rows.Length);
		for (int y = 0; y < rows.Length; y++)
			for (int x = 0; x < rows[y].Length; x++)
				level.grid.SetTile(new IntVector2(x, rows.Length - 1 - y), tiles[rows[y][x]]);
		return level;
	}

	// A data file under the data folder's Resources (path like "Game/Decorations.txt"), read before the shipped one.
	public static void WriteResource(string data, string path, string text)
	{
		string file = Path.Combine(data, "Resources", path);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, text);
	}

	public static void Do(params string[] commands)
	{
		foreach (string c in commands) Program.Command(c);
	}

	public static UIController.State State { get { return UIController.GetInstance().currentState; } }

	public static string Label(string path) { return Program.Find(path).GetComponent<UILabel>().text; }
}
