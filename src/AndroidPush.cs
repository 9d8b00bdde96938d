/*
 * Registers the Android device for push through the App42 native push service, and links it to a
 * user and channels on the App42 backend. Subscribe calls the native plugin, which reports the
 * device ID back by name to RegisterPush on this GameObject. RegisterPush stores the token, and
 * StoreTokenCallback then runs AfterTokenStorage to subscribe each channel. The BetterPrefs keys
 * Push_Dev_ID and Push_Stored_Token carry the device ID and stored state across sessions, and
 * Unsubscribe reads them to delete the token. SocialManager must be initialized before any public
 * call.
 */
using UnityEngine;
using System;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.pushNotification;

public class AndroidPush : MonoBehaviour, PushInterface
{
	private const string GoogleProjectNo = "YOUR_GCM_PROJECT_NUMBER";
	/// <summary>
	/// Set in Awake; its name is passed to the native plugin as the target for replies.
	/// </summary>
	private GameObject receiver;
	private AndroidJavaObject playerActivityContext;
	private AndroidJavaObject pushObject;
	private PushNotificationService _pushService;
	private string myUserID;
	private string[] myChannels;
	
	public PushNotificationService pushService
	{
		get{ return _pushService; }
	}
	
	void Awake()
	{
		receiver = gameObject;
	}
	
	public void Subscribe(String userID, params string[] channels)
	{
		myUserID = userID;
		// Kept so that AfterTokenStorage, which runs later from the store callback, knows which
		// channels to join.
		myChannels = channels;
		
		if(!SocialManager.App42ApiInited)
		{
			Debug.LogError("App42API not initialized. Call SocialManager.Init()");
			return;
		}
		
		if(_pushService == null)
			_pushService = App42API.BuildPushNotificationService();
		
		if(receiver != null && _pushService != null && myUserID != null)
		{
			try
			{
				string[] projectNo = {GoogleProjectNo};
				// The method that receives notifications, the target object's name and the method
				// that receives the device ID, passed in this order.
				string[] regParams = {"OnMessageReceived", receiver.name, "RegisterPush"};
			
				using (AndroidJavaClass playerActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					playerActivityContext = playerActivity.GetStatic<AndroidJavaObject>("currentActivity");
					using(AndroidJavaClass jc = new AndroidJavaClass ("com.shephertz.app42.android.pushservice.App42PushService"))
					{
						if(jc != null)
						{
							pushObject = jc.CallStatic<AndroidJavaObject>("instance", new object[]{playerActivityContext});
							pushObject.Call("setProjectNo", projectNo);
							pushObject.Call("registerForNotification", regParams);
						}
					}
				}
			}
			catch(Exception e)
			{
				Debug.LogError(e.Message);
			}
		}
	}
	
	public void ReSubscribe(String userID, params string[] channels)
	{
		if(!SocialManager.App42ApiInited)
		{
			Debug.LogError("App42API not initialized. Call SocialManager.Init()");
			return;
		}
		
		if(_pushService == null)
			_pushService = App42API.BuildPushNotificationService();
		
		myUserID = myUserID ?? userID;
		if(receiver != null && _pushService != null && myUserID != null)
		{
			// The new subscription starts only from Unsubscribe's callback, after the token delete
			// finishes, or at once if no token is recorded.
			Unsubscribe((s)=>{
				Subscribe(userID, channels);
			});
		}
	}
	
	public void Unsubscribe(Action<bool> callback = null)
	{
		if(myUserID == null)
			return;
		
		if(!SocialManager.App42ApiInited)
		{
			Debug.LogError("App42API not initialized. Call SocialManager.Init()");
			return;
		}
		
		if(BetterPrefs.GetBool("Push_Stored_Token", false) && !BetterPrefs.GetString("Push_Dev_ID", "-").Equals("-"))
		{
			// The flag is cleared before the delete request, so it stays cleared whatever the
			// request's outcome.
			BetterPrefs.SetBool("Push_Stored_Token", false, false);
			_pushService.DeleteDeviceToken(myUserID, BetterPrefs.GetString("Push_Dev_ID", "-"), new VoidCallback(callback));
		}
		else if(callback != null)
			callback(true);
	}
	
	private void RegisterPush(string deviceID)
	{
		if(myUserID == null || deviceID == null || myUserID.Equals(string.Empty) || deviceID.Equals(string.Empty))
			return;
		
		bool newID = !deviceID.Equals(BetterPrefs.GetString("Push_Dev_ID", "-"));
		BetterPrefs.SetString("Push_Dev_ID",deviceID, false);
		
		// A token already recorded as stored is not sent again, unless the platform gave a new
		// device ID.
		if(newID || !BetterPrefs.GetBool("Push_Stored_Token", false))
		{
			_pushService.StoreDeviceToken(myUserID, deviceID, "Android", new StoreTokenCallback(this));
		}
	}
	
	private void AfterTokenStorage(bool stored)
	{
		if(myUserID == null)
			return;
		
		// Reached after both success and failure of the store request: the flag records whether
		// the token was stored, so a failed store is tried again, and the channels are subscribed
		// either way.
		BetterPrefs.SetBool("Push_Stored_Token", stored, false);
		
		if(myChannels != null && myChannels.Length > 0)
		{
			for(int i = 0; i < myChannels.Length; i++)
			{
				_pushService.SubscribeToChannel(myChannels[i], myUserID, new VoidCallback());
			}
		}
	}
	
	public void OnMessageReceived(string message)
	{
		if(message == null)
			return;
		
		// The payload is parsed only when logging is on; otherwise the message is ignored.
		if(Manager.Log)
		{
			NotificationData notif = new NotificationData(message);
			Debug.Log(notif.ToString ());
		}
	}
	
	private class StoreTokenCallback : App42CallBack 
	{
		private AndroidPush main;
		
		public StoreTokenCallback(AndroidPush instance)
		{
			main = instance;
		}
		
		public void OnSuccess(object response) 
		{
			main.AfterTokenStorage(true);
		}
		
		public void OnException(Exception ex) 
		{
			main.AfterTokenStorage(false);
		}
	}
	
	private class VoidCallback : App42CallBack
	{
		private Action<bool> callback;
		
		public VoidCallback()
		{
		}
		
		public VoidCallback(Action<bool> callback)
		{
			this.callback = callback;
		}
		
		public void OnSuccess(object response) 
		{
			if(callback != null)
				callback(true);
		}

		public void OnException(Exception ex) 
		{
			if(callback != null)
				callback(false);
		}
	}
}
