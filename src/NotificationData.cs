/*
 * Parses a push payload into a title, a message, link data and a numeric type, and writes it back
 * to JSON under the same keys.
 */
using UnityEngine;
using SimpleJSON;

public class NotificationData
{
	public const int TYPE_NORMAL 	= 0;
	public const int TYPE_LINK 		= 1;
	public const int TYPE_PRIZE 	= 2;
	public const int TYPE_OFFER 	= 3;
	public enum Type { OpenFriend = 1 }
	
	public string title;
	public string message;
	
	public string data;
	
	/// <summary>
	/// -1 remains when the payload lacked title, link or type.
	/// </summary>
	public int type = -1;
	
	public NotificationData(string jsonData)
	{
		if(string.IsNullOrEmpty(jsonData))
			return;
			
		JSONNode payload = JSON.Parse(jsonData);
		
		if(payload == null)
			return;
		
		string m = string.Empty;
		
		// The message comes from a top-level "alert", falling back to "alert" inside "aps".
		if(payload["alert"] == null)
		{
			if(payload["aps"]["alert"] != null)
				m = payload["aps"]["alert"].Value;
		}
		else
			m = payload["alert"].Value;
		
		// All three keys must be present or no field is set, even when an alert was found.
		if(payload["title"] != null && payload["link"] != null && payload["type"] != null)
		{
			title = payload["title"].Value;
			message = m;
			data = payload["link"].Value;
			type = payload["type"].AsInt;
		}
	}
	
	public NotificationData(string title, string message, string data, int type = TYPE_NORMAL)
	{
		this.title = title;
		this.message = message;
		this.data = data;
		this.type = type;
	}
	
	public JSONClass ToJSON()
	{
		JSONClass result = new JSONClass();
		
		result["title"] = title;
		result["alert"] = message;
		result["link"] = data;
		result["type"].AsInt = type;
		
		return result;
	}
	
	public override string ToString ()
	{
		// The -15 alignment left-justifies each value in a field at least 15 characters wide.
		return string.Format ("NOTIFICATION\n" +
		                       "Title: {0, -15}\n" +
		                       "Message: {1, -15}\n" +
		                       "Data: {2, -15}\n" +
		                       "Type: {3, -15}", 
		                       title, message, data, type.ToString());
	}
}
