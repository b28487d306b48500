// Play tests: world info, level select, loading, moving, digging, boulders, diamonds, exit, records, results.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
	// Boots and plays into the first level of the first cave through the menus.
	static void ToLevel()
	{
		Play.Boot();
		Play.ToFirstLevel();
		// Fails early if the tutorial did not start.
		Assert.Equal(GameController.State.Playing, Game.currentState);
	}

	// A board (top row first; # wall, . dirt, space empty, @ player, E exit, O boulder, 0 unpushable boulder,
	// b/y/g/r diamonds, $ token) with a minute on the clock and one, two and three stars at 10, 20 and 1000 points.
	static Level Make(int diamondsToComplete, params string[] rows)
	{
		Level level = Play.Board(Tiles, rows);
		// Only the quota is set here; everything else comes from Play.Board.
		level.diamondsToComplete = diamondsToComplete;
		return level;
	}

	// Swaps the board into the level being played, as a restart would.
	static void Swap(int diamondsToComplete, params string[] rows)
	{
		Game.ResetLevel(Make(diamondsToComplete, rows));
		// Gives the new board a tenth of a second to be built before any input.
		Play.Do("wait 0.1");
	}

	// Plays the first tutorial level with the given board in its place.
	static void Board(int diamondsToComplete, params string[] rows)
	{
		ToLevel();
		Swap(diamondsToComplete, rows);
	}

	static readonly Dictionary<char, TileId> Tiles = new Dictionary<char, TileId> {
		{ '#', TileId.Wall }, { '.', TileId.Dirt }, { ' ', TileId.Empty }, { '@', TileId.Player }, { 'E', TileId.End },
		{ 'O', TileId.Boulder }, { '0', TileId.BoulderUnpushable }, { 'b', TileId.Diamond_Blue }, { 'y', TileId.Diamond_Yellow },
		{ 'g', TileId.Diamond_Green }, { 'r', TileId.Diamond_Red }, { '$', TileId.Token } };

	static GameController Game { get { return GameController.GetInstance(); } }

	// The board as `show` prints it, top row first.
	static string[] Rows()
	{
		// The board lines follow the "score " line and are indented by two spaces. Other lines are
		// dropped, and the indent and any '\r' are removed.
		string[] lines = Program.Show().Split('\n');
		int start = Array.FindIndex(lines, l => l.StartsWith("score "));
		return lines.Skip(start + 1).Where(l => l.StartsWith("  ")).Select(l => l.Substring(2).TrimEnd('\r')).ToArray();
	}

	// What `show` prints at a cell.
	static char Cell(int x, int y)
	{
		string[] rows = Rows();
		// y counts from the bottom, so in a six-row board Cell(7, 4) reads rows[1][7].
		return rows[rows.Length - 1 - y][x];
	}

	static void Hold(string key, float seconds)
	{
		// Invariant culture keeps the dot in times such as 0.1.
		Play.Do("key " + key + " down", "wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture), "key " + key + " up");
	}

	static IntVector2 At { get { return Game.GetPlayer().tileGridPosition; } }

	[Fact]
	public void LockedCaveOpensWorldInfoThatSaysHowToOpenItAndCloses()
	{
		Play.Boot();
		// The second cave is still locked on a fresh boot.
		Play.Do("click \"Title Screen\"", "wait 2", "click \"Grid/World Container\" 2", "wait 0.5");
		Assert.Equal("Japanese Garden", Play.Label("WorldInfo/Title"));
		// 0/3 is this cave's progress.
		Assert.Equal("0/3", Play.Label("WorldInfo/Progress"));
		Play.Do("click WorldInfo/Ok", "wait 0.5");
		Assert.Null(Program.Find("WorldInfo"));
		Assert.Equal(UIController.State.InWorldSelect, Play.State);
	}

	[Fact]
	public void LevelSelectShowsOneOpenLevelOpensItAndGoesBack()
	{
		Play.Boot();
		Play.Do("click \"Title Screen\"", "wait 2", "click \"Grid/World Container\" 1", "wait 2");
		Assert.Equal("Tutorial", Play.Label("LevelSelect Screen/World Name"));
		// Level 1 is open and level 2 is locked.
		Assert.False(Program.Find("Level Container/Locked", 1).GetComponent<UISprite>().enabled);
		Assert.True(Program.Find("Level Container/Locked", 2).GetComponent<UISprite>().enabled);
		// Tapping the locked level leaves level select in place.
		Play.Do("click \"Grid/Level Container\" 2", "wait 1");
		Assert.Equal(UIController.State.InLevelSelect, Play.State);
		Play.Do("click \"LevelSelect Screen/Back\"", "wait 1");
		Assert.Equal(UIController.State.InWorldSelect, Play.State);
		Play.Do("click \"Grid/World Container\" 1", "wait 2", "click \"Grid/Level Container\" 1", "wait 1");
		// Opening level 1 passes through the loading state first.
		Assert.Equal(UIController.State.InLoadingGame, Play.State);
		Play.Do("wait 3");
		Assert.Equal(UIController.State.InGame, Play.State);
	}

	[Fact]
	public void LoadingShowsTheHudPansToThePlayerAndStartsTheClock()
	{
		Play.Boot();
		// 0.6 s in, the level is still loading and the loading label is shown.
		Play.Do("click \"Title Screen\"", "wait 2", "click \"Grid/World Container\" 1", "wait 2", "click \"Grid/Level Container\" 1", "wait 0.6");
		Assert.Equal(UIController.State.InLoadingGame, Play.State);
		Assert.True(GameObject.Find("Loading...").GetComponent<UILabel>().enabled);
		Play.Do("wait 3.5");
		Assert.Equal(UIController.State.InGame, Play.State);
		Assert.Equal(PanTarget.Player, Game.mainCamera.CurrentTarget);
		Assert.Equal("0/3", Play.Label("HUD Screen/Top/Diamonds"));
		// The tutorial board as shown: the player at (1, 2), three diamonds as '*', and the exit
		// as 'e'.
		Assert.Equal(new[] { "##########", "#........#", "#@.*.*.*e#", "#........#", "##########" }, Rows());
		int clock = int.Parse(Play.Label("HUD Screen/Top/Clock"));
		Play.Do("wait 2");
		// The HUD clock drops one per second.
		Assert.Equal(clock - 2, int.Parse(Play.Label("HUD Screen/Top/Clock")));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void KeysMoveThePlayerAndDigTheDirt()
	{
		// The player at (1, 2) has dirt to the right and below.
		Board(1, "#######", "#@...E#", "#.....#", "#######");
		Hold("RightArrow", 0.1f);
		Play.Do("wait 0.3");
		Hold("DownArrow", 0.1f);
		Play.Do("wait 0.3");
		// Right then down leaves (1, 2) and (2, 2) dug out, with the player at (2, 1).
		Assert.Equal(new[] { "#######", "#  ..e#", "#.@...#", "#######" }, Rows());
		Hold("UpArrow", 0.1f);
		Hold("LeftArrow", 0.1f);
		Play.Do("wait 0.3");
		// Up then left goes back to the start.
		Assert.Equal(new IntVector2(1, 2), At);
	}

	// Tutorial 1 is smaller than the view, so the camera stays at the clamp's min.
	[Fact]
	public void OnALevelSmallerThanTheViewTheCameraHoldsStillWhileThePlayerMoves()
	{
		ToLevel();
		Vector3 at = Game.mainCamera.transform.position;
		Hold("DownArrow", 0.1f);
		Hold("RightArrow", 2.5f);
		Play.Do("wait 0.5");
		// Down one row, then right to x 8, the last cell before the wall.
		Assert.Equal(new IntVector2(8, 1), At);
		Assert.Equal(at, Game.mainCamera.transform.position);
	}

	[Fact]
	public void TheOnScreenDpadMovesThePlayerWhenTheControlsSaySo()
	{
		Play.Boot();
		// Set before entering the level, so the HUD builds the pad.
		Game.Controls = GameController.ControlsConfiguration.DPAD;
		Play.ToFirstLevel();
		Assert.NotNull(Program.Find("HUD Screen/Dpad"));
		UICamera.Press(Program.Find("Dpad/Right"), true);
		Play.Do("wait 0.1");
		UICamera.Press(Program.Find("Dpad/Right"), false);
		Play.Do("wait 0.3");
		// One cell right of the start at (1, 2).
		Assert.Equal(new IntVector2(2, 2), At);
	}

	[Fact]
	public void ASlideMovesThePlayerWithTheSlideControls()
	{
		ToLevel();
		Assert.Null(Program.Find("HUD Screen/Dpad"));
		// Touches, drags 100 pixels right and lifts, giving one step right.
		Play.Do("touch 300 300", "drag 400 300", "wait 0.1", "lift", "wait 0.3");
		Assert.Equal(new IntVector2(2, 2), At);
	}

	[Fact]
	public void PlayerPushesABoulderSideways()
	{
		Board(1, "#######", "#@O  E#", "#######");
		Hold("RightArrow", 0.5f);
		Play.Do("wait 0.5");
		// The player pushes twice: from x 1 to x 3, with the boulder going from x 2 to x 4.
		Assert.Equal("#  @Oe#", Rows()[1]);
	}

	[Fact]
	public void AnUnpushableBoulderDoesNotMove()
	{
		Board(1, "#######", "#@0  E#", "#######");
		Hold("RightArrow", 0.5f);
		Play.Do("wait 0.5");
		// The row is unchanged.
		Assert.Equal("#@0  e#", Rows()[1]);
	}

	[Fact]
	public void ABoulderCannotBePushedUphill()
	{
		// The boulder at (2, 3) sits right above the player at (2, 2).
		Board(1, "#####", "# O #", "#.@.#", "#E..#", "#####");
		Hold("UpArrow", 0.5f);
		Play.Do("wait 0.5");
		Assert.Equal(new[] { "# O #", "#.@.#" }, Rows().Skip(1).Take(2).ToArray());
	}

	[Fact]
	public void ABoulderFallsWhenTheDirtUnderItIsDugAndADiamondRollsOffABoulder()
	{
		// The boulder at (2, 4) rests on dirt at (2, 3). The diamond at (7, 4) rests on the
		// boulder at (7, 3), with an empty cell at (6, 3).
		Board(1, "##########", "#.O.   b #", "#@.... O #", "#........#", "#.......E#", "##########");
		Assert.Equal('*', Cell(7, 4));
		Hold("RightArrow", 0.3f);
		Play.Do("wait 1.5");
		// Two steps bring the player to (3, 3), and the boulder falls into the dug cell (2, 3).
		Assert.Equal(new IntVector2(3, 3), At);
		Assert.Equal('O', Cell(2, 3));
		Assert.Equal(' ', Cell(2, 4));
		// The diamond rolled off its boulder to the left, into (6, 3).
		Assert.Equal('*', Cell(6, 3));
		Assert.Equal(' ', Cell(7, 4));
	}

	[Fact]
	public void AFallingBoulderCrushesThePlayer()
	{
		// The boulder at (2, 4) falls through (2, 3) onto the player.
		Board(1, "#####", "#.O.#", "#. .#", "#.@.#", "#E..#", "#####");
		Play.Do("wait 1");
		Assert.Equal(GameController.State.Failed, Game.currentState);
	}

	[Fact]
	public void DiamondsScoreByColourWithACombo()
	{
		Board(3, "########", "#@rbg..#", "#.....E#", "########");
		Hold("RightArrow", 0.3f);
		Play.Do("wait 0.3");
		// red 40, then blue 10 + 100 combo within a second
		Assert.Equal(150, Game.GetScore());
		// Two of the three diamonds have been taken.
		Assert.Equal("2/3", Play.Label("HUD Screen/Top/Diamonds"));
		// Waiting 1.5 s ends the combo, so the green adds 30 by itself: 150 + 30 = 180.
		Play.Do("wait 1.5");
		Hold("RightArrow", 0.1f);
		Play.Do("wait 0.3");
		Assert.Equal(180, Game.GetScore());
	}

	// The score bar's stars sit on the bar, not at their world height.
	[Fact]
	public void TheScoreBarStarsSitOnTheBar()
	{
		ToLevel();
		Assert.Equal(0f, Program.Find("Score Meter/Star 3").transform.localPosition.y);
	}

	[Fact]
	public void TheExitStaysClosedUntilTheQuotaAndThenLetsThePlayerOut()
	{
		// The closed exit sits between the player and the only diamond.
		Board(1, "######", "#@E.b#", "######");
		Hold("RightArrow", 0.3f);
		Play.Do("wait 0.3");
		// The player did not enter the exit.
		Assert.Equal("#@e.*#", Rows()[1]);
		// A new board. The path goes down, right along the dirt row, up onto the diamond at (4,
		// 2), then left into the exit at (3, 2).
		Swap(1, "######", "#.@Eb#", "#....#", "######");
		Play.Do("key DownArrow down", "wait 0.2", "key RightArrow down", "key DownArrow up", "wait 0.3", "key UpArrow down", "key RightArrow up",
			"wait 0.2", "key LeftArrow down", "key UpArrow up", "wait 0.3", "key LeftArrow up", "wait 0.5");
		Assert.Equal(1, Game.GetDiamonds());
		// Entering the exit with the quota met starts the completion cooldown.
		Assert.Equal(GameController.State.CompletedCooldown, Game.currentState);
	}

	[Fact]
	public void TokensHiddenInDirtAreFoundCountedAndKeptAtTheEnd()
	{
		ToLevel();
		Level level = Make(0, "######", "#@..E#", "######");
		// With this chance, each of the two dug dirt cells yields a token in this run.
		level.tokenPctChance = 1;
		Game.ResetLevel(level);
		Hold("RightArrow", 0.2f);
		Play.Do("wait 0.3");
		Assert.Equal(1, Game.GetTokens());
		Assert.Equal("1", Play.Label("HUD Screen/Top/Treasure Chests"));
		// A found token is not in the inventory until the level ends.
		Assert.Equal(0, InventoryManager.GetInstance().GetItemCount(TileId.Token));
		Hold("RightArrow", 0.5f);
		Play.Do("wait 7");
		Assert.Equal(2, InventoryManager.GetInstance().GetItemCount(TileId.Token));
		// After the win, the inventory holds both tokens and the token screen is shown.
		Assert.Equal(UIController.State.InGachaEndLevel, Play.State);
	}

	[Fact]
	public void CompletingALevelSavesStarsAndBestScoreOpensAStarCaveAndShowsResults()
	{
		ToLevel();
		// Three seconds of right walks the tutorial row: the three diamonds, then the exit.
		Hold("RightArrow", 3);
		Assert.Equal(GameController.State.CompletedCooldown, Game.currentState);
		Play.Do("wait 7");
		Assert.Equal(UIController.State.InCompletion, Play.State);
		int score = Game.GetScore();
		Assert.True(score >= 330 + 10 * 50); // three diamonds with their combo, then ten points a second left

		Assert.Equal(3, PlayerPrefs.GetInt("Tutorial.0.stars"));
		Assert.Equal(score, PlayerPrefs.GetInt("Tutorial.0.score"));
		// Three stars unlock the next cave.
		Assert.False(WorldsInfo.Load().IsLocked("JapaneseGarden"));
		Assert.Equal(score.ToString(), Play.Label("Results Screen/Stats/Score"));
		Assert.Equal("Perfect!", Play.Label("Results Screen/Title"));
		Assert.Equal("3/" + Controller.GetInstance().StarsAvailable, Play.Label("Results Screen/Star Count"));
		Assert.Contains("Japanese Garden", Play.Label("Results Screen/New Unlock/Label"));

		Play.Do("click \"Results Screen/Level Select\"", "wait 2");
		Assert.Equal(UIController.State.InLevelSelect, Play.State);
		Assert.Equal("icn_star", Program.Find("Level Container/Star 3", 1).GetComponent<UISprite>().spriteName);

		// Stars and the level 2 unlock survive a restart.
		Play.Restart();
		Play.Do("click \"Title Screen\"", "wait 2", "click \"Grid/World Container\" 1", "wait 2");
		Assert.Equal("icn_star", Program.Find("Level Container/Star 3", 1).GetComponent<UISprite>().spriteName);
		Assert.False(Program.Find("Level Container/Locked", 2).GetComponent<UISprite>().enabled);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ResultsLeadToTheNextLevelReplayAndTheMenus()
	{
		ToLevel();
		Hold("RightArrow", 3);
		// Next loads level index 1, named Tutorial_2.
		Play.Do("wait 7", "click \"Results Screen/Next\"", "wait 5");
		Assert.Equal(UIController.State.InGame, Play.State);
		Assert.Equal(1, Controller.GetInstance().GetLevel());
		Assert.Equal("Tutorial_2", Game.GetLevel().name);

		// A one-step board with quota 0 gives a quick win.
		Swap(0, "#####", "#@E #", "#####");
		Hold("RightArrow", 0.3f);
		// Replay stays on Tutorial_2.
		Play.Do("wait 7", "click \"Results Screen/Replay\"", "wait 5");
		Assert.Equal(UIController.State.InGame, Play.State);
		Assert.Equal("Tutorial_2", Game.GetLevel().name);

		Swap(0, "#####", "#@E #", "#####");
		Hold("RightArrow", 0.3f);
		Play.Do("wait 7", "click \"Results Screen/Title Button\"", "wait 2");
		Assert.Equal(UIController.State.InWorldSelect, Play.State);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void TheOldPlayerCollectsNoTokenOfTheNextLevel()
	{
		ToLevel();
		Hold("RightArrow", 3);
		IntVector2 exit = Game.GetPlayer().tileGridPosition;
		Play.Do("wait 7");
		// Seeded so the next level's tokens land the same way each run; one lands on the old exit
		// cell.
		UnityEngine.Random.InitState(5);
		Play.Do("click \"Results Screen/Next\"", "wait 1");
		Assert.Contains(Game.GetTile(exit).dynamicTiles, t => t.tileType == TileId.Token);
		// That token was not collected by the previous level's player.
		Assert.Equal(0, Game.GetTokens());
	}

	[Fact]
	public void BackOnTheResultsGoesToLevelSelectWithoutPausingTheNextLevel()
	{
		ToLevel();
		Hold("RightArrow", 3);
		// Escape on the results screen leaves for level select.
		Play.Do("wait 7", "key Escape down", "key Escape up", "wait 2");
		Assert.Equal(UIController.State.InLevelSelect, Play.State);
		// Time runs normally, and the clock of the next level keeps counting.
		Assert.Equal(1f, Time.timeScale);
		Play.Do("click \"Grid/Level Container\" 2", "wait 4");
		int clock = Game.GetTimeLeft();
		Play.Do("wait 2");
		Assert.Equal(clock - 2, Game.GetTimeLeft());
	}

	[Fact]
	public void TheCameraFollowsThePlayerInsideTheLevelBounds()
	{
		TutorialTests.ToLevel("Tutorial_Spyglass");
		// Return is pressed once before any movement.
		Play.Do("key Return down", "key Return up", "wait 0.1");
		Hold("UpArrow", 0.1f);
		Play.Do("wait 1");
		float left = Game.mainCamera.transform.position.x;
		// At the left end the camera sits to the right of the player, held by the bound.
		Assert.True(left > At.x);
		Hold("RightArrow", 2);
		Play.Do("wait 1");
		// In the middle the camera is within half a cell of the player.
		Assert.InRange(Game.mainCamera.transform.position.x, At.x - 0.5f, At.x + 0.5f);
		Hold("RightArrow", 3);
		Play.Do("wait 1");
		// At the right end the camera stays left of the player but further right than where it
		// started.
		Assert.True(Game.mainCamera.transform.position.x < At.x);
		Assert.True(Game.mainCamera.transform.position.x > left);
	}

	[Fact]
	public void WinningACavesLastLevelTheFirstTimeSaysTheWorldIsCompleted()
	{
		Play.Boot();
		int last = LevelFlow.Load("Tutorial").GetNumLevels() - 1;
		// A star on every earlier level leaves the last one open.
		for (int i = 0; i < last; i++)
			PlayerPrefs.SetInt("Tutorial." + i + ".stars", 1);
		PlayerPrefs.Save();
		Play.Restart();
		// Container indices start at 1, so the last level is last + 1.
		Play.Do("click \"Title Screen\"", "wait 2", "click \"Grid/World Container\" 1", "wait 2", "click \"Grid/Level Container\" " + (last + 1), "wait 4");
		Assert.True(Controller.GetInstance().IsLastLevel());
		Swap(0, "#####", "#@E #", "#####");
		Hold("RightArrow", 0.3f);
		Play.Do("wait 7", "click \"Results Screen/Next\"", "wait 3");
		Assert.Equal(UIController.State.InWorldSelect, Play.State);
		// Next on the cave's last level returns to the world menu with a completion message.
		Assert.Equal("You completed every level in this world!", Play.Label("Gen Popup/Message"));
	}

	[Fact]
	public void EveryCaveLevelLoadsWithOnePlayer()
	{
		ToLevel();
		foreach (CaveInfo cave in WorldsInfo.Load().caves)
		{
			LevelFlow flow = LevelFlow.Load(cave.name);
			for (int i = 0; i < flow.GetNumLevels(); i++)
			{
				Level level = Level.Load(flow.GetLevelName(i));
				// Each level's tile array must match width times height.
				Assert.Equal(level.grid.width * level.grid.height, level.grid.tiles.Length);
				// Each level has exactly one player tile.
				Assert.Equal(1, level.grid.tiles.Count(t => t == (int)TileId.Player));
				Game.ResetLevel(level);
				Play.Do("wait 0.2");
				Assert.NotNull(Game.GetPlayer());
			}
		}
		Assert.Equal(0, EngineHost.ExceptionCount);
		// A missing level name loads as null.
		Assert.Null(Level.Load("Tutorial/NoSuchLevel"));
	}
}
