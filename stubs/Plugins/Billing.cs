// Billing plugin stand-in (IAP, GoogleIAB, GoogleIABManager): lists the store's products and answers every purchase unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IAPProduct { public string productId, title, description, price, currencyCode; }
public class GooglePurchase { public string productId, orderId; }

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent, consumePurchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent, consumePurchaseFailedEvent;
	internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void Purchased(GooglePurchase p, string error)
	{
		Debug.Log("billing: " + (p != null ? "purchased " + p.productId : "purchase failed: " + error));
		if (p != null) purchaseSucceededEvent?.Invoke(p); else purchaseFailedEvent?.Invoke(error);
	}
	internal static void Consumed(GooglePurchase p, string error) { if (p != null) consumePurchaseSucceededEvent?.Invoke(p); else consumePurchaseFailedEvent?.Invoke(error); }
}

public static class GoogleIAB
{
	// Purchases answered paid: internal, so only the tests' code (Game.Tests, see Plugins.csproj) can set it.
	internal static bool TestPaid;
	static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();

	// The store's products: SKU, title, price.
	internal static readonly string[][] Products =
	{
		new[] { "coins_1", "50 monete", "€0,99" }, new[] { "coins_2", "300 monete", "€4,99" },
		new[] { "coins_3", "750 monete", "€9,99" }, new[] { "coins_4", "1250 monete", "€14,99" },
		new[] { "special_1", "Offerta 1", "€0,79" }, new[] { "special_2", "Offerta 2", "€3,99" },
		new[] { "special_3", "Offerta 3", "€7,99" }, new[] { "special_4", "Offerta 4", "€11,99" },
	};

	public static void purchaseProduct(string sku)
	{
		string error = !Products.Any(p => p[0] == sku) ? "Item unavailable: " + sku : TestPaid ? null : "Payment was not made for " + sku;
		GooglePurchase purchase = error == null ? owned[sku] = new GooglePurchase { productId = sku, orderId = Guid.NewGuid().ToString("N") } : null;
		Engine.Post(() => GoogleIABManager.Purchased(purchase, error));
	}

	public static void consumeProduct(string sku)
	{
		owned.Remove(sku, out GooglePurchase p);
		Engine.Post(() => GoogleIABManager.Consumed(p, "Item not owned: " + sku));
	}
}

public static class IAP
{
	/// <summary>
	/// Billing is reported as supported whatever the key or device, and billingNotSupportedEvent is
	/// never raised here. The plugin raises that event where in-app billing is unavailable.
	/// </summary>
	public static void init(string androidPublicKey) { Engine.Post(GoogleIABManager.BillingSupported); }

	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
	{
		// Each description repeats the title and every currency code is fixed at EUR. The real
		// store gives each product its own description and currency.
		List<IAPProduct> products = GoogleIAB.Products.Where(p => androidSkus.Contains(p[0])).Select(p => new IAPProduct { productId = p[0], title = p[1], description = p[1], price = p[2], currencyCode = "EUR" }).ToList();
		Engine.Post(() => completionHandler(products));
	}
}
