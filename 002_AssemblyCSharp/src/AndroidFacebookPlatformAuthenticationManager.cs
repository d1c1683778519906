/*
 * Adapts the Prime31 Android Facebook plugin to IFacebookPlatformAuthenticationManager, turning
 * the plugin's global events into per-request callbacks. Login and reauthorization store one
 * success callback and one failure callback in shared fields. Whichever plugin event fires next
 * calls the matching callback and clears both, so a second request made before the first finishes
 * replaces the pending callbacks. Initialize subscribes four handlers and Destroy removes the same
 * four.
 */
using Prime31;
using System;
using System.Collections.Generic;

public class AndroidFacebookPlatformAuthenticationManager : IFacebookPlatformAuthenticationManager
{
	Action<string> _successLoginCallback;
	Action<string> _failureLoginCallback;
	Action _successLogoutCallback;
	
	string _facebookDefaultAudience;
	
	/// <summary>
	/// Calling this twice adds each handler twice, so each plugin event would then invoke it twice.
	/// </summary>
	public void Initialize(string fbAppId, string facebookDefaultAudience)
	{
		FacebookManager.sessionOpenedEvent += OnSessionOpenedEvent;
		FacebookManager.loginFailedEvent += OnFacebookLoginFailed;
		FacebookManager.reauthorizationSucceededEvent += OnReauthorizationSucceededEvent;
		FacebookManager.reauthorizationFailedEvent += OnReauthorizationFailedEvent;
		FacebookAndroid.init(true);
		
		_facebookDefaultAudience = facebookDefaultAudience;
	}
	
	/// <summary>
	/// Only the read permissions are requested here; publish permissions go through
	/// ReauthorizeWithPublishPermissions.
	/// </summary>
	public void LoginWithRequestedReadPermissions(string[] readPermissions, string[] writePermissions, bool useDeprecatedLoginFlow, 
		Action<string> successCallback, Action<string> failureCallback)
	{
		_successLoginCallback = successCallback;
		_failureLoginCallback = failureCallback;
		
		List<string> permissions = new List<string>();
		foreach (string item in readPermissions)
		{
    		permissions.Add(item);
		}
		FacebookAndroid.loginWithReadPermissions(permissions.ToArray());
	}
	
	/// <summary>
	/// The callback runs right after logout() returns, not from a plugin event, and may be null.
	/// </summary>
	public void Logout(Action successCallback)
	{
		_successLogoutCallback = successCallback;
		FacebookAndroid.logout();
		if (_successLogoutCallback != null)
        {
			_successLogoutCallback();
			_successLogoutCallback = null;
		}
	}
	
	public void ReauthorizeWithPublishPermissions(string accessToken, string[] writePermissions, Action<string> successCallback, Action<string> failureCallback)
	{
		_successLoginCallback = successCallback;
		_failureLoginCallback = failureCallback;
		// The result arrives through the reauthorization events, which use the same callback
		// fields as login.
		FacebookAndroid.reauthorizeWithPublishPermissions(writePermissions, GetFacebookDefaultAudience());
	}
	
	/// <summary>
	/// "friends" maps to Friends; "everyone", null and any other text map to Everyone.
	/// </summary>
	FacebookSessionDefaultAudience GetFacebookDefaultAudience()
	{
		switch(_facebookDefaultAudience)
		{
			case "everyone":
				return FacebookSessionDefaultAudience.Everyone;
			case "friends":
				return FacebookSessionDefaultAudience.Friends;
			default:
				return FacebookSessionDefaultAudience.Everyone;
		}
	}
	
	public void Destroy()
	{
		FacebookManager.sessionOpenedEvent -= OnSessionOpenedEvent;
		FacebookManager.loginFailedEvent -= OnFacebookLoginFailed;
		FacebookManager.reauthorizationSucceededEvent -= OnReauthorizationSucceededEvent;
		FacebookManager.reauthorizationFailedEvent -= OnReauthorizationFailedEvent;
	}
	
	#region LoginEvents
	void OnSessionOpenedEvent()
	{
		// The token is read from the plugin when the session opens. Clearing both fields makes a
		// later event with no new request do nothing.
		if (_successLoginCallback != null)
		{
			_successLoginCallback(FacebookAndroid.getAccessToken());
			_successLoginCallback = null;
			_failureLoginCallback = null;
		}
	}

	void OnFacebookLoginFailed(P31Error error)
	{
		if (_failureLoginCallback != null)
		{
			_failureLoginCallback(error.message);
			_successLoginCallback = null;
			_failureLoginCallback = null;
		}
	}
	#endregion
	
	#region ReauthorizationEvents
	/// <summary>
	/// Handled like a session opening, because reauthorization stores its callbacks in the same
	/// fields.
	/// </summary>
	void OnReauthorizationSucceededEvent()
	{
		if (_successLoginCallback != null)
		{
			_successLoginCallback(FacebookAndroid.getAccessToken());
			_successLoginCallback = null;
			_failureLoginCallback = null;
		}
	}
	void OnReauthorizationFailedEvent(P31Error error)
	{
		if (_failureLoginCallback != null)
		{
			_failureLoginCallback(error.message);
			_successLoginCallback = null;
			_failureLoginCallback = null;
		}
	}
	#endregion
}
