using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Popup for a locked cave: how to open it (the stars it needs, or its charm set and the pieces
/// collected) and, where the store sells its unlock, a buy button. Closes through
/// UIController.UnloadWorldInfo.
/// </summary>
public class WorldInfo : MonoBehaviour
{
	public UILabel Title;
	public UILabel Message;
	public UILabel Progress;
	public UISprite Icon;
	public UISprite CharacterImage;
	public ButtonPopup BuyButton;

	private CaveInfo _info;
	private WorldPanel _target;
	private string _productId;

	void Start()
	{
		InputManager.backPressedEvent += ActionBack;
	}

	void OnDestroy()
	{
		InputManager.backPressedEvent -= ActionBack;
		RemoveStoreKitCallbacks();
	}

	/// <summary>
	/// charmToUnlock is the charm set's id for a charm cave and null for a star cave; required and
	/// collected count charm pieces or stars accordingly. The cave's infoText is its how-to-open
	/// text, with {0} the number required and {1} the number collected.
	/// </summary>
	public void SetWorld(CaveInfo info, bool locked, string charmToUnlock, int required, int collected, WorldPanel target)
	{
		_info = info;
		_target = target;

		Title.text = Localization.Get(info.displayName);
		if (!string.IsNullOrEmpty(info.infoText)) {
			Message.text = string.Format(Localization.Get(info.infoText), required, collected);
		} else {
			Message.text = string.Empty;
		}
		Progress.text = collected.ToString() + "/" + required.ToString();

		if (charmToUnlock != null) {
			MysteryBox.CharmInfo charm = GachaManager.GetInstance().GetInfo(charmToUnlock);
			if (charm != null) {
				Icon.spriteName = charm.iconname;
			}
			_productId = StoreKitListener.GetCompletionIdentifierForCharm(charmToUnlock);
		} else {
			Icon.spriteName = "icn_star";
			_productId = StoreKitListener.GetUnlockIdentifierForWorld(info.name);
		}

		CharacterImage.enabled = !string.IsNullOrEmpty(info.charImage);
		if (CharacterImage.enabled) {
			CharacterImage.spriteName = info.charImage;
		}

		// Only a cave whose unlock (or charm set) the store sells can be bought open.
		bool forSale = locked && System.Array.IndexOf(StoreKitListener.ProductIDs, _productId) >= 0;
		BuyButton.gameObject.SetActive(forSale);
		if (forSale) {
			BuyButton.SetLabel(Localization.Get("STR_UNLOCK_NOW"));
			StoreKitListener.priceListSucceedsEvent += PricesReceivedEvent;
			StoreKitListener.priceListFailsEvent += PricesRequestFailed;
			StoreKitListener.GetPrices();
		}
	}

	void ActionOk()
	{
		Close();
	}

	void ActionBack()
	{
		Close();
	}

	/// <summary>
	/// The purchase handlers are added per attempt and both are removed by whichever result comes.
	/// </summary>
	void ActionBuy()
	{
		FlurryListener.onCaveBuyClicked(_info.name);
		UIController.GetInstance().LoadMTX();
		StoreKitListener.purchaseFailsEvent += PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent += PurchaseSucceedsDelegate;
		StoreKitListener.Purchase(_productId);
	}

	void Close()
	{
		RemoveStoreKitCallbacks();
		UIController.GetInstance().UnloadWorldInfo();
	}

	private void PricesReceivedEvent(Dictionary<string, string> list)
	{
		StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent -= PricesRequestFailed;

		// Price keys are the lower-case product ids.
		string price;
		if (list.TryGetValue(_productId.ToLowerInvariant(), out price)) {
			BuyButton.SetLabel(Localization.Get("STR_UNLOCK_NOW_FOR") + " " + price);
		}
	}

	private void PricesRequestFailed()
	{
		StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
	}

	private void PurchaseSucceedsDelegate()
	{
		StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;

		UIController.GetInstance().UnloadMTX();
		// The store has already opened the cave; the panel is shown open at once.
		if (_target != null) {
			_target.Unlock();
		}
		UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK", null, null);
		FlurryListener.onPurchaseComplete("World Info", _productId);
		Close();
	}

	private void PurchaseFailsDelegate(bool cancelled, string error)
	{
		StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;

		UIController.GetInstance().UnloadMTX();

		// A store error that mentions a cancel counts as cancelled.
		if (error != null && error.ToLowerInvariant().Contains("cancel")) {
			cancelled = true;
		}

		if (cancelled) {
			UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_CANCELLED", "STR_OK", null, null);
			FlurryListener.onPurchaseFail("World Info", _productId, "Cancelled", null);
		} else {
			string text = Localization.Get("STR_PURCHASE_ERROR");
			if (error != null) {
				text = text + "\n" + error;
			}
			UIController.GetInstance().LoadPopup("STR_TRANSACTION", text, "STR_OK", null, null);
			FlurryListener.onPurchaseFail("World Info", _productId, "Error", error);
		}
	}

	private void RemoveStoreKitCallbacks()
	{
		StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
		StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;
	}
}
