/*
 * Continue popup after a level is lost: spending 10 premium items resumes play, and without enough
 * items it fetches store prices and offers to buy more. Each store request is bracketed by LoadMTX
 * and UnloadMTX and adds a pair of handlers, and whichever handler runs removes both, so one reply
 * is handled once. Every purchase popup ends in PurchaseComplete, which retries ActionContinue
 * with the updated count. Quit, restart and continue each log the player's tile, cave and level
 * before calling MoveForward with a matching key.
 */
using UnityEngine;
using System.Collections.Generic;

public class Continue : ScreenBase
{
    /// <summary>
    /// Premium items spent per continue; the same value is shown in Cost and used in the purchase
    /// prompt.
    /// </summary>
    private const int CostOfContinue = 10;

    public UILabel Cost;
    public UILabel Title;
    public UILabel Message;
    public UILabel Inventory;

    private string _purchaseItem = null;
    private string _purchaseText = null;

    private void Start( )
    {
        // Paired with the removal in OnDestroy, so the static event stops calling this screen once
        // it is gone.
        InputManager.backPressedEvent += ActionBack;
    }

    /// <summary>
    /// died is true for a death with time left (crushed, an enemy, a blast); only running out of
    /// time gets the out-of-time title.
    /// </summary>
    public void SetCauseOfDeath( bool died )
    {
        Cost.text = CostOfContinue.ToString();
        Title.text = Localization.Get(died ? "STR_CONTINUE" : "STR_CONTINUE_OUT_OF_TIME");
        Message.text = Localization.Get("STR_CONTINUE_WITH_MORE_TIME");
        // Shows the premium count at the time of this call; PurchaseSucceedsDelegate updates it
        // later.
        Inventory.text = InventoryManager.GetInstance().GetItemCount(TileId.Premium).ToString();
    }

    private void ActionBack( )
    {
        Controller currController = GetController();
        TilePlayer player = currController.GetGameController().GetPlayer();
        IntVector2 gridPos = player.tileGridPosition;
        FlurryListener.onLevelQuit(currController.GetGameController().GetLevel().name,
                                   gridPos.x, gridPos.y, currController.GetCave(), currController.GetLevel());
        MoveForward("quit");
    }

    private void ActionRestart( )
    {
        Controller currController = GetController();
        GameController currGameController = currController.GetGameController();
        TilePlayer player = currGameController.GetPlayer();
        IntVector2 gridPos = player.tileGridPosition;
        FlurryListener.onLevelFail(currGameController.GetLevel().name, "Restart from Continue Popup", gridPos.x, gridPos.y, currController.GetCave(), currController.GetLevel());
        MoveForward("restart");
    }

    private void ActionContinue( )
    {
        if (InventoryManager.GetInstance().GetItemCount(TileId.Premium) >= CostOfContinue) {
            // The inventory is saved right after the spend, before this screen moves on.
            InventoryManager.GetInstance().ConsumeItem(TileId.Premium, CostOfContinue);
            InventoryManager.GetInstance().SaveInventory();
            Controller currController = GetController();
            TilePlayer player = currController.GetGameController().GetPlayer();
            IntVector2 gridPos = player.tileGridPosition;
            FlurryListener.onLevelContinue(currController.GetGameController().GetLevel().name,
                                           gridPos.x, gridPos.y, currController.GetCave(), currController.GetLevel());
            MoveForward("continue");
        } else {
            // Short on premium: with 7 of 10, for example, no items are taken and the store path
            // starts.
            NoContinueInventory();
        }
    }

    private void NoContinueInventory( )
    {
        UIController.GetInstance().LoadMTX();
        StoreKitListener.priceListSucceedsEvent += PricesReceivedEvent;
        StoreKitListener.priceListFailsEvent += PricesRequestFailed;
        _purchaseItem = "Premium_Small";
        StoreKitListener.GetPrices();
    }

    private void PricesReceivedEvent(Dictionary<string, string> list)
    {
        StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
        StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
        UIController.GetInstance().UnloadMTX();
        
        string message = Localization.Get("STR_NO_PREMIUM_DESC");
        string product = _purchaseItem;
        // Price keys are looked up in lower case, so Premium_Small becomes premium_small; the
        // dictionary indexer throws KeyNotFoundException if the list lacks that key.
        product = _purchaseItem.ToLowerInvariant();
        // The localized text's first placeholder gets the cost and its second gets the store price
        // text.
        message = string.Format(message, CostOfContinue.ToString(), list[product]);
        // Yes leads to Purchase(true); No closes the popup and leaves this screen as it was.
        UIController.GetInstance().LoadPopup("STR_NO_PREMIUM", message, "STR_YES", "STR_NO", Purchase);
    }

    private void PricesRequestFailed( )
    {
        Debug.Log("PricesReceivedEvent: failed ");
        StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
        StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
        UIController.GetInstance().UnloadMTX();
    }

    private void Purchase( bool value )
    {
        if (value) {
            _setupForMTX(_purchaseItem);
        } else {
        }
    }
   
    private void _setupForMTX( string item )
    {
        _purchaseItem = item;
        UIController.GetInstance().LoadMTX();

        StoreKitListener.purchaseFailsEvent += PurchaseFailsDelegate;
        StoreKitListener.purchaseSucceedsEvent += PurchaseSucceedsDelegate;
        // The outcome arrives through one of the two handlers just added.
        StoreKitListener.Purchase(item);
    }

    private void PurchaseSucceedsDelegate( )
    {
        Debug.Log("Purchase was complete!");
        StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
        StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;
        UIController.GetInstance().UnloadMTX();
        UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK", null, PurchaseComplete);
        
        Inventory.text = InventoryManager.GetInstance().GetItemCount(TileId.Premium).ToString();
        
        // Flurry - Purchase complete event
        FlurryListener.onPurchaseComplete("HUD", _purchaseItem);
    }

    // might be cancel or error
    private void PurchaseFailsDelegate( bool cancelled, string error )
    {
        Debug.Log("Purchase failed!");
        StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
        StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;
        UIController.GetInstance().UnloadMTX();
        
        // An error text containing "cancel" in any letter case is handled as a cancel even when
        // the flag is false.
        if (error != null && error.ToLowerInvariant().Contains("cancel")) {
            cancelled = true;
        }
        
        if (cancelled) { // Cancel
            UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_CANCELLED", "STR_OK", null, PurchaseComplete);
            // Flurry - Purchase fail event
            FlurryListener.onPurchaseFail("HUD", _purchaseItem, "Cancelled", null);
        } else { // Error
            string message = Localization.Get("STR_PURCHASE_ERROR");
            if (error != null) {
                // Appends the raw store error on a new line under the localized message.
                message += "\n" + error;
            }
            UIController.GetInstance().LoadPopup("STR_TRANSACTION", message, "STR_OK", null, PurchaseComplete);
            FlurryListener.onPurchaseFail("HUD", _purchaseItem, "Error", error);
        }  
    }

    private void PurchaseComplete( bool value )
    {
        // Rechecks the count: after a purchase that brings enough items it continues, and while
        // still short, for example after a cancel, it starts the price request and the offer
        // again.
        ActionContinue();
    }

    private void OnDestroy( )
    {
        InputManager.backPressedEvent -= ActionBack;
    }
}
