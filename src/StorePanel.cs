/*
 * Drives one store item: SetItem fills the labels, offer banner and preview texture, and shows
 * either a green price button or a red sold-out one. Selecting the item starts a purchase through
 * StoreKitListener with this panel subscribed to both outcome events. Whichever outcome arrives
 * unsubscribes both, closes the overlay and shows a popup. SetPrice replaces the price text when
 * the id matches, and OnDestroy unloads the preview texture.
 */
using UnityEngine;

public class StorePanel : MonoBehaviour 
{
	public UILabel Name;
	public	UILabel	Description;
	public	UILabel	Price;
	public	UITexture	Preview;
	public	UILabel OptionalLabel;
	public	UIWidget OptionalBanner;

	/// <summary>
	/// Kept so OnDestroy can unload it, and null until SetItem loads one.
	/// </summary>
	private Texture2D _texture;

	string	_mtxId;
	bool	_singlePurchase;
	bool	_purchased;

	void Awake()
	{
		_texture = null;
	}

	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
	
	
	void OnDestroy()
	{
		if (_texture != null)
		{
			Preview.mainTexture = null;
			Resources.UnloadAsset(_texture);
			_texture = null;
		}
	}

	public void SetItem(string mtxId, string name, string description, string file, string price, string optional, int value, bool singlePurchase, bool purchased)
	{
		// Only a single-purchase item that is already purchased counts as not buyable, so a
		// repeatable pack with purchased true still shows a price.
		bool buyable = !(singlePurchase && purchased);

		_singlePurchase = singlePurchase;
		_purchased = purchased;
		_mtxId = mtxId;

		Name.text = Localization.Get(name);
		Description.text = Localization.Get(description);
		
		if (buyable)
		{
			ButtonPopup button = Price.GetComponentInParent<ButtonPopup>();
			button.SetType(ButtonPopup.ButtonType.GREEN);
			Price.text = price;
		}
		else
		{
			SetAsSoldOut();
		}

		if (optional != null)
		{
			// A negative value means there is no number; with 40, string.Format receives "40" as
			// its first argument.
			if (value >= 0)
			{
				OptionalLabel.text = string.Format(Localization.Get(optional), value.ToString());
			}
			else
			{
				OptionalLabel.text = Localization.Get(optional);	
			}
			
			OptionalBanner.gameObject.SetActive(true);
		}
		else
		{
			OptionalBanner.gameObject.SetActive(false);
		}
		
		// The path depends on the current resolution folder, the same way the title logo is
		// chosen.
		_texture = (Texture2D)Resources.Load("UI/Preview/" + ResolutionSwitchController.GameResolution + "/" + file, typeof(Texture2D));
		
		Preview.mainTexture = _texture;
	}
	
	public void ActionSelectItem()
	{
		// A purchased item plays the locked sound and starts no purchase.
		if (_purchased)
		{
			SoundManager.PlaySfx("UI/SFX/Locked");
			return;
		}
		
		// IF the item has bought -> skip 
		SoundManager.PlaySfx("UI/SFX/Select");

		UIController.GetInstance().LoadMTX();

		// Handlers are attached on each tap, and each outcome handler removes both, which keeps
		// them balanced for one purchase at a time.
		StoreKitListener.purchaseFailsEvent += PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent += PurchaseSucceedsDelegate;

		StoreKitListener.Purchase(_mtxId);
	}

	private void PurchaseSucceedsDelegate()
	{
		Debug.Log("Purchase was complete!");

		StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;

		UIController.GetInstance().UnloadMTX();
		UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK", null, null);

		// If we've finished buying the products, tell every one of our UI components 'bout the new inventory.
		UIRoot.Broadcast("OnUpdateInventory");

		// Only single-purchase items turn sold out, while repeatable ones stay buyable.
		if (_singlePurchase)
		{
			_purchased = true;
			SetAsSoldOut();
		}

        FlurryListener.onPurchaseComplete("Store", _mtxId);
	}

	private void PurchaseFailsDelegate(bool cancelled, string error)
	{
		Debug.Log("Purchase failed!");

		StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;

		UIController.GetInstance().UnloadMTX();

		// Little workaround for iOS : even on cancell, the error reports a failed purchase.
		if (error != null && error.ToLowerInvariant().Contains("cancel"))
		{
			cancelled = true;
		}

		if (cancelled)
		{
			UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_CANCELLED", "STR_OK", null, null);
            FlurryListener.onPurchaseFail("Store", _mtxId, "Cancelled", null);
		}
		else
		{
			string text = Localization.Get("STR_PURCHASE_ERROR");
			if (error != null)
			{
				// The raw error is added on a new line below the localized message.
				text = text + "\n" + error;
			}
			
			UIController.GetInstance().LoadPopup("STR_TRANSACTION", text, "STR_OK", null, null);
            FlurryListener.onPurchaseFail("Store", _mtxId, "Error", error);
		}
	}

	public void SetPrice(string mtxId, string price)
	{
		// Ids are compared without regard to case, and a purchased panel keeps its sold-out text.
		if ((_purchased == false) && (mtxId.ToLowerInvariant() == _mtxId.ToLowerInvariant()))
		{
			Price.text = price;
		}
	}

	private	void	SetAsSoldOut()
	{
		ButtonPopup button = Price.GetComponentInParent<ButtonPopup>();
		button.SetType(ButtonPopup.ButtonType.RED);
		
		button.Refresh();
		Price.text = Localization.Get("STR_SOLD_OUT");
	}

}
