/*
 * Holds a scene-wide instance that sets up BribetiaAuthManager once with the device id, game
 * version and host. It then sends signed requests: a config fetch whose result goes to the
 * caller's callback, and a track post whose reply is ignored.
 */
using System;
using UnityEngine;

public class GameBribetiaManager : MonoBehaviour
{
	private bool _isInitialized = false;
    public string host = "https://game-api.example";

	static GameBribetiaManager _current = null;

	public static GameBribetiaManager Current
	{
		get { return _current; }
	}

	void Awake()
	{
		_current = this;
	}

	public void Initialize()
	{
		// Guards against a repeat call initializing the auth manager a second time.
		if (!_isInitialized)
		{
			BribetiaAuthManager.Current.Initialize(IdManager.Current.Id, false, AppManager.Current.gameVersionNumber, "DEFAULT", host, "/", "/", "/", false, true);
			_isInitialized = true;
		}
	}

	public void GetConfig(Action<BribetiaHTTPError, System.Object> callback)
	{
		BribetiaAuthManager.Current.SignedRequest("GET", "/games/config", null, callback);
	}

    public void PostTrack(string jsonData)
    {
		BribetiaAuthManager.Current.SignedRequest("POST", "/track", jsonData, delegate(BribetiaHTTPError error, System.Object response)
        {
            // no callback here, just a post fire and forget
        });
    }

	void OnDestroy()
	{
		_current = null;
	}
}
