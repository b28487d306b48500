/*
 * Runs the game's menus and in-game UI as a state machine keyed by the State enum. Start finds the
 * scene objects and puts the machine in InBoot. MoveForward and MoveBackward then pick the next
 * State from the current one and an optional route string, and per-state _Start, _Update and _End
 * methods load screen prefabs under RootPanel and unload them again. Side menus entered from a hub
 * record the hub on _branchStack and return to it through PopBranch. Entering a level goes through
 * InLoadingGame, which steps through asset loading, and leaving one goes through
 * InLoadingFrontend, which unloads it and jumps to stateAfterLoading. The states and the popups
 * share _isPaused, the pending fade callback and the single CurrentScreen slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIController : FiniteStateMachine<UIController.State> {
	public const int NumSampleLevels = 3;
	public enum State
	{
		InBoot,
		InTitle,
		InWorldSelect,
		InLevelSelect,
		InLoadingGame,
		InGame,
		InPause,
		InFreefloat,
		InLoadingFrontend,
		InOptions,
		InLanguage,
		InControls,
		InCredits,
		InCharacter,
		InCompletion,
		InGachaEndLevel,
		InGachaPopup,
		InEditor,
		InStore,
		InStats,
		InPrizes,
		InVideo,
		InContinue,
		Invalid
	};

	// state to move to after a loading transition
	private State stateAfterLoading;
	/// <summary>
	/// Set only by the "firstwin" route from InCompletion and read once by InWorldSelect_Start,
	/// which shows the congratulations popup and clears it, so the popup appears on the first world
	/// select after that route only.
	/// </summary>
	private bool finishedWorld;

	// maintain connections to some of our components
	public CameraController BackgroundCamera;
	private Camera _gameCamera;
	private UICamera _UICamera;
	public UIPanel RootPanel;
	private ScreenScrim Scrim;
	private UILabel Loading;
	
	// HUD elements
	private GameObject HUDPrefab;
	private GameObject HUDScreen;
	
	// popup elements
	private GameObject CurrentPrefab;
	/// <summary>
	/// Holds the one screen made by LoadScreen; each state whose _Start calls LoadScreen calls
	/// UnloadScreen in its _End, which keeps this slot paired with a single live screen.
	/// </summary>
	private GameObject CurrentScreen;
	
	// generic popup
	private GameObject PopupPrefab;
	/// <summary>
	/// Shared by the generic popup and the tutorial popup, because LoadTutorial writes these same
	/// two fields; UnloadPopup and UnloadTutorial each destroy whichever of the two was loaded
	/// last.
	/// </summary>
	private GameObject PopupScreen;

	// hint popup
	private GameObject HintPrefab;
	private GameObject HintScreen;

	// world info popup
	private GameObject WorldPrefab;
	private GameObject WorldScreen;

	// unlock character popup
	private GameObject UnlockCharacterPrefab;
	private GameObject UnlockCharacterScreen;
	
	// tutorial overlay
	private GameObject OverlayPrefab;
	/// <summary>
	/// A non-null OverlayPrefab serves as the "overlay is loaded" flag for LoadTutorialOverlay and
	/// UnloadTutorialOverlay.
	/// </summary>
	private GameObject OverlayScreen;

	// mtx popup
	private GameObject MTXPrefab;
	private GameObject MTXScreen;
	
	// rate this app popup
	private GameObject RateThisAppPrefab;
	private GameObject RateThisAppScreen;
	
	// continue popup
	private GameObject ContinuePrefab;
	private GameObject ContinueScreen;

	// background
	private GameObject BackgroundFX;
	private GameObject FrontendBackground;
	private GameObject FrontendBackgroundPrefab;
	
	/// <summary>
	/// ProcessGameAssetsLoading advances these with ++, so the numeric order 0 to 5 is the loading
	/// order; FINISHED is -1 so it sits outside that run and can stand for "no load in progress".
	/// </summary>
	private enum AssetLoadingSteps
	{
		NOT_STARTED = 0,
		LOADING_TILES = 1,
		LOADING_DECORATIONS = 2,
		LOADING_LEVEL = 3,
		LOADING_UI = 4,
		FADE_TO_BLACK = 5,
		FINISHED = -1,
	};
	
	/// <summary>
	/// Starting at FINISHED keeps ProcessGameAssetsLoading idle until InitializeGameAssetsLoading
	/// resets it to NOT_STARTED.
	/// </summary>
	private AssetLoadingSteps _assetLoadingStep = AssetLoadingSteps.FINISHED;

	public delegate void FadeCallback();
	public delegate void OnDismissTutorial();
	/// <summary>
	/// Set by LoadTutorial and run once, then cleared, by DismissTutorial.
	/// </summary>
	OnDismissTutorial TutorialDismissCallback = null;

	// maintain our own little brother
	private Controller MainController;
	/// <summary>
	/// Set by Pause, freefloat, the hint popup and the tutorial popup, so it means "some pausing UI
	/// is up", not only the InPause state; LoadHint, CanPause and the editor route read it.
	/// </summary>
	private bool _isPaused;
	
	// should we allow input
	public bool stopAllInputs = false;
	
	// for fade callbacks
	private FadeCallback fadeCallback;

	protected UIController() { }
	/// <summary>
	/// Awake fills this with the first controller to wake; GetInstance returns null before that.
	/// </summary>
	static UIController _instance = null;
	public static UIController GetInstance() { return _instance; }
	
	protected void Awake()
	{
		// a second controller destroys itself and leaves the existing one as the instance
		if(_instance != null && _instance != this) 
			Destroy(gameObject);
		else
			_instance = this;
	}

	/// <summary>
	/// Installed as UICamera.onCustomInput in Start. stopAllInputs works as a one-shot: the first
	/// query after it is set returns false and clears it, and later queries depend on
	/// InputManager.InputEnabled alone.
	/// </summary>
	public bool myCustomInput()
	{
		bool enableInput = (!stopAllInputs) && InputManager.InputEnabled();
		if(stopAllInputs)
			stopAllInputs = false;
		return enableInput; 
	}
	
	/// <summary>
	/// Scene objects are looked up by exact name, so renaming "Scrim", "Loading...", "Main Camera",
	/// "Camera (HUD)", "UIFX" or "CameraPanTarget_Title" in the scene changes what this finds.
	/// </summary>
	protected override void Start()
	{
		// call the parent
		base.Start();
		
		// initialize stuff
		MainController = GetComponent<Controller>();
		UICamera.onCustomInput = myCustomInput;
		
		// initial position is at the title pan target
		BackgroundCamera.transform.position = GameObject.Find("CameraPanTarget_Title").transform.position;
		
		// load the default frontend background
		_LoadBackgroundForWorld("JG_JapaneseGarden");
		
		// get the scrim and begin a fade to clear it
		GameObject obj = GameObject.Find("Scrim");
		Scrim = obj.GetComponent<ScreenScrim>();
		Scrim.SetToClear();
		
		// get the loading label
		obj = GameObject.Find("Loading...");
		Loading = obj.GetComponent<UILabel>();
		// Hides the loading label until a loading state starts the animation.
		StopLoadingAnimation();

		// get the level indicator counter
		obj = GameObject.Find("Level...");
		
		// get the game camera
		obj = GameObject.Find("Main Camera");
		_gameCamera = obj.GetComponent<Camera>();
		if(_gameCamera == null)
		{
			Debug.LogError("Cannot find the game camera!");
		}

		// get the UI Camera
		obj = GameObject.Find("Camera (HUD)");
		_UICamera = obj.GetComponent<UICamera>();
		if(_UICamera == null)
		{
			Debug.LogError("Cannot find the UI camera!");
		}
		// Multitouch stays off outside gameplay; InGame_Start turns it on and InGame_End turns it
		// off again.
		_UICamera.allowMultiTouch = false;
		
		// get the background fx
		BackgroundFX = GameObject.Find("UIFX");
		if(BackgroundFX == null)
		{
			Debug.LogError("Cannot find the background FX!");
		}
		
		// initialize the branch stack
		finishedWorld = false;
		// The capacity is only a starting size; the list grows for deeper branch chains.
		_branchStack = new List<State>(3);
		
		// start the machine off
		currentState = State.InBoot;
	}
	
	void InitializeGameAssetsLoading()
	{
		_assetLoadingStep = AssetLoadingSteps.NOT_STARTED;
	}

	/// <summary>
	/// Does one step of the level load per call, and only when no async tile load is running, so a
	/// step that starts an async load holds the sequence until TileTypes reports it done. Trace:
	/// NOT_STARTED becomes LOADING_TILES and starts the tile load; calls made while it runs do
	/// nothing; then decorations, then the level, then HUD and camera, then the last step stops the
	/// label, fades the scrim in and sets FINISHED.
	/// </summary>
	void ProcessGameAssetsLoading()
	{
		// if the common tile loading isn't running then everything is done
		if(!TileTypes.asyncLoadInProgress)
		{
			// advance to the next step
			++_assetLoadingStep;
			
			// There is no case for NOT_STARTED or FINISHED; the increment above never produces
			// NOT_STARTED, and InLoadingGame_Update stops calling once FINISHED is set.
			switch(_assetLoadingStep)
			{
			case AssetLoadingSteps.LOADING_TILES:
				LevelFlow flow = MainController.GetLevelFlow();
				string world = MainController.GetWorld();
				TileTypes.LoadCommonTileAssets(world, flow);
				break;

			case AssetLoadingSteps.LOADING_DECORATIONS:
				TileTypes.LoadTileDecorationAssets();
				break;

			case AssetLoadingSteps.LOADING_LEVEL:
				MainController.LoadCurrentLevel();
				break;
			
			case AssetLoadingSteps.LOADING_UI:
				LoadHUD();
				SetupGameCamera();
				break;
			
			// Despite the step's name, this clears the scrim with FadeFromBlack;
			// InLoadingGame_Update waits for that fade before entering the game.
			case AssetLoadingSteps.FADE_TO_BLACK:
				// stop the animation
				StopLoadingAnimation();
				
				// fade in from black
				FadeFromBlack();
				
				// done
				_assetLoadingStep = AssetLoadingSteps.FINISHED;
				break;
			};
		}
	}
	
	/// <summary>
	/// Hands the level's bounds to the background camera before panning to the player; it runs both
	/// at the LOADING_UI step and again in StartGame.
	/// </summary>
	void SetupGameCamera()
	{
		Vector2 min = new Vector2();
		Vector2 max = new Vector2();
		MainController.GetGameController().GetLevelBounds(ref min, ref max);
		BackgroundCamera.SetLevelBounds(min, max);
		BackgroundCamera.StartPan(PanTarget.Player, false);
	}

	/// <summary>
	/// Tears down the level in roughly the reverse order of loading: in-game UI first, then the
	/// level and its controller, then tile and decoration assets. It then restores the frontend
	/// background and camera pan and destroys whatever CurrentScreen still references.
	/// </summary>
	void UnloadGameAssets()
	{
		UnloadHUD();
		UnloadTutorialOverlay();
		MainController.GetGameController().DeinitLevel();
		MainController.GetGameController().enabled = false;
		TileTypes.UnloadAllTileAssets();
		TileTypes.UnloadAllDecorationAssets();
		ShowBackground();
		BackgroundCamera.StartPan(PanTarget.LevelSelect, false);
		UnloadScreen();
	}
	
	/// <summary>
	/// Only one callback is held at a time, so starting another fade before EndFade runs replaces
	/// one that has not fired yet. This variant also disables input; FadeFromBlack does not.
	/// </summary>
	public void FadeToBlack(FadeCallback fadeCompleted = null)
	{
		// disable the inputs while fading
		InputManager.DisableInputs();
		fadeCallback = fadeCompleted;
		Scrim.FadeToBlack();
	}
	
	public void FadeFromBlack(FadeCallback fadeCompleted = null)
	{
		fadeCallback = fadeCompleted;
		Scrim.FadeFromBlack();
	}

	/// <summary>
	/// The callback is cleared before it is invoked, so a callback that starts a new fade can store
	/// its own callback without it being wiped on return.
	/// </summary>
	public void EndFade()
	{
		// kick off any callback
		FadeCallback callback = fadeCallback;
		fadeCallback = null;
		if(callback != null)
			callback();
	}
	
	/******** VARIOUS STATES BELOW ********/
	void InBoot_Start()
	{
		// Boot leaves immediately for the title from inside its own start handler.
		currentState = State.InTitle;
		
		// boot it right away
		InputManager.EnableInputs();
	}
	
	void InTitle_Start()
	{
		SoundManager.PlayMusic(SoundManager.Music.MENU);
		
		LoadScreen("Title Screen");
		BackgroundCamera.StartPan(PanTarget.TitleScreen, true);
		ShowBackground();
		
		InputManager.EnableInputs();
	}

	void InTitle_End()
	{
		UnloadScreen();
	}

	void InWorldSelect_Start()
	{
		LoadScreen("WorldSelect Screen");
		
		ShowBackground();
		BackgroundCamera.StartPan(PanTarget.WorldSelect, true);
		
		// The world-complete popup is layered over the freshly loaded world select screen.
		if(finishedWorld)
		{
			LoadPopup("STR_CONGRATULATIONS", "STR_YOU_COMPLETED_A_WORLD", "STR_OK", null, null);
			finishedWorld = false;
		}
		
		InputManager.EnableInputs();
	}

	void InWorldSelect_End()
	{
		UnloadScreen();
	}
	
	void InLevelSelect_Start()
	{
		LoadScreen("LevelSelect Screen");
		ShowBackground();
		BackgroundCamera.StartPan(PanTarget.LevelSelect, true);

		InputManager.EnableInputs();
	}

	void InLevelSelect_End()
	{
		UnloadScreen();
	}

	void InLoadingGame_Start()
	{
		StartLoadingAnimation();
		HideBackground();
		SoundManager.PlayMusic(SoundManager.Music.START_GAME);
		
		// kick off the loading of the game assets
		InitializeGameAssetsLoading();
	}
	
	/// <summary>
	/// Runs in two phases: it steps the asset load until FINISHED, then waits for the scrim fade
	/// started by the last step before moving on, which from InLoadingGame always leads to InGame.
	/// </summary>
	void InLoadingGame_Update()
	{
		// need to load tiles
		if(_assetLoadingStep != AssetLoadingSteps.FINISHED)
		{
			// One step per update at most, so each load step begins on a separate frame.
			ProcessGameAssetsLoading();
		}
		else if(!Scrim.IsFading())
		{
			// wait for the fade in to complete before starting the game
			MoveForward();
		}
	}

	/// <summary>
	/// The game starts as the loading state ends, not in InGame_Start, so the "next" and "replay"
	/// routes, which skip loading, call StartGame and the tutorial popup themselves.
	/// </summary>
	void InLoadingGame_End()
	{
		StartGame();
		LoadTutorialPopupForLevel();
	}

	void InLoadingFrontend_Start()
	{
		// Clears any pause left by the pause screen or a popup, since the level is being unloaded.
		_isPaused = false;
		StartLoadingAnimation();
		UnloadGameAssets();
	}
	
	void InLoadingFrontend_Update()
	{
		// All unloading is done synchronously in the start handler, so the first update moves
		// straight on to stateAfterLoading; every route into InLoadingFrontend sets that field.
		MoveForward();
	}
	
	void InLoadingFrontend_End()
	{
		StopLoadingAnimation();
		FadeFromBlack();
	}

	void StartGame()
	{
		SetupGameCamera();
		MainController.GetGameController().ReadyToStart();
		MainController.GetGameController().enabled = true;
		_isPaused = false;
	}
	
	/// <summary>
	/// Only an exactly empty tutorial name skips the popup. The popup and the overlay are checked
	/// separately, so a level can have either, both or neither.
	/// </summary>
	public void LoadTutorialPopupForLevel()
	{
		// see if we even need to load them
		if(MainController.GetLevelTutorial() != string.Empty)
		{
			// load it
			LoadTutorial(MainController.GetLevelTutorial(), null);
			
			// pause while the tutorial is shown
			_isPaused = true;
		}		
		
		// see if we even need to load them
		if(MainController.GetLevelTutorialOverlay() != string.Empty)
		{
			// Ignored if an overlay is already loaded, since LoadTutorialOverlay checks
			// OverlayPrefab first.
			LoadTutorialOverlay(MainController.GetLevelTutorialOverlay());
		}		
	}

	void InGame_Start()
	{
		_UICamera.allowMultiTouch = true;
		InputManager.EnableInputs();
	}

	public void FinishLevel()
	{
		// With no tokens earned the level goes straight to results; otherwise it passes through
		// the gacha screen, whose default route also ends in InCompletion. Both routes exist only
		// in the InGame case of MoveForward.
		if(GachaManager.GetInstance().TotalTokens() == 0)
			MoveForward("results");
		else
			MoveForward("gacha");
		BackgroundCamera.ZoomOutInstant();
	}
	
	void InGame_End()
	{
		_UICamera.allowMultiTouch = false;
	}

	void InPause_Start()
	{
		LoadScreen("Pause Screen");
		InputManager.EnableInputs();
	}
	
	void InPause_End()
	{
		UnloadScreen();
	}
	
	void InFreefloat_Start()
	{
		// Hides the HUD and overlay rather than unloading them, so InFreefloat_End can show them
		// again with their state kept.
		HideHUD();
		HideOverlay();
		LoadScreen("Freefloat Screen");
		MainController.PauseTime();
		_isPaused = true;
		InputManager.EnableInputs();
	}
	
	void InFreefloat_End()
	{
		// Undoes InFreefloat_Start in the opposite order.
		MainController.ResumeTime();
		_isPaused = false;
		UnloadScreen();
		ShowOverlay();
		ShowHUD();
	}
	
	void InCompletion_Start()
	{
		HideHUD();
		UnloadTutorialOverlay();
		LoadScreen("Results Screen");
		ShowBackground();
		BackgroundCamera.StartPan(PanTarget.LevelSelect, false);

		// set up the stats on the screen
		bool won = MainController.GetGameController().WonLevel();
		int stars = MainController.GetGameController().GetStars();
		int score = MainController.GetGameController().GetScore();
		int highScore = MainController.GetGameController().GetHighScore();
		int coinJarAwardAmt = MainController.GetGameController().GetTokens();
		string newWorld = MainController.GetGameController().NewWorldUnlocked();
		int level = MainController.GetLevel();
		
		bool lastLevel = MainController.IsLastLevel();
		bool forceLockPurchase = lastLevel;
		bool firstWin = MainController.GetGameController().IsFirstWin();
		// Valid only because LoadScreen above has just made the results screen the CurrentScreen.
		ScreenResults results = CurrentScreen.GetComponent<ScreenResults>();
		
		WorldsInfo worlds = WorldsInfo.Load();
		string cave = MainController.GetCave();
		CaveInfo cInfo = worlds.GetCaveInfo(cave);
		// forceLockPurchase is true on the last level, or from level 2 upward in a cave that needs
		// a paid unlock and is not yet purchased. For example, level 2 of an unpurchased paid cave
		// gives true, while level 1 of it gives false unless it is also the last level.
		bool unpurchasedPaidWorld = CaveInfo.IsPaidUnlock(cInfo.type) && !WorldsInfo.IsPurchased(cave);
		if (unpurchasedPaidWorld && level >= 2)
		{
			forceLockPurchase = true;
		}
		
		results.SetStats(won, level, stars, score, highScore, coinJarAwardAmt, newWorld, forceLockPurchase, lastLevel, firstWin);
		FadeFromBlack();

		InputManager.EnableInputs();
	}
	
	void InCompletion_End()
	{
		UnloadScreen();
	}
	
	void InGachaEndLevel_Start()
	{
		HideHUD();
		UnloadTutorialOverlay();
		LoadScreen("Gacha Screen");
		ShowBackground();
		BackgroundCamera.StartPan(PanTarget.LevelSelect, false);
		FadeFromBlack();
		InputManager.EnableInputs();
	}
	
	void InGachaEndLevel_End()
	{
		UnloadScreen();
	}
	

	/// <summary>
	/// Uses the same prefab as InGachaEndLevel, but opens over a hub without touching the HUD or
	/// background, and its default forward route pops back to that hub.
	/// </summary>
	void InGachaPopup_Start()
	{
		LoadScreen("Gacha Screen");
		InputManager.EnableInputs();
	}
	
	void InGachaPopup_End()
	{
		UnloadScreen();
	}
	
	void InCharacter_Start()
	{
		LoadScreen("Character Screen");
		InputManager.EnableInputs();
	}
	
	void InCharacter_End()
	{
		UnloadScreen();
	}
	
	void InOptions_Start()
	{
		LoadScreen("Options Screen");
		InputManager.EnableInputs();
	}
	
	void InOptions_End()
	{
		UnloadScreen();
	}
	
	void InLanguage_Start()
	{
		LoadScreen("Language Screen");
		InputManager.EnableInputs();		
	}

	void InLanguage_End()
	{
		UnloadScreen();
	}
	
	void InControls_Start()
	{
		LoadScreen("Control Screen");
		InputManager.EnableInputs();		
	}

	void InControls_End()
	{
		UnloadScreen();
	}
	
	void InCredits_Start()
	{
		LoadScreen("Credits Screen");
		InputManager.EnableInputs();		
	}
	
	void InCredits_End()
	{
		UnloadScreen();
	}
	
	void InStore_Start()
	{
		LoadScreen("Store Screen");
		InputManager.EnableInputs();		
	}
	
	void InStore_End()
	{
		UnloadScreen();
	}
	
	void InStats_Start()
	{
		LoadScreen("Stats Screen");
		InputManager.EnableInputs();
	}
	
	void InStats_End()
	{
		UnloadScreen();
	}
	
	void InPrizes_Start()
	{
		LoadScreen("Prizes Screen");
		InputManager.EnableInputs();
	}
	
	void InPrizes_End()
	{
		UnloadScreen();
	}
	
	void InVideo_Start()
	{
		LoadScreen("VideoPlayer Screen");
		InputManager.EnableInputs();
	}
	
	void InVideo_End()
	{
		UnloadScreen();
	}
	
	void InContinue_Start()
	{
		// The continue popup is loaded with LoadContinue, not LoadScreen, so CurrentScreen is left
		// alone while it is shown.
		_UICamera.allowMultiTouch = false;
		InputManager.EnableInputs();
		MainController.PauseTime();
		LoadContinue();
	}
	
	void InContinue_End()
	{
		MainController.ResumeTime();
		UnloadContinue();
	}
	
	public void Pause()
	{
		// The pause flag is set before MoveForward, and the InGame case maps "pause" to InPause.
		MainController.PauseTime();
		_isPaused = true;
		MoveForward("pause");
	}
	
	public void Resume()
	{
		MainController.ResumeTime();
		_isPaused = false;
		// From InPause, MoveBackward returns to InGame; multitouch is switched back on after that
		// transition.
		MoveBackward();
		_UICamera.allowMultiTouch = true;
	}
	
	private void AnchorScreenToRoot(GameObject screen)
	{
		// every screen must have a widget attached to be a child of the root panel
		UIWidget widget = screen.GetComponent<UIWidget>();
		// A prefab without a UIWidget on its root is added under RootPanel but left unanchored.
		if(widget != null)
		{
			widget.SetAnchor(RootPanel.transform);
		}
	}
	
	//############################################################################################
	// HUD
	
	private void LoadHUD()
	{
		// The HUD is loaded like any screen but handed to the GameController, which from then on
		// owns its destruction.
		HUDPrefab = (GameObject) Resources.Load("UI/Prefabs/HUD Screen", typeof(GameObject));
		HUDScreen = NGUITools.AddChild(RootPanel.gameObject, HUDPrefab);
		AnchorScreenToRoot(HUDScreen);
		MainController.GetGameController().SetHUD(HUDScreen);
		ShowHUD();	
	}
	
	/// <summary>
	/// Only drops the local reference; the HUD object is destroyed through
	/// GameController.DestroyHUD, the same controller that SetHUD gave it to.
	/// </summary>
	private void UnloadHUD()
	{
		HUDScreen = null;
		MainController.GetGameController().DestroyHUD();
	}
	
	private void ShowHUD()
	{
		if(HUDScreen != null)
			HUDScreen.SetActive(true);
	}
	
	private void HideHUD()
	{
		if(HUDScreen != null)
			HUDScreen.SetActive(false);
	}
	
	/// <summary>
	/// Returns null whenever no level HUD is loaded, such as in the menus.
	/// </summary>
	public ScreenHUD GetHud()
	{
		if (HUDScreen != null)
		{
			return HUDScreen.GetComponent<ScreenHUD>();
		}
		
		return null;
	}
	
	
	//############################################################################################
	// MAIN SCREEN
	
	private void LoadScreen(string prefab)
	{
		// The name is a path under Resources, so "Title Screen" loads "UI/Prefabs/Title Screen".
		CurrentPrefab = (GameObject) Resources.Load("UI/Prefabs/" + prefab, typeof(GameObject));
		CurrentScreen = NGUITools.AddChild(RootPanel.gameObject, CurrentPrefab);
		AnchorScreenToRoot(CurrentScreen);
	}
	
	private void UnloadScreen()
	{
		Destroy(CurrentScreen);
		CurrentPrefab = null;
	}
	
	//############################################################################################
	// GENERIC POPUP	
	
	public void LoadPopup(string title, string message, string yes, string no = null, GenPop.GenPopCallback callback = null)
	{
		PopupPrefab = (GameObject) Resources.Load("UI/Prefabs/Gen Popup", typeof(GameObject));
		PopupScreen = NGUITools.AddChild(RootPanel.gameObject, PopupPrefab);
		AnchorScreenToRoot(PopupScreen);
		GenPop genPop = PopupScreen.GetComponent<GenPop>();
		// strings will get localized inside the genpop
		genPop.SetPopup(title, message, yes, no);
		genPop.SetCallback(callback);
	}
	
	/// <summary>
	/// Destroys whatever PopupScreen holds, which may be a tutorial popup if LoadTutorial ran after
	/// LoadPopup.
	/// </summary>
	public void UnloadPopup()
	{
		Destroy(PopupScreen);
		PopupPrefab = null;
	}
	
	//############################################################################################
	// LEVEL HINT POPUP	
	
	public void LoadHint()
	{
		// No hint opens while anything else already holds the pause flag, such as the tutorial,
		// freefloat or the pause screen.
		if(!_isPaused)
		{
			// Pause the game while the hint popup is open
			MainController.PauseTime();
			_isPaused = true;
			
			HintPrefab = (GameObject) Resources.Load("UI/Prefabs/HintPopup", typeof(GameObject));
			HintScreen = NGUITools.AddChild(RootPanel.gameObject, HintPrefab);
			AnchorScreenToRoot(HintScreen);		
		}
	}
	
	/// <summary>
	/// Always resumes time and clears the pause flag, whatever set it.
	/// </summary>
	public void UnloadHint()
	{
		Destroy(HintScreen);
		HintPrefab = null;
		
		// Resume the game after the popup is closed
		MainController.ResumeTime();
		_isPaused = false;
	}
	
	// world info
	
	public void LoadWorldInfo(CaveInfo info, bool locked, string charmToUnlock, int required, int collected, WorldPanel target)
	{
		WorldPrefab = (GameObject) Resources.Load("UI/Prefabs/WorldInfo", typeof(GameObject));
		WorldScreen = NGUITools.AddChild(RootPanel.gameObject, WorldPrefab);
		WorldInfo worldInfo = WorldScreen.GetComponent<WorldInfo>();
		worldInfo.SetWorld(info, locked, charmToUnlock, required, collected, target);
		AnchorScreenToRoot(WorldScreen);
	}
	
	public void UnloadWorldInfo()
	{
		Destroy(WorldScreen);
		WorldPrefab = null;
	}
	
	//############################################################################################
	// MTX POPUP
	
	public void LoadMTX()
	{
		MTXPrefab = (GameObject) Resources.Load("UI/Prefabs/MTX", typeof(GameObject));
		MTXScreen = NGUITools.AddChild(RootPanel.gameObject, MTXPrefab);
		AnchorScreenToRoot(MTXScreen);		
	}
	
	public void UnloadMTX()
	{
		Destroy(MTXScreen);
		MTXPrefab = null;
	}
	
	
	//############################################################################################
	// Unlock Character POPUP
	
	public void LoadUnlockCharacter(string characterID, string charm)
	{
		UnlockCharacterPrefab = (GameObject) Resources.Load("UI/Prefabs/Unlock Character", typeof(GameObject));
		UnlockCharacterScreen = NGUITools.AddChild(RootPanel.gameObject, UnlockCharacterPrefab);
		AnchorScreenToRoot(UnlockCharacterScreen);		
		
		UnlockCharacter unlockCharacter = UnlockCharacterScreen.GetComponent<UnlockCharacter>();
		unlockCharacter.SetInfo(characterID, charm);
	}
	
	public void UnloadUnlockCharacter()
	{
		Destroy(UnlockCharacterScreen);
		UnlockCharacterPrefab = null;
	}
	
	public void LoadRateThisApp()
	{
		RateThisAppPrefab = (GameObject) Resources.Load("UI/Prefabs/Rate This App", typeof(GameObject));
		RateThisAppScreen = NGUITools.AddChild(RootPanel.gameObject, RateThisAppPrefab);
		AnchorScreenToRoot(RateThisAppScreen);		
	}
	
	public void UnloadRateThisApp()
	{
		Destroy(RateThisAppScreen);
		RateThisAppPrefab = null;
	}
	
	//############################################################################################
	// CONTINUE POPUP
	
	public void LoadContinue()
	{
		ContinuePrefab = (GameObject) Resources.Load("UI/Prefabs/Continue", typeof(GameObject));
		ContinueScreen = NGUITools.AddChild(RootPanel.gameObject, ContinuePrefab);
		AnchorScreenToRoot(ContinueScreen);		
		Continue continueScript = ContinueScreen.GetComponent<Continue>();
		// Passes true when time was left, meaning the player did not run out of time. This reads
		// the GameController through its static instance rather than through MainController.
		continueScript.SetCauseOfDeath(GameController.GetInstance().GetTimeLeft() > 0);
	}
	
	public void UnloadContinue()
	{
		Destroy(ContinueScreen);
		ContinuePrefab = null;
	}
	
	//############################################################################################
	// TUTORIAL POPUP
	
	public void LoadTutorial(string tutorial, OnDismissTutorial callback)
	{
		// Pauses time just like the hint popup; UnloadTutorial resumes it through DismissTutorial,
		// which then runs this callback.
		TutorialDismissCallback = callback;
		PopupPrefab = (GameObject) Resources.Load("UI/Prefabs/Tutorial Move", typeof(GameObject));
		PopupScreen = NGUITools.AddChild(RootPanel.gameObject, PopupPrefab);
		AnchorScreenToRoot(PopupScreen);
		TutorialPopup tutorialPopup = PopupScreen.GetComponent<TutorialPopup>();
		tutorialPopup.StartTutorial(tutorial);
		MainController.PauseTime();
		_isPaused = true;
	}
	
	/// <summary>
	/// Destroys the popup before DismissTutorial runs the callback, so the callback sees the popup
	/// gone and time already resumed.
	/// </summary>
	public void UnloadTutorial()
	{
		Destroy(PopupScreen);
		PopupPrefab = null;
		DismissTutorial();
	}
	
	//############################################################################################
	// TUTORIAL OVERLAY	
	
	public void LoadTutorialOverlay(string tutorial)
	{
		// A second call while an overlay is loaded does nothing, even with a different tutorial
		// name; UnloadTutorialOverlay must run first.
		if(OverlayPrefab == null)
		{
			OverlayPrefab = (GameObject) Resources.Load("UI/Prefabs/" + tutorial, typeof(GameObject));
			OverlayScreen = NGUITools.AddChild(RootPanel.gameObject, OverlayPrefab);
			AnchorScreenToRoot(OverlayScreen);
		}
	}
	
	public void UnloadTutorialOverlay()
	{
		// Both fields are cleared so the next LoadTutorialOverlay call passes its null check and
		// the show, hide and trigger methods treat the overlay as absent.
		if(OverlayPrefab != null)
		{
			Destroy(OverlayScreen);
			OverlayPrefab = null;
			OverlayScreen = null;
		}
	}

	
	public void ResetTutorial()
	{
		if(OverlayScreen != null)
		{
			TutorialOverlay overlay = OverlayScreen.GetComponent<TutorialOverlay>();
			overlay.ResetStep();
		}
	}
	
	public void ShowOverlay()
	{
		// Checks activeSelf first, so the object is only activated or deactivated when its state
		// actually changes.
		if((OverlayScreen != null) && (!OverlayScreen.gameObject.activeSelf))
		{
			OverlayScreen.SetActive(true);
		}
	}
	
	public void HideOverlay()
	{
		if((OverlayScreen != null) && (OverlayScreen.gameObject.activeSelf))
		{
			OverlayScreen.SetActive(false);
		}
	}

	public void TriggerTutorial()
	{
		if(OverlayScreen != null)
		{
			TutorialOverlay to = OverlayScreen.GetComponent<TutorialOverlay>();
			if(to != null)
			{
				// The overlay is shown before triggering, so a step fires visibly even if
				// freefloat had hidden the overlay.
				ShowOverlay();
				to.Trigger();
			}
		}
	}
	
	//############################################################################################
	// BACKGROUND STUFF
	
	public void ShowBackground()
	{
		// Relies on FrontendBackground existing, which Start guarantees by loading the default
		// world background.
		FrontendBackground.SetActive(true);
		BackgroundFX.SetActive(true);
	}
	
	public void HideBackground()
	{
		BackgroundFX.SetActive(false);
		FrontendBackground.SetActive(false);
	}
	
	void _LoadBackgroundForWorld(string world)
	{
		// The path is the world name plus "/Background/UI Background", so "JG_JapaneseGarden"
		// loads "JG_JapaneseGarden/Background/UI Background"; the copy is placed at the origin
		// with no rotation.
		FrontendBackgroundPrefab = (GameObject) Resources.Load(world + "/Background/UI Background", typeof(GameObject));
		FrontendBackground = (GameObject)Instantiate(FrontendBackgroundPrefab, new Vector3(0, 0, 0), Quaternion.identity);
	}
	
	void _UnloadBackground()
	{
		FrontendBackground.SetActive(false);
		Destroy(FrontendBackground);
		FrontendBackgroundPrefab = null;
	}
	
	public void SwitchBackgroundForWorld(string world)
	{
		// The old background is destroyed first so only one frontend background exists at a time.
		if(FrontendBackground != null)
			_UnloadBackground();
		_LoadBackgroundForWorld(world);
	}
	
	//############################################################################################
	
	public bool InGame()
	{
		return currentState == State.InGame;
	}

	public bool InPause()
	{
		// True for any pausing UI (pause screen, freefloat, hint or tutorial), not only the
		// InPause state.
		return _isPaused;
	}
	
	public bool CanPause()
	{
		// Pausing is refused while already paused or while the scrim is mid-fade.
		return !_isPaused && !Scrim.IsFading();
	}
	
	public bool InLevelSelect()
	{
		return currentState == State.InLevelSelect;
	}
	
	public bool InEditor()
	{
		return currentState == State.InEditor;
	}
	
	// branch handling

	List<State> _branchStack;
	
	/// <summary>
	/// Records the hub state just before a side trip; PopBranch later returns to it. Example:
	/// LevelSelect with "options" pushes InLevelSelect; Options to Language pushes nothing, and
	/// Language goes back to Options by a fixed rule; Options back then pops InLevelSelect.
	/// </summary>
	void PushBranch()
	{
		_branchStack.Add(currentState);
	}
	
	State PopBranch()
	{
		State toStateIndex = State.Invalid;
		// An empty stack logs an error and returns Invalid, which callers assign directly to
		// currentState.
		if(_branchStack.Count == 0)
		{
			Debug.LogError("No branch to pop!");
		}
		else
		{
			toStateIndex = _branchStack[_branchStack.Count - 1];
			_branchStack.RemoveAt(_branchStack.Count - 1);
		}
		
		return toStateIndex;
	}
	
	public void MoveForward(string whereTo = "")
	{
		// Inputs go off for every request, and each state's _Start turns them back on. Where a
		// state's case ignores an unknown route the state stays unchanged, and inputs stay off
		// until something enables them again.
		InputManager.DisableInputs();
		// Some states have a fallback for unrecognised routes: InWorldSelect goes to
		// InLevelSelect, InGachaEndLevel to InCompletion and InGachaPopup pops its branch. The
		// others ignore such routes.
		switch(currentState)
		{
		case State.InBoot:
			currentState = State.InTitle;
			break;
			
		case State.InTitle:
			currentState = State.InWorldSelect;
			break;
			
		case State.InWorldSelect:
			if(whereTo == "options")
			{
				PushBranch();
				currentState = State.InOptions;
			}
			else if (whereTo == "character")
			{
				PushBranch();
				currentState = State.InCharacter;
			}
			else if(whereTo == "gacha")
			{
				PushBranch();
				currentState = State.InGachaPopup;
			}
			else if (whereTo == "store")
			{
				PushBranch();
				currentState = State.InStore;
			}
			else if (whereTo == "stats")
			{
				PushBranch();
				currentState = State.InStats;
			}
			else
			{
				currentState = State.InLevelSelect;
			}
			break;

		case State.InLevelSelect:
			if(whereTo == "editor")
			{
				// A blank level is created before the editor opens when starting from level
				// select; the in-game editor route edits the current level instead.
				MainController.CreateNewBlankLevel();
				PushBranch();
				currentState = State.InEditor;
			}
			else if(whereTo == "gacha")
			{
				PushBranch();
				currentState = State.InGachaPopup;
			}
			else if (whereTo == "character")
			{
				PushBranch();
				currentState = State.InCharacter;
			}
			else if(whereTo == "options")
			{
				PushBranch();
				currentState = State.InOptions;
			}
			else if (whereTo == "store")
			{
				PushBranch();
				currentState = State.InStore;
			}
			else if (whereTo == "stats")
			{
				PushBranch();
				currentState = State.InStats;
			}
			else if (whereTo == "game")
			{
				currentState = State.InLoadingGame;
			}
			break;

		case State.InStats:
			if (whereTo == "store")
			{
				PushBranch();
				currentState = State.InStore;
			}
			break;
			
		case State.InPrizes:
			if (whereTo == "store")
			{
				PushBranch();
				currentState = State.InStore;
			}
			break;
			
		case State.InLoadingGame:
			currentState = State.InGame;
			break;

		case State.InLoadingFrontend:
			currentState = stateAfterLoading;
			break;
			
		case State.InGame:
			if(whereTo == "editor")
			{
				// The editor cannot be opened from the game while a pause, hint, tutorial or
				// freefloat holds the pause flag.
				if(!_isPaused)
				{
					PushBranch();
					currentState = State.InEditor;
				}
			}
			else if(whereTo == "results")
			{
				currentState = State.InCompletion;
			}
			else if(whereTo == "gacha")
			{
				currentState = State.InGachaEndLevel;
			}
			else if(whereTo == "pause")
			{
				currentState = State.InPause;
			}
			else if(whereTo == "freefloat")
			{
				currentState = State.InFreefloat;
			}
			else if(whereTo == "continue")
			{
				currentState = State.InContinue;
			}
			break;
			
		case State.InPause:
			if(whereTo == "title")
			{
				currentState = State.InLoadingFrontend;
				stateAfterLoading = State.InWorldSelect;
			}
			else if(whereTo == "level")
			{
				currentState = State.InLoadingFrontend;
				stateAfterLoading = State.InLevelSelect;
			}
			else if(whereTo == "options")
			{
				PushBranch();
				currentState = State.InOptions;
			}
			break;
			
		case State.InGachaEndLevel:
			if (whereTo == "stats")
			{
				PushBranch();
				currentState = State.InStats;
			}
			else if (whereTo == "video")
			{
				PushBranch();
				currentState = State.InVideo;
			}
			else if (whereTo == "prizes")
			{
				PushBranch();
				currentState = State.InPrizes;
			}
			else if (whereTo == "store")
			{
				PushBranch();
				currentState = State.InStore;
			}
			else
			{
				currentState = State.InCompletion;
			}
			break;
			
		case State.InGachaPopup:
			if (whereTo == "stats")
			{
				PushBranch();
				currentState = State.InStats;
			}
			else if (whereTo == "prizes")
			{
				PushBranch();
				currentState = State.InPrizes;
			}
			else if (whereTo == "video")
			{
				PushBranch();
				currentState = State.InVideo;
			}
			else if (whereTo == "store")
			{
				PushBranch();
				currentState = State.InStore;
			}
			else
			{
				// Any route other than the four named ones closes the popup and returns to the hub
				// it was opened from.
				currentState = PopBranch();
			}
			break;
			
		case State.InCompletion:
			if(whereTo == "title")
			{
				currentState = State.InLoadingFrontend;
				stateAfterLoading = State.InWorldSelect;
			}
			else if(whereTo == "firstwin")
			{
				// Same destination as "title", plus the flag that makes InWorldSelect_Start show
				// the world-complete popup.
				finishedWorld = true;
				currentState = State.InLoadingFrontend;
				stateAfterLoading = State.InWorldSelect;
			}
			else if(whereTo == "level")
			{
				currentState = State.InLoadingFrontend;
				stateAfterLoading = State.InLevelSelect;
			}
			else if(whereTo == "next")
			{
				// leave the current level
				MainController.GetGameController().DeinitLevel();
				
				// goto next level
				MainController.SetLevel(MainController.GetLevel() + 1);
				// The "next" and "replay" routes restart play without the loading state: the
				// loaded HUD is reused via ShowHUD, and StartGame and the tutorial popup are
				// called here in place of InLoadingGame_End. For example, level 3 becomes level 4
				// before LoadCurrentLevel runs.
				SoundManager.PlayMusic(SoundManager.Music.START_GAME);
				MainController.LoadCurrentLevel();
				ShowHUD();
				
				StartGame();
				LoadTutorialPopupForLevel();
				currentState = State.InGame;
				HideBackground();
				BackgroundCamera.StartPan(PanTarget.Player, false);
				FadeFromBlack();
			}
			else if(whereTo == "replay")
			{
				SoundManager.PlayMusic(SoundManager.Music.START_GAME);
				MainController.RestartLevel();
				ShowHUD();
				
				StartGame();
				LoadTutorialPopupForLevel();
				currentState = State.InGame;
				HideBackground();
				BackgroundCamera.StartPan(PanTarget.Player, false);
				FadeFromBlack();
			}
			break;
			
		case State.InOptions:
			if(whereTo == "language")
			{
				currentState = State.InLanguage;
			}
			else if(whereTo == "controls")
			{
				currentState = State.InControls;
			}
			else if(whereTo == "credits")
			{
				currentState = State.InCredits;
			}
			else if(whereTo == "store")
			{
				PushBranch();
				currentState = State.InStore;
			}
			break;
			
		case State.InContinue:
			if(whereTo == "continue")
			{
				// "continue" respawns within the current level, while "restart" below starts the
				// level over; both go straight back to InGame.
				currentState = State.InGame;
				MainController.RespawnInLevel();
			}
			else if(whereTo == "restart")
			{
				currentState = State.InGame;
				MainController.RestartLevel();
			}
			else if(whereTo == "quit")
			{
				currentState = State.InLoadingFrontend;
				stateAfterLoading = State.InLevelSelect;
			}
			break;
			
		default:
			Debug.LogError("Invalid move forward from " + currentState);			
			break;
		};
	}
	
	/// <summary>
	/// Menus with one fixed parent go back to it; menus reachable from several hubs pop the branch
	/// stack instead. States with no case here, such as InGame, InCompletion or InContinue, log an
	/// error and stay where they are.
	/// </summary>
	public void MoveBackward()
	{
		InputManager.DisableInputs();
		switch(currentState)
		{
		case State.InWorldSelect:
			currentState = State.InTitle;
			break;
			
		case State.InLevelSelect:
			currentState = State.InWorldSelect;
			break;

		case State.InOptions:
			currentState = PopBranch();
			break;

		case State.InCharacter:
			currentState = PopBranch();
			break;
			
		case State.InLanguage:
			currentState = State.InOptions;
			break;
			
		case State.InControls:
			currentState = State.InOptions;
			break;
			
		case State.InCredits:
			currentState = State.InOptions;
			break;
			
		case State.InStats:
			currentState = PopBranch();
			break;
			
		case State.InPrizes:
			currentState = PopBranch();
			break;
			
		case State.InStore:
			currentState = PopBranch();
			break;
			
		case State.InEditor:
			currentState = PopBranch();
			break;
			
		case State.InPause:
			currentState = State.InGame;
			break;
			
		case State.InFreefloat:
			currentState = State.InGame;
			break;
			
		case State.InVideo:
			currentState = PopBranch();
			break;
		
		default:
			Debug.LogError("Invalid move backward from " + currentState);			
			break;
		};
	}
	
	public void DismissTutorial()
	{
		MainController.ResumeTime();
		_isPaused = false;
		// the callback may unload the dismiss pointer
		if(TutorialDismissCallback != null)
		{
			TutorialDismissCallback();
			TutorialDismissCallback = null;
		}
	}
	
	public Vector2 TransformScreenPositionToUIScreenPosition(Vector2 screenPos)
	{
		return (Vector2) _UICamera.camera.ScreenToWorldPoint(screenPos);
	}
	
	public Vector2 TransformUIScreenPositionToScreenPosition(Vector2 UIscreenPos)
	{
		return (Vector2) _UICamera.camera.WorldToScreenPoint(UIscreenPos);
	}
	
	public Vector3 TransformUIScreenPositionToGameWorldPosition(Vector3 UIscreenPos)
	{
		Vector3 screenPos = _UICamera.camera.WorldToScreenPoint(UIscreenPos);
		// ScreenToWorldPoint reads z as distance from the camera, so the depth from the first
		// camera is dropped by setting it to 0 before converting through the second camera.
		screenPos.z = 0.0f;
		return _gameCamera.ScreenToWorldPoint(screenPos);
	}
	
	public Vector3 TransformGameWorldPositionToUIScreenPosition(Vector3 worldPos)
	{
		Vector3 screenPos = _gameCamera.WorldToScreenPoint(worldPos);
		// Same as above in the other direction: screen depth from the game camera is zeroed before
		// the UI camera conversion.
		screenPos.z = 0.0f;
		return _UICamera.camera.ScreenToWorldPoint(screenPos);
	}
	
	public void ResetControllerConfig(GameController.ControlsConfiguration config, bool dpadOnLeft)
	{
		TutorialOverlay overlay = null;
		ScreenHUD hud = null;
		if(OverlayScreen != null)
		{
			overlay = OverlayScreen.GetComponent<TutorialOverlay>();
		}
		if(HUDScreen != null)
		{
			hud = HUDScreen.GetComponent<ScreenHUD>();
		}
		
		// Any configuration other than DPAD gets the slide setup. A missing overlay or HUD is
		// simply skipped, so this can be called from the menus.
		if(config == GameController.ControlsConfiguration.DPAD)
		{
			if(overlay != null)
			{
				overlay.SetupForVirtualDPadControls(dpadOnLeft);
			}
			if(hud != null)
			{
				hud.SetupForVirtualDPadControls(dpadOnLeft);
			}
		}
		else
		{
			if(overlay != null)
			{
				overlay.SetupForSlideControls(dpadOnLeft);
			}
			if(hud != null)
			{
				hud.SetupForSlideControls(dpadOnLeft);
			}
		}
	}
	
	public static void FlipWidget(UIWidget widget, bool left)
	{
		// Works on magnitudes and then orders them so leftAnchor is the smaller, which makes the
		// result the same whether the widget was last anchored to the left or to the right edge.
		int leftAnchor = Mathf.Abs(widget.leftAnchor.absolute);
		int rightAnchor = Mathf.Abs(widget.rightAnchor.absolute);
		if(rightAnchor < leftAnchor)
		{
			int temp = rightAnchor;
			rightAnchor = leftAnchor;
			leftAnchor = temp;
		}
		// Left keeps positive offsets from the left edge. Example: offsets 20 and 120 stay 20 and
		// 120 with relative 0.
		if(left)
		{
			widget.leftAnchor.relative = 0.0f;
			widget.rightAnchor.relative = 0.0f;
			widget.leftAnchor.absolute = leftAnchor;
			widget.rightAnchor.absolute = rightAnchor;
		}
		else
		{
			// Right anchors to the right edge and swaps and negates the offsets to mirror the
			// widget. Example: 20 and 120 become left -120 and right -20, so the width stays 100.
			// Starting from -120 and -20 gives the same result, since the magnitudes 120 and 20
			// are reordered first.
			widget.leftAnchor.relative = 1.0f;
			widget.rightAnchor.relative = 1.0f;
			widget.leftAnchor.absolute = -rightAnchor;
			widget.rightAnchor.absolute = -leftAnchor;			
		}
	}
	
	
	//############################################################################################
	// LOADING ANIMATION
	
	static int _loadingEllipsis;
	/// <summary>
	/// The counter is static, so every controller instance shares it; it is reset here so each
	/// animation begins with no dots.
	/// </summary>
	void StartLoadingAnimation()
	{
		_loadingEllipsis = 0;
		Loading.text = Localization.Get("STR_LOADING");
		Loading.gameObject.SetActive(true);
		// Started by name so that StopLoadingAnimation can stop it by the same string.
		StartCoroutine("LoadingAnimation");
	}
	
	IEnumerator LoadingAnimation()
	{
		do
		{
			// Each tick adds one dot up to three and then resets to the bare label, so a cycle is
			// four ticks: one, two and three dots, then none.
			if(_loadingEllipsis < 3)
			{
				Loading.text += ".";
				++_loadingEllipsis;
			}
			else
			{
				// reset back to just the label
				Loading.text = Localization.Get("STR_LOADING");
				_loadingEllipsis = 0;
			}
			// Ticks every 0.3 seconds, so the four-tick cycle takes 1.2 seconds; the loop only
			// ends when the coroutine is stopped.
			yield return new WaitForSeconds(0.3f);
		}
		while(true);
	}
	
	void StopLoadingAnimation()
	{
		Loading.gameObject.SetActive(false);
		// Also called from Start and InLoadingFrontend_End when no coroutine may be running; there
		// it serves mainly to hide the label.
		StopCoroutine("LoadingAnimation");
	}
	
	public CameraController GetCameraController()
	{
		return BackgroundCamera;
	}
	
	public Fisheye GetFisheye()
	{
		if(_gameCamera != null)
		{
			// Returns null when the game camera was not found in Start.
			return _gameCamera.GetComponent<Fisheye>();
		}
		
		return null;
	}
}
