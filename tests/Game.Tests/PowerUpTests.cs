// Power-up tests: freeze, score x2, dynamite, free-float, pickups, the stuck hint and buying a power-up in play.
using System.Linq;
using UnityEngine;
using Xunit;

public class PowerUpTests
{
	static GameController Game { get { return GameController.GetInstance(); } }

	static PowerUpManager PowerUps { get { return Game.GetPowerUpManager(); } }

	static InventoryManager Inventory { get { return InventoryManager.GetInstance(); } }

	// Plays the first tutorial level with the given board in its place (top row first; # wall, . dirt, space empty,
	// @ player, % destructible wall, O boulder, b blue diamond, f firefly, E exit).
	static void Board(params string[] rows)
	{
		Play.Boot();
		Play.ToFirstLevel();
		Swap(rows);
	}

	// Swaps the board into the level being played, as a restart would; with no diamond on it the exit is open.
	static void Swap(params string[] rows)
	{
		Level level = Play.Board(Tiles, rows);
		// The number of diamonds needed is the count of 'b' characters over all rows, so "#@b..#"
		// needs 1 and a board with no 'b' needs 0.
		level.diamondsToComplete = rows.Sum(r => r.Count(c => c == 'b'));
		// Three fixed thresholds replace the level's own, so star results do not depend on the
		// shipped level.
		level.scoreThreshold = new int[] { 100, 200, 300 };
		Game.ResetLevel(level);
		// The short wait lets the reset take effect; the assert makes a failed swap stop the test
		// here rather than in a later check.
		Play.Do("wait 0.1");
		Assert.Equal(GameController.State.Playing, Game.currentState);
	}

	/// <summary>
	/// Board rows may use only these nine characters, the same set the legend above Board lists.
	/// </summary>
	static readonly System.Collections.Generic.Dictionary<char, TileId> Tiles = new System.Collections.Generic.Dictionary<char, TileId> {
		{ '#', TileId.Wall }, { '.', TileId.Dirt }, { ' ', TileId.Empty }, { '@', TileId.Player }, { '%', TileId.Wall_Destruct },
		{ 'b', TileId.Diamond_Blue }, { 'O', TileId.Boulder }, { 'f', TileId.FireFly }, { 'E', TileId.End } };

	// The player owns n of the power-up, and its HUD button shows.
	static void Give(TileId type, int n)
	{
		// The tests below assert that MakeAvailable leaves the player with at least one:
		// Give(type, 0) ends with a count of 1, while Give(type, 1) ends with 1 as well (one use
		// brings it to 0).
		Inventory.AddItem(type, n);
		PowerUps.MakeAvailable(type);
		Game.RefreshPowerUps();
		Play.Do("wait 0.1");
	}

	/// <summary>
	/// Holds the key down for the given time, then releases it; the invariant culture keeps "0.1"
	/// with a dot where the current culture writes decimals with a comma.
	/// </summary>
	static void Press(string key, float seconds = 0.1f)
	{
		Play.Do("key " + key + " down", "wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture), "key " + key + " up");
	}

	/// <summary>
	/// Reads only the static layer of a cell; boulders, the firefly and the dynamite stick sit in
	/// dynamicTiles instead. Here y counts up from the bottom row: on a six-row board the second
	/// row from the top is y = 4.
	/// </summary>
	static TileId StaticAt(int x, int y) { return Game.GetTile(new IntVector2(x, y)).staticTile.tileType; }

	[Fact]
	public void FreezeStopsAnEnemyTheClockAndGravity()
	{
		// The firefly sits in the closed lower chamber, and the boulder rests on dirt directly
		// above the player's row at (4, 4).
		Board("#########", "#...O...#", "#@......#", "#########", "#  f    #", "#########");
		Give(TileId.StopTime, 1);
		TileFireFly fly = (TileFireFly)Object.FindObjectsOfType(typeof(TileFireFly))[0];
		TileBoulder boulder = (TileBoulder)Object.FindObjectsOfType(typeof(TileBoulder))[0];
		// Alpha1 uses the first power-up; the fly's cell and the clock are read only after the
		// freeze is on.
		Press("Alpha1");
		IntVector2 at = fly.tileGridPosition;
		int clock = Game.GetTimeLeft();
		Press("RightArrow", 1.5f);
		Play.Do("wait 1");
		Assert.True(fly.IsFrozen);
		Assert.Equal(at, fly.tileGridPosition);
		Assert.Equal(clock, Game.GetTimeLeft());
		Assert.Equal(new IntVector2(4, 4), boulder.tileGridPosition);
		// Walking 1.5 s to the right digs out the cell under the boulder, yet it stays at (4, 4):
		// gravity is frozen while the player still moves.
		Assert.True(Game.GetPlayer().tileGridPosition.x > 4);
		Assert.Equal(0, Inventory.GetItemCount(TileId.StopTime));
		// About 6.5 s after the press the freeze is over, so the fly moves again, the boulder
		// drops one row to (4, 3) and the clock has run.
		Play.Do("wait 4");
		Assert.False(fly.IsFrozen);
		Assert.Equal(new IntVector2(4, 3), boulder.tileGridPosition);
		Assert.True(Game.GetTimeLeft() < clock);
	}

	[Fact]
	public void ScoreX2DoublesADiamondsPointsOnce()
	{
		Board("######", "#@b..#", "#....#", "######");
		Give(TileId.Score2x, 1);
		// Alpha2 uses the second power-up; both the multiplier and the HUD icon show it at once.
		Press("Alpha2");
		Assert.Equal(2f, Game.ScoreMultiplier);
		Assert.True(Program.Find("HUD Screen/Top/Score2x").GetComponent<UISprite>().enabled);
		Press("RightArrow");
		Play.Do("wait 0.4");
		// One step right collects the diamond at (2, 2), worth exactly twice its listed points, so
		// the doubling is applied only once.
		Assert.Equal(2 * Game.WorldInfo.blueDiamondPoints, Game.GetScore());
		Play.Do("wait 8"); // 5 s, and 3 s more for Crystal, the first character
		Assert.Equal(1f, Game.ScoreMultiplier);
		Assert.False(Program.Find("HUD Screen/Top/Score2x").GetComponent<UISprite>().enabled);
	}

	[Fact]
	public void DynamiteClearsIts3x3AfterTheCountdown()
	{
		Board("#######", "#%%%###", "#.@...#", "#%%%###", "#######");
		Give(TileId.Dynamite, 1);
		// Alpha3 arms the dynamite. The stick is found at (2, 2), the player's starting cell, and
		// two steps right take the player to (4, 2), outside the 3x3 around it.
		Press("Alpha3");
		Press("RightArrow");
		Play.Do("wait 0.4");
		Press("RightArrow");
		Play.Do("wait 1");
		Assert.Contains(Game.GetTile(new IntVector2(2, 2)).dynamicTiles, t => t is TileDynamiteStick);
		// One second in, the destructible wall at (1, 3) still stands because the countdown has
		// not finished.
		Assert.Equal(TileId.Wall_Destruct, StaticAt(1, 3));
		Play.Do("wait 2");
		for (int x = 1; x <= 3; x++)
			for (int y = 1; y <= 3; y++)
				Assert.Equal(TileId.Empty, StaticAt(x, y));
		// (4, 3) lies just outside the blast's x range of 1 to 3, so this plain wall remains and
		// the player survives.
		Assert.Equal(TileId.Wall, StaticAt(4, 3));
		Assert.Equal(GameController.State.Playing, Game.currentState);
	}

	// The spyglass lesson on its shipped level, which is larger than the widened view.
	[Fact]
	public void FreeFloatOpensPansAndClosesBackToPlay()
	{
		TutorialTests.ToLevel("Tutorial_Spyglass");
		Press("Return");
		Press("RightArrow", 0.6f);
		Press("Return");
		// A view height of 9 is the normal in-game size, and it is checked again after free-float
		// closes.
		Assert.Equal(9f, Game.mainCamera.viewsizeY);
		Press("Alpha4");
		Play.Do("wait 1");
		Assert.Equal(UIController.State.InFreefloat, Play.State);
		Assert.Null(Program.Find("HUD Screen"));
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Camera.main.GetComponent<Fisheye>().enabled);
		Transform cam = Game.mainCamera.transform;
		Vector3 at = cam.localPosition;
		// Dragging by (-100, -100) moves the camera up and to the right, the opposite way to the
		// drag.
		UICamera.Drag(Program.Find("Freefloat Screen"), new Vector2(-100, -100));
		Assert.True(cam.localPosition.x > at.x && cam.localPosition.y > at.y);
		float x = cam.localPosition.x;
		Press("RightArrow", 0.5f);
		Assert.True(cam.localPosition.x > x);
		Press("Escape");
		Play.Do("wait 0.5");
		Assert.Equal(UIController.State.InGame, Play.State);
		Assert.NotNull(Program.Find("HUD Screen"));
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Camera.main.GetComponent<Fisheye>().enabled);
		Assert.Equal(9f, Game.mainCamera.viewsizeY);
		Press("RightArrow", 2.5f);
		Play.Do("wait 1");
		Assert.True(Game.GetPlayer().tileGridPosition.x > 8);
		// The camera follows the player again, with x equal to one decimal place.
		Assert.Equal(Game.GetPlayer().transform.position.x, cam.position.x, 1);
	}

	[Fact]
	public void APickupInTheLevelAddsToTheInventory()
	{
		// The index of the power-ups level within the Tutorial world's list. Saving stars on the
		// level before it (index - 1) unlocks it; the level buttons count from 1, hence index + 1.
		int index = System.Array.IndexOf(LevelFlow.Load("Tutorial").levels, "Tutorial/PowerUps");
		Play.Boot(d => PlayerPrefs.SetInt("Tutorial." + (index - 1) + ".stars", 1));
		Play.Do("click \"Title Screen\"", "wait 2", "click \"Grid/World Container\" 1", "wait 2", "click \"Grid/Level Container\" " + (index + 1), "wait 4");
		Assert.Equal("PowerUps", Game.GetLevel().name);
		Assert.False(PowerUps.IsAvailable(TileId.StopTime));
		Assert.Null(Program.Find("Powerups/PowerupBlue"));
		// One step right walks onto the pickup, which adds one freeze, makes it available and
		// shows its HUD button with a count of "1".
		Press("RightArrow");
		Play.Do("wait 0.4");
		Assert.Equal(1, Inventory.GetItemCount(TileId.StopTime));
		Assert.True(PowerUps.IsAvailable(TileId.StopTime));
		Assert.Equal("1", Play.Label("Powerups/PowerupBlue/Label"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void TheHintOpensWhenStuckAndRestartCloses()
	{
		// The player is walled in on every side, so no move is possible.
		Board("#####", "##@##", "#####");
		// The hint appears after more than 2.5 s stuck and by 3.5 s. It pauses time and shows the
		// freeze count, which is 0 here.
		Play.Do("wait 2.5");
		Assert.Null(Program.Find("HintPopup"));
		Play.Do("wait 1");
		Assert.NotNull(Program.Find("HintPopup"));
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("0", Play.Label("HintPopup/Freeze/PowerupBlueLabel"));
		Play.Do("click HintPopup/Restart", "wait 0.5");
		Assert.Null(Program.Find("HintPopup"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(GameController.State.Playing, Game.currentState);
		// One hint every few minutes: stuck again at once, no hint.
		Swap("#####", "##@##", "#####");
		// The 4 s wait is longer than the 3.5 s that was enough before, so the absence of a popup
		// shows the hint's own limit, not a short wait.
		Play.Do("wait 4");
		Assert.Null(Program.Find("HintPopup"));
	}

	[Fact]
	public void TheHintsDynamiteWithNoneLeftAsksBillingWhichDoesNotPay()
	{
		Board("#####", "##@##", "#####");
		// The hint's dynamite button with none owned leads to a purchase, which the billing answer
		// cancels, so the count stays 0.
		Play.Do("wait 3.5", "click HintPopup/Dynamite", "wait 0.5");
		Assert.Equal("The purchase was cancelled.", Play.Label("Gen Popup/Message"));
		Assert.Equal(0, Inventory.GetItemCount(TileId.Dynamite));
		Play.Do("click \"Gen Popup/Yes\"", "click HintPopup/Close", "wait 0.5");
		Assert.Null(Program.Find("HintPopup"));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void BuyingFromTheHudWithNoneLeftIsCancelledAndTimeResumes()
	{
		Board("#####", "#@..#", "#####");
		// Give with 0 still leaves one (asserted below); Alpha1 spends it, so the next click on
		// the button finds none and offers a purchase.
		Give(TileId.StopTime, 0);
		Assert.Equal(1, Inventory.GetItemCount(TileId.StopTime));
		Press("Alpha1");
		Play.Do("click Powerups/PowerupBlue", "wait 0.5");
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("No Power-up Left", Play.Label("Gen Popup/Title"));
		Play.Do("click \"Gen Popup/Yes\"", "wait 0.5");
		Assert.Equal("The purchase was cancelled.", Play.Label("Gen Popup/Message"));
		Play.Do("click \"Gen Popup/Yes\"", "wait 0.5");
		Assert.Null(Program.Find("Gen Popup"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0, Inventory.GetItemCount(TileId.StopTime));
	}

	[Fact]
	public void TheTriggerEventFiresOnEveryUseEvenWhilePaused()
	{
		Board("#####", "#@..#", "#####");
		Give(TileId.Score2x, 2);
		System.Collections.Generic.List<TileId> fired = new System.Collections.Generic.List<TileId>();
		PowerUpManager.PowerupTriggerDelegate handler = t => fired.Add(t);
		// The event is static and outlives the test, so the handler is removed before the asserts
		// and is not left attached when one of them throws.
		PowerUpManager.PowerupTriggerEvent += handler;
		Controller.GetInstance().PauseTime();
		// The click fires the event even while time is paused; the Alpha2 press after resuming
		// fires it a second time.
		Play.Do("click Powerups/PowerupYellow");
		Assert.Equal(new[] { TileId.Score2x }, fired);
		Controller.GetInstance().ResumeTime();
		Press("Alpha2");
		PowerUpManager.PowerupTriggerEvent -= handler;
		Assert.Equal(2, fired.Count);
	}

	[Fact]
	public void AvailabilityIsKeptAcrossARestartAndClearedByAReset()
	{
		Play.Boot();
		// MakeAvailable alone grants one dynamite, and the availability survives a restart until
		// ClearAllAvailable.
		PowerUps.MakeAvailable(TileId.Dynamite);
		Assert.Equal(1, Inventory.GetItemCount(TileId.Dynamite));
		Play.Restart();
		Assert.True(PowerUps.IsAvailable(TileId.Dynamite));
		PowerUps.ClearAllAvailable();
		Play.Restart();
		Assert.False(PowerUps.IsAvailable(TileId.Dynamite));
	}

	[Fact]
	public void ACharactersFreezeBonusLengthensOnlyTheFreeze()
	{
		// The character choice must be saved before the boot. The robot adds 3 s to the freeze's 5
		// s, and Score2x keeps its 5 s.
		Play.Boot(d => PlayerPrefs.SetString("Character", "charRobot"));
		Assert.Equal(5f + 3f, new FreezeTime().Duration);
		Assert.Equal(5f, new Score2x().Duration);
	}

	[Fact]
	public void TheTimeBonusIsDoubledByScoreX2AndOtherPointsAreNotDoubledAgain()
	{
		Board("#####", "#@.E#", "#####");
		Game.SetMultiplier(2);
		// With the multiplier at 2, IncrementScore(15) still adds only 15, so points given
		// directly are not doubled a second time; the -15 brings the score back to 0.
		Game.IncrementScore(15);
		Assert.Equal(15, Game.GetScore());
		Game.IncrementScore(-15);
		int left = Game.GetTimeLeft();
		Press("RightArrow", 0.6f);
		Play.Do("wait 0.5");
		Assert.Equal(GameController.State.CompletedCooldown, Game.currentState);
		Play.Do("wait 2");
		Assert.Equal(0, Game.GetTimeLeft());
		// Each remaining time unit is worth 10 points, doubled by the multiplier: with 90 left the
		// score becomes 2 * 10 * 90 = 1800, and the clock ends at 0.
		Assert.Equal(2 * 10 * left, Game.GetScore());
	}
}
