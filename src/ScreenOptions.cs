/*
 * Options screen. Start sets the sound and music icons from the current volumes. When the game is
 * paused, it greys out and locks restore, reset, store and credits and shows the scrim. The sound
 * and music buttons toggle volumes, while restore purchases and reset game first ask through a
 * yes/no popup whose callback does the work. The back-button handler is attached in Start and
 * detached in OnDestroy.
 */
using UnityEngine;

public class ScreenOptions : ScreenBase {
	public ButtonIcon Sfx;
	public ButtonIcon Music;
	public ButtonIcon RestoreMTX;
	public ButtonIcon ResetGame;
	public ButtonIcon Credits;
	public ButtonIcon Store;
	
	public UISprite Scrim;
	
	private void Start() {
		UpdateMusic();
		UpdateSFX();
		
		bool paused = UIController.GetInstance().InPause();
		
		// While paused, the four buttons show grey icons.
		if (paused) {
			RestoreMTX.OverrideIcon("icn_restore_purchases_grey");
			ResetGame.OverrideIcon("icn_reset_grey");
			Store.OverrideIcon("icn_store_grey");
			Credits.OverrideIcon("icn_credits_grey");
		}
		
		// The locked state mirrors the pause flag, so these buttons are usable only outside a
		// pause.
		RestoreMTX.SetLocked(paused);
		ResetGame.SetLocked(paused);
		Store.SetLocked(paused);
		Credits.SetLocked(paused);
		
		Scrim.enabled = paused;
		
		FlurryListener.onOptionsOpen();

		InputManager.backPressedEvent += ActionBack;
	}
	
	private void UpdateSFX() {
		// Any volume above zero shows the "on" icon.
		if (SoundManager.GetSfxVolume() > 0.0f) {
			Sfx.OverrideIcon("icn_sfx");
		} else {
			Sfx.OverrideIcon("icn_sfx_off");
		}
	}
	
	private void UpdateMusic() {
		if (SoundManager.GetMusicVolume() > 0.0f) {
			Music.OverrideIcon("icn_music");
		} else {
			Music.OverrideIcon("icn_music_off");
		}
	}
	
	private void ActionSFX() {
		float volume = SoundManager.GetSfxVolume();
		// 1 - volume toggles full and silent: 1 becomes 0 and 0 becomes 1. A partial volume of 0.3
		// becomes 0.7, which still shows as on.
		SoundManager.SetSfxVolume(1.0f - volume);
		UpdateSFX();
	}
	
	private void ActionMusic() {
		float volume = SoundManager.GetMusicVolume();
		SoundManager.SetMusicVolume(1.0f - volume);
		UpdateMusic();
	}
	
	private void ActionCredits() {
		CleanupAndMoveForward("credits");
	}
	
	private void ActionStore() {
		CleanupAndMoveForward("store");
	}
	
	private void ActionRestoreMTX() {
		// DoRestoreMTX receives the popup answer.
		UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_ARE_YOU_SURE_RESTORE_MTX", "STR_YES", "STR_NO", DoRestoreMTX);
	}
	
	private void ActionLanguageSelect() {
		CleanupAndMoveForward("language");
	}
	
	private void ActionControlsSelect() {
		CleanupAndMoveForward("controls");
	}
	
	private void ActionResetGame() {
		UIController.GetInstance().LoadPopup("STR_RESET_GAME", "STR_ARE_YOU_SURE_RESET_GAME", "STR_YES", "STR_NO", DoResetGame);
	}
	
	private void ActionRateApp() {
		EtceteraAndroid.openReviewPageInPlayStore(false);
	}
	
	private void ActionHelp() {
		Application.OpenURL("mailto:support@game-studio.example");
	}
	
	/// <summary>
	/// This parameterless overload always goes to the store.
	/// </summary>
	private void CleanupAndMoveForward() {
		MoveForward("store");
	}
	
	private void ActionBack() {
		CleanupAndMoveBackward();
	}
	
	private void DoRestoreMTX(bool value) {
		// Only a yes answer starts the restore. The overlay stays until one of the two handlers
		// runs, and each of them detaches both subscriptions.
		if (value) {
			UIController.GetInstance().LoadMTX();
			
			Debug.Log("Beginning restore purchase");
			StoreKitListener.inventoryRestoreEvent += restoreTransactionsFinished;
			StoreKitListener.restoreFailsEvent += restoreTransactionsFailed;
			StoreKitListener.RestoreAndroidPurchases();
		}
	}
	
	private void restoreSinglePurchase( string purchase )
	{
		StoreKitListener.GrantPurchase( purchase );
	}
	
	void restoreTransactionsFailed( string error )
	{
		Debug.Log( "restoreTransactionsFailed: " + error );
		StoreKitListener.restoreFailsEvent -= restoreTransactionsFailed;
		StoreKitListener.inventoryRestoreEvent -= restoreTransactionsFinished;
		UIController.GetInstance().UnloadMTX();
		// DoneRestoreMTX has an empty body, so dismissing the result popup does nothing further.
		UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_MTX_RESTORE_ERROR", "STR_OK", null, DoneRestoreMTX);
	}
	
	void restoreTransactionsFinished()
	{
		Debug.Log("restoreTransactionsFinished");
		StoreKitListener.inventoryRestoreEvent -= restoreTransactionsFinished;	
		StoreKitListener.restoreFailsEvent -= restoreTransactionsFailed;
		UIController.GetInstance().UnloadMTX();
		UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_MTX_RESTORE_SUCCESSFUL", "STR_OK", null, DoneRestoreMTX);	
	}

	private void DoneRestoreMTX(bool value) {
		
	}
	
	private void DoResetGame(bool value) {
		if (value) {
			// Volumes and control settings are read before PlayerPrefs.DeleteAll and written back
			// afterwards, so they survive the reset while the other saved data and inventory are
			// cleared.
			float sfxvolume = SoundManager.GetSfxVolume();
			float musicvolume = SoundManager.GetMusicVolume();
			GameController.ControlsConfiguration controls = GameController.GetInstance().Controls;
			
			InventoryManager.GetInstance().ResetAll();
			GameController.GetInstance().GetPowerUpManager().ClearAllAvailable();
			
			PlayerPrefs.DeleteAll();
			StoreKitListener.Reset();
			CharacterManager.GetInstance().Reset();
			
			SoundManager.SetSfxVolume(sfxvolume);
			SoundManager.SetMusicVolume(musicvolume);
			GameController.GetInstance().Controls = controls;
		}
		
	}
	
	/// <summary>
	/// Navigation only; the back handler is detached in OnDestroy instead.
	/// </summary>
	private void CleanupAndMoveForward(string whereTo) {
		MoveForward(whereTo);
	}
	
	private void CleanupAndMoveBackward() {
		MoveBackward();
	}
	
	private void OnDestroy() {
		InputManager.backPressedEvent -= ActionBack;
	}
	
}
