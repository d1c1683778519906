/*
 * Registers this device's push token with the backend once per session. The token arrives through
 * OnRemoteRegistrationDidSucceed and is posted by TryToUpdateDeviceToken when the player is logged
 * in, or later when NotifyLoggedIn arrives while connected. After one successful post, _synced
 * blocks further posts until the component is recreated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BribetiaPushNotificationsManager : MonoBehaviour {

	bool _synced = false;

	string _sessionPushDeviceToken = string.Empty;

	static BribetiaPushNotificationsManager _current = null;

	public static BribetiaPushNotificationsManager Current {
		get { return _current; }
	}

	void Awake()
	{
		_current = this;

		_synced = false;
	}

	void OnEnable()
	{
		Messenger.AddListener("NotifyLoggedIn", OnNotifyLoggedIn);
	}
	
	void OnDestroy()
	{
		Messenger.RemoveListener("NotifyLoggedIn", OnNotifyLoggedIn);

		StopAllCoroutines();
		
		_current = null;
	}

	void OnNotifyLoggedIn()
	{
		if(BribetiaManager.Current.IsConnected)
		{
			TryToUpdateDeviceToken();
		}
	}

	public bool IsNotificationsTurnedOn()
	{
		return true;
	}

	public void RegisterForRemotePushNotifications(P31RemoteNotificationType notificationType)
	{
	}

	public void UnregisterForRemovePushNotifications()
	{
	}
	
	void OnRemoteRegistrationDidSucceed(string deviceToken)
	{		
		// Save internally
		_sessionPushDeviceToken = deviceToken;

		// And then update on backend
		TryToUpdateDeviceToken();
	}

	/// <summary>
	/// Needs a token, a logged-in user and no earlier success. A failed post leaves _synced false,
	/// so the next login notification or registration callback tries again.
	/// </summary>
	void TryToUpdateDeviceToken()
	{
		// If not saved before
		if(!_synced && _sessionPushDeviceToken != string.Empty && BribetiaManager.Current.IsLoggedIn) 
		{
			// Save on the backend
			BribetiaManager.Current.PostDevicePushToken(_sessionPushDeviceToken, 
				(result) => 
				{
					_synced = true;
					Messenger.Invoke("NotifyPushNotificationsRegistered");
				},
				(error) => 
				{
					// We just fail silently
				});
		}
	}

	void OnRemoteRegistrationDidFail(string error)
	{
	}
	
	void OnRemoteNotificationWasReceived(IDictionary dict)
	{
	}
}
