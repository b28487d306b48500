// Stand-in for the Google billing plug-in's callbacks: the two events StoreKitListener subscribes to. The IAP
// stand-in raises billingSupportedEvent at once from IAP.init. There is no failure event for a restore: the IAP
// stand-in reports a failed product or restore request by answering the requestProductData callback with null.
using System;

public class GoogleIABManager
{
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;   // error

	// Test-facing: drop every subscriber (call before building a scene).
	public static void TestReset()
	{
		billingSupportedEvent = null;
		billingNotSupportedEvent = null;
	}
}
