/*
 * Wraps mobile store billing for coin packs and a time-limited special offer. Init registers the
 * billing-support events and starts the billing plugin. Either event leads to GetInventory, which
 * requests product data when billing works and builds AvailableItems, then marks the manager ready
 * and fires the init callback once. Each SKU maps to a shop slot, and a saved special-offer SKU
 * decides whether a slot shows the regular pack or its special counterpart. ConsumeRequest retries
 * consuming a purchase and reports the outcome.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class IAPManager 
{
	public const int BASE_COINS_FOR_NEW_MOVES_AFTER_GAME_OVER_LOW = 10;
	public const int BASE_COINS_FOR_NEW_MOVES_AFTER_GAME_OVER_STANDARD = 50;

	#region General Interface
	
	private static bool _IsReady = false;
	/// <summary>
	/// Meaningful only once _IsReady is set; IsSupported reports false until then.
	/// </summary>
	private static bool _IsSupported = false;
	private static List<IAPElement> _AvailableItems = new List<IAPElement>();
	
	// basic predefined
	public static int IAP_ITEM_TAG_NORMAL_COINS = 0;
	public static int IAP_ITEM_TAG_DISCOUNTED_COINS = 1;
	// sort order
	static int[] itemsSortOrder = new int[] { 0, 1, 2, 3, 0, 1, 2, 3 };

	public static bool IsReady
	{
		get { return _IsReady; }
	}

	public static bool IsSupported
	{
		get
		{
			if (!_IsReady)
				return false;
			return _IsSupported;
		}
	}

	public static List<IAPElement> AvailableItems
	{
		get { return _AvailableItems; }
	}

	#endregion
	
	#region Featured item SKUs
	// NOTE: Each time list changed, a listener will have to be added to getSKUFromIndex
	static readonly string[] AndroidSKUs = new string[]
	{
		"coins_1", "coins_2", "coins_3", "coins_4",
		"special_1", "special_2", "special_3", "special_4"
	};
	static readonly string[] iOSSKUs = new string[]
	{
		"coins_1", "coins_2", "coins_3", "coins_4",
		"special_1", "special_2", "special_3", "special_4"
	};
	static readonly string[] WP8SKUs = new string[]
	{
		"coins_1", "coins_2", "coins_3", "coins_4",
		"special_1", "special_2", "special_3", "special_4"
	};
	static readonly string[] FacebookSKUs = new string[]
	{
		"coins_1", "coins_2", "coins_3", "coins_4"
	};
	// ugly one, but it is what it is
	static readonly string[] FacebookScrapes = new string[]   
	{
		"FACEBOOK_PRODUCT_ID_1",
		"FACEBOOK_PRODUCT_ID_2",
		"FACEBOOK_PRODUCT_ID_3",
		"FACEBOOK_PRODUCT_ID_4",
	};
	
	/// <summary>
	/// Read by GetSortOrderFromSKU; Init sets it to the Android list.
	/// </summary>
	public static string[] SKUs = AndroidSKUs;
	
	#endregion

	#region Init
	/// <summary>
	/// Held until the inventory step finishes, then called once and cleared.
	/// </summary>
	private static System.Action InitCompleteCallback = null;
	static string LicenseKey
	{
		get 
		{
			string keyPart2 = "LICENSE_KEY_PART_2";
			string keyPart1 = "LICENSE_KEY_PART_1";
			string keyPart3 = "LICENSE_KEY_PART_3";
			string keyPart5 = "LICENSE_KEY_PART_5";
			string keyPart6 = "LICENSE_KEY_PART_6";
			string keyPart4 = "LICENSE_KEY_PART_4";
			// The parts are joined in numeric order 1 to 6, whatever order they are declared in.
			return keyPart1 + keyPart2 + keyPart3 + keyPart4 + keyPart5 + keyPart6;
		}
	}
	
	public static void Init(System.Action callback)
	{
		InitCompleteCallback = callback;
        SKUs = AndroidSKUs;
		GoogleIABManager.billingSupportedEvent += AndroidBillingSupported;
		GoogleIABManager.billingNotSupportedEvent += AndroidBillingNotSupported;
		IAP.init( LicenseKey );
		// Remove 'Special offer' from list if the date has passed
		var oDate = BetterPrefs.GetDateTime("IAP_specialOffer_Date", DateTime.Now);
		// The offer expires 24 hours after the saved date. With no saved date the default is now,
		// so nothing is cleared. Clearing sets the ID to empty and the amount to -1.
		if ((DateTime.Now - oDate).TotalHours >= 24)
		{
			BetterPrefs.SetString("IAP_specialOffer_ID", string.Empty, true);
			BetterPrefs.SetInt("IAP_specialOffer_Amount", -1, true);
		}
	}
	
    private static void AndroidBillingSupported()
	{
		_IsSupported = true;
		GetInventory();
	}
	
	private static void AndroidBillingNotSupported(object o)
	{
		_IsSupported = false;
		GetInventory();
	}

	#endregion

	#region StoreProductQuery
	public static void GetInventory()
	{
		// Without billing support the manager still becomes ready, with no items, and the init
		// callback still runs.
		if(!_IsSupported)
		{
			_IsReady = true;
			if(InitCompleteCallback != null)
				InitCompleteCallback();
			InitCompleteCallback = null;
			return;
		}

		// GotInventory runs when the store answers.
		IAP.requestProductData(iOSSKUs, AndroidSKUs, GotInventory);
	}
	
	private static void GotInventory(List<IAPProduct> products)
	{
		if(products != null)
		{
			if(_AvailableItems == null)
				_AvailableItems = new List<IAPElement>();
			
			foreach(IAPProduct item in products) 
			{
				var specialOfferSKU = BetterPrefs.GetString("IAP_specialOffer_ID", string.Empty);
				var mActive = false;
				var baseTags = GetItemTags(item.productId);
				// Regular pack coins_N is shown unless special_N is the saved offer, and a special
				// is shown only when it is the saved offer. Example: offer special_2 hides coins_2
				// and shows special_2, while coins_1, coins_3 and coins_4 stay shown.
				mActive = (baseTags.Contains(IAP_ITEM_TAG_NORMAL_COINS) && !SpecialOfferEquivalent(item.productId, specialOfferSKU)) ||
					(baseTags.Contains(IAP_ITEM_TAG_DISCOUNTED_COINS) && item.productId == specialOfferSKU);
				
				IAPElement element = new IAPElement(item.title, item.description, item.productId, item.price, item.currencyCode, mActive, GetSortOrderFromSKU(item.productId));
				if(Manager.Log)
					Debug.Log(element.ToString());
				_AvailableItems.Add(element);
			}
		}
		
		// This is reached even when products is null, which leaves the item list as it was.
		_IsReady = true;
		if(InitCompleteCallback != null)
			InitCompleteCallback();
		InitCompleteCallback = null;
	}
	
	// This method is pretty naive and relies on... well, how can I put this...  s u g a r ?
	public static bool SpecialOfferEquivalent(string baseObjectSKU, string specialOfferSKU)
	{
		// empty special offers should never equal any base objects
		if(string.IsNullOrEmpty(specialOfferSKU))
			return false;
		
		// Only the four fixed coins_N and special_N pairs match.
		if( (baseObjectSKU == "coins_1" && specialOfferSKU == "special_1") ||
			(baseObjectSKU == "coins_2" && specialOfferSKU == "special_2") ||
			(baseObjectSKU == "coins_3" && specialOfferSKU == "special_3") ||
				(baseObjectSKU == "coins_4" && specialOfferSKU == "special_4"))
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Tags come from the SKU prefix; an SKU with neither prefix gets an empty list.
	/// </summary>
	private static List<int> GetItemTags(string itemSKU)
	{
		List<int> results = new List<int>();
		if(itemSKU.StartsWith("coins_"))
			results.Add(IAP_ITEM_TAG_NORMAL_COINS);
		if(itemSKU.StartsWith("special_"))
			results.Add(IAP_ITEM_TAG_DISCOUNTED_COINS);
		return results;
	}
	
	/// <summary>
	/// Returns the coin amount for a shop slot and reports whether that slot holds the discounted
	/// offer.
	/// </summary>
	public static int GetCoinsFromIndex(int index, out bool discounted)
	{
		discounted = false;
		var offerKey = BetterPrefs.GetString("IAP_specialOffer_ID", string.Empty);
		int specialIndex = -1;
		// The slot is the number after the underscore minus one, so special_3 gives 2.
		// Convert.ToInt32 throws if that part is not a number.
		if(!string.IsNullOrEmpty(offerKey))
			specialIndex = Convert.ToInt32(offerKey.Split('_')[1]) - 1;
		
		// Slots without the offer return fixed amounts of 50, 300, 750 and 1250. The offer slot
		// returns the saved offer amount, falling back to the same fixed amount. Example: offer
		// special_3 with index 2 returns the saved amount with discounted true. Indices outside 0
		// to 3 return 0.
		switch (index)
		{
			// discounted 1
		case 0:
			if(specialIndex != index)
				return BASE_COINS_FOR_NEW_MOVES_AFTER_GAME_OVER_STANDARD;
			
			discounted = true;
			return BetterPrefs.GetInt("IAP_specialOffer_Amount", BASE_COINS_FOR_NEW_MOVES_AFTER_GAME_OVER_STANDARD);
			// discounted 2
		case 1:
			if(specialIndex != index)
				return 300;
			
			discounted = true;
			return BetterPrefs.GetInt("IAP_specialOffer_Amount", 300);
			// discounted 3
		case 2:
			if(specialIndex != index)
				return 750;
			
			discounted = true;
			return BetterPrefs.GetInt("IAP_specialOffer_Amount", 750);
			// discounted 4
		case 3:
			if(specialIndex != index)
				return 1250;
			
			discounted = true;
			return BetterPrefs.GetInt("IAP_specialOffer_Amount", 1250);
			
		default: 
			return 0;
		}
	}
	
	/// <summary>
	/// Wraps a single tag in a list for the overload below.
	/// </summary>
	public static string GetSKUFromIndex(int index, int allowedItemTag)
	{
		var allowedTags = new List<int>(1);
		allowedTags.Add(allowedItemTag);
		return GetSKUFromIndex(index, allowedTags);
	}
	
	// sorry, gotta copy/paste this - cannot guarantee the same API for all platforms.
	// oh well. nasty code ftw.
	public static string GetSKUFromIndex(int index, List<int> allowedItemTags)
	{
		// Returns the first active item whose tags include any allowed tag and whose slot equals
		// index, or null if there is none. Only one of coins_N and special_N is active, so with
		// both tags allowed, slot N-1 yields whichever pack is currently offered.
		foreach(IAPElement element in _AvailableItems)
		{
			bool foundRequiredProperty = false;
			
			for(int iter = 0; iter < allowedItemTags.Count; ++iter)
			{
				if(GetItemTags(element.sku).Contains(allowedItemTags[iter]))
					foundRequiredProperty = true;
			}
			
			if(foundRequiredProperty && element.inGameSortOrder == index && element.active)
				return element.sku;
		}
		return null;
	}
	
	/// <summary>
	/// Looks the SKU up by position in SKUs and returns the slot at the same position in
	/// itemsSortOrder, which maps both coins_N and special_N to slot N-1. Example: special_3 sits
	/// at position 6 and maps to slot 2. Unknown SKUs get -1.
	/// </summary>
	public static int GetSortOrderFromSKU(string sku)
	{
		for(int iter = 0; iter < itemsSortOrder.Length; ++iter)
		{
			if(SKUs[iter] == sku)
				return itemsSortOrder[iter];
		}
		

		return -1;
	}
	
	/// <summary>
	/// Lives granted per lives-shop slot: 1, 3 or 5, and 0 outside 0 to 2.
	/// </summary>
	public static int GetLifesFromIndex(int index)
	{
		switch (index)
		{
		case 0: return 1;
		case 1: return 3;
		case 2: return 5;
		default: return 0;
		}
	}
	/// <summary>
	/// Price value for the same slots: 25, 50 or 100, and 0 outside 0 to 2.
	/// </summary>
	public static int GetLifesPricesFromIndex(int index)
	{
		switch (index)
		{
		case 0: return 25;
		case 1: return 50;
		case 2: return 100;
		default: return 0;
		}
	}
	#endregion

	#region ConsumeRequest
	public static void Purchase(string sku, Action<bool> callback)
	{
		Action<GooglePurchase> bought = null;
		Action<string> failed = null;
		Action<bool> end = ok =>
		{
			GoogleIABManager.purchaseSucceededEvent -= bought;
			GoogleIABManager.purchaseFailedEvent -= failed;
			if (ok)
				new ConsumeRequest(sku, callback);
			else
				callback(false);
		};
		bought = p => end(p.productId.Equals(sku));
		failed = error => end(false);
		GoogleIABManager.purchaseSucceededEvent += bought;
		GoogleIABManager.purchaseFailedEvent += failed;
		GoogleIAB.purchaseProduct(sku);
	}

    /// <summary>
    /// Consumes one purchased SKU through the Google billing plugin and retries on failure. It
    /// calls back with true on success, or with false once the attempts run out.
    /// </summary>
    private class ConsumeRequest 
	{
		private string sku;
		private Action<bool> callback;

		/// <summary>
		/// Consume calls left; 10 allows up to ten calls before giving up.
		/// </summary>
		private int attempts = 10;

		public ConsumeRequest(string sku, Action<bool> callback)
		{
			this.sku = sku;
			this.callback = callback;
			
			// Subscribing to the static events keeps this object alive until Return unsubscribes
			// it.
			GoogleIABManager.consumePurchaseFailedEvent += Fail;
			GoogleIABManager.consumePurchaseSucceededEvent += Success;

			Start();
		}


		private void Start()
		{
			if(Manager.Log)
				Debug.Log("Start consume: " + attempts);
			if(attempts > 0)
				GoogleIAB.consumeProduct(sku);
			else
				Return(false);
		}

		private void Success(GooglePurchase p)
		{
			// Success events for other SKUs are ignored.
			if(p.productId.Equals(sku))
				Return(true);
		}

		/// <summary>
		/// Failure events carry no SKU, so any consume failure raised while subscribed counts
		/// against this request.
		/// </summary>
		private void Fail(string error)
		{
			if(Manager.Log)
				Debug.Log("Fail consume: " + attempts);
			// Decrements first: after the tenth failure attempts reaches 0 and the request ends
			// with false.
			if((attempts -= 1) > 0)
				Start();
			else
				Return(false);
		}

		private void Return(bool result)
		{
			if(Manager.Log)
				Debug.Log("Return consume: " + result);
			// Unsubscribing before the callback means no later event can report a second time.
			GoogleIABManager.consumePurchaseFailedEvent -= Fail;
			GoogleIABManager.consumePurchaseSucceededEvent -= Success;

			if(callback != null)
				callback(result);
		}
	}


	#endregion
}

#region Utility class containers
/// <summary>
/// Holds a store transaction ID, receipt and signature; the fields default to empty strings.
/// </summary>
public class IAPRecepit
{
	public string transactionID = string.Empty;
	public string recepit = string.Empty;
	public string signature = string.Empty;
	
	public IAPRecepit() {}
	
	public IAPRecepit(string transID, string recepit, string signature) 
	{
		transactionID = transID;
		this.recepit = recepit;
		this.signature = signature;
	}
}

/// <summary>
/// One store product as shown in the shop: active says whether it is offered now, and
/// inGameSortOrder is its slot.
/// </summary>
public class IAPElement
{
	public string name;
	public string description;
	public string sku;
	public string price;
	public string currency;
	public bool active;
	public int inGameSortOrder;
	
	public IAPElement(string name, string description, string sku, string price, string currency, bool active, int inGameSortOrder)
	{
		this.name = name;
		this.description = description;
		this.sku = sku;
		this.price = price;
		this.currency = currency;
		this.active = active;
		this.inGameSortOrder = inGameSortOrder;
	}
	
	public override string ToString()
	{
		// Each field is left-aligned and padded to 15 characters on its own line; active and the
		// slot are not printed.
		return string.Format ("IAPElement\nsku: {0, -15}\nname: {1, -15}\ndescription: {2, -15}\nprice: {3, -15}\ncurrency: {4, -15}\n", 
		                      sku, name, description, price, currency);
	}
}
#endregion
