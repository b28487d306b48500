/*
 * Builds the level list for the current world. Start loads the level-container prefab, adds one
 * panel per level under the grid and decides for each panel whether it is locked, using star
 * counts and the world's lock and purchase state. For a paid world that is not yet bought, it
 * shows the buy panel with three preview images and requests prices. Otherwise, above a star
 * threshold, it shows a bottom banner ad. Every exit goes through a Cleanup method that detaches
 * the back-button and price handlers and removes the ad before it navigates.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenLevelSelect : ScreenBase {	
	public UIGrid ScrollContent;
	public Transform BuyPanel;
	public UILabel BuyLabel;
	public UILabel WorldLabel;
	public UILabel UnlockButtonLabel;
	public UITexture Preview1;
	public UITexture Preview2;
	public UITexture Preview3;
	public UIWidget GachaButton;
	public UIWidget CharacterButton;
	public UIWidget StoreButton;
	
	/// <summary>
	/// Level flow of the current world, read once in Start; its level count sizes _panels and its
	/// name keys world, price and purchase lookups.
	/// </summary>
	private LevelFlow _info;
	private GameObject _prefab;
	/// <summary>
	/// One instantiated level container per level, indexed by level number; SetPanel reads a panel
	/// by that index.
	/// </summary>
	private GameObject[] _panels;
	
	/// <summary>
	/// Appended to both unlock-button localization keys, so one suffix selects matching variants of
	/// the plain and priced texts.
	/// </summary>
	private static string UnlockTextSuffix = string.Empty;
	
	private void Start() {
		_prefab = (GameObject)Resources.Load("UI/Prefabs/Level Container", typeof(GameObject));
		_info = GetController().GetLevelFlow();
		_panels = new GameObject[_info.GetNumLevels()];
		
		WorldsInfo worlds = WorldsInfo.Load();
		CaveInfo info = worlds.GetCaveInfo(_info.name);
		// A trial world is one whose cave type is a paid unlock and which has not been purchased;
		// SetPanel locks its levels from index 3 onward.
		bool isTrialWorld = CaveInfo.IsPaidUnlock(info.type) && !WorldsInfo.IsPurchased(_info.name);
		// A purchase overrides the world's own lock.
		bool isLocked = worlds.IsLocked(_info.name) && !WorldsInfo.IsPurchased(_info.name);
		
		WorldLabel.text = Localization.Get(info.displayName);
		for (int i=0; i<_panels.Length; i++) {
			_panels[i] = NGUITools.AddChild(ScrollContent.gameObject, _prefab);
			// Must run after the assignment above, because SetPanel fetches the LevelPanel from
			// _panels[i].
			SetPanel(i, isLocked, isTrialWorld);
		}
		
		// BuyPanel is optional; when it is absent, neither the buy UI nor the banner ad is shown.
		if (BuyPanel != null) {
			BuyPanel.gameObject.SetActive(isTrialWorld);
			if (isTrialWorld) {
				Preview1.alpha = 0.0f;
				Preview2.alpha = 0.0f;
				Preview3.alpha = 0.0f;

				// The resolution folder sits between the fixed prefix and each image name, and
				// previewImages needs at least three entries.
				string directory = "UI/Preview/" + ResolutionSwitchController.GameResolution + "/";
				
				Preview1.mainTexture = (Texture2D)Resources.Load(directory + _info.previewImages[0], typeof(Texture2D));
				Preview2.mainTexture = (Texture2D)Resources.Load(directory + _info.previewImages[1], typeof(Texture2D));
				Preview3.mainTexture = (Texture2D)Resources.Load(directory + _info.previewImages[2], typeof(Texture2D));
				
				BuyLabel.text = Localization.Get(_info.previewText);
				UnlockButtonLabel.text = Localization.Get("STR_UNLOCK_NOW" + UnlockTextSuffix);
				
				// Both price handlers are attached before GetPrices is called, so a response
				// raised during that call is still handled.
				StoreKitListener.priceListSucceedsEvent += PricesReceivedEvent;
				StoreKitListener.priceListFailsEvent += PricesRequestFailed;
				StoreKitListener.GetPrices();
			} else {
				// The banner ad appears only for non-trial worlds and only once the player has at
				// least MIN_STARS_FOR_ADS stars.
				if (GetController().StarsCollected >= FlurryListener.MIN_STARS_FOR_ADS) {
					FlurryListener.AllowAds();
					FlurryListener.fetchAndDisplayAd("BD Banner - Android", AdLocation.BannerBottom);	
				}
			}
		}
		
		// Runs after every panel has been added, so the grid lays out the complete list.
		ScrollContent.Reposition();
		
		// The tweens on the gacha and character buttons are enabled to draw attention when tokens
		// or a new character are available.
		if (GachaManager.GetInstance().TotalTokens() > 0) {
			GachaButton.gameObject.GetComponent<TweenRotation>().enabled = true;
			GachaButton.gameObject.GetComponent<TweenScale>().enabled = true;
		}
		if (CharacterManager.GetInstance().NewCharacterAvailable) {
			CharacterButton.gameObject.GetComponent<TweenRotation>().enabled = true;
			CharacterButton.gameObject.GetComponent<TweenScale>().enabled = true;
		}
		
		// Paired with the unsubscribe at the start of each Cleanup method.
		InputManager.backPressedEvent += ActionBack;
	}
	
	public void ActionLevelSelect(int level) {
		// The chosen level is stored on the controller before the fade, so the game screen loaded
		// afterwards uses it.
		GetController().SetLevel(level);
		CleanupAndStartGame();
	}
	
	public void ActionBack() {
		CleanupAndMoveBackward();
	}
	
	public void ActionOptions() {
		CleanupAndMoveForward("options");
	}
	
	public void ActionCharacter() {
		CleanupAndMoveForward("character");
	}

	public void ActionGacha() {
		CleanupAndMoveForward("gacha");
	}
	
	public void ActionStore() {
		CleanupAndMoveForward("store");
	}
	
	public void ActionStats() {
		CleanupAndMoveForward("stats");
	}
		
	/// <summary>
	/// Shows the MTX overlay and attaches both purchase handlers. Whichever handler fires detaches
	/// both of them and unloads the overlay.
	/// </summary>
	public void ActionBuyWorld() {
		UIController.GetInstance().LoadMTX();
		StoreKitListener.purchaseFailsEvent += WorldPurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent += WorldPurchaseSucceedsDelegate;
		StoreKitListener.Purchase(StoreKitListener.GetPurchaseIdentifierForWorld(_info.name));
	}
	
	private void WorldPurchaseSucceedsDelegate(){
		Debug.Log("Purchase was complete!");
		StoreKitListener.purchaseFailsEvent -= WorldPurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent -= WorldPurchaseSucceedsDelegate;
		UIController.GetInstance().UnloadMTX();
		
		BuyPanel.gameObject.SetActive(false);
		// Panel 3 is the first level a trial world locks; it is rebuilt as unlocked and not trial.
		SetPanel(3, false, false);
		UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK");
		
		FlurryListener.onPurchaseComplete("Level Select", StoreKitListener.GetPurchaseIdentifierForWorld(_info.name));
	}
	
	private void WorldPurchaseFailsDelegate(bool cancelled, string error){
		Debug.Log("Purchase failed!");
		StoreKitListener.purchaseFailsEvent -= WorldPurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent -= WorldPurchaseSucceedsDelegate;
		UIController.GetInstance().UnloadMTX();
		
		// An error text containing "cancel" in any letter case is treated as a cancellation even
		// when the flag says otherwise.
		if (error != null && error.ToLowerInvariant().Contains("cancel")){
			cancelled = true;
		}

		if (cancelled){
			UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_CANCELLED", "STR_OK");
			FlurryListener.onPurchaseFail("Level Select", StoreKitListener.GetPurchaseIdentifierForWorld(_info.name), "Cancelled");	
		} else {
			// The localized error message is followed by the raw error text on a new line, when
			// one is given.
			string message = Localization.Get("STR_PURCHASE_ERROR");
			if (error != null){
				message += "\n" + error;
			}
			UIController.GetInstance().LoadPopup("STR_TRANSACTION", message, "STR_OK");
			FlurryListener.onPurchaseFail("Level Select", StoreKitListener.GetPurchaseIdentifierForWorld(_info.name), "Error", error);	
		}
		
	}

	private int GetNumStars(int levelIndex) {
		return GetController().GetLevelFlow().GetNumStars(levelIndex);
	}
	
	// Callback received to prices request
	private void PricesReceivedEvent(Dictionary<string, string> list)
	{
		// Both price handlers are detached on the first response, so a price list is handled only
		// once.
		StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
		UIController.GetInstance().UnloadMTX();
		
		// Get btn price from identifier
		string productName = StoreKitListener.GetPurchaseIdentifierForWorld(_info.name);
		
		// The price dictionary is indexed by the lowercased identifier, and the indexer below
		// requires that key to be present.
		productName = productName.ToLowerInvariant();

		UnlockButtonLabel.text = Localization.Get("STR_UNLOCK_NOW_FOR" + UnlockTextSuffix) + " " + list[productName];
		Debug.Log("PricesReceivedEvent: success. Label Text: " + UnlockButtonLabel.text);
	}
	
	void PricesRequestFailed()
	{
		Debug.Log("PricesReceivedEvent: failed " + "");
		StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
		UIController.GetInstance().UnloadMTX();
	}
	
	private void RemoveAd() {
		FlurryListener.DisallowAds();
		FlurryListener.removeAd("BD Banner - Android");
	}
	
	private void RemoveStoreKitCallbacks() {
		StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
	}
	
	public void StartLoadingGame() {
		MoveForward("game");
	}
	
	/// <summary>
	/// The fade calls StartLoadingGame when it finishes, which moves to the "game" screen.
	/// </summary>
	private void CleanupAndStartGame() {
		InputManager.backPressedEvent -= ActionBack;
		RemoveStoreKitCallbacks();
		RemoveAd();
		UIController.GetInstance().FadeToBlack(StartLoadingGame);
	}
	
	private void CleanupAndMoveForward(string whereTo) {
		InputManager.backPressedEvent -= ActionBack;
		RemoveStoreKitCallbacks();
		RemoveAd();
		MoveForward(whereTo);
	}
	
	private void CleanupAndMoveBackward() {
		InputManager.backPressedEvent -= ActionBack;
		RemoveStoreKitCallbacks();
		RemoveAd();
		MoveBackward();
	}
	
	/// <summary>
	/// A level is unlocked if it is the first level of an unlocked world, or has stars, or the
	/// level before it has stars. For example, with stars [3,1,0,0], level 2 is unlocked by level
	/// 1's star and level 3 stays locked.
	/// </summary>
	private void SetPanel(int i, bool worldIsLocked, bool isTrialWorld) {
		bool locked = true;
		bool isNewSpecial = false;
		
		LevelPanel panel = _panels[i].GetComponent<LevelPanel>();
		
		panel.SetParent(this);
		
		if ((i == 0) && !worldIsLocked) {
			locked = false;
		} else if (GetNumStars(i) > 0) {
			locked = false;
		} else if (GetNumStars(i-1) > 0) {
			locked = false;
		}
		
		// For a trial world, index 3 and above is forced locked and marked special, whatever the
		// star counts.
		if (i >= 3 && isTrialWorld) {
			locked = true;
			isNewSpecial = true;
		}
		
		panel.SetLevel(i, GetNumStars(i), locked, isNewSpecial);
	}
}
