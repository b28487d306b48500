/*
 * The tests drive the game from a fresh boot to each point of sale, using Play scripts of clicks,
 * waits and keys. The points of sale are the store screen, the options restore, the paid cave's
 * buy panel, the in-game HUD, hint and continue popups, and the draw screen. Each test then checks
 * the purchase requests IAP recorded, the popup message, the inventory and the labels. Without an
 * IAP.TestMarkPaid call a purchase is expected to come back cancelled. Every test ends by
 * requiring EngineHost.ExceptionCount to be zero, so an exception anywhere on the path fails it.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class StoreTests
{
	// Store panels in the order ScreenStore adds them (from 1).
	const int NoAds = 1, Gold = 8;

	static void BootToStore()
	{
		Play.Boot();
		// The waits give each screen transition time to finish, and the state check makes sure
		// later Find calls look inside the store.
		Play.Do("click \"Title Screen\"", "wait 2", "click Store", "wait 1");
		Assert.Equal(UIController.State.InStore, Play.State);
	}

	/// <summary>
	/// After a one-time item is bought, this label holds the sold-out text instead of a price.
	/// </summary>
	static string Price(int panel) { return Program.Find("Store Container/Buy/Price", panel).GetComponent<UILabel>().text; }

	static GameObject Overlay()
	{
		// The private MTXScreen field is read by reflection so a test can compare the overlay
		// object before and after a purchase. If the field is renamed, GetField returns null and
		// this line throws.
		return (GameObject)typeof(UIController).GetField("MTXScreen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UIController.GetInstance());
	}

	static int Count(TileId item) { return InventoryManager.GetInstance().GetItemCount(item); }

	[Fact]
	public void TheStoreListsItsItemsWithThePricesFromBilling()
	{
		BootToStore();
		Assert.Equal(IAP.PriceOf("TurnOffAds"), Price(NoAds));
		Assert.Equal(IAP.PriceOf("Premium_Small"), Price(Gold));
		// This counts every StorePanel in the scene, so a stray panel from another screen would
		// also break the total of 15.
		Assert.Equal(15, Object.FindObjectsOfType(typeof(StorePanel)).Length);
		// Opening the store alone must not leave the purchase overlay up.
		Assert.Null(Program.Find("MTX"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AnUnpaidPurchaseGrantsNothingAndShowsTheCancelledPopup()
	{
		BootToStore();
		GameObject before = Overlay();
		Play.Do("click \"Store Container/Buy\" " + Gold, "wait 0.5");
		// Requests are recorded by lowercase product id, while PriceOf takes the mixed-case name.
		Assert.Contains("premium_small", IAP.PurchaseRequests);
		// A different reference means a new overlay object was assigned during the purchase.
		Assert.False(ReferenceEquals(before, Overlay()));   // the overlay was shown for the purchase
		Assert.Null(Program.Find("MTX"));                    // and removed with its answer
		Assert.Equal(Localization.Get("STR_PURCHASE_CANCELLED"), Play.Label("Gen Popup/Message"));
		Assert.Equal(0, Count(TileId.Premium));
		// The store's gold label must agree with the inventory count of zero.
		Assert.Equal("0", Play.Label("Store Screen/Gold"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void APaidPurchaseGrantsItsGoodsAndRefreshesTheInventoryLabels()
	{
		BootToStore();
		IAP.TestMarkPaid("Premium_Small");
		Play.Do("click \"Store Container/Buy\" " + Gold, "wait 0.5");
		Assert.Equal(Localization.Get("STR_PURCHASE_SUCCESSFUL"), Play.Label("Gen Popup/Message"));
		// One Premium_Small purchase adds 20 premium, and the label shows the same number.
		Assert.Equal(20, Count(TileId.Premium));
		Assert.Equal("20", Play.Label("Store Screen/Gold"));
		Assert.Equal(IAP.PriceOf("Premium_Small"), Price(Gold));   // a repeat item stays for sale
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void APaidOneTimeItemShowsSoldOutAndIsNotOfferedAgain()
	{
		BootToStore();
		IAP.TestMarkPaid("TurnOffAds");
		// The Yes click answers the popup the purchase leaves, before the panel is read again.
		Play.Do("click \"Store Container/Buy\" " + NoAds, "wait 0.5", "click \"Gen Popup/Yes\"", "wait 0.5");
		Assert.True(StoreKitListener.TurnOffAds);
		Assert.Equal(Localization.Get("STR_SOLD_OUT"), Price(NoAds));
		Play.Do("click \"Store Container/Buy\" " + NoAds, "wait 0.5");
		// The second click on a sold-out panel adds no request, so the list still holds only the
		// first one.
		Assert.Single(IAP.PurchaseRequests);
		Assert.Null(Program.Find("Gen Popup"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	static void BootToOptions(System.Action before)
	{
		// The callback runs inside Boot, so the IAP test state is in place before the game starts;
		// its argument is ignored.
		Play.Boot(d => before());
		Play.Do("click \"Title Screen\"", "wait 2", "click Options", "wait 1", "click RestoreMTX", "wait 0.5");
		// Restoring first asks for confirmation, and only the Yes click starts the request.
		Assert.Equal(Localization.Get("STR_ARE_YOU_SURE_RESTORE_MTX"), Play.Label("Gen Popup/Message"));
		Play.Do("click \"Gen Popup/Yes\"", "wait 0.5");
		Assert.Null(Program.Find("MTX"));
	}

	[Fact]
	public void ARestoreGrantsAnOwnedOneTimeItem()
	{
		BootToOptions(() => IAP.TestMarkOwned("TurnOffAds"));
		Assert.True(StoreKitListener.TurnOffAds);
		Assert.Equal(Localization.Get("STR_MTX_RESTORE_SUCCESSFUL"), Play.Label("Gen Popup/Message"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AFailedRestoreGrantsNothingAndSaysSo()
	{
		// Even though the item is owned, failing requests make the restore grant nothing.
		BootToOptions(() => { IAP.TestMarkOwned("TurnOffAds"); IAP.TestFailRequests(true); });
		Assert.False(StoreKitListener.TurnOffAds);
		Assert.Equal(Localization.Get("STR_MTX_RESTORE_ERROR"), Play.Label("Gen Popup/Message"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	// CritterCreek is the paid cave (type 1); its third level already has a star, so only the trial holds the fourth back.
	static void BootToPaidCave()
	{
		// The star is written and saved during boot so level select reads it when it builds the
		// cave.
		Play.Boot(d => { PlayerPrefs.SetInt("CritterCreek.2.stars", 1); PlayerPrefs.Save(); });
		// World Container 4 is the paid cave.
		Play.Do("click \"Title Screen\"", "wait 2", "click \"World Container\" 4", "wait 2");
		Assert.Equal(UIController.State.InLevelSelect, Play.State);
		Assert.Equal(Localization.Get("STR_CAVE_CRITTERCREEK_PREVIEW"), Play.Label("Buy Panel/Text"));
		Assert.Equal(Localization.Get("STR_UNLOCK_NOW_FOR") + " " + IAP.PriceOf("Cave_CritterCreek"), Play.Label("Buy Panel/Unlock/Label"));
		UITexture preview = Program.Find("Buy Panel/Preview 3").GetComponent<UITexture>();
		// The preview of the third level is fully opaque and has a texture, matching its unlocked
		// level.
		Assert.Equal(1f, preview.alpha);
		Assert.NotNull(preview.mainTexture);
		Assert.False(LevelLocked(3));
		Assert.True(LevelLocked(4));
	}

	/// <summary>
	/// A level counts as locked when the lock sprite on its container is enabled.
	/// </summary>
	static bool LevelLocked(int n) { return Program.Find("Level Container/Locked", n).GetComponent<UISprite>().enabled; }

	// Leaves level select through its own exit, which takes its handler off the static back-key event.
	static void LeaveLevelSelect()
	{
		// The Yes click first closes the purchase result popup that would otherwise cover the Back
		// button.
		Play.Do("click \"Gen Popup/Yes\"", "wait 0.5", "click \"LevelSelect Screen/Back\"", "wait 2");
		Assert.Equal(UIController.State.InWorldSelect, Play.State);
	}

	[Fact]
	public void ThePaidCaveStaysShutWhenNotPaid()
	{
		BootToPaidCave();
		Play.Do("click \"Buy Panel/Unlock\"", "wait 0.5");
		Assert.Contains("cave_crittercreek", IAP.PurchaseRequests);
		Assert.Equal(Localization.Get("STR_PURCHASE_CANCELLED"), Play.Label("Gen Popup/Message"));
		Assert.False(WorldsInfo.IsPurchased("CritterCreek"));
		// The buy panel stays while the cave is unpaid, and paying removes it.
		Assert.NotNull(Program.Find("Buy Panel"));
		Assert.True(LevelLocked(4));
		LeaveLevelSelect();
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ThePaidCaveOpensWhenPaid()
	{
		BootToPaidCave();
		IAP.TestMarkPaid("Cave_CritterCreek");
		Play.Do("click \"Buy Panel/Unlock\"", "wait 0.5");
		Assert.Equal(Localization.Get("STR_PURCHASE_SUCCESSFUL"), Play.Label("Gen Popup/Message"));
		Assert.True(WorldsInfo.IsPurchased("CritterCreek"));
		Assert.Null(Program.Find("Buy Panel"));
		Assert.False(LevelLocked(4));
		LeaveLevelSelect();
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	// The first level of the paid cave's trial, in play, with nothing in the inventory.
	static void BootToPlay()
	{
		Play.Boot();
		GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.Dynamite);
		InventoryManager.GetInstance().ConsumeItem(TileId.Dynamite, 1);   // the free one that comes with it
		// Level Container 1 of world 4 is the trial's first level, and the wait covers loading
		// into play.
		Play.Do("click \"Title Screen\"", "wait 2", "click \"World Container\" 4", "wait 2", "click \"Level Container\" 1", "wait 4");
		Assert.Equal(UIController.State.InGame, Play.State);
	}

	[Fact]
	public void ADynamiteBoughtFromTheHudIsOfferedAtItsPriceAndCancelledWhenUnpaid()
	{
		BootToPlay();
		Play.Do("click PowerupRed", "wait 0.5");
		// The message is formatted with the count offered, 5, and the store price of Dynamites.
		Assert.Equal(string.Format(Localization.Get("STR_NO_POWER_UP_DYNAMITE"), 5, IAP.PriceOf("Dynamites")), Play.Label("Gen Popup/Message"));
		Play.Do("click \"Gen Popup/Yes\"", "wait 0.5");
		Assert.Contains("dynamites", IAP.PurchaseRequests);
		Assert.Equal(Localization.Get("STR_PURCHASE_CANCELLED"), Play.Label("Gen Popup/Message"));
		Play.Do("click \"Gen Popup/Yes\"", "wait 0.5");
		Assert.Equal(0, Count(TileId.Dynamite));
		// After both popups close, play must run at normal speed again.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AFreezeBoughtFromTheHintPopupGrantsFiveWhenPaid()
	{
		BootToPlay();
		IAP.TestMarkPaid("Freezes");
		// The hint popup is opened straight through the controller instead of by a click.
		UIController.GetInstance().LoadHint();
		Play.Do("wait 0.5", "click \"HintPopup/Freeze\"", "wait 0.5");
		Assert.Equal(Localization.Get("STR_PURCHASE_SUCCESSFUL"), Play.Label("Gen Popup/Message"));
		Assert.Equal(5, Count(TileId.StopTime));
		// The popup's freeze label is refreshed to match the inventory count of 5.
		Assert.Equal("5", Play.Label("HintPopup/Freeze/PowerupBlueLabel"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void GoldForAContinueIsOfferedAtItsPriceAndAnUnpaidPurchaseOffersItAgain()
	{
		BootToPlay();
		// The continue screen is reached directly by its state name instead of by losing the
		// level.
		UIController.GetInstance().MoveForward("continue");
		Play.Do("wait 0.5", "click Continue/Continue", "wait 0.5");
		// A continue costs 10 premium, and the offer quotes the Premium_Small price.
		Assert.Equal(string.Format(Localization.Get("STR_NO_PREMIUM_DESC"), 10, IAP.PriceOf("Premium_Small")), Play.Label("Gen Popup/Message"));
		Play.Do("click \"Gen Popup/Yes\"", "wait 0.5");
		Assert.Equal(Localization.Get("STR_PURCHASE_CANCELLED"), Play.Label("Gen Popup/Message"));
		Play.Do("click \"Gen Popup/Yes\"", "wait 0.5");
		Assert.Equal(0, Count(TileId.Premium));
		Assert.Equal(UIController.State.InContinue, Play.State);
		// After the cancellation is dismissed, the game stays on the continue screen and the
		// not-enough-premium popup shows again.
		Assert.Equal(Localization.Get("STR_NO_PREMIUM"), Play.Label("Gen Popup/Title"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ChestsBoughtFromTheDrawScreenAreOfferedAtTheirPriceAndGrantNothingUnpaid()
	{
		Play.Boot();
		// Sell Panel/Buy on the draw screen opens the offer for a single token pack.
		Play.Do("click \"Title Screen\"", "wait 2", "click Gacha", "wait 3", "click \"Sell Panel/Buy\"", "wait 0.5");
		Assert.Equal(string.Format(Localization.Get("STR_MORE_TOKEN"), 5, IAP.PriceOf("Gacha_Single")), Play.Label("Gen Popup/Message"));
		Play.Do("click \"Gen Popup/Yes\"", "wait 0.5");
		Assert.Contains("gacha_single", IAP.PurchaseRequests);
		Assert.Equal(Localization.Get("STR_PURCHASE_CANCELLED"), Play.Label("Gen Popup/Message"));
		// An unpaid chest purchase adds no purchase tokens.
		Assert.Equal(0, Count(TileId.Token_Purchase));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}
}
