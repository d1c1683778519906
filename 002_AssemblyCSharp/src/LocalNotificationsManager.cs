/*
 * Keeps the set of notification names the player has subscribed to and stores it with
 * EncryptedPlayerPrefs under the key "LocalNotifications". Initialize takes effect once and loads
 * the saved set; each subscribe or unsubscribe rewrites the whole stored set. The last instance to
 * run Awake is Current.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class LocalNotificationsManager : MonoBehaviour
{
    private List<string> _availableNotifications;
    private bool _initialized;

    /// <summary>
    /// This field is public, so changes made directly through it, or through
    /// SubscribedNotifications, are not saved until the next subscribe or unsubscribe.
    /// </summary>
    public HashSet<string> _subscribedNotifications = new HashSet<string>();
    public HashSet<string> SubscribedNotifications { get { return _subscribedNotifications; }
    }
    public bool Initialized { get { return _initialized; } }

    #region Singleton

    private static LocalNotificationsManager _current = null;

    public static LocalNotificationsManager Current
    {
        get
        {
            return _current;
        }
    }

    void Awake()
    {
        _current = this;
    }

    #endregion

    public void Initialize(List<string> notifications)
    {
        // Later calls are ignored, and so are their notification lists.
        if (_initialized == false)
        {
            _availableNotifications = notifications;
            LoadSubscribedNotificationsFromDevice();
            _initialized = true;
        }
    }

    public void SubscribeToNotification(string notification)
    {
        if (IsSubscribedToNotification(notification) == false)
        {
            _subscribedNotifications.Add(notification);
            SaveSubscribedNotificationsToDevice();
        }
    }

    public void UnsubscribeToNotification(string notification)
    {
        // The set is saved even when the name was not subscribed.
        _subscribedNotifications.Remove(notification);
        SaveSubscribedNotificationsToDevice();
    }

    public bool IsSubscribedToNotification(string notification)
    {
        return _subscribedNotifications.Contains(notification);
    }

    void LoadSubscribedNotificationsFromDevice()
    {
        var data = EncryptedPlayerPrefs.GetString("LocalNotifications", string.Empty);
        var databaseSerializeItem = SerializeItem.Deserialize(data);

        // Only the keys of the saved items are used, and each key becomes one subscription.
        foreach (var item in databaseSerializeItem.Items)
        {
            _subscribedNotifications.Add(item.Key);
        }
    }

    void SaveSubscribedNotificationsToDevice()
    {
        // Each save builds a new item from the whole set and replaces the stored string.
        SerializeItem serializeItem = new SerializeItem("localNotifications", null, "1.0");
        foreach (var item in _subscribedNotifications)
        {
            serializeItem.AddItem(item);
        }
        EncryptedPlayerPrefs.SetString("LocalNotifications", serializeItem.Serialize());
        EncryptedPlayerPrefs.Save();
    }

    void OnDestroy()
    {
        _current = null;
    }
}
