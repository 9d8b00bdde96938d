/*
 * Keeps one static GoogleAnalyticsV3 component, taken from the first Anal object to wake, and
 * sends screen, event, transaction and social logs to it. Screens and purchases are also sent to
 * FB.AppEvents. Until Awake has stored that component, every analytics call is silently skipped,
 * and any exception it throws is logged rather than passed on. Custom events are turned into a URL
 * by each CustomAnalyticsEvent subclass, then requested by a coroutine run on Manager.Instance,
 * which reports the result through an optional callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

/// <summary>
/// Raccolta statica di GoogleAnalyticsV3.
/// Per usare il tracciamento basta collegare la scena al prefab.
/// </summary>
public class Anal : MonoBehaviour
{
	/// <summary>
	/// Set once by the first Awake; IsReady and every log method check it for null.
	/// </summary>
	static GoogleAnalyticsV3 Instance;
	static bool instantiated = false;

	public static string CUSTOM_EVENT_BASEURL = "http://203.0.113.10/";

	public static bool IsReady()
	{
		return Instance != null;
	}

	public enum FB_EVENTS {ActivatedApp, CompletedRegistration, CompletedTutorial, Purchased, Rated, SpentCredits, ViewedContent, UnlockedLevel, PurchaseCanceled};
	
	void Awake()
	{
		// Later copies destroy only this component, so the first instance's static reference stays
		// in place.
		if (!instantiated)
		{
			Instance = GetComponent<GoogleAnalyticsV3>();
			Instance.bundleVersion = AppVersion.GetCurrentVersion();
			Debug.Log("Setto bundle version a: " +  AppVersion.GetCurrentVersion());
			StartCoroutine(Instance.InitAnalytic());
			Destroy(GetComponent<Analytics>());
			instantiated = true;
		}
		else Destroy(this);
	}

	public static void LogScreen(string title)
	{
		try
		{
			if (Instance != null) 
				Instance.LogScreen(title);
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message + e.StackTrace);
		}

		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		parameters.Add ("screenTitle", title);
		// Sent even when Instance is null, because it sits outside the try.
		LogFBAppEvent (FB_EVENTS.ViewedContent, 1, parameters);
	}

	public static void LogEvent(string eventCategory, string eventAction, string eventLabel, long value = 0)
	{
		try
		{
			if (Instance != null) 
				Instance.LogEvent(eventCategory, eventAction, eventLabel, value);
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message + e.StackTrace);
		}
	}

	public static void LogTransaction(string transID, string name, string sku, string category, double price, long quantity, string currency, string affiliation, double tax, double shipping)
	{
		try
		{
			if (Instance != null) 
			{
				Instance.LogTransaction(transID, affiliation, price, tax, shipping, currency);
				Instance.LogItem(transID, name, sku, category, price, quantity, currency);
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message + e.StackTrace);
		}
		try
		{
			// Symbols become codes, so "€" is reported as "EUR"; any other code, such as "JPY", is
			// not reported.
			string fbCurrency = currency.Replace("€", "EUR").Replace("$", "USD").Replace("£", "GBP");
			if (fbCurrency == "EUR" || fbCurrency == "USD" || fbCurrency == "GBP")
				FB.AppEvents.LogPurchase((float)price, fbCurrency, null);
		}
		catch {}
	}

	public static void LogSocial(string socialNetwork, string socialAction, string socialTarget)
	{
		
		try
		{
			if (Instance != null) 
				Instance.LogSocial(socialNetwork, socialAction, socialTarget);
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message + e.StackTrace);
		}
	}

	public static void LogFBAppEvent(FB_EVENTS eventID, float? value = null, Dictionary<string, object> parameters=null)
	{
		if (FB.IsInitialized)
		{
			try
			{
				string eventString = eventID.ToString();
				// PurchaseCanceled is sent under a fixed event name; every other value uses its
				// enum name.
				if (eventID == FB_EVENTS.PurchaseCanceled)
					eventString = "fb_mobile_purchase_failed";
				FB.AppEvents.LogEvent(eventString, value, parameters);
			}
			catch {}
		}
	}

	/// <summary>
	/// Registra eventi su un database mysql.
	/// </summary>
	public static void RegisterCustomEvent(CustomAnalyticsEvent e, Action<bool, string> callback = null)
	{
		// Without Manager.Instance the event is dropped and the callback is never called.
		if (Manager.Instance != null)
		{
			
			Manager.Instance.StartCoroutine(RegisterCustomEvent_(e, callback));
		}
		
	}
	
	
	static IEnumerator RegisterCustomEvent_(CustomAnalyticsEvent e, Action<bool, string> callback)
	{
		string url = e.BuildURL(CUSTOM_EVENT_BASEURL);
		// A null URL waits one frame, then reports false with "ERROR".
		if (url != null)
		{
			
			WWW w = new WWW(url);
			yield return w;
			if (callback != null)
				callback(string.IsNullOrEmpty(w.error), w.error);
		}
		else
		{
			yield return 0;
			if (callback != null)
				callback(false, "ERROR");
		}
	}
}
