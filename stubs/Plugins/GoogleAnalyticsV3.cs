// Google Analytics plugin stand-in: a component that logs each hit.
using System.Collections;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public string bundleVersion;

	/// <summary>
	/// The init coroutine and the Log methods here only write to the console, while the real plugin
	/// sends each hit to Google Analytics.
	/// </summary>
	public IEnumerator InitAnalytic() { Debug.Log("GA started, version " + bundleVersion); yield break; }
	public void LogScreen(string title) { Debug.Log("GA screen " + title); }
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) { Debug.Log("GA event " + eventCategory + "/" + eventAction + "/" + eventLabel + " " + value); }
	public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode) { Debug.Log("GA transaction " + transID + " " + affiliation + " " + revenue + " " + currencyCode + " tax " + tax + " shipping " + shipping); }
	public void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode) { Debug.Log("GA item " + transID + " " + name + " " + sku + " " + category + " " + price + " x" + quantity + " " + currencyCode); }
	public void LogSocial(string socialNetwork, string socialAction, string socialTarget) { Debug.Log("GA social " + socialNetwork + " " + socialAction + " " + socialTarget); }
}
