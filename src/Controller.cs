/*
 * Scene singleton that starts the platform services and tracks the current cave, world, level
 * index and loaded Level. It passes input, restarts and respawns through to the GameController on
 * the same GameObject. It also totals the stars collected and available across all non-dev caves.
 * The usual order is SetLevelFlow to choose a cave, then SetLevel and LoadCurrentLevel or
 * LoadLevel to build a map.
 */
using UnityEngine;

public class Controller : MonoBehaviour 
{
	const int EditorMapExpansion = 16;

	private static Controller _instance;

	private GameController GameRef;
	private Level LevelRef;
	private LevelFlow LevelFlowRef;
	
	private UIController PresentationController;

	public string Version = "v0.0.0";

	protected Controller() {}
	
	private int _currentLevel;

	private string _currentCave;
	private string _currentWorld;

	private bool _bootInterstitialShown;

	public static Controller GetInstance()
    {
		return _instance;
	}
	
	/// <summary>
	/// A duplicate destroys its GameObject and leaves _instance as it is, as in CharacterManager.
	/// </summary>
	protected void Awake () 
	{
		if (_instance != null && _instance != this)
        {
			Destroy(this.gameObject);
			return;
		} 

        _instance = this;

        // Immersive mode is turned on here and again whenever the app regains focus in
        // OnApplicationFocus.
        EtceteraAndroid.enableImmersiveMode(true);
	}

	public bool BootInterstitialShown
	{ 
		get{ return _bootInterstitialShown; } 
		set{ _bootInterstitialShown= value; } 
	}

	private int _starsAvailable = -1;

	private int _starsCollected;
	public int StarsCollected { get { return _starsCollected; }}
	/// <summary>
	/// -1 means not computed yet, so the first read triggers RefreshTotalStars.
	/// </summary>
	public int StarsAvailable { get { if(_starsAvailable==-1)RefreshTotalStars(); return _starsAvailable; }}

	public void Start()
	{
		PlayerPrefs.SetInt(Version, 1);

		// Both components must sit on this same GameObject. GameController starts out disabled.
		GameRef = gameObject.GetComponent<GameController>();
		GameRef.enabled = false;

		PresentationController = gameObject.GetComponent<UIController>();

		FlurryListener.onStartSession(true, false);
		VungleListener.Init();

		_bootInterstitialShown = false;

		ChartboostAndroid.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE", false);
		ChartboostAndroid.setImpressionsUseActivities(true);

		// The handlers are attached before the silent sign-in starts, so its result reaches them.
		GPGManager.authenticationSucceededEvent += GameServices.gameServicesAuthenticated;
		GPGManager.authenticationFailedEvent += GameServices.gameServicesFailedToAuthenticate;

		PlayGameServices.attemptSilentAuthentication();

		RemindersManager.RegisterForRemoteNotification();
		RemindersManager.ClearBadges();
		RemindersManager.ScheduleLocalReminders();

		RefreshTotalStars();
	}

	void OnApplicationFocus(bool focusStatus)
	{
		if (focusStatus) {
			EtceteraAndroid.enableImmersiveMode(true);
		}
	}

	private void OnApplicationQuit()
	{
		FlurryListener.onEndSession();
	}

	public bool InGame()
	{
		return PresentationController.InGame();
	}
	
	public bool InEditor()
	{
		return PresentationController.InEditor();
	}
	
	public GameController GetGameController()
	{
		return GameRef;
	}
	
	public LevelFlow GetLevelFlow()
	{
		return LevelFlowRef;
	}
	
	//-----------
	// NEW LEVEL
	//-----------
	public void SetLevelFlow(string cave, string world)
	{
		_currentCave = cave;
		_currentWorld = world;

		LevelFlowRef = LevelFlow.Load(_currentCave);
		PresentationController.SwitchBackgroundForWorld(world);
		SetLevel(-1);
	}

	public string GetLevelTutorial()
	{
		return LevelRef.tutorial;
	}

	public string GetLevelTutorialOverlay()
	{
		return LevelRef.tutorialOverlay;
	}
	
	public bool IsLastLevel()
	{
		return (_currentLevel == LevelFlowRef.GetNumLevels() - 1);
	}
	
	public void SetLevel(int inLevel)
	{
		_currentLevel = inLevel;
	}
	
	public int GetLevel()
	{
		return _currentLevel;
	}
	
	public string GetCave()
	{
		return _currentCave;
	}

	public string GetWorld()
	{
		return _currentWorld;
	}

	public string GetLevelName()
	{
		return LevelRef.name;
	}
	
	/// <summary>
	/// Sets the index to the current level count, one past the last existing level.
	/// </summary>
	public void CreateNewBlankLevel()
	{
		SetLevel(LevelFlowRef.GetNumLevels());
		NewLevel();		
	}
	
	public Level NewLevel()
	{
		LevelRef = new Level();
		GameRef.ResetLevel(LevelRef, 0);
		return LevelRef;
	}
	
	/// <summary>
	/// If loading fails, the method returns null and keeps the previous LevelRef. Inside the editor
	/// the map is grown by EditorMapExpansion, 16.
	/// </summary>
	public Level LoadLevel(string MapName)
	{
		Level _newLevelRef = Level.Load(MapName);
		
		if(_newLevelRef == null)
		{
			return null;
		}
		
		LevelRef = _newLevelRef;

        int expand = 0;

		if(PresentationController.InEditor())
		{
			expand = EditorMapExpansion;
		}

		GameRef.ResetLevel(LevelRef, expand);
		return LevelRef;
	}
	
	public void LoadLevel(int level)
	{
		string MapName = GetLevelFlow().GetLevelName(level);
		LoadLevel(MapName);
	}

	public void RestartLevel()
	{
        GameRef.ResetLevel(LevelRef, 0);
        GameRef.currentState = GameController.State.Playing;
        UIController.GetInstance().ResetTutorial();
	}

	public void RespawnInLevel()
	{
		GetGameController().RespawnPlayer(true);
		GameRef.currentState = GameController.State.ContinueCooldown; 
	}

	public void LoadCurrentLevel()
	{	
		LoadLevel(_currentLevel);
	}

	//-------------------
	// /NEW LEVEL
	//-------------------
	public void PauseTime()
	{
		Time.timeScale = 0;
	}
	
	public void ResumeTime()
	{
		Time.timeScale = 1;
	}
	
	public void SetGrab(bool grab)
	{
		GameRef.SetGrabButtonState(grab);	
	}
	
	/// <summary>
	/// On release the direction is cleared to zero, whatever direction was passed in.
	/// </summary>
	public void SetDPad(Vector2 direction, bool pressed)
	{
		if(pressed)
		{
			GameRef.SetDpadState(direction);
		}
		else
		{
			GameRef.SetDpadState(Vector2.zero);
		}
	}

	/// <summary>
	/// Each non-dev level is worth three stars. For example, two caves with 10 and 12 levels give
	/// 66 available stars, while the collected count sums GetNumStars for every level.
	/// </summary>
	public void RefreshTotalStars()
	{
		WorldsInfo caveInfo = WorldsInfo.Load();

		_starsCollected = 0;
		_starsAvailable = 0;

		for(int i=0; i < caveInfo.caves.Length; ++i)
		{
			CaveInfo cave = caveInfo.caves[i];

			if(CaveInfo.IsDevOnly(cave.type))
			{
				continue;
			}

			LevelFlow world = LevelFlow.Load(cave.name);

			_starsAvailable += world.GetNumLevels() * 3;

			for(int j = 0; j < world.GetNumLevels(); ++j)
			{
				_starsCollected += world.GetNumStars(j);
			}
		}
	}
}
