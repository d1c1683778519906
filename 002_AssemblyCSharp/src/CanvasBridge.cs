/*
 * A scene singleton that passes a Facebook access token given to SetFacebookAccessToken on to the
 * current callback, if one is set; Awake registers the latest instance and OnDestroy clears it.
 */
using System;
using UnityEngine;

public class CanvasBridge : MonoBehaviour
{
	private static CanvasBridge _current = null;
	public static CanvasBridge Current { get { return _current; } }
	
	public Action<string> callback;
	
	public void SetFacebookAccessToken(string token)
	{
		if (callback != null)
		{
			callback(token);
		}
	}
	
	void Awake()
	{
		_current = this;
    }
	
	void OnEnable()
	{
	}
	
	void OnDestroy()
	{
		_current = null;
	}
}
