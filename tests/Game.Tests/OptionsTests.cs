// Options, sound, language, controls, credits, reset, rate-this-app and resolution.
using System.Linq;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	static void ToOptions()
	{
		// Taps the title screen, then Options on the world menu; the waits cover the screen
		// changes.
		Play.Do("click \"Title Screen\"", "wait 2", "click Options", "wait 1");
		Assert.Equal(UIController.State.InOptions, Play.State);
	}

	/// <summary>
	/// On/off states show as different sprite names, so the tests compare names.
	/// </summary>
	static string Sprite(string path) { return Program.Find(path).GetComponent<UISprite>().spriteName; }

	static void ChooseLanguage(string language)
	{
		// Picks the button by the language it reports. First throws, failing the test, when no
		// button matches.
		LanguageButton button = Object.FindObjectsOfType(typeof(LanguageButton)).Cast<LanguageButton>().First(b => b.GetLanguage() == language);
		UICamera.Tap(button.gameObject);
		// One step lets the labels relabel before the caller asserts.
		EngineHost.Step();
	}

	[Fact]
	public void MusicAndSoundOffAreSavedAndRestoredAfterRestart()
	{
		Play.Boot();
		ToOptions();
		// Music plays by default on a fresh boot.
		Assert.True(GameObject.Find("Audio (Music)").GetComponent<AudioSource>().isPlaying);
		Play.Do("click Music", "click Sfx");
		Assert.Equal("icn_music_off", Sprite("Options Screen/Music"));
		Assert.Equal("icn_sfx_off", Sprite("Options Screen/Sfx"));
		Assert.False(GameObject.Find("Audio (Music)").GetComponent<AudioSource>().isPlaying);

		// Restart keeps the saved preferences: music stays off and the sound volume reads 0.
		Play.Restart();
		Assert.False(GameObject.Find("Audio (Music)").GetComponent<AudioSource>().isPlaying);
		Assert.Equal(0f, NGUITools.soundVolume);
		ToOptions();
		Assert.Equal("icn_music_off", Sprite("Options Screen/Music"));
		Assert.Equal("icn_sfx_off", Sprite("Options Screen/Sfx"));
		// Turning music back on starts the source again straight away.
		Play.Do("click Music");
		Assert.True(GameObject.Find("Audio (Music)").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void ChoosingFrenchRelabelsTheOpenScreenAndTheTitleAndIsSaved()
	{
		Play.Boot();
		Assert.Equal("Tap to start", Play.Label("Title Screen/Tap To Start"));
		ToOptions();
		Play.Do("click Language", "wait 1");
		Assert.Equal("Language", Play.Label("Language Screen/Title"));
		ChooseLanguage("French");
		// The open language screen relabels at once.
		Assert.Equal("Langue", Play.Label("Language Screen/Title"));
		Play.Do("click Back", "wait 1");
		// Screens opened afterwards are in French too, including the title screen.
		Assert.Equal("Musique", Play.Label("Options Screen/Music/Label"));
		Play.Do("click \"Options Screen/Back\"", "wait 1", "click \"WorldSelect Screen/Back\"", "wait 1");
		Assert.Equal("Touchez pour commencer", Play.Label("Title Screen/Tap To Start"));
		Assert.Equal(0, EngineHost.ExceptionCount);

		Play.Restart();
		// The choice outlives a restart.
		Assert.Equal("Touchez pour commencer", Play.Label("Title Screen/Tap To Start"));
	}

	[Fact]
	public void FirstStartTakesTheSystemLanguageWhenOffered()
	{
		try {
			// Set before the first boot, when no language has been saved yet.
			Application.systemLanguage = SystemLanguage.German;
			Play.Boot();
			Assert.Equal("Tippen zum Starten", Play.Label("Title Screen/Tap To Start"));
			// After the first start the saved German wins over the new system language.
			Application.systemLanguage = SystemLanguage.Japanese;
			Play.Restart();
			Assert.Equal("German", Localization.language);

			// A fresh boot with Japanese as the system language gives English.
			Play.Boot();
			Assert.Equal("English", Localization.language);
		} finally {
			// Restores the default for the tests that follow.
			Application.systemLanguage = SystemLanguage.English;
		}
	}

	[Fact]
	public void ControlsChoiceAndSideAreSaved()
	{
		Play.Boot();
		ToOptions();
		Play.Do("click Controls", "wait 1");
		// The gold sprite marks the slide scheme as the current choice.
		Assert.Equal("btn_level_gold", Sprite("ConfigSlide"));
		// The pad preview is built only once the D-pad is chosen.
		Assert.Null(Program.Find("ConfigDPad/Container"));
		Play.Do("click ConfigDPad", "click Flip");
		Assert.Equal("btn_level_gold", Sprite("ConfigDPad"));
		Assert.NotNull(Program.Find("ConfigDPad/Container/DPad"));
		// Flip moves the pad to the left, shown by a negative left-anchor offset.
		Assert.True(Program.Find("ConfigDPad/Container/DPad").GetComponent<UIWidget>().leftAnchor.absolute < 0);
		Assert.Equal("Press the arrows of the on-screen pad to move.", Play.Label("Control Screen/Info"));

		Play.Restart();
		// Both the scheme and the side are read back after a restart.
		Assert.Equal(GameController.ControlsConfiguration.DPAD, GameController.GetInstance().Controls);
		Assert.True(GameController.GetInstance().DPadOnLeft);
	}

	[Fact]
	public void ChoosingTheDpadOnTheLeftShowsTheHudPadThereInTheNextLevel()
	{
		Play.Boot();
		ToOptions();
		Play.Do("click Controls", "wait 1", "click ConfigDPad", "click Flip", "click \"Control Screen/Back\"", "wait 1",
			"click \"Options Screen/Back\"", "wait 1", "click \"Grid/World Container\" 1", "wait 2", "click \"Grid/Level Container\" 1", "wait 4");
		Assert.Equal(UIController.State.InGame, Play.State);
		UIWidget pad = Program.Find("HUD Screen/Dpad").GetComponent<UIWidget>();
		// The pad is anchored to the left edge (0) and the grab button to the right edge (1).
		Assert.Equal(0f, pad.leftAnchor.relative);
		Assert.Equal(1f, Program.Find("HUD Screen/Grab").GetComponent<UIWidget>().leftAnchor.relative);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void OptionsFromPauseKeepRestoreResetStoreAndCreditsLocked()
	{
		Play.Boot();
		// Enters a level, then opens Options from the pause screen.
		Play.Do("click \"Title Screen\"", "wait 2", "click \"Grid/World Container\" 1", "wait 2", "click \"Grid/Level Container\" 1", "wait 4",
			"key P down", "key P up", "wait 0.5", "click \"Pause Screen/Options\"", "wait 0.5");
		Assert.Equal(UIController.State.InOptions, Play.State);
		// Reset and credits are greyed out and a scrim is shown.
		Assert.Equal("icn_reset_grey", Sprite("Options Screen/ResetGame"));
		Assert.Equal("icn_credits_grey", Sprite("Options Screen/Credits"));
		Assert.True(Program.Find("Options Screen/Scrim").GetComponent<UISprite>().enabled);
		// Clicking reset, credits and store opens nothing and stays on Options.
		Play.Do("click ResetGame", "click \"Options Screen/Credits\"", "click \"Options Screen/Store\"", "wait 0.5");
		Assert.Null(Program.Find("Gen Popup"));
		Assert.Equal(UIController.State.InOptions, Play.State);
		Play.Do("click Music", "click \"Options Screen/Back\"", "wait 0.5");
		Assert.Equal(UIController.State.InPause, Play.State);
		// Muting from the pause options takes effect.
		Assert.Equal(0f, SoundManager.GetMusicVolume());
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void CreditsScrollToTheEndAndReturnADragPausesTheScrollAndLinksOpen()
	{
		Play.Boot();
		ToOptions();
		// Clears the recorded URLs, so only the links opened here are counted.
		Application.OpenedUrls.Clear();
		Play.Do("click Credits", "wait 0.5");
		GameObject screen = Program.Find("Credits Screen");
		Transform text = Program.Find("Credits Screen/Text").transform;
		Assert.StartsWith("CREDITS", text.GetComponent<UILabel>().text);

		UICamera.Press(screen, true);
		float y = text.localPosition.y;
		// A 100-unit drag moves the text by the same amount.
		UICamera.Drag(screen, new Vector2(0, 100));
		Assert.Equal(y + 100, text.localPosition.y, 3);
		// After release the scroll holds for half a second, then carries on upward.
		UICamera.Press(screen, false);
		Play.Do("wait 0.5");
		Assert.Equal(y + 100, text.localPosition.y, 3);
		Play.Do("wait 1");
		Assert.True(text.localPosition.y > y + 100);

		Play.Do("click Privacy", "click Support");
		// Privacy and Support open one URL each; the second is a mail link.
		Assert.Equal(2, Application.OpenedUrls.Count);
		Assert.StartsWith("mailto:", Application.OpenedUrls[1]);

		// Forty seconds lets the credits scroll to the end and return on their own.
		Play.Do("wait 40");
		Assert.Equal(UIController.State.InOptions, Play.State);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void BackLeavesEachOptionsScreen()
	{
		Play.Boot();
		ToOptions();
		foreach (string screen in new[] { "Language", "Controls", "Credits" }) {
			// Escape on each sub-screen returns to Options.
			Play.Do("click \"Options Screen/" + screen + "\"", "wait 0.5", "key Escape down", "key Escape up", "wait 0.5");
			Assert.Equal(UIController.State.InOptions, Play.State);
		}
		// Escape on Options goes back to the world menu.
		Play.Do("key Escape down", "key Escape up", "wait 0.5");
		Assert.Equal(UIController.State.InWorldSelect, Play.State);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ResetWipesStarsInventoryAndPowerupsAndKeepsSoundAndControls()
	{
		// The hook sets the preferences before the game reads them: French, 3 tutorial stars,
		// tokens, a power-up and D-pad controls.
		Play.Boot(data => {
			PlayerPrefs.SetString("Language", "French");
			PlayerPrefs.SetInt("Tutorial.0.stars", 3);
			PlayerPrefs.SetInt("Inventory.Token", 4);
			PlayerPrefs.SetInt("StopTime.available", 1);
			PlayerPrefs.SetInt("controls", (int)GameController.ControlsConfiguration.DPAD);
		});
		Play.Do("click \"Title Screen\"", "wait 2");
		Assert.StartsWith("3/", Play.Label("Star Count"));
		// Music is muted before the reset, to show that the reset keeps sound settings.
		Play.Do("click Options", "wait 1", "click Music", "click ResetGame", "wait 0.5");
		// The popup is in French because the language preference is French.
		Assert.Equal("Réinitialiser le jeu", Play.Label("Gen Popup/Title"));
		Play.Do("click Yes", "wait 0.5");
		Assert.Null(Program.Find("Gen Popup"));
		Assert.Equal(0, InventoryManager.GetInstance().GetItemCount(TileId.Token));
		Assert.False(GameController.GetInstance().GetPowerUpManager().IsAvailable(TileId.StopTime));
		Play.Do("click \"Options Screen/Back\"", "wait 1");
		Assert.StartsWith("0/", Play.Label("Star Count"));
		// The world name is still French, so the language survives the reset.
		Assert.Equal("Jardin japonais", Program.Find("World Container/Name", 2).GetComponent<UILabel>().text);
		Assert.Equal(0, EngineHost.ExceptionCount);

		Play.Restart();
		// After a restart, stars and tokens are still 0, music is still off and the D-pad is kept.
		Assert.Equal(0, PlayerPrefs.GetInt("Tutorial.0.stars", 0));
		Assert.Equal(0, InventoryManager.GetInstance().GetItemCount(TileId.Token));
		Assert.Equal(0f, SoundManager.GetMusicVolume());
		Assert.Equal(GameController.ControlsConfiguration.DPAD, GameController.GetInstance().Controls);
	}

	[Fact]
	public void NoOnTheResetPopupKeepsProgress()
	{
		Play.Boot(data => PlayerPrefs.SetInt("Tutorial.0.stars", 3));
		ToOptions();
		// No closes the popup and leaves the 3 stars in place.
		Play.Do("click ResetGame", "wait 0.5", "click No", "wait 0.5", "click \"Options Screen/Back\"", "wait 1");
		Assert.StartsWith("3/", Play.Label("Star Count"));
	}

	// The level data offers fewer than the 47 stars the rule asks for, so the count is set by hand here.
	[Fact]
	public void RatePromptComesOnTheFirstQualifyingWinAndThenEveryThirtieth()
	{
		Play.Boot();
		// Reaches a private field by reflection. GetField returns null if the name does not match,
		// and SetValue then throws.
		System.Reflection.FieldInfo stars = typeof(Controller).GetField("_starsCollected", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		stars.SetValue(Controller.GetInstance(), 46);
		// 46 stars is below the bar, even on a qualifying win.
		Assert.False(RateThisAppManager.ShouldShowPrompt(true));
		stars.SetValue(Controller.GetInstance(), 47);
		// With 47 stars, a false argument still gives no prompt.
		Assert.False(RateThisAppManager.ShouldShowPrompt(false));
		Assert.True(RateThisAppManager.ShouldShowPrompt(true));
		// The 29 qualifying calls after the first give no prompt, and the 30th prompts again.
		for (int i = 1; i < 30; i++) Assert.False(RateThisAppManager.ShouldShowPrompt(true));
		Assert.True(RateThisAppManager.ShouldShowPrompt(true));
		// Once a rated version is stored, no call prompts.
		PlayerPrefs.SetString("RatedApp", "v0.0.0");
		for (int i = 0; i < 30; i++) Assert.False(RateThisAppManager.ShouldShowPrompt(true));
	}

	[Fact]
	public void RateOpensTheStorePageLaterOnlyHidesNeverStopsAsking()
	{
		Play.Boot();
		// Clears the recorded Android calls, so only this test's calls are checked.
		EtceteraAndroid.TestReset();
		RateThisAppManager.ShowPrompt();
		Play.Do("wait 0.5");
		Assert.Equal("Rate This Game", Play.Label("Rate This App/Title"));
		// Later closes the prompt and stores nothing.
		Play.Do("click Later", "wait 0.5");
		Assert.Null(Program.Find("Rate This App"));
		Assert.Equal("", PlayerPrefs.GetString("RatedApp", ""));

		RateThisAppManager.ShowPrompt();
		// Never closes the prompt without opening the store and stores the current version under
		// "RatedApp".
		Play.Do("wait 0.5", "click Never", "wait 0.5");
		Assert.Null(Program.Find("Rate This App"));
		Assert.Empty(EtceteraAndroid.Calls);
		Assert.Equal(Controller.GetInstance().Version, PlayerPrefs.GetString("RatedApp"));

		RateThisAppManager.ShowPrompt();
		// Rate makes exactly one store call.
		Play.Do("wait 0.5", "click Rate", "wait 0.5");
		Assert.Null(Program.Find("Rate This App"));
		Assert.Equal(new[] { "openReviewPageInPlayStore" }, EtceteraAndroid.Calls);
	}

	[Theory]
	[InlineData(800, "SD")]
	[InlineData(1280, "HD")]
	[InlineData(2048, "UD")]
	public void ScreenWidthPicksTheAtlases(int width, string resolution)
	{
		try {
			// Sets a 16:9 screen before boot: 800 x 450, 1280 x 720, or 2048 x 1152.
			Play.Boot(data => Screen.Set(width, width * 9 / 16));
			Assert.Equal(resolution, ResolutionSwitchController.GameResolution);
			ResolutionSwitchController switcher = (ResolutionSwitchController)Object.FindObjectsOfType(typeof(ResolutionSwitchController))[0];
			// Both reference atlases point at the set for the chosen resolution, for example
			// Common_HD at 1280.
			Assert.Equal("Common_" + resolution, switcher.CommonReferenceAtlas.replacement.name);
			Assert.Equal("HUD_" + resolution, switcher.HUDReferenceAtlas.replacement.name);
		} finally {
			// Puts back 1280 x 720 for the tests that follow.
			Screen.Set(1280, 720);
		}
	}
}
