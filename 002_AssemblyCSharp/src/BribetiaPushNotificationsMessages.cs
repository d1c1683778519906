/// <summary>
/// Names the messages for push notification registration and unregistration; each value matches its
/// name.
/// </summary>
public static class BribetiaPushNotificationsMessages 
{
	public const string NotifyPushNotificationsRegistered = "NotifyPushNotificationsRegistered";
	public const string NotifyPushNotificationsUnregistered = "NotifyPushNotificationsUnregistered";
}
