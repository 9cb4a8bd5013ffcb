// Stand-in for the Google Play billing plugin (GoogleIAB, GoogleIABManager, GoogleSkuInfo): answers the inventory asked for, and every purchase unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
}

// The billing results, delivered on a later frame as from the device.
public static class GoogleIABManager
{
	public static event Action<List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string> purchaseSucceededEvent;	// product ID
	public static event Action<string> purchaseFailedEvent;		// error
	public static event Action<string> purchaseCancelledEvent;	// product ID

	internal static void inventory(List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(skus); }
	internal static void inventoryFailed(string error) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error); }
	internal static void purchased(string sku) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(sku); }
	internal static void purchaseFailed(string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }
	internal static void purchaseCancelled(string sku) { if (purchaseCancelledEvent != null) purchaseCancelledEvent(sku); }
}

public static class GoogleIAB
{
	public enum Answer { Unpaid, Paid, Cancelled }

	// How the store answers purchases. Stays Unpaid: only a test's own code may set it.
	public static Answer testPurchaseAnswer = Answer.Unpaid;

	static bool initialised;

	public static void init(string publicKey)
	{
		Debug.Log("GoogleIAB stand-in: init");
		initialised = true;
	}

	// Answers with one entry per ID asked for; the stand-in has no price list.
	public static void queryInventory(string[] skus)
	{
		PluginDevice.Later(() => {
			if (!initialised || Application.internetReachability == NetworkReachability.NotReachable) {
				GoogleIABManager.inventoryFailed("billing not available");
				return;
			}
			List<GoogleSkuInfo> list = new List<GoogleSkuInfo>();
			foreach (string id in skus)
				list.Add(new GoogleSkuInfo { productId = id, title = "Item " + id, price = "?" });
			GoogleIABManager.inventory(list);
		});
	}

	public static void purchaseProduct(string sku)
	{
		Debug.Log("GoogleIAB stand-in: purchaseProduct " + sku);
		Answer answer = testPurchaseAnswer;
		PluginDevice.Later(() => {
			if (answer == Answer.Paid) GoogleIABManager.purchased(sku);
			else if (answer == Answer.Cancelled) GoogleIABManager.purchaseCancelled(sku);
			else GoogleIABManager.purchaseFailed("purchase not paid: " + sku);
		});
	}
}
