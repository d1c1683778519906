/*
 * Keeps the game's active settings in a single scene-wide instance, starting from the inspector
 * defaults. Initialize first applies a config cached in encrypted player prefs, then, if enabled,
 * asks the server for a fresh one. Each accepted config is laid over a new copy of the defaults
 * and announced with the GameConfigUpdated message.
 */
using System;
using UnityEngine;
using System.Collections;

public class CRGameSettingsManager : MonoBehaviour {

	private const string CACHED_CONFIG_KEY = "CACHED_CONFIG";
	public const string GameConfigUpdated = "GameConfigUpdated";

	bool _hasLoadedFromWeb = false;

	private static CRGameSettingsManager _current = null;
	public static CRGameSettingsManager Current{
		get{
			return _current;
		}
	}

	public CRGameSettings _activeGameSettings;
	
	public CRGameSettings defaultGameSettings;
	public CRGameOfflineSettings offlineGameSettings;

	public bool loadFromWeb = true;
	public bool loadFromCache = true;
	
	void Awake()
	{
		// Current is set here and cleared in OnDestroy, so code that reads it before Awake or
		// after destruction gets null.
		_current = this;
		// Until a config is patched in, the active settings are the defaults object itself, not a
		// copy.
		_activeGameSettings = defaultGameSettings;
	}
	
	void OnDestroy()
	{
		_current = null;
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	public void Initialize()
	{
		
		if(loadFromCache && EncryptedPlayerPrefs.HasKey(CACHED_CONFIG_KEY)) {
			string cachedConfig = EncryptedPlayerPrefs.GetString(CACHED_CONFIG_KEY);
			if(string.IsNullOrEmpty(cachedConfig))
			{
				// A blank cached value is deleted so later launches do not read it again.
				EncryptedPlayerPrefs.DeleteKey(CACHED_CONFIG_KEY);
				return;
			}
			else
			{
				Hashtable ht = (Hashtable)MiniJSON.jsonDecode(cachedConfig);
				if(ht == null)
				{
					// A cached value that decodes to null is removed from the prefs.
					EncryptedPlayerPrefs.DeleteKey(CACHED_CONFIG_KEY);
				}
				else
				{
					PatchActiveGameSettings(ht);
				}
			}
		}
		
		if(loadFromWeb) {
			LoadSettingsFromSR();
		}		
	}

	public void LoadSettingsFromSR(Action<bool> doneCallback = null)
	{
		GameBribetiaManager.Current.GetConfig((BribetiaHTTPError error, object o) => {
			if (error != null) {
				MsgBox.Show("Error: " + error.message);
				if(doneCallback != null)
					doneCallback(false);
				return;
			}

			if(o.GetType() == typeof(Hashtable))
			{
				Hashtable ht = (Hashtable)o;
				if(ht==null)
				{
					if(doneCallback != null)
						doneCallback(false);					
					return;
				}
				
				// The config is written to the cache before it is applied, so a later Initialize
				// can patch it in from prefs.
				EncryptedPlayerPrefs.SetString(CACHED_CONFIG_KEY,ht.toJson());
				EncryptedPlayerPrefs.Save();
				PatchActiveGameSettings(ht);
				_hasLoadedFromWeb = true;
				if(doneCallback != null)
					doneCallback(true);	
			}
			else
			{
				if(doneCallback != null)
					doneCallback(false);					
			}
		});
	}
	
	void DebugLogGameSettings()
	{
	}
	
	void PatchActiveGameSettings(Hashtable gameSettings)
	{
		// A fresh object is built on every patch, so references taken earlier from
		// GetActiveGameSettings keep the old values; listeners should fetch the settings again on
		// GameConfigUpdated.
		_activeGameSettings = new CRGameSettings();
		//Copy in the default settings - this way we only have to patch what we want to change
		_activeGameSettings.Deserialize(defaultGameSettings.Serialize());
		_activeGameSettings.Deserialize(gameSettings);
		
		Messenger.Invoke(GameConfigUpdated);
	}
	
	public CRGameSettings GetActiveGameSettings()
	{
		return _activeGameSettings;
	}
	
	public void LoadDefaultSettingsFromHashtable(Hashtable ht)
	{
		// Only the defaults are replaced here; the active settings pick them up at the next patch.
		defaultGameSettings = new CRGameSettings();
		defaultGameSettings.Deserialize(ht);
	}
}
