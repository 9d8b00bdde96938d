/*
 * Captures an in-app purchase's store, price, level, transaction ID and SKU at construction and
 * turns them into an add_purchase query URL.
 */
using System;


public class Anal_IAPPUrchase :CustomAnalyticsEvent
{
	string store_ = "Undefined";
	string priceString_;
	string levelID_;
	string purchaseID_;
	string itemSKU_;

	public Anal_IAPPUrchase(string itemSKU, IAPRecepit purchaseReceipt, double purchasePrice, int purchasedOnLevel)
	{
		store_ = "GooglePlay";

		// The price is formatted with two decimals and then stripped of both separators, so 4.99
		// becomes "499" whatever decimal mark the culture uses.
		priceString_ = purchasePrice.ToString ("0.00");
		priceString_ = priceString_.Replace (".", string.Empty);
		priceString_ = priceString_.Replace (",", string.Empty);
		levelID_ = purchasedOnLevel.ToString ();
		purchaseID_ = purchaseReceipt.transactionID;
		itemSKU_ = itemSKU;

	}

	public string store
	{
		get{ return store_;}
	}
	
	public string priceString 
	{
		get{ return priceString_;}
	}
	
	public string levelID 
	{
		get{ return levelID_;}
	}
	
	public string purchaseID 
	{
		get{ return purchaseID_;}
	}
	
	public string itemSKU 
	{
		get{ return itemSKU_;}
	}
	
	public override string BuildURL(string baseURL)
	{
		string url = string.Format("{0}add_purchase?{1}&app_version={2}&price={3}&level={4}&app_screen={5}&store={6}&id_purchase={7}&itemSKU={8}", baseURL, userData.ToString(), appVersion_,priceString_,levelID_, levelID_, store_, purchaseID_, itemSKU_);
		return url;
	}
}
