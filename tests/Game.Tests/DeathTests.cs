// Death, out of time, continue, restart, pause and grab: played in the first tutorial level, with a small board
// swapped in where the job needs one.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DeathTests
{
	/// <summary>
	/// A property body runs on every access, so each use gets the singleton the controller holds at
	/// that moment, including after Play.Boot or a level reset.
	/// </summary>
	static GameController Game { get { return GameController.GetInstance(); } }

	/// <summary>
	/// Re-read on every use, so asserts made after a reset or a revive ask about the player the
	/// controller holds then.
	/// </summary>
	static TilePlayer Player { get { return Game.GetPlayer(); } }

	/// <summary>
	/// Read from the in-memory inventory. The continue test compares it with the
	/// "Inventory.Premium" preference to check that both the live and the saved value move
	/// together.
	/// </summary>
	static int Premium { get { return InventoryManager.GetInstance().GetItemCount(TileId.Premium); } }

	/// <summary>
	/// Glyph table handed to Play.Board. A board row such as "#@ E#" becomes wall, player, empty,
	/// exit and wall.
	/// </summary>
	static readonly Dictionary<char, TileId> Tiles = new Dictionary<char, TileId> {
		{ '#', TileId.Wall }, { '.', TileId.Dirt }, { ' ', TileId.Empty }, { '@', TileId.Player }, { 'E', TileId.End },
		{ 'O', TileId.Boulder }, { '*', TileId.Diamond_Blue } };

	// Boots with that much premium and plays the first tutorial level; with rows (top row first), that board with
	// that clock is swapped in.
	static void Level(int premium, float time, params string[] rows)
	{
		Play.Boot();
		// Premium is added before entering the level, so the continue popup's inventory label
		// already shows it; Level(3, ...) later reads "3".
		InventoryManager.GetInstance().AddItem(TileId.Premium, premium);
		Play.ToFirstLevel();
		// Confirms that the tutorial really started before any board is swapped in.
		Assert.Equal(GameController.State.Playing, Game.currentState);
		// With no rows, as in Level(0, 0), the tutorial's own board and clock stay and the time
		// argument is ignored.
		if (rows.Length == 0) return;
		Level level = Play.Board(Tiles, rows);
		// The clock goes on the new Level before ResetLevel builds it, for example 60 in Crushed
		// or 2 in the out-of-time test.
		level.timeToComplete = time;
		Game.ResetLevel(level);
	}

	// A boulder over an empty cell over the player: it falls at once.
	static void Crushed(int premium)
	{
		Level(premium, 60, "#####", "#O  #", "#   #", "#@ E#", "#####");
		// WaitFor turns 6 seconds into at most 180 steps. The popup only appears after the death
		// spin, so it needs more than the fall itself.
		WaitFor(() => Play.State == UIController.State.InContinue, 6);
		// Lets the popup finish opening before a caller clicks in it.
		Play.Do("wait 0.2");
	}

	static void WaitFor(Func<bool> done, float seconds)
	{
		// Each EngineHost.Step counts as a thirtieth of a second, so WaitFor(..., 2) allows up to
		// 60 steps. The loop stops early once done() holds.
		for (int i = 0; i < seconds * 30 && !done(); i++) EngineHost.Step();
		// Checks again after the loop, so a timeout fails the test instead of letting it go on.
		Assert.True(done());
	}

	[Fact]
	public void DeathUnderABoulderSpinsThePlayerThenOpensTheContinuePopup()
	{
		Level(3, 60, "#####", "#O  #", "#   #", "#@ E#", "#####");
		// Failed is reached first; the popup comes later.
		WaitFor(() => Game.currentState == GameController.State.Failed, 2);
		Play.Do("wait 1");
		// A non-zero yaw a second after death shows the player has been turned by the death spin.
		Assert.NotEqual(0f, Player.transform.localEulerAngles.y);
		// The popup must not be open while the spin is still playing.
		Assert.Null(Program.Find("Continue"));
		WaitFor(() => Play.State == UIController.State.InContinue, 3);
		Play.Do("wait 0.2");
		Assert.Equal(GameController.State.WaitForContinue, Game.currentState);
		// Time is frozen while the popup waits for a choice.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Continue", Play.Label("Continue/Title"));
		// The cost of 10 appears next to the 3 the player holds, though nothing is clicked here.
		Assert.Equal("10", Play.Label("Continue/Cost"));
		Assert.Equal("3", Play.Label("Continue/Gold/Inventory"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ContinueWithPremiumSpendsTenAddsAMinuteAndRevivesWithABlast()
	{
		// 25 premium covers the cost of 10, so the revive path is taken.
		Crushed(25);
		// Read before the click, so the added minute can be measured against it.
		int timeLeft = Game.GetTimeLeft();
		Play.Do("click Continue/Continue", "wait 0.5");
		// 25 - 10 = 15, both in the inventory and in the saved preference.
		Assert.Equal(15, Premium);
		Assert.Equal(15, PlayerPrefs.GetInt("Inventory.Premium"));
		Assert.InRange(Game.GetTimeLeft(), timeLeft + 59, timeLeft + 60);   // 60 s back on the clock, in whole seconds
		// A revive passes through a cooldown state first; three seconds later play is back on.
		Assert.Equal(GameController.State.ContinueCooldown, Game.currentState);
		Assert.Null(Program.Find("Continue"));
		Play.Do("wait 3");
		Assert.Equal(GameController.State.Playing, Game.currentState);
		Assert.False(Player.killed);
		Assert.Single(Game.GetTile(Player.tileGridPosition).dynamicTiles);   // the boulder went in the blast
		Game.Kill(Player);   // within the two-second grace: blasted free again
		Assert.Equal(GameController.State.Playing, Game.currentState);
		Assert.False(Player.killed);
		// Stepping off column 1 shows that input works again after the revive.
		Play.Do("key RightArrow down", "wait 0.5", "key RightArrow up");
		Assert.NotEqual(1, Player.tileGridPosition.x);
		// Two more seconds take the player past the grace, so this kill sticks.
		Play.Do("wait 2");
		Game.Kill(Player);
		Assert.Equal(GameController.State.Failed, Game.currentState);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ContinueWithoutPremiumOffersGoldThroughBillingAndDoesNotRevive()
	{
		// 5 premium is below the cost of 10, so Continue cannot be paid for.
		Crushed(5);
		Play.Do("click Continue/Continue", "wait 0.5");
		// Without enough premium, Continue opens a general popup instead of reviving.
		Assert.Equal(Localization.Get("STR_NO_PREMIUM"), Play.Label("Gen Popup/Title"));
		// Yes leads into the purchase flow, which in this run ends as cancelled.
		Play.Do("click \"Gen Popup/Yes\"", "wait 0.5");
		Assert.Equal(Localization.Get("STR_PURCHASE_CANCELLED"), Play.Label("Gen Popup/Message"));
		// The cancel message is answered and the next prompt declined; only the end state is
		// checked.
		Play.Do("click \"Gen Popup/Yes\"", "wait 0.5", "click \"Gen Popup/No\"", "wait 0.5");
		Assert.Null(Program.Find("Gen Popup"));
		// Nothing was spent, and the game still waits on the continue popup with the player dead.
		Assert.Equal(5, Premium);
		Assert.Equal(UIController.State.InContinue, Play.State);
		Assert.Equal(GameController.State.WaitForContinue, Game.currentState);
		Assert.True(Player.killed);
	}

	[Fact]
	public void OutOfTimeKillsThePlayerTheContinuePopupSaysSoAndQuitGoesToLevelSelect()
	{
		// The board has a two-second clock, no premium and no input, so time runs out.
		Level(0, 2, "######", "#@  E#", "######");
		WaitFor(() => Game.currentState == GameController.State.Failed, 3);
		// The clock stops at zero and does not go below it.
		Assert.Equal(0, Game.GetTimeLeft());
		Assert.Equal(Localization.Get("STR_HUD_TIMESUP"), Play.Label("HUD Screen/Message"));
		WaitFor(() => Play.State == UIController.State.InContinue, 4);
		// On time-out the popup's title is the out-of-time text instead of "Continue".
		Assert.Equal(Localization.Get("STR_CONTINUE_OUT_OF_TIME"), Play.Label("Continue/Title"));
		// Close on the popup leaves the level; two seconds cover the change of screen.
		Play.Do("wait 0.2", "click Continue/Close", "wait 2");
		Assert.Equal(UIController.State.InLevelSelect, Play.State);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void RestartFromTheContinuePopupResetsTheLevel()
	{
		// Restart is checked with no premium at all.
		Crushed(0);
		Play.Do("click Continue/Restart", "wait 0.5");
		Assert.Equal(UIController.State.InGame, Play.State);
		Assert.Equal(GameController.State.Playing, Game.currentState);
		Assert.False(Player.killed);
		// The clock is full again.
		Assert.Equal(60, Game.GetTimeLeft());
		// The swapped five-row board had its player at (1, 1), since y counts up from the bottom
		// row. (1, 2) is the tutorial board's start, so the restart reloads the level rather than
		// the swapped-in board.
		Assert.Equal(new IntVector2(1, 2), Player.tileGridPosition);   // the level's own start
		// The popup had set the time scale to 0; restarting must set it back to 1.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void PauseKeyAndHudButtonOpenThePauseScreenAndResumeAndBackReturn()
	{
		// No rows, so the tutorial board is played as it is.
		Level(0, 0);
		Play.Do("key P down", "key P up", "wait 0.5");
		Assert.Equal(UIController.State.InPause, Play.State);
		Assert.Equal("Tutorial 1", Play.Label("Pause Screen/LevelName"));
		// Sampled while paused; two seconds later the clock must not have moved.
		int timeLeft = Game.GetTimeLeft();
		Play.Do("wait 2");
		Assert.Equal(timeLeft, Game.GetTimeLeft());
		Play.Do("click \"Pause Screen/Resume\"", "wait 0.5");
		Assert.Equal(UIController.State.InGame, Play.State);
		Assert.Null(Program.Find("Pause Screen"));
		// Resume has to undo the frozen time scale.
		Assert.Equal(1f, Time.timeScale);
		Play.Do("click \"HUD Screen/Pause\"", "wait 0.5");
		Assert.Equal(UIController.State.InPause, Play.State);
		// Escape closes the pause screen just as Resume does.
		Play.Do("key Escape down", "key Escape up", "wait 0.5");
		Assert.Equal(UIController.State.InGame, Play.State);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void PauseRestartResetsTheLevelAndOptionsComesBackToPause()
	{
		Level(0, 0);
		// Moves the player off its start first, so the restart has something to undo.
		Play.Do("key RightArrow down", "wait 0.5", "key RightArrow up", "wait 0.5");
		Assert.NotEqual(1, Player.tileGridPosition.x);
		// Options reached from pause returns to pause, not to the world menu.
		Play.Do("click \"HUD Screen/Pause\"", "wait 0.5", "click \"Pause Screen/Options\"", "wait 0.5");
		Assert.Equal(UIController.State.InOptions, Play.State);
		Play.Do("click \"Options Screen/Back\"", "wait 0.5");
		Assert.Equal(UIController.State.InPause, Play.State);
		Play.Do("click \"Pause Screen/Restart\"", "wait 0.5");
		Assert.Equal(UIController.State.InGame, Play.State);
		Assert.Equal(new IntVector2(1, 2), Player.tileGridPosition);
		// The restart also clears the diamond count.
		Assert.Equal(0, Game.GetDiamonds());
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void HoldingTheHudGrabButtonCollectsADiamondWithoutMoving()
	{
		// The diamond sits in the cell right of the player.
		Level(0, 60, "######", "#@* E#", "######");
		GameObject grab = Program.Find("HUD Screen/Grab");
		// Pressing and holding swaps the button to its hold sprite.
		UICamera.Press(grab, true);
		Assert.Equal("btn_pickup_hold", grab.GetComponent<UISprite>().spriteName);
		// Pushing right while grab is held takes the diamond in the next cell.
		Play.Do("key RightArrow down", "wait 0.5", "key RightArrow up");
		UICamera.Press(grab, false);
		Play.Do("wait 0.5");
		Assert.Equal(1, Game.GetDiamonds());
		// (1, 1) is the '@' cell of this three-row board, so the player did not step.
		Assert.Equal(new IntVector2(1, 1), Player.tileGridPosition);
		// Release must restore both the sprite and the controller's grab flag.
		Assert.Equal("btn_pickup", grab.GetComponent<UISprite>().spriteName);
		Assert.False(Game.GetGrabButtonState());
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	// With grab input ignored, holding grab changes nothing: the player walks onto the diamond.
	[Fact]
	public void WithGrabIgnoredHoldingGrabStillWalks()
	{
		Level(0, 60, "######", "#@* E#", "######");
		// Lets the first frame run before the mask is put on the player.
		Play.Do("wait 0.1");
		Player.IgnoreInputs(TilePlayer.InputMask.GRAB);
		UICamera.Press(Program.Find("HUD Screen/Grab"), true);
		Play.Do("key RightArrow down", "wait 0.5", "key RightArrow up", "wait 0.5");
		Assert.Equal(1, Game.GetDiamonds());
		// With grab masked, the right arrow moves the player past column 1.
		Assert.True(Player.tileGridPosition.x > 1);
	}
}
