// Stand-in for the billing plug-in's cross-store IAP wrapper.
// IT NEVER TAKES PAYMENT. Every purchase ends through its callback as not succeeded with a "cancelled" error, and a
// restore reports nothing owned. No file, setting, environment variable or start option changes this: only a test's
// own call to TestMarkPaid (the purchases of that id succeed) or TestMarkOwned (a restore reports that id) does.
// init raises GoogleIABManager.billingSupportedEvent at once. requestProductData answers at once with an IAPProduct
// for each asked Android sku, priced from the table below, and sets androidPurchasedItems to the owned ids.
using System;
using System.Collections.Generic;

public static class IAP
{
	public const string DefaultPrice = "$0.99";
	public const string CancelledError = "Purchase cancelled: the billing stand-in takes no payment";

	private static readonly Dictionary<string, string> Prices = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
	{
		{ "pack_starter", "$1.99" }, { "pack_large", "$4.99" },
		{ "gacha_small", "$2.99" }, { "gacha_medium", "$4.99" }, { "gacha_large", "$9.99" }, { "gacha_xlarge", "$19.99" },
		{ "premium_small", "$1.99" }, { "premium_medium", "$4.99" }, { "premium_large", "$9.99" }, { "premium_xlarge", "$29.99" },
		{ "turnoffads", "$2.99" }, { "gacha_single", "$0.99" }, { "cave_crittercreek", "$2.99" },
	};

	public static List<IAPProduct> androidPurchasedItems = new List<IAPProduct>();

	// What src asked to buy, in order (the id as passed).
	public static List<string> PurchaseRequests = new List<string>();

	private static HashSet<string> _paid = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
	private static HashSet<string> _owned = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
	private static bool _failRequests;

	public static void init(string androidPublicKey)
	{
		if (GoogleIABManager.billingSupportedEvent != null)
		{
			GoogleIABManager.billingSupportedEvent();
		}
	}

	public static string PriceOf(string productId)
	{
		string price;
		return Prices.TryGetValue(productId, out price) ? price : DefaultPrice;
	}

	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
	{
		if (_failRequests)
		{
			completionHandler(null);
			return;
		}

		androidPurchasedItems = new List<IAPProduct>();
		foreach (string id in _owned)
		{
			androidPurchasedItems.Add(new IAPProduct { productId = id.ToLowerInvariant(), price = PriceOf(id) });
		}

		List<IAPProduct> products = new List<IAPProduct>();
		foreach (string sku in androidSkus)
		{
			products.Add(new IAPProduct { productId = sku, price = PriceOf(sku) });
		}
		completionHandler(products);
	}

	public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
	{
		Purchase(productId, false, completionHandler);
	}

	public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler)
	{
		Purchase(productId, true, completionHandler);
	}

	private static void Purchase(string productId, bool keep, Action<bool, string> completionHandler)
	{
		PurchaseRequests.Add(productId);
		if (_paid.Contains(productId))
		{
			if (keep)
			{
				_owned.Add(productId);
			}
			completionHandler(true, null);
		}
		else
		{
			completionHandler(false, CancelledError);
		}
	}

	// Test-facing: from now on purchases of this id (any case) succeed.
	public static void TestMarkPaid(string productId)
	{
		_paid.Add(productId);
	}

	// Test-facing: a restore reports this id (any case) as owned.
	public static void TestMarkOwned(string productId)
	{
		_owned.Add(productId);
	}

	// Test-facing: while set, requestProductData answers null (a failed price list or restore).
	public static void TestFailRequests(bool fail)
	{
		_failRequests = fail;
	}

	// Test-facing: nothing paid, nothing owned, nothing recorded.
	public static void TestReset()
	{
		_paid.Clear();
		_owned.Clear();
		_failRequests = false;
		PurchaseRequests.Clear();
		androidPurchasedItems = new List<IAPProduct>();
	}
}
