/*
 * Builds the store screen: Start clones one prefab into fifteen store panels in a scrolling grid,
 * each with a "?" price, then asks StoreKitListener for real prices. When the price list arrives,
 * every panel is offered every received product id and price, and each panel keeps only the one
 * matching its own id. If the request fails, a popup appears, and dismissing it leaves the screen.
 * Both price handlers unsubscribe from both events, so only the first outcome is handled, while
 * Update keeps the left and right scroll arrows in step with the horizontal scroll bar.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenStore : ScreenBase 
{
	public UIGrid ScrollContent;
	public	UIScrollView ScrollView;
	public	UISprite Scrim;
	public	UISprite LeftArrow;
	public	UISprite RightArrow;
	
	/// <summary>
	/// Loaded once in Start and cloned by AddItem, so it must be set before any AddItem call.
	/// </summary>
	GameObject _prefab;
	GameObject[] _panels;

	void Start()
	{
		// Initialize panels
		_prefab = (GameObject)Resources.Load("UI/Prefabs/Store Container", typeof(GameObject));
		// The size must match the fifteen AddItem calls below, because PricesReceivedEvent reads
		// the StorePanel of every slot.
		_panels = new GameObject[15];

		// The scrim is shown only while the controller reports the game as paused.
		Scrim.enabled = UIController.GetInstance().InPause();

		// This is the only single-purchase entry, and its purchased flag comes from
		// StoreKitListener.TurnOffAds, so the panel shows as sold out once ads are already off.
		_panels[0] = AddItem("TurnOffAds", "STR_STORE_TURN_OFF_ADS", "store_item_no_ads", null, -1, true, StoreKitListener.TurnOffAds);

		// Discounted entries pass a format key and a number; here StorePanel.SetItem formats 40
		// into STR_PERCENT_OFF, while entries with null and -1 get no banner.
		_panels[1] = AddItem("Pack_Starter", "STR_STORE_STARTER_PACK", "store_item_starter_pack", "STR_PERCENT_OFF", 40, false, false);
		_panels[2] = AddItem("Pack_Large", "STR_STORE_LARGE_PACK", "store_item_monster_pack", "STR_PERCENT_OFF", 50, false, false);

		_panels[3] = AddItem("Dynamites", "STR_STORE_DYNAMITES", "power-up_dynamite", null, -1, false, false);
		_panels[4] = AddItem("FreeFloats", "STR_STORE_SPYGLASSES", "power-up_freefloat", null, -1, false, false);
		_panels[5] = AddItem("Freezes", "STR_STORE_FREEZES", "power-up_freeze", null, -1, false, false);
		_panels[6] = AddItem("ScoreX2s", "STR_STORE_X2S", "power-up_x2", null, -1, false, false);

		_panels[7] = AddItem("Premium_Small", "STR_STORE_PREMIUM_SMALL", "store_item_goldbar_small", null, -1, false, false);
		_panels[8] = AddItem("Premium_Medium", "STR_STORE_PREMIUM_MEDIUM", "store_item_goldbar_medium", "STR_PERCENT_OFF", 30, false, false);
		_panels[9] = AddItem("Premium_Large", "STR_STORE_PREMIUM_LARGE", "store_item_goldbar_large", "STR_PERCENT_OFF", 50, false, false);
		_panels[10] = AddItem("Premium_XLarge", "STR_STORE_PREMIUM_XLARGE", "store_item_goldbar_xlarge", "STR_PERCENT_OFF", 60, false, false);
		
		_panels[11] = AddItem("Gacha_Small", "STR_STORE_CHESTS_SMALL", "store_item_treasure_small", "STR_PERCENT_OFF", 25, false, false);
		_panels[12] = AddItem("Gacha_Medium", "STR_STORE_CHESTS_MEDIUM", "store_item_treasure_medium", "STR_PERCENT_OFF", 40, false, false);
		_panels[13] = AddItem("Gacha_Large", "STR_STORE_CHESTS_LARGE", "store_item_treasure_large", "STR_PERCENT_OFF", 45, false, false);
		_panels[14] = AddItem("Gacha_XLarge", "STR_STORE_CHESTS_XLARGE", "store_item_treasure_xlarge", "STR_PERCENT_OFF", 60, false, false);

		// The grid is laid out only after all children exist, then the scroll view goes back to
		// its start so the bar begins at its left end.
		ScrollContent.Reposition();
		ScrollView.ResetPosition();

		// Only show the buying dialog if we are not in dev mode
		if (StoreKitListener.IsImplemented())
		{
			// Whichever price handler runs later closes this overlay with UnloadMTX.
			UIController.GetInstance().LoadMTX();
		}

		// Request the prices
		StoreKitListener.priceListSucceedsEvent += PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent += PricesRequestFailed;
		
		StoreKitListener.GetPrices();


		InputManager.backPressedEvent += ActionBack;
	}

	void Update() 
	{
		UpdateScrollButtons();
	}

	/// <summary>
	/// Clones the prefab under the grid and fills its StorePanel; the description key is the name
	/// key plus "_DESC" (for example STR_STORE_DYNAMITES_DESC), and the price stays "?" until
	/// SetPrice replaces it.
	/// </summary>
	GameObject AddItem(string mtxId, string name, string file, string optional, int value, bool singlePurchase, bool purchased)
	{
		GameObject obj = NGUITools.AddChild(ScrollContent.gameObject, _prefab);
		StorePanel panel = obj.GetComponent<StorePanel>();
		
		panel.SetItem(mtxId, name, name + "_DESC", file, "?", optional, value, singlePurchase, purchased);
		
		return obj;
	}

	public void ActionBack()
	{
		MoveBackward();
	}

	/// <summary>
	/// Every key is tried on all fifteen panels, and SetPrice ignores ids that are not the panel's
	/// own, so products missing from the list leave their panel at "?".
	/// </summary>
	private void PricesReceivedEvent(Dictionary<string,string> list)
	{
		Debug.Log("PricesReceivedEvent: total products received: " + list.Count);

		// Just to be safe, let's stop listening to the events to be sure there are no
		// weird bugs out there.
		StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent -= PricesRequestFailed;

		// Assign the prices to the panels
		foreach(string k in list.Keys)
		{
			for(int i = 0; i < _panels.Length; ++i)
			{
				StorePanel p = _panels[i].GetComponent<StorePanel>();
				p.SetPrice(k, list[k]);
			}
		}

		UIController.GetInstance().UnloadMTX();
	}

	private void PricesRequestFailed()
	{
		// If the prices failed to arrive, exit the store, display a warning
		// and redirect to the main menu. 

		Debug.Log("PricesReceivedEvent: failed ");

		StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
		
		UIController.GetInstance().UnloadMTX();
		// The popup's callback is ForceExitStore, which leaves the store the same way the back
		// button does.
		UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_STORE_ERROR", "STR_OK", null, ForceExitStore);
	}
	
	private void ForceExitStore(bool value)
	{
		ActionBack();
	}
	
	/// <summary>
	/// The arrows hide near either end of the scroll range: at 0.03 only the right arrow shows, at
	/// 0.97 only the left, and anywhere between 0.05 and 0.95 both show.
	/// </summary>
	public void UpdateScrollButtons()
	{
		UIScrollBar bar = ScrollView.horizontalScrollBar as UIScrollBar;
		LeftArrow.enabled = bar.value > 0.05f;
		RightArrow.enabled = bar.value < 0.95f;
	}

	/// <summary>
	/// Only the back handler is removed here; the price handlers remove themselves when either one
	/// runs.
	/// </summary>
	void OnDestroy()
	{
		InputManager.backPressedEvent -= ActionBack;
	}
}
