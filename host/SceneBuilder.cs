// Builds the objects the game's scene held, with their fields wired as the scene wired them, so that the
// game's own code finds them by name and through its singletons. The host and the tests start the game with it.
using System;
using UnityEngine;

public static class SceneBuilder
{
	// Prefabs the scene's ObjectPool held (pooled tiles and effects, found by name).
	static readonly string[] PooledPrefabs = {
		"DE_Default/Prefabs/diamondTile", "VFX/Dynamite_Explosion", "VFX/VFX_Shockwave", "VFX/VFX_DiamondCollect",
		"VFX/FreezeShell", "VFX/GhostDeath", "VFX/GhostSpawn", "VFX/VFX_MiasmaPoof", "VFX/CFX_Hit_B Red",
		"VFX/CFX_Hit_B White", "VFX/Teleport Sparkle", "VFX/VFX_TokenDazzle",
	};

	// Sets the data folder, clears the engine and builds the scene; the first frame runs the Starts.
	public static GameObject Build(string dataPath)
	{
		EngineHost.DataPath = dataPath;
		EngineHost.Reset();

		// New makes only this parentless root inactive, and every other object hangs below it.
		// Nothing is therefore active in the hierarchy until root.SetActive(true) at the end, so
		// every field is set before any Awake or OnEnable can read it.
		GameObject root = New("Scene");
		// The three pan targets share height 20 and depth -10 and sit 20 units apart along x, at
		// 0, 20 and 40.
		New("CameraPanTarget_Title", root).transform.position = new Vector3(0, 20, -10);
		New("CameraPanTarget_WorldSelect", root).transform.position = new Vector3(20, 20, -10);
		New("CameraPanTarget_LevelSelect", root).transform.position = new Vector3(40, 20, -10);
		// Only the music source loops; the SFX source keeps the component's defaults.
		New("Audio (Music)", root).AddComponent<AudioSource>().loop = true;
		New("Audio (SFX)", root).AddComponent<AudioSource>();
		New("UIFX", root);

		GameObject mainCamera = New("Main Camera", root);
		// Unity's Camera.main finds the camera by this tag.
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>();
		// Fisheye starts disabled, so activating the scene gives it no OnEnable.
		mainCamera.AddComponent<Fisheye>().enabled = false;
		CameraController cameraController = mainCamera.AddComponent<CameraController>();
		cameraController.viewsizeY = 9f; // the view Spyglass restores after free-float
		New("DarkenedCorners", mainCamera).AddComponent<MeshRenderer>().sharedMaterial = new Material();

		GameObject hudCamera = New("Camera (HUD)", root);
		hudCamera.AddComponent<Camera>().orthographic = true;
		hudCamera.AddComponent<UICamera>();

		GameObject uiRoot = New("UI Root", root);
		uiRoot.AddComponent<UIRoot>();
		// This panel is the one handed to UIController.RootPanel further down.
		UIPanel rootPanel = uiRoot.AddComponent<UIPanel>();
		GameObject scrim = New("Scrim", uiRoot);
		scrim.AddComponent<UISprite>();
		scrim.AddComponent<ScreenScrim>();
		// Two TweenAlpha fades share the scrim and are told apart by tweenGroup: group 0 goes from
		// alpha 0 to 1, and group 1 goes back from 1 to 0.
		AddFade(scrim, 0, 0f, 1f);
		AddFade(scrim, 1, 1f, 0f);
		GameObject loading = New("Loading...", uiRoot);
		loading.AddComponent<UILabel>();
		loading.AddComponent<UILocalize>().key = "STR_LOADING";

		GameObject controller = New("Controller", root);
		ResolutionSwitchController resolution = controller.AddComponent<ResolutionSwitchController>();
		resolution.CommonReferenceAtlas = Resources.Load<UIAtlas>("UI/Atlases/Common");
		resolution.HUDReferenceAtlas = Resources.Load<UIAtlas>("UI/Atlases/HUD");
		controller.AddComponent<DetectLanguage>();
		controller.AddComponent<InputManager>();
		controller.AddComponent<SoundManager>();
		controller.AddComponent<StoreKitListener>();
		controller.AddComponent<FlurryListener>();
		controller.AddComponent<VungleListener>();
		controller.AddComponent<InventoryManager>();
		ObjectPool pool = controller.AddComponent<ObjectPool>();
		// Array.ConvertAll gives one slot per path, in order, so a path that fails to load still
		// takes its slot and does not shorten the array.
		pool.objectPrefabs = Array.ConvertAll(PooledPrefabs, p => Resources.Load<GameObject>(p));
		controller.AddComponent<TileTypes>();
		controller.AddComponent<CharacterManager>();
		controller.AddComponent<GachaManager>();
		BubbleManager bubbles = controller.AddComponent<BubbleManager>();
		bubbles.ScorePrefab = Resources.Load<GameObject>("Scene/Points Bubble");
		bubbles.TokenPrefab = Resources.Load<GameObject>("Scene/Token Bubble");
		controller.AddComponent<VFXPoolManager>().DirtBurst = Resources.Load<GameObject>("Scene/Dirt Burst");
		controller.AddComponent<PowerUpManager>();
		// GameController.mainCamera and UIController.BackgroundCamera receive the same
		// CameraController instance.
		controller.AddComponent<GameController>().mainCamera = cameraController;
		UIController ui = controller.AddComponent<UIController>();
		ui.BackgroundCamera = cameraController;
		ui.RootPanel = rootPanel;
		// Lifecycle.ActivateTree walks an object's components in list order, so on this object
		// Awake runs in the order of these AddComponent calls. Controller, added last, therefore
		// wakes after every other manager here, and reordering the calls changes that.
		controller.AddComponent<Controller>();

		root.SetActive(true);
		// The caller gets the Controller object, which carries the managers, not the scene root.
		return controller;
	}

	/// <summary>
	/// A parentless object is switched off at once, before anything is added to it. A child keeps
	/// its own active flag and takes its state from its parent.
	/// </summary>
	static GameObject New(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent == null)
			go.SetActive(false);
		else
			go.transform.parent = parent.transform;
		return go;
	}

	static void AddFade(GameObject scrim, int group, float from, float to)
	{
		// Each call adds another TweenAlpha, so several on one object are distinguished only by
		// tweenGroup.
		TweenAlpha tween = scrim.AddComponent<TweenAlpha>();
		tween.tweenGroup = group;
		tween.from = from;
		tween.to = to;
		tween.duration = 0.5f;
		// Names EndFade as the method to call when the half-second tween ends.
		tween.callWhenFinished = "EndFade";
		// Disabled so that neither fade plays by itself when the scene is activated.
		tween.enabled = false;
	}
}
