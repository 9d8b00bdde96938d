// Stand-in for App42's Android push plugin (com.shephertz.app42.android.pushservice.App42PushService): registering
// gives this device a token, answered by UnitySendMessage to the registration method; a message that the App42
// stand-in's push service sends to a user with this device's token comes to the message method.
using com.shephertz.app42.paas.sdk.csharp.pushNotification;
using UnityEngine;

[JavaClass("com.shephertz.app42.android.pushservice.App42PushService")]
public class App42PushServiceStandIn : JavaStandIn
{
	static App42PushServiceStandIn device;
	string receiver, onMessage;

	static App42PushServiceStandIn()
	{
		PushNotificationService.Delivered += (token, message) =>
		{
			if (device != null && device.receiver != null && token == Token) Engine.SendMessageNextFrame(device.receiver, device.onMessage, message);
		};
	}

	public static string Token { get { return "standin-push-" + SystemInfo.deviceUniqueIdentifier; } }

	public override object CallStatic(string method, object[] args)
	{
		return method == "instance" ? device = device ?? new App42PushServiceStandIn() : base.CallStatic(method, args);
	}

	// registerForNotification(message method, object, registration method)
	public override object Call(string method, object[] args)
	{
		if (method == "setProjectNo") return null;
		if (method != "registerForNotification") return base.Call(method, args);
		onMessage = (string)args[0];
		receiver = (string)args[1];
		Debug.Log("push: registered, token " + Token);
		Engine.SendMessageNextFrame(receiver, (string)args[2], Token);
		return null;
	}
}
