/*
 * A scene singleton that handles Facebook login on the device through an Android platform manager.
 * Initialize stores the app id, permissions and audience, then creates and initializes that
 * manager once. Login, Logout and ReauthorizeWithPublishPermissions wrap the manager's callbacks
 * so a failure logs out and the device login flag stays current. Login reports "NOT INITIALIZED"
 * before Initialize, while Logout then does nothing. HasPublishPermissions compares the session's
 * permissions with the configured write permissions.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class FacebookAuthenticationManager : MonoBehaviour
{
	/// <summary>
	/// Stores the instance of this singleton class, 
	/// used for unity message role handling.
	/// </summary>
	private static FacebookAuthenticationManager _current = null;

	/// <summary>
	/// Returns the current instance stored in _current
	/// </summary>
	public static FacebookAuthenticationManager Current { get { return _current; } }


	
	string _host = "graph.facebook.com";

    string _fbAppId = string.Empty;
    string _accessToken = string.Empty;
	
	string[] _readPermissions;
	string[] _writePermissions;
	string _facebookDefaultAudience;
	bool _useDeprecatedLoginFlow;

	bool _loggedOnToFacebookOnDevice = false;
    /// <summary>
    /// Reads the plugin's session validity, not _loggedOnToFacebookOnDevice.
    /// </summary>
    public bool LoggedInOnToFacebookOnDevce
	{
		get
		{
			return FacebookAndroid.isSessionValid();
		}
	}

	IFacebookPlatformAuthenticationManager _facebookPlatformAuthenticationManager = null;

	bool _initialized = false;
	public bool Initialized { get { return _initialized; } }

    string _debugAccessToken;
	public string DebugAccessToken { get { return _debugAccessToken; } }


	void Awake()
	{
		_current = this;
		_initialized = false;

	}

	void OnDestroy()
	{
		if (_facebookPlatformAuthenticationManager != null)
		{
			_facebookPlatformAuthenticationManager.Destroy();
		}
		StopAllCoroutines();
		_current = null;
	}
	
	public void Initialize(string facebookAppId, string debugAccessToken, string[] readPermissions, string[] writePermissions, string facebookDefaultAudience, bool useDeprecatedLoginFlow)
	{
		_debugAccessToken = debugAccessToken;
		Initialize(facebookAppId, readPermissions, writePermissions, facebookDefaultAudience, useDeprecatedLoginFlow);
	}

	public void Initialize(string facebookAppId, string[] readPermissions, string[] writePermissions, string facebookDefaultAudience, bool useDeprecatedLoginFlow)
	{
        // Once initialized, later calls are ignored, even with a different app id or different
        // permissions.
        if(!Initialized)
		{
			_loggedOnToFacebookOnDevice = false;
			_fbAppId = facebookAppId;
			_readPermissions = readPermissions;
			_writePermissions = writePermissions;
			_facebookDefaultAudience = facebookDefaultAudience;
			_useDeprecatedLoginFlow = useDeprecatedLoginFlow;

            {
				_facebookPlatformAuthenticationManager = new AndroidFacebookPlatformAuthenticationManager();
				
				
				if(_facebookPlatformAuthenticationManager != null)
				{
					
					_facebookPlatformAuthenticationManager.Initialize(_fbAppId, _facebookDefaultAudience);
					_initialized = true;
				}
			}
		}
	}


    public void Login(Action<string> successCallback, Action<string> failureCallback)
	{
		if (Initialized)
		{
			// Logs out any existing session before requesting read permissions.
			_facebookPlatformAuthenticationManager.Logout(null);
			_facebookPlatformAuthenticationManager.LoginWithRequestedReadPermissions(_readPermissions, _writePermissions, _useDeprecatedLoginFlow, 
				(response) => 
				{
					_loggedOnToFacebookOnDevice = true;
					// successCallback must not be null; only failureCallback is checked.
					successCallback(response);
				}, 
				(error) => 
				{
					// A failed login also logs out.
					_facebookPlatformAuthenticationManager.Logout(null);
					if(failureCallback != null)
					{
						failureCallback(error);
					}
				});
		}
		else
		{
			CallCallbackWithNotInitializedError(failureCallback);
		}
	}
    public void Logout(Action successCallback)
    {
		if (Initialized)
		{
			_facebookPlatformAuthenticationManager.Logout(
				() => 
				{
					_loggedOnToFacebookOnDevice = false;
					// As with Login, successCallback must not be null here.
					successCallback();
				});
		}
    }

	private void CallCallbackWithNotInitializedError(Action<string> failureCallback)
    {
        if (failureCallback != null)
        {
            failureCallback("NOT INITIALIZED");
        }
    }

	/// <summary>
	/// Returns true as soon as any one configured write permission appears in the session's list,
	/// for example one of two; an empty list gives false.
	/// </summary>
	public bool HasPublishPermissions()
	{
		List<object> permissions = new List<object>();
        permissions = FacebookAndroid.getSessionPermissions();
        
		foreach(var writePermission in _writePermissions)
		{
			foreach(string permission in permissions)
			{
                if(writePermission == permission)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public void ReauthorizeWithPublishPermissions(string accessToken, Action<string> successCallback, Action<string> failureCallback)
	{
		_facebookPlatformAuthenticationManager.ReauthorizeWithPublishPermissions(accessToken, _writePermissions, successCallback,
			(error) => 
			{
				// A failed reauthorization logs out, as a failed login does.
				_facebookPlatformAuthenticationManager.Logout(null);
				if(failureCallback != null)
				{
					failureCallback(error);
				}
			});
	}
}
