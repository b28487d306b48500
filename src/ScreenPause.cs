/*
 * Pause menu over a running level. Start shows the cave and level name, displays a banner ad above
 * the star threshold and makes the back button resume. Resume and restart close the menu through
 * UIController.Resume. Leaving to level select or title logs a quit with the player's tile
 * position, resumes time and fades before navigating. Options moves forward directly. Every path
 * removes the banner first.
 */
using UnityEngine;

public class ScreenPause : ScreenBase {
	public UILabel LevelName;
	
	private string _whereTo;
	
	private void Start() {
		WorldsInfo worlds = WorldsInfo.Load();
		LevelName.text = worlds.FormatCaveName(GetController().GetLevelFlow().name, Controller.GetInstance().GetLevel());
		if (GetController().StarsCollected >= FlurryListener.MIN_STARS_FOR_ADS) {
			FlurryListener.AllowAds();
			FlurryListener.fetchAndDisplayAd("BD Banner - Android", AdLocation.BannerBottom);	
		}
		
		InputManager.backPressedEvent += ActionResume;
	}
	
	private void Update () {
		// The Pause press is consumed so other listeners do not handle the same press.
		if (InputManager.GetButtonDown("Pause")) {
			InputManager.Consume("Pause");
			ActionResume();
		}
	}
	
	public void ActionRestart() {		
		Controller combinedController = GetController();
		GameController controller = combinedController.GetGameController();
		
		TilePlayer player = controller.GetPlayer();
		IntVector2 pos = player.tileGridPosition;
		// The restart is logged as a level failure with the player's tile position before the
		// level restarts.
		FlurryListener.onLevelFail(controller.GetLevel().name, "Restart from Pause", pos.x, pos.y, combinedController.GetCave(), combinedController.GetLevel());

		combinedController.RestartLevel();
		CleanupAndResume();
	}
	
	public void ActionResume() {
		CleanupAndResume();
	}
	
	public void ActionLevelSelect() {
		Controller controller = GetController();
		TilePlayer player = controller.GetGameController().GetPlayer();
		IntVector2 pos = player.tileGridPosition;
		
		FlurryListener.onLevelQuit(
			controller.GetGameController().GetLevel().name,
			pos.x,
			pos.y,
			controller.GetCave(),
			controller.GetLevel()
		);
		
		// Time is resumed before the fade and navigation begin.
		controller.ResumeTime();
		CleanupAndQuit("level");
	}
	
	public void ActionTitle() {
		Controller controller = GetController();
		TilePlayer player = controller.GetGameController().GetPlayer();
		IntVector2 pos = player.tileGridPosition;
		
		FlurryListener.onLevelQuit(
			controller.GetGameController().GetLevel().name,
			pos.x,
			pos.y,
			controller.GetCave(),
			controller.GetLevel()
		);
		
		controller.ResumeTime();
		CleanupAndQuit("title");
	}
	
	public void ActionOptions() {
		CleanupAndMoveForward("options");
	}
	
	private void RemoveAd() {
		FlurryListener.DisallowAds();
		FlurryListener.removeAd("BD Banner - Android");	
	}
	
	private void CleanupAndMoveForward(string whereTo) {
		RemoveAd();
		MoveForward(whereTo);
	}
	
	private void CleanupAndQuit(string whereTo) {
		RemoveAd();
		// The target is stored because the fade callback, StartLoading, takes no argument.
		_whereTo = whereTo;
		UIController.GetInstance().FadeToBlack(StartLoading);
	}
	
	public void StartLoading() {
		MoveForward(_whereTo);
	}
	
	private void CleanupAndResume() {
		RemoveAd();
		UIController.GetInstance().Resume();
	}
	
	private void OnDestroy() {
		// Detaches the handler attached in Start.
		InputManager.backPressedEvent -= ActionResume;
	}
}
