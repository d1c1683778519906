/*
 * Sends named analytics events, with optional string payloads, to up to three sinks chosen by
 * inspector flags: Flurry, Chartboost, and a JSON post to trackUrl or a custom delegate. Awake
 * publishes the instance through Current, and OnDestroy clears it. Initialize stores the game name
 * and the delegate and starts the Flurry session and Chartboost, so it should run before any
 * TrackEvent call. Both Initialize and the JSON path read IdManager.Current.Id.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HummingbirdTracker : MonoBehaviour {

	private string _game;

	public bool useFlurry;
	public string flurryAndroidAppId;
	public string flurryIOSAppId;

	public bool useChartboost;
	public string chartboostIOSAppId;
	public string chartboostIOSAppSignature;
	public string chartboostAndroidAppId;
	public string chartboostAndroidAppSignature;

	public bool useOur;
	public string trackUrl = string.Empty;

	public bool debugPrint;

	private Action<string> _customTrackPostMethod;

	/// <summary>
	/// Null before Awake and again after OnDestroy.
	/// </summary>
	private static HummingbirdTracker _current = null;
	public static HummingbirdTracker Current {
		get { return _current; }
	}
	
	void Awake () {
		_current = this;
	}
	
	public void OnSetup () {
		debugPrint = false;
	}
	
	public void Initialize (string game, bool testAds, Action<string> customTrackPostMethod) {
		_game = game;
		_customTrackPostMethod = customTrackPostMethod;
		
		if ( useFlurry ) {
			FlurryAndroid.setUserID (IdManager.Current.Id);
			bool sendLocationInfo = true;
			FlurryAndroid.onStartSession( flurryAndroidAppId, sendLocationInfo, testAds);
		}
		
		if ( useChartboost ) {
			ChartBoostBinding.init (chartboostAndroidAppId, chartboostAndroidAppSignature, true); 
		}
	}
	
	private void OnDestroy () {
		_current = null;
	}
	
	public void TrackEvent (string ev) {
		TrackEvent (ev, null);
	}
	
	public void TrackEvent (string ev, Dictionary<string,string> payload) {
		if ( useFlurry ) {
			// An empty payload is handled like a null one, so the sink logs only the event name.
			if ( payload != null && payload.Count > 0 ) {
				FlurryAndroid.logEvent(ev, payload);
			} else {
				FlurryAndroid.logEvent(ev);	
			}
		}
		
		if ( useChartboost ) {
			if ( payload != null && payload.Count > 0 ) {
				// The entries are copied into a new dictionary, and the copy is what reaches
				// Chartboost.
				Dictionary<string, string> chartboostPayload = new Dictionary<string, string>();
				foreach ( KeyValuePair<string, string> kvp in payload ) {
					chartboostPayload.Add(kvp.Key, kvp.Value);
				}
				ChartBoostBinding.trackEventWithMetadata(ev, chartboostPayload);	
			} else {
				ChartBoostBinding.trackEvent(ev);
			}
		}
		
		if ( useOur ) {
			// Gives e.g. {Event, Game, AppInstallId}; Payload is nested only when it has entries,
			// and the table is serialized to JSON.
			Hashtable query = new Hashtable();
			query.Add ("Event", ev);
			query.Add ("Game", _game);
			query.Add ("AppInstallId", IdManager.Current.Id);
			
			if ( payload != null && payload.Count > 0 ) {
				query.Add ("Payload", payload);
			}
			
			// A delegate passed to Initialize replaces the HTTP send entirely, and trackUrl is
			// used only when no delegate was given.
			if ( _customTrackPostMethod != null ) {
				_customTrackPostMethod.Invoke(MiniJsonExtensions.toJson(query));
			} else {
				// The reply, error or not, is not read.
				BribetiaHTTP.Current.Post (trackUrl, MiniJsonExtensions.toJson(query), (error, response) => {
				});
			}
		}

		if ( debugPrint ) {
			if ( payload != null && payload.Count > 0 ) {
				Debug.Log ("Event: "+ev+", parameters: "+MiniJsonExtensions.toJson(payload));
			} else {
				Debug.Log ("Event: "+ev);
			}
		
		}
	}
}
