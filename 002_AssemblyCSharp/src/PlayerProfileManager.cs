/*
 * Keeps the scene's player profiles and stores them as one serialized string under a single
 * EncryptedPlayerPrefs key. The most recently awakened instance is exposed through Current.
 * Initialize loads saved data into the configured profiles, matching them by id, then calls
 * Initialize on each profile. Saving is refused until a load has run with the encrypted prefs
 * ready.
 */
using System.Collections.Generic;
using UnityEngine;


public class PlayerProfileManager : MonoBehaviour
{
    public List<PlayerProfile> playerProfiles;
    public bool saveProfilesOnApplicationQuit = false;

    bool _initialized = false;

    static PlayerProfileManager _current;
    static string PLAYER_PROFILES_KEY = "PlayerProfiles";

    public static PlayerProfileManager Current
    {
        get { return _current; }
    }

    void OnEnable()
    {
    }

    void Awake()
    {
        _current = this;
    }

    public void Initialize()
    {
        if (!_initialized)
        {
            LoadPlayerProfiles();
            // Taken from the prefs state rather than set to true. If the prefs were not ready, the
            // load returned early and a later Initialize call tries again.
            _initialized = EncryptedPlayerPrefs.Initialized;
        }
    }

    /// <summary>
    /// Compares every ordered pair, so two profiles that share an id produce two warnings, one from
    /// each side.
    /// </summary>
    void CheckForIdDuplicates()
    {
        //check initial id setup
        foreach (PlayerProfile profile in playerProfiles)
        {
            foreach (PlayerProfile profileToCompare in playerProfiles)
            {
                if (profileToCompare.id == profile.id && profileToCompare != profile)
                {
                    MsgBox.Show("Warning! Found a player profile with the same id as another! (" + profileToCompare.id + ")");
                }
            }
        }
    }

    public void LoadPlayerProfiles()
    {
        if (!EncryptedPlayerPrefs.Initialized)
        {
            MsgBox.Show("Encrypted player prefs not initialized!");
            return;
        }

        string data = EncryptedPlayerPrefs.GetString(PLAYER_PROFILES_KEY, null);

        if (data != null)
        {
            SerializeItem parentItem = SerializeItem.Deserialize(data);
            foreach (SerializeItem profileItem in parentItem.Items)
            {
                // An entry without an id is looked up as "error" and normally lands in the
                // not-found log below.
                string id = profileItem.GetItemStringValue("id", "error");
                PlayerProfile profile = GetPlayerProfileById(id);
                if (profile != null)
                {
                    profile.Deserialize(profileItem);
                }
                else
                {
                    UnityEngine.Debug.LogError("Warning! Couldn't find a player profile with the id " + id);
                }
            }
        }

        // Runs whether or not saved data existed, so profiles are still initialized with their
        // default values on a first launch.
        foreach (PlayerProfile profile in playerProfiles)
        {
            profile.Initialize();
        }
    }

    /// <summary>
    /// Returns the first profile with a matching id, or null.
    /// </summary>
    PlayerProfile GetPlayerProfileById(string id)
    {
        foreach (PlayerProfile profile in playerProfiles)
        {
            if (profile.id == id)
                return profile;
        }
        return null;
    }

    public void SavePlayerProfilesLocally()
    {
        if (!_initialized)
        {
            MsgBox.Show("Can't save player profiles, player profile manager not initialized!");
            return;
        }

        SerializeItem parent = new SerializeItem(PLAYER_PROFILES_KEY);
        foreach (PlayerProfile profile in playerProfiles)
        {
            parent.AddItem(profile.Serialize());
        }

        string data = parent.Serialize();
        EncryptedPlayerPrefs.SetString(PLAYER_PROFILES_KEY, data);
        EncryptedPlayerPrefs.Save();
    }

    void OnApplicationQuit()
    {
        if (saveProfilesOnApplicationQuit)
        {
            SavePlayerProfilesLocally();
        }
    }

    void OnDestroy()
    {
        _current = null;
    }
}
