/*
 * Keeps the client's session with the game backend. Initialize sets up Facebook authentication
 * and, one frame later, tries a login with a token cached from an earlier run. Login gets a
 * Facebook token, asking for publish permission when it is missing, and hands it to
 * LoginToBribetia, which checks it with GET /auth and broadcasts NotifyLoggedIn through Messenger.
 * Every REST call goes through get, post, put or delete, which pass it to
 * BribetiaAuthManager.SignedRequest and send the outcome to handleResponse or handleError. Those
 * two keep the shared connected, logged-in and version-outdated flags current, and the outdated
 * flag is mirrored into PlayerPrefs under a key that includes the game version. Login and Logout
 * do nothing until Initialize has run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BribetiaManager : MonoBehaviour 
{
	/// <summary>
	/// Encrypted PlayerPrefs key for the access token: UpdateAccessToken writes it,
	/// CheckForCachedAuthenticationTokenAndLogin reads it at startup, and CleanUpLoginData deletes
	/// it.
	/// </summary>
	public const string CACHED_AUTHENTICATION_TOKEN_KEY = "CACHED_AUTHENTICATION_TOKEN";
	/// <summary>
	/// Response header read by UpdateAccessToken; a non-empty value replaces the current token.
	/// </summary>
	public const string ACCESS_TOKEN_HEADER_KEY = "X-Bribetia-Access-Token";
	public const string NONCE_HEADER_KEY = "X-Bribetia-Nonce";
	public const string SIGNATURE_HEADER_KEY = "X-Bribetia-Signature";
	public const string DATE_HEADER_KEY = "Date";

	public string fbAppId = string.Empty;
	public string debugAuthenticationToken = string.Empty;
	/// <summary>
	/// Checked after each wait in RetryLogin; setting it false ends the loop after the wait in
	/// progress.
	/// </summary>
	public bool KeepTryingToConnectIfLoggedIn = true;
	/// <summary>
	/// Seconds RetryLogin waits between reconnection checks.
	/// </summary>
	public int KeepTryingToConnectIfLoggedInInterval = 30;
	
	public string host = "https://api.example";

	/// <summary>
	/// Set by LoginToBribetia and UpdateAccessToken and cleared on logout or on a VersionOutdated
	/// error; RetryLogin reuses it for each reconnection attempt.
	/// </summary>
	string _accessToken = string.Empty;
	/// <summary>
	/// Set true by any server reply, including error replies; handleError resets it to false only
	/// for HTTPRequestException errors.
	/// </summary>
	bool _isConnected = false;
	bool _pauseAutoLogin = false;
	bool _isLoggedIn = false;

	bool _versionOutdated = false;
	string _versionOutdatedMessage = null;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; a second instance's Awake replaces the first.
	/// </summary>
	static BribetiaManager _current = null;
	
	bool _initialized = false;
	/// <summary>
	/// Set inside RetryLogin, not when the coroutine is started, and checked by both
	/// LoginToBribetia and RetryLogin so only one loop runs.
	/// </summary>
	bool _autoLoginCRRunning = false;

	/// <summary>
	/// The game version is part of the key, so a flag saved under one version is not read by
	/// another: a version value V gives the key VERSION_OUTDATED_V.
	/// </summary>
	public string GetVersionOutdatedKey()
	{
		return "VERSION_OUTDATED_"+AppManager.Current.gameVersionNumber;
	}
	
	/// <summary>
	/// Returns the PlayerPrefs key under which the message is stored, not the message itself.
	/// </summary>
	public string GetVersionOutdatedMessage()
	{
		return "VERSION_OUTDATED_MESSAGE_"+AppManager.Current.gameVersionNumber;
	}
	
	public bool IsConnected
	{
		get { return _isConnected; }
	}
	
	public bool IsLoggedIn
	{
		get { return _isLoggedIn; }
	}

	public bool VersionOutdated
	{
		get
		{
			return _versionOutdated;
		}
		// Every assignment writes 1 or 0 and calls PlayerPrefs.Save, even when the value is
		// unchanged.
		set
		{
			_versionOutdated = value;

			if(_versionOutdated)
			{
				PlayerPrefs.SetInt(GetVersionOutdatedKey(), 1);
			}
			else
			{
				PlayerPrefs.SetInt(GetVersionOutdatedKey(), 0);
			}

			PlayerPrefs.Save();
		}
	}

	public string VersionOutdatedMessage
	{
		get
		{
			return _versionOutdatedMessage;
		}
		// Stores the text under the versioned key and saves it at once, so Awake can show it on
		// the next launch.
		set
		{
			// save locally
			_versionOutdatedMessage = value;
			PlayerPrefs.SetString(GetVersionOutdatedMessage(), _versionOutdatedMessage);
			PlayerPrefs.Save();
		}
	}

	public string AccessToken 
	{
		get { return _accessToken;}
	}

	public static BribetiaManager Current 
	{
		get { return _current; }
	}

	/// <summary>
	/// Restores the outdated state saved for this version. If the flag is 1 but no message was
	/// stored, the default text is used. Assigning through the properties writes the same values
	/// back to PlayerPrefs.
	/// </summary>
	void Awake()
	{
		_current = this;
		
		// check if we have a cached version outdated message
		int vo = PlayerPrefs.GetInt(GetVersionOutdatedKey(), 0);
		if(vo == 1)
		{
			VersionOutdated = true;
			VersionOutdatedMessage = PlayerPrefs.GetString(GetVersionOutdatedMessage(), "Version outdated!");	
		}
		else
		{
			VersionOutdated = false;
		}
	}
	
	void OnDestroy()
	{
		StopAllCoroutines();
		
		_current = null;
	}

	/// <summary>
	/// Runs only once. The cached-token login is deferred one frame by InvokeUtility, so it runs
	/// after this call returns and after _initialized is set.
	/// </summary>
	public void Initialize(string[] readPermissions, string[] writePermissions, string facebookDefaultAudience, bool useDeprecatedLoginFlow)
	{
		if(!_initialized)
		{
			FacebookAuthenticationManager.Current.Initialize(fbAppId, readPermissions, writePermissions, facebookDefaultAudience, useDeprecatedLoginFlow);
			InvokeUtility.RunActionDelayedOneFrame(() => { CheckForCachedAuthenticationTokenAndLogin(); }, this);
			_initialized = true;
		}
	}

	/// <summary>
	/// Marks the user logged in but not connected before contacting the server. If /auth fails,
	/// RetryLogin keeps trying. If the user is still logged in after the failure, the cached token
	/// is kept and NotifyLoggedIn is still sent, so listeners see a logged-in session that is not
	/// connected. The success callback is empty because LoginToBribetia broadcasts on success
	/// itself.
	/// </summary>
	void CheckForCachedAuthenticationTokenAndLogin()
	{
		string cachedAuthenticationToken = EncryptedPlayerPrefs.GetString(CACHED_AUTHENTICATION_TOKEN_KEY, string.Empty);
		
		if(string.IsNullOrEmpty(cachedAuthenticationToken))
		{
			return;
		}

        _isLoggedIn = true;
        _isConnected = false;
		LoginToBribetia(cachedAuthenticationToken, 
		                  () => { }, 
		                  (BribetiaHTTPError error) => 
		                  { 
							if(_isLoggedIn)
							{
		                  		_accessToken = cachedAuthenticationToken;
								InvokeUtility.RunActionDelayedOneFrame(() => { Messenger.Invoke("NotifyLoggedIn"); }, this);
							}
		                  });
	}

	public bool PauseAutoLogin 
	{
		get 
		{
			return _pauseAutoLogin;
		}
		set 
		{
			_pauseAutoLogin = value;
		}
	}

	/// <summary>
	/// Every interval it retries LoginToBribetia with the current token. It does so only when
	/// logged in, not connected, not paused, with no attempt in flight and with the network
	/// reachable. currentlyLoggingIn is local to this loop and cleared by either callback, so at
	/// most one attempt is pending at a time.
	/// </summary>
	IEnumerator RetryLogin()
	{
		if(!_autoLoginCRRunning)
		{
			_autoLoginCRRunning = true;

			var currentlyLoggingIn = false;

			while (KeepTryingToConnectIfLoggedIn)
			{
				yield return new WaitForSeconds(KeepTryingToConnectIfLoggedInInterval);
				
				// If we are logged in, but not connected, then try again
				if (_isLoggedIn && !_isConnected && !_pauseAutoLogin && !currentlyLoggingIn && Application.internetReachability != NetworkReachability.NotReachable)
				{
					currentlyLoggingIn = true;

					LoginToBribetia(_accessToken, 
					                  () => 
					                  {
										currentlyLoggingIn = false;
									  }, 
					                  (BribetiaHTTPError error) => 
					                  {
										currentlyLoggingIn = false;
									  });
				}
			}

		}
	}
	
	/// <summary>
	/// If the Facebook token already carries publish permission, it goes straight to the backend.
	/// Otherwise, on the next frame, it asks for reauthorization and logs in with the write-enabled
	/// token. Facebook failures reach failureCallback as NotLoggedIn errors. Without Initialize, it
	/// returns without calling either callback.
	/// </summary>
	public void Login(Action successCallback, Action<BribetiaHTTPError> failureCallback)
	{
		if(!_initialized)
		{
			return;
		}

		FacebookAuthenticationManager.Current.Login(
            (accessToken) => 
        	{
                // Success branching point
        		// Check if we already have publishing permission
        		if (FacebookAuthenticationManager.Current.HasPublishPermissions())
        		{
        		    LoginToBribetia(accessToken, successCallback, failureCallback);
        		}
        		else
        		{
        			InvokeUtility.RunActionDelayedOneFrame(() => 
                    {
        		        FacebookAuthenticationManager.Current.ReauthorizeWithPublishPermissions(accessToken, 
        		                                                  (writeAccessToken) => 
        		                                                  {
		        		                                                LoginToBribetia(writeAccessToken, successCallback, failureCallback);
			                                                  }, 
			                                                  (error) => { failureCallback(new BribetiaHTTPError("Could not reauthorize!", "NotLoggedIn")); });
					    }, this);
				}
			}, (error) => 
			{
				failureCallback(new BribetiaHTTPError(error, "NotLoggedIn"));
			});
	}

	/// <summary>
	/// An empty token returns without calling either callback. The token is stored and the retry
	/// loop started before GET /auth. A non-null parsed profile marks the session logged in and
	/// connected. The profile and login notifications are deferred one frame, while successCallback
	/// runs at once. Errors pass through handleError first, so a NotLoggedIn reply triggers Logout
	/// before failureCallback.
	/// </summary>
	void LoginToBribetia(string accessToken, Action successCallback, Action<BribetiaHTTPError> failureCallback)
	{
		// No access token? Bail!
		if(string.IsNullOrEmpty(accessToken)) { return; }

		_accessToken = accessToken;
		
		if(!_autoLoginCRRunning) {
			StartCoroutine(RetryLogin());
		}
		
		// Then verify to the Bribetia backend that we are who we say we are
		get("/auth", (o) => 
		{
			// A null body casts to null; a body of another type throws InvalidCastException inside
			// this callback.
			BribetiaProfileObject profile = BribetiaProfileObject.CreateFromHashtable((Hashtable)o);
		
			if (profile != null) 
			{
				_isLoggedIn = true;
				_isConnected = true;

				InvokeUtility.RunActionDelayedOneFrame(() => 
				{
					Messenger<BribetiaProfileObject>.Invoke("NotifyProfileUpdated", profile);
					Messenger.Invoke("NotifyLoggedIn");
				}, this);
				
				successCallback();
			} 
			else 
			{
				failureCallback(new BribetiaHTTPError("Could not parse accesstoken and facebook user id from Bribetia"));
			}
					
		},
		(error) => 
		{
			failureCallback(error);
		});		
		
	}

	/// <summary>
	/// In this class it is called from handleError when the failed request has a response. Saving
	/// the token to encrypted prefs makes the next launch's cached login use the newest token.
	/// </summary>
	void UpdateAccessToken(HTTP.Response response)
	{
		string newAccessToken = response.GetHeader(ACCESS_TOKEN_HEADER_KEY);
		
		if(!string.IsNullOrEmpty(newAccessToken))
		{
			_accessToken = newAccessToken;
			
			// store in the keychain (if needed)
			EncryptedPlayerPrefs.SetString(CACHED_AUTHENTICATION_TOKEN_KEY, _accessToken);
		}
	}
	
	/// <summary>
	/// Local data is cleared before the Facebook logout, and NotifyLoggedOut is sent at once;
	/// _isConnected is left as it was.
	/// </summary>
	public void Logout()
	{
		if(!_initialized)
		{
			return;
		}

		CleanUpLoginData();

		FacebookAuthenticationManager.Current.Logout(() => 
        {
        });
		
		Messenger.Invoke("NotifyLoggedOut");
	}

	void CleanUpLoginData()
	{
		EncryptedPlayerPrefs.DeleteKey(CACHED_AUTHENTICATION_TOKEN_KEY);
		_isLoggedIn = false;
		_accessToken = string.Empty;
	}

	/// <summary>
	/// An error reply proves the server answered, so connected becomes true; only
	/// HTTPRequestException sets it back to false. A NotLoggedIn error calls Logout, which sends
	/// NotifyLoggedOut before failure runs. A VersionOutdated error stores the flag and message
	/// only the first time, drops the session and sends NotifyVersionOutdated. Any other
	/// reached-server error clears a stale outdated flag; for example, a NotLoggedIn reply while
	/// the flag is set leaves connected true and resets the flag to false.
	/// </summary>
	void handleError(BribetiaHTTPError error, Action<BribetiaHTTPError> failure)
	{
		// Any error response means we reached the server, except for request exceptions
		_isConnected = true;

		bool outdatedVersion = false;
		
		switch(error.type)
		{
		case "VersionOutdated":
			outdatedVersion = true;
			break;
		case "NotLoggedIn":
			Logout();
			break;
		case "HTTPRequestException":
			_isConnected = false;
			break;
		default:
			break;
		}

		// A token header on an error response still replaces the stored token.
		if(error.request != null && error.request.response != null)
		{
			UpdateAccessToken(error.request.response);
		}

		// So did the user file an outdated app client!?
		if(outdatedVersion)
		{
			if(!VersionOutdated)
			{
				VersionOutdated = true;
				VersionOutdatedMessage = error.message;
			}

			_isLoggedIn = false;
			_accessToken = string.Empty;
			
			Messenger.Invoke("NotifyVersionOutdated");
		}
		else if(VersionOutdated && _isConnected)
		{
			VersionOutdated = false;
		}

		if(failure != null)
		{
			failure(error);
		}
	}

	/// <summary>
	/// Any successful reply clears the outdated flag through the property, which saves it, and
	/// marks the client connected before success runs.
	/// </summary>
	void handleResponse(object response, Action<object> success)
	{
		if(VersionOutdated)
		{
			VersionOutdated = false;
		}

		_isConnected = true;
		
		if(success != null)
		{
			success(response);
		}
	}

	/// <summary>
	/// The payload is JSON-encoded with MiniJSON. success and failure may be null, because
	/// handleResponse and handleError check them.
	/// </summary>
	void post(string path, Hashtable payload, Action<object> success, Action<BribetiaHTTPError> failure)
	{
		BribetiaAuthManager.Current.SignedRequest("POST", path, MiniJSON.jsonEncode(payload), (err, response) => {				
			if (err != null) 
			{
				handleError(err, failure);
			} 
			else 
			{
				handleResponse(response, success);				
			}
		});		
	}

	void get(string path, Action<object> success, Action<BribetiaHTTPError> failure)
	{
		BribetiaAuthManager.Current.SignedRequest("GET", path, null, (err, response) => {				
			if (err != null) 
			{
				handleError(err, failure);
			} 
			else 
			{
				handleResponse(response, success);				
			}
		});		
	}	
	
	void put(string path, Hashtable payload, Action<object> success, Action<BribetiaHTTPError> failure)
	{
		BribetiaAuthManager.Current.SignedRequest("PUT", path, null, (err, response) => {				
			if (err != null) 
			{
				handleError(err, failure);
			} 
			else 
			{
				handleResponse(response, success);				
			}
		});		
	}
	
	void delete(string path, Action<object> success, Action<BribetiaHTTPError> failure)
	{
		BribetiaAuthManager.Current.SignedRequest("DELETE", path, null, (err, response) => {				
			if (err != null) 
			{
				handleError(err, failure);
			} 
			else 
			{
				handleResponse(response, success);				
			}
		});		
	}	
	
	/// <summary>
	/// The path contains fbAppId. failure is passed straight to get, so HTTP errors pass through
	/// handleError before reaching it, and a null body is reported as a parse failure.
	/// </summary>
	public void GetGameConfig(Action<Hashtable> success, Action<BribetiaHTTPError> failure)
	{
		get("/game/"+fbAppId+"/config", (o) => 
		{
			if(o != null) 
			{
				success((Hashtable)o);
			} 
			else 
			{
				failure(new BribetiaHTTPError("Could not parse config from Bribetia"));
			}
		},
		failure);
	}
	
	public void GetProfile(Action<BribetiaProfileObject> success, Action<BribetiaHTTPError> failure)
	{
		get("/me", (o) => 
	            {
					BribetiaProfileObject profile = BribetiaProfileObject.CreateFromHashtable((Hashtable)o);
					
					if(profile != null) 
					{
						success(profile);
					} 
					else 
					{
						failure(new BribetiaHTTPError("Could not parse user profile from Bribetia"));
					}
				},
				failure);
	}
			                                                                                                                      
	public void GetLastLeaderboardScores(Action<BribetiaLeaderboardObjects> success, Action<BribetiaHTTPError> failure)
	{
		get("/lastleaderboard", (o) => 
			    {
					BribetiaLeaderboardObjects leaderboard = BribetiaLeaderboardObject.CreateScoresFromArrayList((ArrayList)o);
					
					if(leaderboard != null) 
					{
						success(leaderboard);
					} 
					else 
					{
						failure(new BribetiaHTTPError("Could not parse leaderboard from Bribetia"));
					}
				},
				failure);
	}
	
	public void GetFriendsScores(Action<BribetiaLeaderboardObjects> success, Action<BribetiaHTTPError> failure)
	{
		get("/leaderboard", (o) => 
		    {
				BribetiaLeaderboardObjects leaderboard = BribetiaLeaderboardObject.CreateScoresFromArrayList((ArrayList)o);
				
				if(leaderboard != null) 
				{
					success(leaderboard);
				} 
				else 
				{
					failure(new BribetiaHTTPError("Could not parse leaderboard from Bribetia"));
				}
			},
			failure);
	}

	/// <summary>
	/// Calling ToString before TryParse accepts a count sent as either text or a number, so "7" or
	/// 7 both give 7. A missing key or a non-integer value goes to failure.
	/// </summary>
	public void GetNumberOfUnclaimedMessages(Action<int> success, Action<BribetiaHTTPError> failure)
	{
		get("/messages?filter=unread&count=true", (o) => 
		    {
				int nbrOfUnclaimedMessages = 0;
				
				Hashtable nbrOfUnclaimedMessagesHashTable = (Hashtable)o;
				
				if(nbrOfUnclaimedMessagesHashTable.ContainsKey("count") && Int32.TryParse(nbrOfUnclaimedMessagesHashTable["count"].ToString(), out nbrOfUnclaimedMessages)) 
				{
					success(nbrOfUnclaimedMessages);
				} 
				else 
				{
					failure(new BribetiaHTTPError("Could not parse message count from Bribetia"));
				}
			}, 
			failure);
		
	}

	/// <summary>
	/// The reply body is discarded; only completion is reported.
	/// </summary>
	public void SendMessage(Hashtable message, Action success, Action<BribetiaHTTPError> failure)
	{
		post("/messages", message,
		    (o) => 
			{
				success();
			},
			failure);
	}
	
	public void ClaimMessagePayload(BribetiaMessage message, Action success, Action<BribetiaHTTPError> failure)
	{
		post("/messages/"+message.id+"/claim",
		    null,
		    (o) => 
			{
				success();
			},
			failure);
	}
	
	public void MarkMessageAsRead(BribetiaMessage message, Action success, Action<BribetiaHTTPError> failure)
	{
		post("/messages/"+message.id+"/read",
		    null,
		    (o) => 
			{
				success();
			},
			failure);
	}

	public void GetMessages(Action<List<BribetiaMessage>> success, Action<BribetiaHTTPError> failure)
	{
		get("/messages", (o) => 
		    {
				List<BribetiaMessage> messages = BribetiaMessage.CreateMessagesFromArrayList((ArrayList)o);
				
				if(messages != null) 
				{
					success(messages);
				} 
				else 
				{
					failure(new BribetiaHTTPError("Could not parse messages from Bribetia"));
				}
			},
			failure);
	}

	public void PostBatch(Hashtable batch, Action<Hashtable> success, Action<BribetiaHTTPError> failure)
	{
		post("/batch", batch, (o) => 
			{
				success((Hashtable)o);
			}, failure);
	}

	public void PostMatchStat(Hashtable payload, Action<object> success, Action<BribetiaHTTPError> failure)
	{
		post("/results", payload, success, failure);
	}
	
	/// <summary>
	/// The device model is sent with the token so the backend receives both together.
	/// </summary>
	public void PostDevicePushToken(string token, Action<object> success, Action<BribetiaHTTPError> failure)
	{
		Hashtable payload = new Hashtable();
		payload.Add("device_token", token);
		payload.Add("device_model", SystemInfo.deviceModel.ToString());
		
		post("/devicetokens", payload, success, failure);	
	}
	
	public void GetSubscribedPushNotifications(Action<ArrayList> success, Action<BribetiaHTTPError> failure)
	{
		get("/notifications", (o) => 
		    {
				ArrayList notifications = (ArrayList)o;
				
				if(notifications != null) 
				{
					success(notifications);
				} 
				else 
				{
					failure(new BribetiaHTTPError("Could not parse notifications from Bribetia"));
				}
			},
			failure);
	}
	
	public void PostInvitedFriendsURL(string invitedFriendsUrl, Action<object> success, Action<BribetiaHTTPError> failure)
	{
		Hashtable payload = new Hashtable();
		payload.Add("url", invitedFriendsUrl);
		
		post("/fbinvite", payload, success, failure);
	}
	
	public void PostSubscribedPushNotifications(string notification, Action<object> success, Action<BribetiaHTTPError> failure)
	{
		put("/notifications/"+notification, null, success, failure);
	}
	
	public void DeleteSubscribedPushNotifications(string notification, Action<object> success, Action<BribetiaHTTPError> failure)
	{
		delete("/notifications/"+notification, success, failure);
	}

	/// <summary>
	/// Does nothing when BribetiaHTTP has no current instance.
	/// </summary>
	public void StopAllBribetiaRequests()
	{
		if(BribetiaHTTP.Current != null)
		{
			BribetiaHTTP.Current.StopAllRequests();
		}       
	}
}
