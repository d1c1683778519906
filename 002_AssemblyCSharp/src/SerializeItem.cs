/*
 * Builds a tree of key/value nodes, each with an optional version string, writes it as a compact
 * XML string and rebuilds it from such a string with TinyXmlReader. Callers add children with
 * AddItem and read them back by key through typed getters that return a fallback when the key is
 * missing or the text does not parse. Key lookups compare lower-cased strings and return the first
 * match, so "Score" and "score" are the same key. Values are escaped by Serialize and unescaped
 * when read back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public class SerializeItem
{
    public List<SerializeItem> Items
    {
        get { return _items; }
    }

    public SerializeItem(string key)
        : this(key, null)
    {
    }

    public SerializeItem(string key, string value)
        : this(key, value, null)
    {
    }

    public SerializeItem(string key, string value, string version)
    {
        _key = key;
        _value = value;
        _version = version;
    }

    public SerializeItem()
        : this((string)null)
    {
    }

    /// <summary>
    /// Writes the date with the invariant culture so GetDateTimeValue can parse it whatever the
    /// device locale.
    /// </summary>
    public SerializeItem AddItem(string key, DateTime value)
    {
        return this.AddItem(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public SerializeItem AddItem(string key, object value)
    {
        return this.AddItem(key, value.ToString());
    }

    /// <summary>
    /// Creates a child under key and nests value beneath it as that child's item, the shape
    /// GetItemSerializeItemValue reads back.
    /// </summary>
    public SerializeItem AddItem(string key, string notUsed, SerializeItem value)
    {
        SerializeItem item = this.AddItem(key);

        if (value != null)
            item.AddItem(value);

        return item;
    }

    // this is for xml escaping
    string EscapeValue(string value)
    {
        if (value == null)
            return null;

        // The ampersand is replaced first; replacing it later would turn the ampersands of the
        // entities just written into "&amp;" again. Example: "a<b" becomes "a&lt;b".
        return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
    }

    string UnescapeValue(string value)
    {
        if (value == null)
            return null;

        // "&amp;" is decoded first, so text such as "&amp;lt;" becomes "&lt;" and then "<".
        // Round-trips are therefore not exact for values that contain entity-like text.
        return value.Replace("&amp;", "&").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'");
    }

    /// <summary>
    /// A key already present, compared case-insensitively, is logged and not added, yet the new
    /// item is still returned; it is then not attached to this node, so anything added to it is not
    /// serialized.
    /// </summary>
    public SerializeItem AddItem(string key, string value)
    {
        SerializeItem returnItem = new SerializeItem(key, value);

        SerializeItem item = GetItemByKey(key);
        if (item == null)
            _items.Add(returnItem);
        else
            Debug.LogError("Could not add serialize item with key: " + key + " and value: " + value + " to item: " + _key + ", the key has already been added!");

        return returnItem;
    }

    public SerializeItem AddItem(string key)
    {
        return this.AddItem(key, (string)null);
    }

    /// <summary>
    /// Adds without a duplicate-key check; deserialization attaches parsed children this way. A
    /// null item is ignored and null is returned.
    /// </summary>
    public SerializeItem AddItem(SerializeItem item)
    {
        if (item != null)
        {
            _items.Add(item);
            return item;
        }

        return null;
    }

    public string Value
    {
        get { return _value; }
    }

    public string Key
    {
        get { return _key; }
    }

    private string _key;
    private string _value;
    private string _version;
    private List<SerializeItem> _items = new List<SerializeItem>();

    public string GetStringValue(string fallbackValue)
    {
        if (_value == null)
            return fallbackValue;

        return _value;
    }

    public string GetItemStringValue(string key, string fallbackValue)
    {
        SerializeItem item = GetItemByKey(key);
        if (item != null)
            return item.GetStringValue(fallbackValue);

        return fallbackValue;
    }
	
	public float GetItemFloatValue(string key, float fallbackValue)
    {
        SerializeItem item = GetItemByKey(key);
        if (item != null)
            return item.GetFloatValue(fallbackValue);

        return fallbackValue;
    }   
	
	public T GetItemEnumValue<T>(string key, T fallbackValue)
    {
        SerializeItem item = GetItemByKey(key);
        if (item != null)
            return item.GetEnumValue<T>(fallbackValue);

        return fallbackValue;
    }

    /// <summary>
    /// Returns the first child of the keyed item, or null when the key is missing or the item has
    /// no children.
    /// </summary>
    public SerializeItem GetItemSerializeItemValue(string key)
    {
        SerializeItem item = GetItemByKey(key);
        if (item != null)
        {
            if (item._items.Count > 0)
                return (SerializeItem)item._items[0];

            return null;
        }

        return null;
    }

    public int GetItemIntValue(string key, int fallbackValue)
    {
        SerializeItem item = GetItemByKey(key);
        if (item != null)
            return item.GetIntValue(fallbackValue);

        return fallbackValue;
    }
    public long GetItemLongValue(string key, long fallbackValue)
    {
        SerializeItem item = GetItemByKey(key);
        if (item != null)
            return item.GetLongValue(fallbackValue);

        return fallbackValue;
    }

    public bool GetItemBoolValue(string key, bool fallbackValue)
    {
        SerializeItem item = GetItemByKey(key);
        if (item != null)
            return item.GetBoolValue(fallbackValue);

        return fallbackValue;
    }

    public DateTime GetItemDateTimeValue(string key, DateTime fallbackValue)
    {
        SerializeItem item = GetItemByKey(key);
        if (item != null)
            return item.GetDateTimeValue(fallbackValue);

        return fallbackValue;
    }

    /// <summary>
    /// bool.TryParse accepts "true" or "false" in any letter case, which covers the "True" that
    /// AddItem(object) writes for a bool.
    /// </summary>
    public bool GetBoolValue(bool fallbackValue)
    {
        bool boolValue = false;
        if (bool.TryParse(this.Value, out boolValue))
        {
            return boolValue;
        }

        return fallbackValue;
    }

    public DateTime GetDateTimeValue(DateTime fallbackValue)
    {
        DateTime dateTimeValue;
        // Parsed with the invariant culture, matching how AddItem(DateTime) writes the date.
        if (DateTime.TryParse(this.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeValue))
        {
            return dateTimeValue;
        }

        return fallbackValue;
    }

    /// <summary>
    /// Enum.IsDefined with a string matches declared names only, case-sensitively, so "2" or "red"
    /// for a member Red return the fallback.
    /// </summary>
    public T GetEnumValue<T>(T fallbackValue)
    {
        if (Enum.IsDefined(typeof(T), this.Value))
        {
            return (T)Enum.Parse(typeof(T), this.Value);
        }

        return fallbackValue;
    }

    /// <summary>
    /// Commas become dots before parsing with the invariant culture, so "1,5" and "1.5" both give
    /// 1.5; a null value parses the empty string and falls back. "1,000.5" becomes "1.000.5" and
    /// also falls back.
    /// </summary>
    public float GetFloatValue(float fallbackValue)
    {
        float floatValue = 0f;
        string value = string.Empty;
        if (this.Value != null)
        {
            value = this.Value.Replace(",", ".");
        }
        if (float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out floatValue))
        {
            return floatValue;
        }

        return fallbackValue;
    }

    public long GetLongValue(long fallbackValue)
    {
        long longValue = 0L;
        if (long.TryParse(this.Value, out longValue))
        {
            return longValue;
        }

        return fallbackValue;
    }

    /// <summary>
    /// Uses the current culture and accepts whole numbers only, so "3.0" returns the fallback, as
    /// do values beyond the int range.
    /// </summary>
    public int GetIntValue(int fallbackValue)
    {
        int intValue = 0;
        if (int.TryParse(this.Value, out intValue))
        {
            return intValue;
        }

        return fallbackValue;
    }

    /// <summary>
    /// A null key returns null. Keys are lower-cased on both sides, children with null keys are
    /// skipped, and the first match in insertion order wins.
    /// </summary>
    public SerializeItem GetItemByKey(string key)
    {
        if (key != null)
        {
            key = key.ToLower();
            foreach (SerializeItem item in _items)
            {
                if (item._key != null)
                {
                    if (item._key.ToLower() == key)
                    {
                        return item;
                    }
                }
            }
        }
        return null;
    }

    public bool ContainsItemWithKey(string key)
    {
        key = key.ToLower();
        foreach (SerializeItem item in _items)
        {
            if (item._key != null && item._key.ToLower() == key)
            {
                return true;
            }
        }
        return false;
    }

    public SerializeItem this[string key]
    {
        get { return this.GetItemByKey(key); }
    }

    /// <summary>
    /// Index follows the order children were added.
    /// </summary>
    public SerializeItem this[int index]
    {
        get { return (SerializeItem)_items[index]; }
    }

    public override string ToString()
    {
        return Key + " -> " + _value + " (items: " + this._items.Count + ")";
    }

    /// <summary>
    /// Null key, value and version are left out rather than written empty, and children follow
    /// inside one &lt;items&gt; element. Example: key "a", value "1", no children gives
    /// "&lt;item&gt;&lt;key&gt;a&lt;/key&gt;&lt;value&gt;1&lt;/value&gt;&lt;/item&gt;".
    /// </summary>
    public string Serialize()
    {
        //now we convert it to our custom xml stuff. 

        string xml = "<item>";
        if (_key != null)
            xml += "<key>" + EscapeValue(_key) + "</key>";

        if (_value != null)
            xml += "<value>" + EscapeValue(_value) + "</value>";

        if (_version != null)
            xml += "<version>" + EscapeValue(_version) + "</version>";

        if (_items.Count > 0)
        {
            xml += "<items>";
            foreach (SerializeItem item in _items)
            {
                xml += item.Serialize();
            }
            xml += "</items>";
        }
        xml += "</item>";

        return xml;
    }

    /// <summary>
    /// Expects the reader to sit on an opening &lt;item&gt; tag and consumes everything up to its
    /// matching &lt;/item&gt;. Each &lt;item&gt; inside &lt;items&gt; is filled by a recursive call
    /// that consumes its own closing tag, so the outer loop does not stop early. The reader trims
    /// text, so leading or trailing spaces in a value are lost.
    /// </summary>
    private static bool FillItemFromXML(TinyXmlReader reader, SerializeItem sourceItem)
    {
        if (reader.tagName == "item" && reader.isOpeningTag)
        {
            while (reader.Read("item"))
            {
                if (reader.tagName == "key" && reader.isOpeningTag)
                    sourceItem._key = sourceItem.UnescapeValue(reader.content);

                if (reader.tagName == "value" && reader.isOpeningTag)
                    sourceItem._value = sourceItem.UnescapeValue(reader.content);

                if (reader.tagName == "version" && reader.isOpeningTag)
                    sourceItem._version = sourceItem.UnescapeValue(reader.content);

                if (reader.tagName == "items" && reader.isOpeningTag)
                {
                    while (reader.Read("items"))
                    {
                        SerializeItem newChildItem = new SerializeItem(); //possibly very very unsafe! nothing keep us from hanging.. but it works in theory at least. 
                        bool success = FillItemFromXML(reader, newChildItem);
                        if (success == true)
                            sourceItem.AddItem(newChildItem);
                    }
                }
            }
            return true;
        }
        else if (reader.tagName != "item")
        {
            Debug.LogError("Warning! Did expect tag named \"item\" but got tag named: " + reader.tagName + " with value: " + reader.content + ", check your xml structure! Bailing out...");
        }

        return false;
    }

    /// <summary>
    /// Every top-level &lt;item&gt; fills the same root object, so the input should hold exactly
    /// one; a top-level tag with another name logs an error and is skipped. An empty string yields
    /// an empty item, not null.
    /// </summary>
    public static SerializeItem Deserialize(string xmlData)
    {
        TinyXmlReader reader = new TinyXmlReader(xmlData);
        SerializeItem item = new SerializeItem();
        while (reader.Read("item"))
        {
            FillItemFromXML(reader, item);
        }
        return item;
    }
}
