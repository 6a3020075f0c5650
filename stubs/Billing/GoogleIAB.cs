// Stand-in for the Google in-app billing plugin: GoogleIAB, the calls into the billing service. Only the members the
// project's code calls, plus the stand-in's own switches for tests (PayPurchases, BillingSupported, Reset).
// It answers unpaid: the inventory lists no purchases and a purchase fails, unless a test has set PayPurchases.
using System.Collections.Generic;

public static class GoogleIAB
{
	// Response code sent with a purchase that is not paid (the billing service's "user canceled").
	public const int UnpaidResponse = 1;

	// Stand-in only: a test sets it to pay for the purchases it makes next; a paid product stays owned.
	public static bool PayPurchases;

	// Stand-in only: a test clears it to play a device without billing.
	public static bool BillingSupported = true;

	private static readonly List<string> _owned = new List<string>();

	// Stand-in only: back to unpaid, nothing owned, no answers pending.
	public static void Reset()
	{
		PayPurchases = false;
		BillingSupported = true;
		_owned.Clear();
		GoogleIABManager.ClearPending();
	}

	public static void init(string publicKey)
	{
		GoogleIABManager.SendBillingSupported(BillingSupported);
	}

	public static void unbindService()
	{
	}

	public static void queryInventory(string[] skus)
	{
		var purchases = new List<GooglePurchase>();
		for (int i = 0; i < _owned.Count; i++)
		{
			purchases.Add(new GooglePurchase(_owned[i]));
		}

		var products = new List<GoogleSkuInfo>();
		for (int i = 0; skus != null && i < skus.Length; i++)
		{
			products.Add(new GoogleSkuInfo(skus[i], string.Empty));
		}

		GoogleIABManager.SendInventory(purchases, products);
	}

	public static void purchaseProduct(string sku)
	{
		if (!PayPurchases)
		{
			GoogleIABManager.SendPurchaseFailed("Purchase not paid", UnpaidResponse);
			return;
		}

		if (!_owned.Contains(sku))
		{
			_owned.Add(sku);
		}
		GoogleIABManager.SendPurchaseSucceeded(new GooglePurchase(sku), "{\"productId\":\"" + sku + "\"}");
	}
}
