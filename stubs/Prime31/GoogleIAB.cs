// Stand-in for the Prime31 Google in-app billing plug-in (GoogleIAB and GoogleIABManager, global namespace),
// written for this project. There is no store behind it and it never takes a payment. Each call answers through
// the manager's events on a later frame (EngineLoop.Post), as the plug-in's answers come back from the store:
// - init: billing is supported.
// - queryInventory: succeeds with no owned purchases and one sku info per asked sku. The stand-in has no price
//   list, so each price is empty (the shop row then shows the product name alone).
// - purchaseProduct: always fails, as a purchase the user did not pay ("unpaid: user cancelled").
// - consumeProduct: succeeds only for a purchase reported by TestReportPurchase and not consumed yet; any other
//   sku fails as not owned.
// Calls before init fail as the store would ("billing not initialised").
// TestReportPurchase exists for tests alone: no game or start code calls it.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	static readonly object sync = new object();
	static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
	static bool initialised;

	public static void init(string publicKey)
	{
		Debug.Log("GoogleIAB.init (billing stand-in: no store, every purchase answers unpaid)");
		initialised = true;
		EngineLoop.Post(GoogleIABManager.RaiseBillingSupported);
	}

	public static void queryInventory(string[] skus)
	{
		if (!initialised)
		{
			EngineLoop.Post(() => GoogleIABManager.RaiseQueryInventoryFailed("billing not initialised"));
			return;
		}
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
		if (skus != null)
		{
			foreach (string sku in skus)
				skuInfos.Add(new GoogleSkuInfo { productId = sku, price = string.Empty });
		}
		EngineLoop.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfos));
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		Debug.Log("GoogleIAB.purchaseProduct " + sku + ": unpaid (the billing stand-in takes no payment)");
		string error = initialised ? "unpaid: user cancelled the purchase of " + sku : "billing not initialised";
		EngineLoop.Post(() => GoogleIABManager.RaisePurchaseFailed(error));
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = null;
		lock (sync)
		{
			if (initialised)
			{
				purchase = owned.Find(p => p.productId == sku);
				if (purchase != null)
					owned.Remove(purchase);
			}
		}
		if (purchase != null)
			EngineLoop.Post(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
		else
		{
			string error = initialised ? "item not owned: " + sku : "billing not initialised";
			EngineLoop.Post(() => GoogleIABManager.RaiseConsumePurchaseFailed(error));
		}
	}

	// For tests only: makes the store report that the user bought and paid for this purchase (the purchase
	// succeeded event, on a later frame); the purchase is then owned until it is consumed.
	public static void TestReportPurchase(GooglePurchase purchase)
	{
		lock (sync)
			owned.Add(purchase);
		EngineLoop.Post(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
	}
}

public static class GoogleIABManager
{
	public static event System.Action billingSupportedEvent;
	public static event System.Action<string> billingNotSupportedEvent;
	public static event System.Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event System.Action<string> queryInventoryFailedEvent;
	public static event System.Action<GooglePurchase> purchaseSucceededEvent;
	public static event System.Action<string> purchaseFailedEvent;
	public static event System.Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event System.Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null) billingSupportedEvent();
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
	}

	internal static void RaiseQueryInventoryFailed(string error)
	{
		if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error);
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
	}

	internal static void RaisePurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(error);
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
	}

	internal static void RaiseConsumePurchaseFailed(string error)
	{
		if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
	}
}
