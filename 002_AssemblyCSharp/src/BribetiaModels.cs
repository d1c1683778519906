/*
 * Converts loosely typed Hashtable and ArrayList payloads, read by keys such as "currency",
 * "transaction", "rank" and "_id", into typed model objects, and converts them back for sending.
 * Currencies maps between the lowercase wire keys and the Currency enum in both directions, and
 * the currency and gift models resolve their currency strings through it. Each single-item factory
 * reads only the keys that are present and keeps defaults (Unknown, 0, empty or null) for the
 * rest. The list factories apply the single-item factory to every Hashtable in an ArrayList, in
 * order, and GetHashtable or ToHashtable produce the outgoing shape.
 */
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Has no members, and nothing in this file creates or reads it.
/// </summary>
public class BribetiaAchievementObject
{

}

// Use this when you want to add/set multiple currencies
// [
//     {"currency":"coins","transaction":3},
//     {"currency":"diamonds","transaction":"2"}
// ]

public class Currencies {
	private const string COINS_KEY = "coins";
	private const string DIAMONDS_KEY = "diamonds";
	private const string ENERGY_KEY = "energy";
	private const string LEVEL_KEY = "level";
	private const string SESSIONS_PLAYED_KEY = "sessions_played";
	private const string IAPS_PURCHASED = "iaps_purchased";
	
	/// <summary>
	/// Unknown is the fallback in both directions: it maps to the key "unknown", which
	/// GetCurrencyFromString does not match, so a round trip of Unknown stays Unknown.
	/// </summary>
	public enum Currency {
		Unknown,
		Coins,
		Energy,
		Level,
		SessionsPlayed,
		Diamonds,
		IAPsPurchased,
	};
	
	/// <summary>
	/// Matching is exact and case-sensitive, so "Coins" or " coins" give Unknown. A null string
	/// matches no case and also ends at default.
	/// </summary>
	public static Currency GetCurrencyFromString(string str) {
		switch(str) {
		case COINS_KEY:			return Currency.Coins;
		case DIAMONDS_KEY:		return Currency.Diamonds;
		case ENERGY_KEY:		return Currency.Energy;
		case LEVEL_KEY:			return Currency.Level;
		case SESSIONS_PLAYED_KEY:	return Currency.SessionsPlayed;
		case IAPS_PURCHASED:	return Currency.IAPsPurchased;
		default:				return Currency.Unknown;
		}
	}
	
	/// <summary>
	/// Any enum value without a key, such as Unknown or an out-of-range cast integer, yields
	/// "unknown".
	/// </summary>
	public static string GetCurrencyKeyFromType(Currency currencyType) {
		switch(currencyType) {
		case Currency.Coins:			return COINS_KEY;
		case Currency.Diamonds:			return DIAMONDS_KEY;		
		case Currency.Energy:			return ENERGY_KEY;		
		case Currency.Level:			return LEVEL_KEY;		
		case Currency.SessionsPlayed:	return SESSIONS_PLAYED_KEY;
		case Currency.IAPsPurchased:	return IAPS_PURCHASED;
		default:						return "unknown";
		}
	}
}

/// <summary>
/// Holds one currency amount as a double, so the numeric 3 and the quoted "2" in the sample above
/// both end up as the same type.
/// </summary>
public class BribetiaCurrencyObject : IHashable
{
    public Currencies.Currency currency;
    public double transaction;

    public BribetiaCurrencyObject(Currencies.Currency currency, double transaction)
    {
        this.currency = currency;
        this.transaction = transaction;
    }
    /*
    {"currency":"coins","transaction":3},
    {"currency":"diamonds","transaction":"2"}
     */
    public static BribetiaCurrencyObject CreateFromHashtable(Hashtable ht)
    {
        Currencies.Currency currency = Currencies.Currency.Unknown;
        if (ht.ContainsKey("currency"))
        {
            currency = Currencies.GetCurrencyFromString(ht["currency"].ToString());
        }
        double transaction = 0;
        if (ht.ContainsKey("transaction"))
        {
            // Going through ToString lets a boxed number and a numeric string parse the same way.
            // If parsing fails, TryParse leaves transaction at 0, so "abc" becomes 0. A null value
            // stored under the key throws here instead.
            double.TryParse(ht["transaction"].ToString(), out transaction);
        }
        return new BribetiaCurrencyObject(currency, transaction);
    }
    public static IList<BribetiaCurrencyObject> CreateCurrenciesFromArrayList(ArrayList list)
    {
        List<BribetiaCurrencyObject> currencies = new List<BribetiaCurrencyObject>();
        // foreach casts each element to Hashtable, so an element of another type throws
        // InvalidCastException. Unlike the leaderboard and message list factories, a null list is
        // not checked and throws.
        foreach (Hashtable h in list)
        {
            currencies.Add(CreateFromHashtable(h));
        }
        return currencies;
    }

    public Hashtable GetHashtable()
    {
        Hashtable h = new Hashtable();
        // The currency goes out as its wire key, so Unknown is sent as "unknown". The transaction
        // goes out as a boxed double, not a string.
        h.Add("currency", Currencies.GetCurrencyKeyFromType(currency));
        h.Add("transaction", transaction);
		return h;
    }
}

// For sending a gift message
// {"currency":"energy","transaction":1, "recipient":"523ee3ff5997c9df64000002"}

public class BribetiaGiftObject : IHashable
{
    public Currencies.Currency currency;
    /// <summary>
    /// Unlike BribetiaCurrencyObject, the amount here is a float.
    /// </summary>
    public float transaction;
    /// <summary>
    /// Holds an empty string, not null, when the source Hashtable has no recipient key.
    /// </summary>
    public string recipient;

    public BribetiaGiftObject(string recipient, Currencies.Currency currency, float transaction)
    {
        this.recipient = recipient;
        this.currency = currency;
        this.transaction = transaction;
    }

    public static BribetiaGiftObject CreateFromHashtable(Hashtable ht)
    {
        Currencies.Currency currency = Currencies.Currency.Unknown;
        if (ht.ContainsKey("currency"))
        {
            currency = Currencies.GetCurrencyFromString(ht["currency"].ToString());
        }
        string recipient = string.Empty;
        if (ht.ContainsKey("recipient"))
        {
            recipient = ht["recipient"].ToString();
        }
        float transaction = 0;
        if (ht.ContainsKey("transaction"))
        {
            // Uses the same ToString then TryParse approach as the currency object and falls back
            // to 0 when the value does not parse.
            float.TryParse(ht["transaction"].ToString(), out transaction);
        }
        return new BribetiaGiftObject(recipient, currency, transaction);
    }

    public Hashtable GetHashtable()
    {
        Hashtable h = new Hashtable();
        h.Add("currency", Currencies.GetCurrencyKeyFromType(currency));
        h.Add("transaction", transaction);
        h.Add("recipient", recipient);
        return h;
    }
}

// Used when you want to update a store or player inventory:
// [
//     {"key":"city","value":"Catraville"},
//     {"key":"food","value":"meat"}
// ]

public class BribetiaInventoryObject : IHashable
{
    /// <summary>
    /// Starts as an empty table, so a default-constructed object returns a non-null table.
    /// CreateFromHashtable replaces it with the caller's table by reference, so later edits made
    /// through either reference show in both.
    /// </summary>
    public Hashtable properties = new Hashtable();

    public static BribetiaInventoryObject CreateFromHashtable(Hashtable properties)
    {
        return new BribetiaInventoryObject()
        {
            properties = properties
        };
    }

    public Hashtable GetHashtable()
    {
        // Returns the stored table itself rather than a copy.
        return properties;
    }
}

/// <summary>
/// Pairs the parsed scores with the raw ArrayList they came from, index for index, because each row
/// is added in list order.
/// </summary>
public class BribetiaLeaderboardObjects
{
    public List<BribetiaLeaderboardObject> scores;
    public ArrayList dataArrayList;
}

public class BribetiaLeaderboardObject : IHashable
{
    public int rank;
    public BribetiaProfileObject bribetiaProfile = null;
    public Hashtable dataHashtable = null;

    private BribetiaLeaderboardObject() {}
    /// <summary>
    /// Reads only rank and profile; the rest of the row stays reachable through dataHashtable. A
    /// rank that does not parse stays 0, and a profile value that is not a Hashtable throws
    /// InvalidCastException at the cast.
    /// </summary>
    private BribetiaLeaderboardObject(Hashtable ht)
    {
        if (ht.ContainsKey("rank"))
        {
            int.TryParse(ht["rank"].ToString(), out rank);
        }
        if (ht.ContainsKey("profile"))
        {
            Hashtable profileHashTable = (Hashtable) ht["profile"];
            this.bribetiaProfile = BribetiaProfileObject.CreateFromHashtable(profileHashTable);
        }
    }

    /// <summary>
    /// The object initializer runs after the private constructor has parsed rank and profile, and
    /// it keeps the original row so GetHashtable can return that same table.
    /// </summary>
    public static BribetiaLeaderboardObject CreateScoreFromHashtable(Hashtable h)
    {
        return new BribetiaLeaderboardObject(h)
        {
            dataHashtable = h
        };
    }

    /// <summary>
    /// A null list returns null rather than an empty container, so callers have to check for null.
    /// </summary>
    public static BribetiaLeaderboardObjects CreateScoresFromArrayList(ArrayList list)
    {
        if (list == null) {
            return null;
        }

        BribetiaLeaderboardObjects objects = new BribetiaLeaderboardObjects();
        objects.scores = new List<BribetiaLeaderboardObject>();
        foreach (Hashtable h in list)
        {
            BribetiaLeaderboardObject s = CreateScoreFromHashtable(h);
            objects.scores.Add(s);
        }
        objects.dataArrayList = list;
        return objects;
    }

    public Hashtable GetHashtable()
    {
        return dataHashtable;
    }
}

public class BribetiaMessage {
    public enum Type
    {
        Gift,
        EnergyRequest,
        EnergyAccepted,
        CoinsRequest,
        CoinsAccepted,
        /// <summary>
        /// Unknown has the explicit value 99, while the other members take 0 to 4 in declaration
        /// order.
        /// </summary>
        Unknown = 99,
    }
    
    /// <summary>
    /// Stays Unknown when the source has no "type" key or an unrecognised one.
    /// </summary>
    public Type type = Type.Unknown;
    public string id;
    public string recipient;
    public string sender;
    public string senderName;
    public string image;
    public string text;
    public string title;
    public bool claimed;
    public bool read;
    public DateTime sentAt;
    public DateTime readAt;
    public ArrayList payload;


    public static Type GetTypeFromString(string t)
    {
        switch (t)
        {
            case "gift"             : return Type.Gift;
            case "energy_request"   : return Type.EnergyRequest;
            case "energy_accepted"  : return Type.EnergyAccepted;
            case "coins_request"    : return Type.CoinsRequest;
            case "coins_accepted"   : return Type.CoinsAccepted;
            default                 : return Type.Unknown;
        }
    }

    /// <summary>
    /// Unknown maps to an empty string, so ToHashtable on a message with an unrecognised type
    /// writes "" under "type".
    /// </summary>
    public static string GetStringFromType(Type t)
    {
        switch (t)
        {
            case Type.Gift              : return "gift";
            case Type.EnergyRequest     : return "energy_request";
            case Type.EnergyAccepted    : return "energy_accepted";
            case Type.CoinsRequest      : return "coins_request";
            case Type.CoinsAccepted     : return "coins_accepted";
            default                     : return string.Empty;
        }
    }

    /// <summary>
    /// Each field is copied only when its key exists, otherwise the null or false default stays.
    /// payload is cast, not copied, so it shares the caller's ArrayList. claimed and read parse
    /// text such as "False" or "true", and a value that does not parse leaves them false.
    /// </summary>
    private BribetiaMessage(Hashtable ht)
    {
        if (ht.ContainsKey("_id"))              { id = ht["_id"].ToString(); }
        if (ht.ContainsKey("text"))             { text = ht["text"].ToString(); }
        if (ht.ContainsKey("title"))            { title = ht["title"].ToString(); }
        if (ht.ContainsKey("recipient"))        { recipient = ht["recipient"].ToString(); }
        if (ht.ContainsKey("type"))             { type = GetTypeFromString(ht["type"].ToString()); }
        if (ht.ContainsKey("sender"))           { sender = ht["sender"].ToString(); }
        if (ht.ContainsKey("sender_name"))      { senderName = ht["sender_name"].ToString(); }
        if (ht.ContainsKey("payload"))          { payload = (ArrayList)ht["payload"]; }
        if (ht.ContainsKey("claimed"))          { bool.TryParse(ht["claimed"].ToString(), out claimed); }
        if (ht.ContainsKey("read"))             { bool.TryParse(ht["read"].ToString(), out read); }
    }
    public BribetiaMessage() {}

    public static BribetiaMessage CreateMessageFromHashtable(Hashtable h)
    {
        return new BribetiaMessage(h);
    }
    /// <summary>
    /// Writes only type, recipient, title, text and payload. Null fields are stored as null values
    /// under their keys rather than omitted, because the indexer accepts null values.
    /// </summary>
    public Hashtable ToHashtable()
    {
        Hashtable h = new Hashtable();
        h["type"] = GetStringFromType(type);
        h["recipient"] = recipient;
        h["title"] = title;
        h["text"] = text;
        h["payload"] = payload;
        return h;
    }
    /// <summary>
    /// Follows the same rule as the leaderboard list factory: a null list returns null, and every
    /// element has to be a Hashtable.
    /// </summary>
    public static List<BribetiaMessage> CreateMessagesFromArrayList(ArrayList list)
    {
        if (list == null) {
            return null;
        }

        List<BribetiaMessage> messages = new List<BribetiaMessage>();
        foreach (Hashtable h in list)
        {
            messages.Add(CreateMessageFromHashtable(h));
        }
        return messages;
    }
}

/*
{
    "messages":[
        {
            "recipient":"5231604782253d461a000001",
            "title":"MessageTitle",
            "text":"MessageText",
            "payload":[
                {"key":"k1","value":"v1"},
                {"key":"k2","value":"v2"},
                {"key":"k3","value":"v3"}
            ],
            "type":"coins_request",
            "_id":"5273a68170e71c5a30000007",
            "claimed":false,
            "deleted":false,
            "read":false,
            "sender":"526a0c7b74332aea2f000001",
            "sender_name":"Tester",
            "sent_at":"2013-11-01T16:53:53.394Z"
        }
    ]
}
 */
