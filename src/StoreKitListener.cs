/*
 * Connects the game to the IAP store plugin. Awake loads the saved ad-free flag, subscribes to the
 * billing-support events, initialises the plugin and requests prices. Prices arrive in
 * productListReceivedEvent, are cached in _itemList and sent out through priceListSucceedsEvent.
 * Purchase stores the id in _currentPurchase and routes it to the consumable or non-consumable
 * call; purchaseResult then either grants the item or raises purchaseFailsEvent. Restoring asks
 * for product data again and grants every owned Android item, and GrantPurchase picks a handler by
 * id prefix, so ids must keep the prefixes below.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class StoreKitListener : MonoBehaviour 
{
	// Events.
	public delegate void PurchaseSucceedsDelegate();
	public delegate void PurchaseFailsDelegate(bool cancelled, string error);
	public delegate void PriceListSucceedsDelegate(Dictionary<string, string> dictionary);
	public delegate void PriceListFailsDelegate();
	public delegate void InventoryRestoreDelegate();
	
	/// <summary>
	/// These events are static and shared by every caller. Each raise below is guarded by a null
	/// check, because an event with no subscribers is null.
	/// </summary>
	public static event PurchaseSucceedsDelegate purchaseSucceedsEvent;
	public static event PurchaseFailsDelegate purchaseFailsEvent;
	public static event PriceListSucceedsDelegate priceListSucceedsEvent;
	public static event PriceListFailsDelegate priceListFailsEvent;
	public static event InventoryRestoreDelegate inventoryRestoreEvent;
	public static event Action<string> restoreFailsEvent;

	// Product Identifiers
	private const string WorldPurchasePrefix = "Cave_";
	/// <summary>
	/// GrantPurchase tests these prefixes with case-sensitive StartsWith, so the entries in
	/// ProductIDs must match their casing exactly.
	/// </summary>
	private const string WorldUnlockPrefix = "Unlock_";
	private const string TreasureChestPrefix = "Gacha_";
	private const string PremiumCurrencyPrefix = "Premium_";
	private const string CollectionCompletePrefix = "Complete_";
	private const string PackPrefix = "Pack_";
	
	/// <summary>
	/// The number of each powerup granted by a single powerup purchase and by the starter pack; the
	/// large pack grants four times this.
	/// </summary>
	public  const int powerupsPerPack = 5;
	
	// Data
	public static string[] ProductIDs = new string[]
	{
		// Packs
		"Pack_Starter",
		"Pack_Large",
		// Powerups
		"Dynamites",
		"FreeFloats",
		"Freezes",
		"ScoreX2s",
		// Chests
		"Gacha_Single",
		"Gacha_Small",
		"Gacha_Medium",
		"Gacha_Large",
		"Gacha_XLarge",
		// Unlocks
		"Unlock_BigStoneDragon",
		"Unlock_BoulderMountain",
		"Unlock_JapaneseGarden",
		"Unlock_MineAllMine",
		"Unlock_OniDemons",
		"TurnOffAds",
		// Premium
		"Premium_Small",
		"Premium_Medium",
		"Premium_Large", 
		"Premium_XLarge",
		// Component Bundles
		"Complete_Charm_Pumpkin",
		"Complete_Charm_Ghost",
		// Independent Pack
		"Cave_NightOfTheNinja", 
		"Cave_8bit", 
		"Cave_BoulderDash", 
		"Cave_CritterCreek", 
		"Cave_ShadesOfGray",
		"Cave_LiepasWorld",
	};
	
	/// <summary>
	/// Maps store product id to price string and is filled by productListReceivedEvent. Once it is
	/// non-empty, GetPrices replays it instead of querying the store. It is created in Awake, so
	/// GetPrices depends on Awake having run first.
	/// </summary>
	private static Dictionary<string, string> _itemList;

	/// <summary>
	/// Prefixes or whole ids of items bought as consumables. IsConsumable matches with StartsWith,
	/// so an entry like Gacha_ covers every chest size.
	/// </summary>
	private static readonly string[] ConsumableList = new string[]
	{
		"Gacha_",
		"Pack_",
		"Premium_",
		"Dynamites",
		"Freezes",
		"ScoreX2s",
		"FreeFloats",
	};

	// Google Play license key
	private const string GoogleLicenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	
	/// <summary>
	/// Set only by the billing-support events. It stays false until billingSupportedEvent fires,
	/// and while false CanMakePayments blocks both price requests and purchases.
	/// </summary>
	private static bool _billingSupported = false;
	/// <summary>
	/// The id of the purchase in flight. purchaseResult carries no id, so purchaseSuccessful reads
	/// the item to grant from here. Only one purchase is tracked: calling Purchase again before the
	/// result arrives overwrites it.
	/// </summary>
	private static string _currentPurchase = null;
	private static bool _turnOffAds = false;
	
	/// <summary>
	/// Ad-free state, loaded from PlayerPrefs in Awake and set by a TurnOffAds purchase or restore.
	/// </summary>
	public static bool TurnOffAds
	{
		get
		{
			return _turnOffAds;
		}
	}
	
	// Ahh, the old dirty debug logging hack.
	private static void DebugLogging(string message)
	{
	}

	// Use this for initialization
	void Awake()
	{
		// Get player preferences.
		_turnOffAds = (PlayerPrefs.GetInt("TurnOffAds") == 1);
		
		// Subscribe to events.
		GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
		GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;

		// Initialize.
		IAP.init(GoogleLicenseKey);

		// Reset item list.
		_itemList = new Dictionary<string, string>();
		
		// GetPrices runs right after init. If billing support has not been reported by then,
		// CanMakePayments is false and priceListFailsEvent fires instead of a store request.
		GetPrices();
	}
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	public static bool IsImplemented()
	{
		return true;
	}
	
	/// <summary>
	/// Prices come back through events, not a return value. A cached list is re-sent at once;
	/// otherwise the store is queried and productListReceivedEvent answers later, or
	/// priceListFailsEvent fires when billing is unsupported.
	/// </summary>
	public static void GetPrices()
	{
		DebugLogging("Get Catalog");
		if (_itemList.Count > 0)
		{
			// Repeat event call (for gacha, which checks for "broken" yogh prices).
			if (priceListSucceedsEvent != null)
			{
				priceListSucceedsEvent(_itemList);
			}
			return;
		}
		
		if (CanMakePayments())
		{
			// The Google Play ids are lowercased copies, while the Apple ids are the ProductIDs
			// array itself. Both go into one request with productListReceivedEvent as the
			// callback.
			string[] items = FormatItemsForGooglePlay(ProductIDs);
			string[] iosItems = FormatItemsForApple(ProductIDs);
			IAP.requestProductData(iosItems, items, productListReceivedEvent);
		}
		else
		{
			if (priceListFailsEvent != null)
			{
				priceListFailsEvent();
			}
		}
	}
	
	/// <summary>
	/// Starts a purchase for a ProductIDs entry. The result arrives later through purchaseResult,
	/// or purchaseFailed runs at once when billing is unsupported.
	/// </summary>
	public static void Purchase(string identifier)
	{
		DebugLogging("Purchase " + identifier);
		
		if (CanMakePayments())
		{
			_currentPurchase = identifier;
			CompletePurchase(_currentPurchase);
		}
		else
		{
			purchaseFailed("In-app purchases not supported");
		}
	}
	
	//
	//
	// FOLLOWING METHODS COME FROM THE STORE PLUGIN 'CALLBACKS'
	//
	//
	
	private static void productListReceivedEvent(List<IAPProduct> productList)
	{
		DebugLogging("start of productListReceivedEvent");
		// check for null.  null indicates an error and we can't proceed.
		if (productList != null)
		{
			DebugLogging("productListReceivedEvent. total products received: " + productList.Count);
			
			// print the product list for debugging
			List<IAPProduct>.Enumerator enumer = productList.GetEnumerator();
			while (enumer.MoveNext())
			{
				DebugLogging(enumer.Current.ToString () + "\n");
				
			}
			
			// The cache is cleared and refilled so a repeated response replaces it. Dictionary.Add
			// throws if the store lists the same product id twice.
			_itemList.Clear();
			for (int i = 0; i < productList.Count; ++i)
			{
				_itemList.Add(productList[i].productId, productList[i].price);
			}
			
			if (priceListSucceedsEvent != null)
			{
				priceListSucceedsEvent(_itemList);	
			}
		}
		else
		{
			if (priceListFailsEvent != null)
			{
				priceListFailsEvent();
			}
		}
		
		DebugLogging("end of productListReceivedEvent");
	}
	
	private static void CompletePurchase(string item)
	{		
		// Consumable status is judged on the original-case id, and the id is lowercased only for
		// the store call. Example: Gacha_Small is consumable and is sent as gacha_small.
		if (IsConsumable(item))
		{
			IAP.purchaseConsumableProduct(item.ToLower(), purchaseResult);
		}
		else
		{
			IAP.purchaseNonconsumableProduct(item.ToLower(), purchaseResult);
		}
	}
	
	public static void RestoreAndroidPurchases()
	{
		// Restore works by requesting product data. restoreListReceivedEvent then reads the
		// plugin's Android purchased-item list rather than the returned products. _currentPurchase
		// is cleared first so no stale id is granted.
		DebugLogging("Restore Android Purchases");
		
		string[] items = FormatItemsForGooglePlay(ProductIDs);
		string[] iosItems = FormatItemsForApple(ProductIDs);
		
		// Reset.
		_currentPurchase = null;

		// Use productrequest to iterate purchased item list.
		IAP.requestProductData(iosItems, items, restoreListReceivedEvent);
	}
	
	private static void restoreListReceivedEvent(List<IAPProduct> productList)
	{
		// A null list is a failed request: nothing is restored.
		if (productList == null) { if (restoreFailsEvent != null) restoreFailsEvent(null); return; }
		// Store ids are lowercase, so each owned item is matched against the lowercased list, and
		// the grant uses the same index in ProductIDs to recover the original casing that the
		// prefix checks need. Example: an owned cave_8bit matches index j, so Cave_8bit is granted
		// through WorldsInfo.Purchase.
		string[] items = FormatItemsForGooglePlay(ProductIDs);

		for (int i = 0; i < IAP.androidPurchasedItems.Count; i++)
		{
			for (int j = 0; j < items.Length; j++)
			{
				if (IAP.androidPurchasedItems[i].productId == items[j])
				{
					DebugLogging("Restoring purchase of " + ProductIDs[j]);
					GrantPurchase(ProductIDs[j]);
					// Stops at the first match. An owned id that is not in ProductIDs grants
					// nothing.
					break;
				}
			}
		}
		
		// Fires after all grants, even when nothing was owned.
		if (inventoryRestoreEvent != null)
		{
			inventoryRestoreEvent();
		}
	}
	
	private void productListRequestFailed(string error)
	{
		if (error != null)
		{
			DebugLogging("productListRequestFailed: " + error);
		}
		else
		{
			DebugLogging("productListRequestFailed: NULL");
		}
		
		if (purchaseFailsEvent != null)
		{
			purchaseFailsEvent(false, error);
		}
		
		if (priceListFailsEvent != null)
		{
			priceListFailsEvent();
		}
		
		_currentPurchase = null;
	}
	
	/// <summary>
	/// Clears _currentPurchase so a later success cannot grant the failed item. Purchase also calls
	/// this directly when billing is off, and cancelled is always passed as false.
	/// </summary>
	private static void purchaseFailed(string error)
	{
		DebugLogging("purchase failed with error: " + error);
		
		if (purchaseFailsEvent != null)
		{
			purchaseFailsEvent(false, error);
		}
		
		_currentPurchase = null;
	}
	
	/// <summary>
	/// One callback serves both purchase kinds and routes to either the grant or the failure path.
	/// </summary>
	private static void purchaseResult(bool succeeded, string error)
	{
		if (succeeded)
		{
			purchaseSuccessful();
		}
		else
		{
			purchaseFailed(error);
		}
	}
	
	static void purchaseSuccessful()
	{
		// Grants first and raises purchaseSucceedsEvent afterwards, so listeners already see the
		// updated inventory; the in-flight id is cleared last.
		DebugLogging("purchased product: " + _currentPurchase);
		
		// Grant the reward.
		GrantPurchase(_currentPurchase);
		
		// Call anything tracking this event.
		if (purchaseSucceedsEvent != null)
		{
			purchaseSucceedsEvent();
		}
		
		// Reset.
		_currentPurchase = null;
	}
	
	public static void GrantPurchase(string purchase)
	{
		DebugLogging("Grant purchase: " + purchase);
		
		// Prefix checks run in order and the first match wins. Powerups and TurnOffAds are then
		// matched by exact id, and an id matching none of these grants nothing.
		if (purchase.StartsWith(WorldPurchasePrefix))
		{
			_grantPurchasedWorld(purchase);
		}
		else if (purchase.StartsWith(WorldUnlockPrefix))
		{
			_grantUnlockedWorld(purchase);
		}
		else if (purchase.StartsWith(TreasureChestPrefix))
		{
			_grantTokens(purchase);
		}
		else if (purchase.StartsWith(PackPrefix))
		{
			_grantPack(purchase);
		}
		else if (purchase.StartsWith(PremiumCurrencyPrefix))
		{
			_grantPremiumCurrency(purchase);
		}
		else if (purchase.StartsWith(CollectionCompletePrefix))
		{
			_grantCompleteCollection(purchase);
		}
		else
		{
			switch (purchase)
			{
				// Powerups
				case "FreeFloats":
					// Each powerup purchase adds powerupsPerPack (5) of that item and makes the
					// powerup available through the game's PowerUpManager.
					InventoryManager.GetInstance().AddItem(TileId.FreeFloat, powerupsPerPack);
					GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.FreeFloat);
					break;
				case "Freezes":
					InventoryManager.GetInstance().AddItem(TileId.StopTime, powerupsPerPack);
					GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.StopTime);
					break;
				case "ScoreX2s":
					InventoryManager.GetInstance().AddItem(TileId.Score2x, powerupsPerPack);
					GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.Score2x);
					break;
				case "Dynamites":
					InventoryManager.GetInstance().AddItem(TileId.Dynamite, powerupsPerPack);
					GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.Dynamite);
					break;
					
				// Misc
				case "TurnOffAds":
					_purchaseTurnOffAds();
					break;
			}
		}
	}
	
	private static void _grantTokens(string purchase)
	{
		// Determine number from id.
		string id = purchase.Substring(TreasureChestPrefix.Length);
		// The size is the text after Gacha_. Example: Gacha_Medium gives Medium and 50 tokens. An
		// unknown size leaves 0, and AddItem is still called with zero.
		int tokens = 0;
		switch (id)
		{
			case "Single":
				tokens = 5;
				break;
			case "Small":
				tokens = 20;
				break;
			case "Medium":
				tokens = 50;
				break;
			case "Large":
				tokens = 100;
				break;
			case "XLarge":
				tokens = 300;
				break;
		}
		
		InventoryManager.GetInstance().AddItem(TileId.Token_Purchase, tokens);
	}
	
	private static void _grantPremiumCurrency(string purchase)
	{
		// Determine number from id.
		string id = purchase.Substring(PremiumCurrencyPrefix.Length);
		// Works the same way as chests. Example: Premium_Large gives Large and 200 premium coins;
		// an unknown size adds 0.
		int coins = 0;
		switch (id)
		{
		case "Small":
			coins = 20;
			break;
		case "Medium":
			coins = 60;
			break;
		case "Large":
			coins = 200;
			break;
		case "XLarge":
			coins = 1000;
			break;
		}
		
		InventoryManager.GetInstance().AddItem(TileId.Premium, coins);
	}
	
	private static void _grantCompleteCollection(string purchase)
	{
		// Extract name.
		string charmName = GetCharmFromCompletionIdentifier(purchase);
		
		GachaManager.GetInstance().CompleteCollection(charmName);
	}
	
	private static void _grantUnlockedWorld(string purchase)
	{
		// Extract name.
		string worldName = GetWorldFromUnlockIdentifier(purchase);
		
		WorldsInfo.Unlock(worldName);
	}
	
	private static void _grantPurchasedWorld(string purchase)
	{
		// Extract name.
		string worldName = GetWorldFromPurchaseIdentifier(purchase);
		
		WorldsInfo.Purchase(worldName);
	}
	
	private static void _grantPack(string purchase)
	{
		// Packs are matched by suffix, and Starter is tested first. Pack_Starter adds 5 of each
		// powerup plus 5 purchase tokens. Pack_Large adds 20 of each (powerupsPerPack * 4). Any
		// other pack id adds nothing.
		if (purchase.EndsWith("Starter"))
		{
			InventoryManager.GetInstance().AddItem(TileId.FreeFloat, powerupsPerPack);
			InventoryManager.GetInstance().AddItem(TileId.StopTime, powerupsPerPack);
			InventoryManager.GetInstance().AddItem(TileId.Score2x, powerupsPerPack);
			InventoryManager.GetInstance().AddItem(TileId.Dynamite, powerupsPerPack);
			InventoryManager.GetInstance().AddItem(TileId.Token_Purchase, powerupsPerPack);
			
			GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.FreeFloat);
			GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.StopTime);
			GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.Score2x);
			GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.Dynamite);
		}
		else if (purchase.EndsWith("Large"))
		{
			InventoryManager.GetInstance().AddItem(TileId.FreeFloat, powerupsPerPack * 4);
			InventoryManager.GetInstance().AddItem(TileId.StopTime, powerupsPerPack * 4);
			InventoryManager.GetInstance().AddItem(TileId.Score2x, powerupsPerPack * 4);
			InventoryManager.GetInstance().AddItem(TileId.Dynamite, powerupsPerPack * 4);
			InventoryManager.GetInstance().AddItem(TileId.Token_Purchase, powerupsPerPack * 4);
			
			GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.FreeFloat);
			GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.StopTime);
			GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.Score2x);
			GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.Dynamite);
		}
	}
	
	private static void _purchaseTurnOffAds()
	{
		// Writes the flag to PlayerPrefs and saves at once so the ad-free state persists between
		// launches; Awake reads it back.
		_turnOffAds = true;
		PlayerPrefs.SetInt("TurnOffAds", 1);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Builds the purchase id that GetWorldFromPurchaseIdentifier takes apart. The suffix is always
	/// empty here.
	/// </summary>
	public static string GetPurchaseIdentifierForWorld(string world)
	{
		// Get suffix.
		string suffix = string.Empty;
		
		// Identifier.
		return (WorldPurchasePrefix + world + suffix);
	}
	
	/// <summary>
	/// Removes the Cave_ prefix and anything from the first full stop onward. Example: Cave_8bit
	/// gives 8bit, and Cave_Foo.bar would give Foo.
	/// </summary>
	private static string GetWorldFromPurchaseIdentifier(string identifier)
	{
		// Return world name.
		string world = identifier.Substring(WorldPurchasePrefix.Length);
		
		// Strip anything after a full-stop.  We don't need the full-prefix for our internal world names.
		if (world.Contains("."))
		{
			int index = world.IndexOf(".");
			world = world.Remove(index);
		}
		
		return world;
	}
	
	public static string GetUnlockIdentifierForWorld(string world)
	{
		return (WorldUnlockPrefix + world);
	}
	
	/// <summary>
	/// Strips the same way as the purchase form but with the Unlock_ prefix. Example:
	/// Unlock_OniDemons gives OniDemons.
	/// </summary>
	private static string GetWorldFromUnlockIdentifier(string identifier)
	{
		// Return world name.
		string world = identifier.Substring(WorldUnlockPrefix.Length);
		
		// Strip anything after a full-stop.  We don't need the full-prefix for our internal world names.
		if (world.Contains("."))
		{
			int index = world.IndexOf(".");
			world = world.Remove(index);
		}
		
		return world;		
	}
	
	public static string GetCompletionIdentifierForCharm(string charm)
	{
		return (CollectionCompletePrefix + charm);
	}
	
	/// <summary>
	/// Strips the same way using Complete_. Example: Complete_Charm_Pumpkin gives Charm_Pumpkin,
	/// which is passed to GachaManager.CompleteCollection.
	/// </summary>
	private static string GetCharmFromCompletionIdentifier(string identifier)
	{
		// Return charm name.
		string charm = identifier.Substring(CollectionCompletePrefix.Length);
		
		// Strip anything after a full-stop.  We don't need the full-prefix for our internal names.
		if (charm.Contains("."))
		{
			int index = charm.IndexOf(".");
			charm = charm.Remove(index);
		}
		
		return charm;
	}

	//
	//
	// FOLLOWING METHODS ARE UTILITY METHODS FOR DEALING WITH STORE PLUGIN SPECIFIC REQUIREMENTS
	//	(e.g. GETTING ITEM IDS/LINKS CORRECT ON BOTH IOS AND ANDROID)
	//	(e.g. GETTING PRICING BEFORE DISPLAYING STORE TO USER)
	//
	//
	
	// store these as vars to avoid frequent api calls
	private static void BillingSupportedEvent()
	{
		_billingSupported = true;
	}

	private void BillingNotSupportedEvent(string error)
	{
		_billingSupported = false;
	}
	
	/// <summary>
	/// Returns the cached billing flag instead of querying the plugin.
	/// </summary>
	private static bool CanMakePayments()
	{
		return _billingSupported;
	}

	/// <summary>
	/// Returns a new lowercased array in the same order as the input, so its indexes line up with
	/// ProductIDs for the restore match.
	/// </summary>
	private static string[] FormatItemsForGooglePlay(string[] items)
	{
		string[] googlePlayItems = new string[items.Length];

		for(int i = 0; i < items.Length; ++i)
		{
			googlePlayItems[i] = items[i].ToLowerInvariant();
		}
		
		return googlePlayItems;
	}
	
	/// <summary>
	/// Returns the same array instance, not a copy.
	/// </summary>
	private static string[] FormatItemsForApple(string[] items)
	{
		// do nothing on apple
		return items;
	}
	
	/// <summary>
	/// True when the id starts with any ConsumableList entry. TurnOffAds and the Unlock_, Cave_ and
	/// Complete_ ids are treated as non-consumable.
	/// </summary>
	public static bool IsConsumable(string item)
	{
		for (int i = 0; i < ConsumableList.Length; i++)
		{
			if (item.StartsWith(ConsumableList[i]))
			{
				return true;
			}
		}
		
		return false;
	}
	
	public static void Reset()
	{
		// Clears only the in-memory flag. The saved PlayerPrefs value is left as it is, so the
		// next Awake reads it back.
		_turnOffAds = false;
	}
}
