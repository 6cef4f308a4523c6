// Stand-in for the Android in-app billing plugin (GoogleIAB, GoogleIABManager events, GooglePurchase, GoogleSkuInfo).
// Billing is supported; an inventory query lists those of the asked products that the store's own listing sells,
// with their titles, descriptions and prices, and no purchases; a purchase answers unpaid
// (purchaseFailedEvent) unless a test called GoogleIAB.CompleteNextPurchaseForTest(). Events fire on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleSkuInfo
{
	public string title, price, type, description, productId;
}

public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased, Canceled, Refunded }

	public string packageName, orderId, productId, developerPayload, type, purchaseToken, signature, originalJson;
	public long purchaseTime;
	public GooglePurchaseState purchaseState;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void Inventory(List<GooglePurchase> p, List<GoogleSkuInfo> s) { queryInventorySucceededEvent?.Invoke(p, s); }
	internal static void PurchaseSucceeded(GooglePurchase p) { purchaseSucceededEvent?.Invoke(p); }
	internal static void PurchaseFailed(string e) { purchaseFailedEvent?.Invoke(e); }
	internal static void ConsumeSucceeded(GooglePurchase p) { consumePurchaseSucceededEvent?.Invoke(p); }
	internal static void ConsumeFailed(string e) { consumePurchaseFailedEvent?.Invoke(e); }
}

public static class GoogleIAB
{
	static bool sCompleteNext;
	static readonly List<GooglePurchase> sOwned = new List<GooglePurchase>();

	/// <summary>For tests only: the next purchaseProduct goes through as paid.</summary>
	public static void CompleteNextPurchaseForTest() { sCompleteNext = true; }

	/// <summary>
	/// The public key is ignored and billingSupportedEvent always follows, whereas the Prime31
	/// plugin first connects to Google Play billing and can fire billingNotSupportedEvent instead.
	/// </summary>
	public static void init(string publicKey) { Host.NextFrame(GoogleIABManager.BillingSupported); }

	/// <summary>
	/// Empty here, so the setting has no effect; in the plugin it decides whether purchase
	/// signatures are checked against the public key on the device.
	/// </summary>
	public static void setAutoVerifySignatures(bool verify) { }

	/// <summary>The store's listing of the products it sells: title, description and price.</summary>
	static readonly Dictionary<string, (string, string, string)> sListing = new Dictionary<string, (string, string, string)>
	{
		{ "littlehelperpack", ("Little helper pack", "A few tokens to help you on your way.", "$0.99") },
		{ "welcomepack", ("Welcome pack", "A big bag of tokens for new players, once only.", "$0.99") },
		{ "smallpack", ("Small pack", "A small bag of tokens.", "$1.99") },
		{ "mediumpack", ("Medium pack", "A medium bag of tokens.", "$4.99") },
		{ "largepack", ("Large pack", "A large bag of tokens.", "$9.99") },
		{ "megapack", ("Mega pack", "The biggest bag of tokens.", "$19.99") },
	};

	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> list = new List<GoogleSkuInfo>();
		foreach (string s in skus)
			if (sListing.TryGetValue(s, out var listed))
				list.Add(new GoogleSkuInfo { productId = s, type = "inapp", title = listed.Item1, description = listed.Item2, price = listed.Item3 });
		List<GooglePurchase> owned = new List<GooglePurchase>(sOwned);
		Host.NextFrame(() => GoogleIABManager.Inventory(owned, list));
	}

	public static void purchaseProduct(string sku)
	{
		if (!sCompleteNext)
		{
			Host.NextFrame(() => GoogleIABManager.PurchaseFailed("Purchase not paid: " + sku));
			return;
		}
		sCompleteNext = false;
		string order = "TEST." + Guid.NewGuid().ToString("N");
		// The signature is the fixed text "test", not Google Play's signature over originalJson,
		// so it would fail any real signature check.
		GooglePurchase p = new GooglePurchase { orderId = order, productId = sku, type = "inapp", purchaseToken = order,
			purchaseState = GooglePurchase.GooglePurchaseState.Purchased, signature = "test", purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
		p.originalJson = OriginalJson(p);
		sOwned.Add(p);
		Host.NextFrame(() => GoogleIABManager.PurchaseSucceeded(p));
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase p = sOwned.Find(x => x.productId == sku);
		if (p == null)
		{
			Host.NextFrame(() => GoogleIABManager.ConsumeFailed("Item not owned: " + sku));
			return;
		}
		sOwned.Remove(p);
		Host.NextFrame(() => GoogleIABManager.ConsumeSucceeded(p));
	}

	static string OriginalJson(GooglePurchase p)
	{
		return System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, object> { { "orderId", p.orderId }, { "productId", p.productId },
			{ "purchaseTime", p.purchaseTime }, { "purchaseState", 0 }, { "purchaseToken", p.purchaseToken } });
	}
}
