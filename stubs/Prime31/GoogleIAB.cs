// Stand-in for Prime31's Google Play billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): it answers unpaid.
using System;
using System.Collections.Generic;

public static class GoogleIAB
{
	public static void init(string publicKey)
	{
		// Billing is reported as supported on every device here, while the plug-in checks with
		// Google Play and can raise billingNotSupportedEvent instead.
		P31Runner.Later(GoogleIABManager.RaiseBillingSupported);
	}

	/// <summary>Answers with the owned purchases (none unless a test added one) and no store details.</summary>
	public static void queryInventory(string[] skus)
	{
		P31Runner.Later(() => GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(P31Runner.Current.purchases), new List<GoogleSkuInfo>()));
	}

	/// <summary>No payment can be made here, so every purchase fails.</summary>
	public static void purchaseProduct(string sku, string developerPayload)
	{
		P31Runner.Later(() => GoogleIABManager.RaisePurchaseFailed("Unable to buy " + sku + ": payments are not available"));
	}

	public static void consumeProduct(string sku)
	{
		P31Runner.Later(() =>
		{
			// Only a Purchased entry put in by TestAddPurchase can be consumed, and consuming
			// removes it, so consuming one sku twice fails unless it was added twice.
			GooglePurchase owned = P31Runner.Current.purchases.Find(p => p.productId == sku && p.purchaseState == GooglePurchase.GooglePurchaseState.Purchased);
			if (owned == null)
			{
				GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
				return;
			}
			P31Runner.Current.purchases.Remove(owned);
			GoogleIABManager.RaiseConsumePurchaseSucceeded(owned);
		});
	}

	/// <summary>Test-only: puts a purchase into the account that queryInventory reports (cleared by EngineDriver.Reset).</summary>
	public static void TestAddPurchase(GooglePurchase purchase)
	{
		P31Runner.Current.purchases.Add(purchase);
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
	internal static void RaisePurchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
	internal static void RaiseConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
}

public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased, Refunded }

	public string productId;
	public string developerPayload;
	public long purchaseTime;
	public GooglePurchaseState purchaseState;
	public string originalJson;
	public string signature;
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;
	public string title;
	public string description;
}
