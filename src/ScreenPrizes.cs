/*
 * Prizes screen that logs being opened, routes the back button to MoveBackward while it exists and
 * offers a route to the store.
 */
using UnityEngine;

public class ScreenPrizes : ScreenBase {
	private void Start() {
		FlurryListener.onPrizesOpen();
		InputManager.backPressedEvent += ActionBack;
	}
	
	public void ActionBack() {
		MoveBackward();
	}
	
	public void ActionStore() {
		MoveForward("store");
	}
	
	private void OnDestroy() {
		InputManager.backPressedEvent -= ActionBack;
	}
}
