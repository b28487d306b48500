// Test helper: starts the game through the host's scene builder in a fresh data folder and drives it.
using System;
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
	// from the last run (static delegates cleared, the stand-ins' records reset, no tile load in progress).
	public static void Restart(Action<string> before = null)
	{
		EngineHost.DataPath = DataPath;
		EngineHost.Reset();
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

	public static void Do(params string[] commands)
	{
		foreach (string c in commands) Program.Command(c);
	}

	public static UIController.State State { get { return UIController.GetInstance().currentState; } }

	public static string Label(string path) { return Program.Find(path).GetComponent<UILabel>().text; }
}
