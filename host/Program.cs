// The host: does the engine's part. Builds the scene, runs frames, and takes one typed command per line from
// standard input: wait S, click PATH [N] [down|up], key NAME down|up, touch X Y, drag X Y, lift, show, seed N (fixes Random), quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Takes the data directory from GAME_DATA, defaulting to "save", and lets a --data argument
	/// override it. The directory is created before the scene is built from its full path. Commands
	/// are then read until end of input, a quit command, or a quit requested by the game, and the
	/// engine is shut down on every one of these exits.
	/// </summary>
	public static int Main(string[] args)
	{
		string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? "save";
		// Stopping at i + 1 means a trailing "--data" with no value is ignored; if several are
		// given, the last one wins.
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--data") data = args[i + 1];
		Directory.CreateDirectory(data);
		SceneBuilder.Build(Path.GetFullPath(data));
		string line;
		while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (!Command(line)) break;
		}
		EngineHost.Quit();
		return 0;
	}

	// Runs one command; false on quit.
	public static bool Command(string line)
	{
		string[] words = Split(line);
		// A blank line splits into no words, so it is skipped without being echoed.
		if (words.Length == 0) return true;
		// Each command is echoed before its output so the transcript shows what caused it.
		Console.WriteLine("> " + line.Trim());
		switch (words[0])
		{
			case "wait": EngineHost.Run(Parse(words[1])); break;
			case "click":
				// A trailing down or up makes a press or release instead of a tap, and a middle
				// word is then the match number: "click A/B 2 down" gives n = 2, "click A/B up"
				// gives n = 0, and "click A/B 2" gives n = 2.
				string hold = words[words.Length - 1] == "down" || words[words.Length - 1] == "up" ? words[words.Length - 1] : null;
				int n = words.Length > (hold == null ? 2 : 3) ? int.Parse(words[2]) : 0;
				GameObject target = Find(words[1], n);
				if (target == null) Console.WriteLine("no active object at " + words[1]);
				else if (hold != null) { UICamera.Press(target, hold == "down"); EngineHost.Step(); }
				else { UICamera.Tap(target); EngineHost.Step(); }
				break;
			case "key":
				// Key names are matched ignoring case; any third word other than "down" releases
				// the key.
				EngineHost.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), words[2] == "down");
				EngineHost.Step();
				break;
			case "touch":
				// The finger position is kept so a later drag can send the movement since the last
				// point. The pressed screen is kept so drag and lift reach the same object.
				_finger = new Vector2(Parse(words[1]), Parse(words[2]));
				EngineHost.SetTouch(_finger.x, _finger.y);
				UICamera.Press(_pressed = TopScreen(), true);
				EngineHost.Step();
				break;
			case "drag":
				Vector2 to = new Vector2(Parse(words[1]), Parse(words[2]));
				EngineHost.SetTouch(to.x, to.y);
				// The drag sends a delta, not a position: touch 100 200 then drag 130 180 sends
				// (30, -20).
				UICamera.Drag(_pressed, to - _finger);
				_finger = to;
				EngineHost.Step();
				break;
			case "lift": EngineHost.ReleaseTouch(); UICamera.Press(_pressed, false); _pressed = null; EngineHost.Step(); break;
			case "show": Console.Write(Show()); break;
			// Reseeding does not step a frame.
			case "seed": UnityEngine.Random.InitState(int.Parse(words[1])); break;
			case "quit": return false;
			default: Console.WriteLine("unknown command " + words[0]); break;
		}
		return true;
	}

	static Vector2 _finger;
	static GameObject _pressed;

	// The object a finger lands on: the topmost screen or popup under the UI root that takes touches (has a collider).
	static GameObject TopScreen()
	{
		UIController ui = UIController.GetInstance();
		if (ui == null || ui.RootPanel == null) return null;
		GameObject top = null;
		// Only direct children of the root panel are checked, and the last active one with a
		// collider in child order wins.
		foreach (Transform t in ui.RootPanel.transform)
			if (t.gameObject.activeInHierarchy && t.GetComponent<Collider>() != null) top = t.gameObject;
		return top;
	}

	/// <summary>
	/// Invariant culture makes "0.5" parse the same under every system locale.
	/// </summary>
	static float Parse(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	static string[] Split(string line)
	{
		List<string> words = new List<string>();
		StringBuilder word = null;
		bool quoted = false;
		foreach (char c in line.Trim())
		{
			// A quote only toggles grouping and is not kept. It also starts a word, so "" yields
			// an empty word and click "A B" yields two words.
			if (c == '"') { quoted = !quoted; word = word ?? new StringBuilder(); }
			else if (char.IsWhiteSpace(c) && !quoted) { if (word != null) words.Add(word.ToString()); word = null; }
			else (word = word ?? new StringBuilder()).Append(c);
		}
		if (word != null) words.Add(word.ToString());
		return words.ToArray();
	}

	public static string PathOf(GameObject go)
	{
		// "(Clone)" is stripped so instantiated prefabs match by their prefab names.
		string path = go.name.Replace("(Clone)", "");
		for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name.Replace("(Clone)", "") + "/" + path;
		return path;
	}

	// The active object whose path ends with the given one: the nth match (from 1) in scene order, or with no n the
	// one added last (the topmost popup).
	public static GameObject Find(string path, int n = 0)
	{
		path = path.Trim('/');
		// Adding "/" to both sides matches whole path segments: "Play" matches "Menu/Play" but not
		// "Menu/Replay".
		List<GameObject> found = EngineHost.AllObjects.Where(g => g.activeInHierarchy && ("/" + PathOf(g)).EndsWith("/" + path)).ToList();
		// When there are fewer than n matches the result is null, which the click command reports.
		return n > 0 ? found.ElementAtOrDefault(n - 1) : found.LastOrDefault();
	}

	// The UI state, the achievements queued for game services, the labels, sprites and textures of the active screens,
	// during play the board and the game camera's position and view height, and the level decorations that exist.
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		UIController ui = UIController.GetInstance();
		GameController game = GameController.GetInstance();
		sb.AppendLine("state: " + (ui != null ? ui.currentState.ToString() : "none") + (game != null && game.enabled ? ", game " + game.currentState : ""));
		if (PlayerPrefs.GetString("Achievements") != "") sb.AppendLine("achievements queued: " + PlayerPrefs.GetString("Achievements"));
		if (ui != null && ui.RootPanel != null)
			foreach (UIWidget w in ui.RootPanel.GetComponentsInChildren<UIWidget>())
			{
				// Inactive, disabled and nearly transparent widgets are left out. For each widget,
				// only the first of label, sprite or texture is printed.
				if (!w.gameObject.activeInHierarchy || !w.enabled || w.alpha <= 0.01f) continue;
				UILabel label = w as UILabel;
				UISprite sprite = w as UISprite;
				// Newlines are escaped so each label stays on one output line.
				if (label != null && label.text != "") sb.AppendLine("  " + PathOf(w.gameObject) + ": \"" + label.text.Replace("\n", "\\n") + "\"");
				else if (sprite != null && sprite.spriteName != "") sb.AppendLine("  " + PathOf(w.gameObject) + ": [" + sprite.spriteName + "]");
				else if (w is UITexture && ((UITexture)w).mainTexture != null) sb.AppendLine("  " + PathOf(w.gameObject) + ": [" + ((UITexture)w).mainTexture.name + "]");
			}
		if (game != null && game.enabled && game.GetLevel() != null && game.GetPlayer() != null)
		{
			sb.AppendLine("score " + game.GetScore() + "  time " + game.GetTimeLeft() + "  diamonds " + game.GetDiamonds() + "/" + game.GetDiamondsToComplete() + "  tokens " + game.GetTokens());
			Vector3 cam = game.mainCamera.transform.position;
			// Invariant culture keeps the decimal point fixed for comparing transcripts.
			sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "camera ({0:F2}, {1:F2}, {2:F2})  view {3:F1}", cam.x, cam.y, cam.z, game.mainCamera.viewsizeY));
			// The highest row is printed first, so the board reads with y increasing upward.
			for (int y = game.gridSizeY - 1; y >= 0; y--)
			{
				sb.Append("  ");
				for (int x = 0; x < game.gridSizeX; x++) sb.Append(Glyph(game.GetTile(new IntVector2(x, y))));
				sb.AppendLine();
			}
		}
		if (TileDecoration.decorationMap.Count > 0)
			sb.AppendLine("decorations: " + string.Join(", ", TileDecoration.decorationMap.Values.Select(d => d.name.Replace("(Clone)", "") + " " + d.tileGridPosition)));
		return sb.ToString();
	}

	static char Glyph(TileSet set)
	{
		if (set == null) return ' ';
		// Dirt covers what is hidden in it (tokens); elsewhere the topmost moving tile shows.
		bool dirt = set.staticTile != null && set.staticTile.tileType == TileId.Dirt;
		// A dirt static tile hides any dynamic tiles in its cell. Otherwise the last dynamic tile
		// is shown, and the static tile only when no dynamic tile is there.
		TileBasic t = set.dynamicTiles.Count > 0 && !dirt ? set.dynamicTiles[set.dynamicTiles.Count - 1] : set.staticTile;
		if (t == null) return ' ';
		switch (t.tileType)
		{
			case TileId.Player: return '@';
			case TileId.Empty: return ' ';
			case TileId.Dirt: return '.';
			case TileId.Wall: return '#';
			case TileId.Wall_Destruct: return '%';
			case TileId.End: return 'E';
			case TileId.EndClosed: return 'e';
			case TileId.Slant: return '/';
			case TileId.Boulder: return 'O';
			case TileId.BoulderUnpushable: return '0';
			case TileId.Diamond_Blue: case TileId.Diamond_Yellow: case TileId.Diamond_Green: case TileId.Diamond_Red: return '*';
			case TileId.Teleport_Blue: case TileId.Teleport_Red: return 'T';
			case TileId.Token: return '$';
			case TileId.DynamiteStick: return '!';
			case TileId.MagicWall: return 'M';
			case TileId.FireFly: return 'f';
			case TileId.ButterFly: return 'b';
			case TileId.Bat: return 'v';
			case TileId.Ghost: return 'g';
			case TileId.GhostSpawn: return 'G';
			case TileId.Sumo: return 's';
			case TileId.OniDemon: case TileId.OniDemonVertical: return 'o';
			case TileId.Miasma: return '~';
			case TileId.JadeDragon: return 'D';
			case TileId.JadeDragonBody: return 'd';
			case TileId.Amoeba: case TileId.AmoebaBody: return 'a';
			case TileId.AmoebaGlop: return ',';
			case TileId.StopTime: case TileId.Score2x: case TileId.Dynamite: case TileId.FreeFloat: return '+';
			case TileId.TutorialTrigger: return '?';
			// Tile types without a glyph print '?', the same as a tutorial trigger.
			default: return '?';
		}
	}
}
