/*
 * Converts a player profile between a decoded-JSON Hashtable and typed fields. CreateFromHashtable
 * reads each known key when present and keeps the defaults otherwise, and GetHashtable writes the
 * fields back, with scores and the flag as strings and medals as doubles. Only medal ranks 1 to 3
 * are kept. Currencies get six fixed keys, with Level defaulting to 1 and the rest to 0, but only
 * when the source has a "currencies" entry. GetMedalsOfRank counts the medals of one rank.
 */
using System.Collections;
using System.Collections.Generic;

public class BribetiaProfileObject : IHashable
{
    public int highscore;
    public int weekScore;
    public bool fake;
    public string name = string.Empty;
    public string image = string.Empty;
    public int[] medals = new int[0];
    public string facebookId = string.Empty;
    public Dictionary<string, double> currencies = new Dictionary<string, double>();
    public ArrayList inventory = new ArrayList();

    /// <summary>
    /// Private, so instances come only from CreateEmpty or CreateFromHashtable.
    /// </summary>
    private BribetiaProfileObject() // Only can be called by static constructors
    {
    }

    public static BribetiaProfileObject CreateEmpty()
    {
        BribetiaProfileObject profileObject = new BribetiaProfileObject();
        return profileObject;
    }

    public static BribetiaProfileObject CreateFromHashtable(Hashtable ht)
    {
        BribetiaProfileObject profileObject = new BribetiaProfileObject();

        if (ht.ContainsKey("name"))
        {
            profileObject.name = ht["name"].ToString();
        }

        if (ht.ContainsKey("highscore"))
        {
            // Going through ToString accepts both numbers and numeric strings. A failed parse
            // leaves 0.
            int.TryParse(ht["highscore"].ToString(), out profileObject.highscore);
        }

        if (ht.ContainsKey("score"))
        {
            int.TryParse(ht["score"].ToString(), out profileObject.weekScore);
        }

        if (ht.ContainsKey("image"))
        {
            profileObject.image = ht["image"].ToString();
        }

        if (ht.ContainsKey("fake"))
        {
            // bool.TryParse ignores case, so "True" and "false" both parse. Any other text leaves
            // false.
            bool.TryParse(ht["fake"].ToString(), out profileObject.fake);
        }

        List<int> medals = new List<int>();
        if (ht.ContainsKey("medals"))
        {
            // The entry must be an ArrayList; a null entry is treated as empty.
            ArrayList ml = (ArrayList)ht["medals"];
            if (ml == null)
            {
                ml = new ArrayList();
            }

            // Elements must be boxed doubles, as decoded JSON numbers are. For example, [1,2,5,3]
            // keeps {1,2,3}, and the int cast truncates 2.7 to 2.
            foreach (double n in ml)
            {
                int medal = (int)n;
                if (medal == 1 || medal == 2 || medal == 3)
                {
                    medals.Add(medal);
                }
            }
        }

        profileObject.medals = medals.ToArray();

        if (ht.ContainsKey("facebook_id"))
        {
            profileObject.facebookId = ht["facebook_id"].ToString();
        }

        if (ht.ContainsKey("inventory"))
        {
            // Keeps the same list instance as the source Hashtable instead of a copy.
            profileObject.inventory = (ArrayList)ht["inventory"];
            if (profileObject.inventory == null)
            {
                profileObject.inventory = new ArrayList();
            }
        }

        if (ht.ContainsKey("currencies"))
        {
            Hashtable currenciesHashtable = (Hashtable)ht["currencies"];
            // Each key is added once. A value present in the source must be a boxed double for the
            // cast in AddCurrencyToProfile.
            profileObject.AddCurrencyToProfile(Currencies.GetCurrencyKeyFromType(Currencies.Currency.Coins), currenciesHashtable, 0);
            profileObject.AddCurrencyToProfile(Currencies.GetCurrencyKeyFromType(Currencies.Currency.Diamonds), currenciesHashtable, 0);
            profileObject.AddCurrencyToProfile(Currencies.GetCurrencyKeyFromType(Currencies.Currency.IAPsPurchased), currenciesHashtable, 0);
            profileObject.AddCurrencyToProfile(Currencies.GetCurrencyKeyFromType(Currencies.Currency.Energy), currenciesHashtable, 0);
            profileObject.AddCurrencyToProfile(Currencies.GetCurrencyKeyFromType(Currencies.Currency.Level), currenciesHashtable, 1);
            profileObject.AddCurrencyToProfile(Currencies.GetCurrencyKeyFromType(Currencies.Currency.SessionsPlayed), currenciesHashtable, 0);
        }

        return profileObject;
    }

    public int GetMedalsOfRank(int rank)
    {
        int count = 0;
        foreach (int medal in medals)
        {
            if (medal == rank)
            {
                count++;
            }
        }

        return count;
    }

    private void AddCurrencyToProfile(string currencyKey, Hashtable ht, double defaultValue)
    {
        if (ht.ContainsKey(currencyKey))
        {
            // An unboxing cast, so a source value stored as an int or a string throws here.
            double currentValue = (double)ht[currencyKey];
            currencies.Add(currencyKey, currentValue);
        }
        else
        {
            currencies.Add(currencyKey, defaultValue);
        }
    }

    /// <summary>
    /// Inventory is not written, so a round trip through this method and CreateFromHashtable gives
    /// an empty inventory.
    /// </summary>
    public Hashtable GetHashtable()
    {
        Hashtable ht = new Hashtable();
        ht.Add("name", name);
        ht.Add("highscore", highscore.ToString());
        ht.Add("score", weekScore.ToString());
        ht.Add("image", image);
        ht.Add("fake", fake.ToString());

        var medalsArray = new ArrayList();
        foreach (int medal in medals)
        {
            // Stored as doubles so CreateFromHashtable's foreach over double can read them back.
            medalsArray.Add((double)medal);
        }

        ht.Add("medals", medalsArray);
        ht.Add("facebook_id", facebookId);

        Hashtable currenciesHashtable = new Hashtable();
        foreach (KeyValuePair<string, double> kvp in currencies)
        {
            currenciesHashtable.Add(kvp.Key, kvp.Value);
        }

        ht.Add("currencies", currenciesHashtable);
        return ht;
    }
}
