// Stand-in for the Google in-app billing plugin: GoogleIABManager, the object that hands the billing service's answers to
// the game as events. Only the members the project's code calls. Answers arrive on a later frame, as the plugin's do.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;

	private static GoogleIABManager _instance;
	private static readonly List<Action> _pending = new List<Action>();

	private static void Send(Action answer)
	{
		if (_instance == null)
		{
			_instance = new GameObject("GoogleIABManager").AddComponent<GoogleIABManager>();
		}
		_pending.Add(answer);
	}

	internal static void ClearPending()
	{
		_pending.Clear();
	}

	private void Update()
	{
		// Answers sent while these are handled wait for the next frame.
		Action[] answers = _pending.ToArray();
		_pending.Clear();
		for (int i = 0; i < answers.Length; i++)
		{
			answers[i]();
		}
	}

	internal static void SendBillingSupported(bool supported)
	{
		Send(delegate
		{
			if (supported)
			{
				if (billingSupportedEvent != null) billingSupportedEvent();
			}
			else if (billingNotSupportedEvent != null)
			{
				billingNotSupportedEvent("Billing is not supported on this device");
			}
		});
	}

	internal static void SendInventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Send(delegate
		{
			if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
		});
	}

	internal static void SendPurchaseSucceeded(GooglePurchase purchase, string purchaseData)
	{
		Send(delegate
		{
			if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(purchaseData, string.Empty);
			if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
		});
	}

	internal static void SendPurchaseFailed(string error, int response)
	{
		Send(delegate
		{
			if (purchaseFailedEvent != null) purchaseFailedEvent(error, response);
		});
	}
}
