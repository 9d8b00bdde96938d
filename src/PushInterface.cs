/*
 * Contract for push services: the App42 push service and channel subscriptions per user.
 */
using com.shephertz.app42.paas.sdk.csharp.pushNotification;

public interface PushInterface
{
	PushNotificationService pushService { get; }
	void Subscribe(string userID, params string[] channels);
	void ReSubscribe(string userID, params string[] channels);
}
