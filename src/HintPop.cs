/*
 * Hint popup that offers the player three ways out of a stuck level: spend a Dynamite or StopTime
 * powerup, restart, or close. The powerup buttons check the inventory count first. With stock,
 * they trigger the powerup on the player and close the hint; without stock, they start a store
 * purchase instead. The purchase path stores the item name, shows the MTX overlay, subscribes to
 * both store result events and then buys. Whichever result arrives unsubscribes both handlers,
 * hides the overlay and shows a result popup. The back button is subscribed in Start and removed
 * in OnDestroy.
 */
using UnityEngine;
using System;

public class HintPop : MonoBehaviour
{
	public UILabel Message;
	public UILabel Title;
	public UILabel PowerupBlueLabel;
	public UILabel PowerupRedLabel;
	
	private string _purchaseItem;

    // Use this for initialization
    void Start ()
    {
		RefreshPowerUpsLabels();
		InputManager.backPressedEvent += ActionBack;
	}

	/// <summary>
	/// The blue label shows the StopTime count and the red label the Dynamite count. This is called
	/// again after a successful purchase so the counts reflect the new stock.
	/// </summary>
	private void RefreshPowerUpsLabels()
	{
        PowerupBlueLabel.text = InventoryManager.GetInstance().GetItemCount(TileId.StopTime).ToString();
        PowerupRedLabel.text = InventoryManager.GetInstance().GetItemCount(TileId.Dynamite).ToString();
	}

   	public void SetPopup()
   	{
	}
    
    void ActionNo()
    {
        UIController.GetInstance().UnloadHint();
    }

    void ActionBack()
    {
		FlurryListener.onHintPopEvent("Cancel");
        ActionNo();
    	UIController.GetInstance().UnloadHint();
    }

    void ActionPowerupRed()
    {
    	FlurryListener.onHintPopEvent("Dynamite");
        if (InventoryManager.GetInstance().GetItemCount(TileId.Dynamite) > 0)
        {
            GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.Dynamite);
            UIController.GetInstance().UnloadHint();
        }
        else
        {
            // Zero stock falls through to buying, and this plural name is what gets passed to the
            // store and to the analytics events.
            _setupForMTX("Dynamites");
        }
    }

    void ActionPowerupBlue()
    {
    	FlurryListener.onHintPopEvent("Freeze");
        if (InventoryManager.GetInstance().GetItemCount(TileId.StopTime) > 0)
        {
            GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.StopTime);
            UIController.GetInstance().UnloadHint();
        }
        else
        {
            _setupForMTX("Freezes");
        }
    }

    void ActionPowerupRestart()
    {
    	FlurryListener.onHintPopEvent("Restart");
        Controller.GetInstance().RestartLevel();
        UIController.GetInstance().UnloadHint();
    }
	
	void _setupForMTX(string item)
	{
		_purchaseItem = item;
        UIController.GetInstance().LoadMTX();
        // Subscribing before Purchase means a result raised during the Purchase call itself is
        // still handled.
        StoreKitListener.purchaseFailsEvent += PurchaseFailsDelegate;
        StoreKitListener.purchaseSucceedsEvent += PurchaseSucceedsDelegate;
        StoreKitListener.Purchase(item);
	}
	
	private void PurchaseSucceedsDelegate() 
	{
		// fires this event when purchases are complete!
		Debug.Log("Purchase was complete!");

		//purchase was successful, unregister for events
		StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;

		UIController.GetInstance().UnloadMTX();
		UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK");
        Controller.GetInstance().GetGameController().RefreshPowerUps();
        RefreshPowerUpsLabels();
        FlurryListener.onPurchaseComplete("Hint popup", _purchaseItem);
	}

	private void PurchaseFailsDelegate( bool cancelled, string error ) 
	{
		// failed only fires the event if purchasing fails somehow
		Debug.Log("Purchase failed!");

		//purchase failed, unregister for events
		StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;
	
		UIController.GetInstance().UnloadMTX();
		
		// An error text containing "cancel" in any letter case counts as a cancellation, even when
		// the store reported cancelled as false.
		if (error != null && error.ToLowerInvariant().Contains("cancel")) {
			cancelled = true;
		}

		if (cancelled) {
			UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_CANCELLED", "STR_OK");
			FlurryListener.onPurchaseFail("Hint popup", _purchaseItem, "Cancelled", null);
		}
		else {
			string message = Localization.Get("STR_PURCHASE_ERROR");
			if (error != null) {
				message = message + "\n" + error;
			}
			UIController.GetInstance().LoadPopup("STR_TRANSACTION", message, "STR_OK");
			FlurryListener.onPurchaseFail("Hint popup", _purchaseItem, "Error", error);
		}
	}
    
	void OnDestroy()
	{
		InputManager.backPressedEvent -= ActionBack;
	}

	public delegate void GenPopCallback(bool value);
}
