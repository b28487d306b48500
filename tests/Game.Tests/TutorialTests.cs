// Tutorial tests: the level's dialog, the overlays stepping on at trigger tiles, and the freeze lesson.
using System;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	/// <summary>
	/// The singleton is fetched on each access, so it always reflects the instance of the latest
	/// boot.
	/// </summary>
	static GameController Game { get { return GameController.GetInstance(); } }

	/// <summary>
	/// This is null whenever no tutorial dialog is in the scene, which several tests wait on.
	/// </summary>
	static GameObject Popup { get { return Program.Find("Tutorial Move"); } }

	// Boots with every earlier Tutorial level starred (and the controls given) and plays the named Tutorial level.
	internal static void ToLevel(string name, GameController.ControlsConfiguration controls = GameController.ControlsConfiguration.SLIDE)
	{
		// For a level at index 2, levels 0 and 1 get a star, and container 3 is clicked because
		// containers count from 1.
		int index = Array.IndexOf(LevelFlow.Load("Tutorial").levels, "Tutorial/" + name);
		Play.Boot(d => {
			for (int i = 0; i < index; i++) PlayerPrefs.SetInt("Tutorial." + i + ".stars", 1);
			PlayerPrefs.SetInt("controls", (int)controls);
		});
		Play.Do("click \"Title Screen\"", "wait 2", "click \"Grid/World Container\" 1", "wait 2", "click \"Grid/Level Container\" " + (index + 1), "wait 4");
		Assert.Equal(name, Game.GetLevel().name);
	}

	static void Press(string key) { Play.Do("key " + key + " down", "key " + key + " up", "wait 0.1"); }

	// Holds the key until done, at most the given seconds.
	static void HoldUntil(string key, Func<bool> done, float seconds)
	{
		Play.Do("key " + key + " down");
		// This allows at most seconds times 30 engine steps, so 2 seconds allows 60, and it stops
		// early once done returns true. The assert after release fails if the limit was reached
		// first.
		for (int i = 0; i < seconds * 30 && !done(); i++) EngineHost.Step();
		Play.Do("key " + key + " up");
		Assert.True(done());
	}

	static bool Shown(string path) { return Program.Find(path) != null; }

	[Fact]
	public void TheLevelDialogPausesPlayShowsItsLinesAndClosesAfterTheLast()
	{
		ToLevel("Tutorial_Move");
		// A time scale of zero shows the dialog pauses play.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Let's go digging! Move through the dirt to dig a tunnel.", Play.Label("Frame/Message"));
		Assert.Equal("Next", Play.Label("Ok/Next"));
		Press("Return");
		Assert.Equal("Collect enough diamonds to open the exit. The counter shows how many you still need.", Play.Label("Frame/Message"));
		Assert.Equal("Play", Play.Label("Ok/Next"));
		// The diamond hint appears with the second page.
		Assert.True(Shown("Tutorial Move/DiamondHand"));
		Play.Do("click \"Tutorial Move/Ok\"", "wait 0.1");
		Assert.Null(Popup);
		Assert.Equal(1f, Time.timeScale);
		// Once the dialog is closed, the pause menu becomes available again.
		Assert.True(UIController.GetInstance().CanPause());
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	// The first load of a level pages its dialog on Back without opening Pause too (mismatches 4.4).
	[Fact]
	public void BackPagesTheFirstLevelDialogWithoutPausing()
	{
		ToLevel("Tutorial_Move");
		Press("Escape");
		Assert.Equal("Play", Play.Label("Ok/Next"));
		// The second Back on the last page closes the dialog and leaves the game in play.
		Press("Escape");
		Assert.Null(Popup);
		Assert.Equal(UIController.State.InGame, Play.State);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TheMoveOverlayStepsOnAtATriggerTileWithThePadHints()
	{
		ToLevel("Tutorial_Move", GameController.ControlsConfiguration.DPAD);
		Press("Return");
		Press("Return");
		Assert.True(Shown("TutorialSlide/Dpad/Right"));
		Assert.False(Shown("TutorialSlide/Slide"));
		// Walking right onto the trigger tile swaps the Right hint for the Down hint.
		HoldUntil("RightArrow", () => Shown("TutorialSlide/Dpad/Down"), 2);
		Assert.False(Shown("TutorialSlide/Dpad/Right"));
		Assert.Equal(new IntVector2(3, 3), Game.GetPlayer().tileGridPosition);
		// The player stands on (3,3), and the dirt there has been dug to Empty.
		Assert.Equal(TileId.Empty, Game.GetTile(new IntVector2(3, 3)).staticTile.tileType);
	}

	[Fact]
	public void TheMoveOverlayShowsTheSwipeHintForSlideControls()
	{
		ToLevel("Tutorial_Move");
		Assert.True(Shown("TutorialSlide/Slide/Hand"));
		Assert.False(Shown("TutorialSlide/Dpad"));
	}

	[Fact]
	public void TheFreezeLessonWaitsForFreezeAndResumes()
	{
		ToLevel("Tutorial_Freeze");
		Press("Return");
		Press("Return");
		HoldUntil("RightArrow", () => Popup != null, 3);
		Assert.Equal("Those enemies are in my way!", Play.Label("Frame/Message"));
		Press("Return");
		Press("Return");
		Assert.Null(Popup);
		// With the dialog gone, time stays stopped until freeze is used, so the held arrow below
		// must not move the player.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Tap to freeze", Play.Label("TutorialFreeze/HandDown/Instructions"));
		Assert.Equal("1", Play.Label("Powerups/PowerupBlue/Label"));
		IntVector2 at = Game.GetPlayer().tileGridPosition;
		Play.Do("key RightArrow down", "wait 0.5", "key RightArrow up");
		Assert.Equal(at, Game.GetPlayer().tileGridPosition);
		// Alpha1 fires the blue powerup, which resumes play and uses up the single freeze.
		Press("Alpha1");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Shown("TutorialFreeze/HandDown"));
		Assert.Equal("0", Play.Label("Powerups/PowerupBlue/Label"));
		// Walking on reaches the next trigger, which reopens the dialog.
		HoldUntil("RightArrow", () => Popup != null, 3);
		Assert.Equal("They stopped moving!", Play.Label("Frame/Message"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	// Back on a dialog an overlay opened pages it without opening Pause.
	[Fact]
	public void BackPagesAnOverlayDialogWithoutPausing()
	{
		ToLevel("Tutorial_Grab");
		Press("Return");
		Press("Return");
		HoldUntil("RightArrow", () => Popup != null, 2);
		Press("Escape");
		Assert.Null(Popup);
		Assert.Equal(UIController.State.InGame, Play.State);
		Assert.Equal("Hold and swipe to grab", Play.Label("TutorialGrab/Instructions"));
	}

	// The grab lesson's last step asks for "Tutorial Grab Outro" (mismatches 1.2).
	[Fact]
	public void TheGrabOutroDialogHasItsLine()
	{
		ToLevel("Tutorial_Treasure");
		// The dialog is loaded directly by name, with null as its second argument.
		UIController.GetInstance().LoadTutorial("Tutorial Grab Outro", null);
		Play.Do("wait 0.1");
		Assert.Equal("Great! Grabbing lets you dig or collect without moving into danger.", Play.Label("Frame/Message"));
		Assert.Equal("Play", Play.Label("Ok/Next"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void TheTreasureOverlayHidesATokenBesideThePlayer()
	{
		ToLevel("Tutorial_Treasure");
		// Holding right until a dynamic tile appears at (4,2) waits for the overlay to place the
		// token.
		HoldUntil("RightArrow", () => Game.GetTile(new IntVector2(4, 2)).dynamicTiles.Count > 0, 2);
		Assert.IsType<TileToken>(Game.GetTile(new IntVector2(4, 2)).dynamicTiles[0]);
		Assert.Equal(0, Game.GetTokens());
		// Stepping right onto the token collects it, so the token count goes from 0 to 1.
		Play.Do("key RightArrow down", "wait 0.3", "key RightArrow up", "wait 0.5");
		Assert.Equal(1, Game.GetTokens());
	}
}
