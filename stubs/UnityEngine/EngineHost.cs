// Host-facing part of the engine stand-in (not a UnityEngine type): what only the host and the tests call.
// The frame loop (Step/Run), Reset between tests, Quit and the application messages, the folders (DataPath for
// PlayerPrefs and saves, ResourcesRoot for Resources.Load), input state, the live scene for printing, and the
// count of exceptions thrown by components (each is printed to Console.Error, and the engine carries on).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameTime = 1f / 30f;

		public static int ExceptionCount;
		public static Action<Exception> ExceptionHook;

		public static string DataPath
		{
			get { return Application.DataPath; }
			set { Application.DataPath = value; }
		}

		static string _resourcesRoot;

		// The folder holding Resources/ and Game.csproj; found by walking up from the program and the current folder.
		public static string ResourcesRoot
		{
			get
			{
				if (_resourcesRoot == null)
					_resourcesRoot = FindRoot(AppContext.BaseDirectory) ?? FindRoot(Directory.GetCurrentDirectory());
				return _resourcesRoot;
			}
			set { _resourcesRoot = value; Resources.Reset(); }
		}

		static string FindRoot(string start)
		{
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && File.Exists(Path.Combine(d.FullName, "Game.csproj")))
					return d.FullName;
			return null;
		}

		// One frame: time, input edges, the destroys asked for by host commands since the last frame (a tap comes
		// within a frame on the engine, so they are gone before the next one), triggers (the physics step comes
		// before Update on the engine), Start/Update/coroutines/LateUpdate, end-of-frame destroys. So an object
		// destroyed in a frame is gone before the next trigger check and never touches what that frame built.
		public static void Step(float dt = FrameTime)
		{
			Time.Advance(dt);
			Input.BeginFrame();
			Runtime.FlushDestroys();
			Triggers.Check();
			Lifecycle.RunFrame();
			Runtime.FlushDestroys();
		}

		// Frames of 1/30 s for that many seconds of (unscaled) time.
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames; i++) Step(FrameTime);
		}

		// Destroys the whole scene (OnDisable/OnDestroy run), clears time, input, caches and coroutines,
		// and reloads PlayerPrefs from the current DataPath.
		public static void Reset()
		{
			foreach (GameObject go in RootObjects) Runtime.DestroyNow(go);
			foreach (GameObject go in Runtime.objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			Runtime.objects.Clear();
			Runtime.behaviours.Clear();
			Runtime.pendingDestroys.Clear();
			Coroutines.running.Clear();
			Triggers.Reset();
			Input.Reset();
			Time.Reset();
			Resources.Reset();
			PlayerPrefs.Reload();
			Application.QuitRequested = false;
			ExceptionCount = 0;
		}

		public static void Quit() { Broadcast("OnApplicationQuit", null, false); }
		public static void ApplicationFocus(bool focus) { Broadcast("OnApplicationFocus", focus, true); }
		public static void ApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused, true); }

		static void Broadcast(string message, object value, bool hasValue)
		{
			foreach (MonoBehaviour mb in Runtime.behaviours.ToArray())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) Runtime.Call(mb, message, value, hasValue);
		}

		public static IEnumerable<GameObject> RootObjects
		{
			get { return Runtime.objects.FindAll(g => !g.destroyed && ReferenceEquals(g.transform.parentRaw, null)); }
		}

		public static IEnumerable<GameObject> AllObjects { get { return Runtime.objects.FindAll(g => !g.destroyed); } }

		// Input as the player gives it; it shows from the next frame.
		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
		public static void SetTouch(float x, float y) { Input.SetTouch(x, y); }
		public static void ReleaseTouch() { Input.ReleaseTouch(); }
	}
}
