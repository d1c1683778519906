/*
 * A record of one transaction with a payload object, converted to and from a Hashtable and to and
 * from JSON with MiniJSON. Serialize writes six keys. Deserialize reads the same keys back, logs
 * each one that is missing or cannot be parsed, and returns null if any check failed. The payload
 * is rebuilt by a caller-supplied function that receives the nested table and the transactionType
 * string, so transactionType must be read before the payload.
 */
using UnityEngine;
using System.Collections;

public class TransactionObject
{
    public bool synced = false;

    public long syncTime = 0;

    public string savedWithVersion = string.Empty;

    public string userId = string.Empty;

    public string transactionType = string.Empty;

    public IHashable transactionDataObject = null;

    public TransactionObject()
	{
		syncTime = System.DateTime.MinValue.Ticks+1; //date time min value +1 to avoid underflow problems in Parse.com
	}

    /// <summary>
    /// Goes through GetHashtable, so transactionDataObject must be set or this throws.
    /// </summary>
    public string Serialize()
    {
        return MiniJsonExtensions.toJson(GetHashtable());
    }

    public Hashtable GetHashtable()
    {
        Hashtable ht = new Hashtable();

        ht.Add("synced", synced);
        ht.Add("syncTime", syncTime);
        ht.Add("savedWithVersion", savedWithVersion);
        ht.Add("userId", userId);
		ht.Add("transactionType", transactionType);
        // Nests the payload as its own table. These keys must match the ones Deserialize looks up.
        ht.Add("transactionDataObject", transactionDataObject.GetHashtable());

        return ht;
    }

    public static TransactionObject Deserialize(Hashtable ht, System.Func<Hashtable, string, IHashable> deserializeDataObjectBasedOnTransactionType)
    {
        TransactionObject instanceOut = new TransactionObject();

        bool successfulParse = ht != null;

        // A null hashtable skips every check and leaves successfulParse false, so the result is null.
        if (ht != null)
        {
            if (ht.ContainsKey("synced"))
            {
                // Values are read through ToString, so a stored bool or the text True or false
                // parses, whatever the case. Each check runs even after an earlier failure, so one
                // pass logs every problem.
                if (bool.TryParse(ht["synced"].ToString(), out instanceOut.synced) == false)
                {
                    Debug.LogError("Could not parse synced");
                    successfulParse = false;
                }
            }
            else
            {
                Debug.LogError("Could not find synced");
                successfulParse = false;
            }

            if (ht.ContainsKey("syncTime"))
            {
                // syncTime parses only if the stored value's text is a plain integer.
                if (long.TryParse(ht["syncTime"].ToString(), out instanceOut.syncTime) == false)
                {
                    Debug.LogError("Could not parse syncTime");
                    successfulParse = false;
                }
            }
            else
            {
                Debug.LogError("Could not find syncTime");
                successfulParse = false;
            }
			
		    if (ht.ContainsKey("savedWithVersion"))
            {
                // Any value is accepted here, including empty text. Only the sentinel checks at
                // the end reject a value.
                instanceOut.savedWithVersion = ht["savedWithVersion"].ToString();
            }
            else
            {
                Debug.LogError("Could not find savedWithVersion");
                successfulParse = false;
            }
		
		    if (ht.ContainsKey("userId"))
            {
                instanceOut.userId = ht["userId"].ToString();
            }
            else
            {
                Debug.LogError("Could not find userId");
                successfulParse = false;
            }

			if(ht.ContainsKey("transactionType"))
            {
                instanceOut.transactionType = ht["transactionType"].ToString();
				
				// Unlike the other strings, an empty transactionType counts as a failure.
				if(instanceOut.transactionType == string.Empty)
				{
                    Debug.LogError("Could not parse transactionType");
					successfulParse = false;
				}
			}
            else
            {
                Debug.LogError("Could not find transactionType");
                successfulParse = false;
            }

            if (ht.ContainsKey("transactionDataObject"))
            {
			
                // An entry that is not a Hashtable makes the cast throw instead of being logged.
                // If transactionType was missing, the function receives empty text.
                instanceOut.transactionDataObject = deserializeDataObjectBasedOnTransactionType((Hashtable)ht["transactionDataObject"], instanceOut.transactionType);

                if(instanceOut.transactionDataObject == null)
                {
                    Debug.LogError("Could not parse transactionDataObject");
                    successfulParse = false;
                }
            }
            else
            {
                Debug.LogError("Could not find transactionDataObject");
                successfulParse = false;
            }
        }

        Debug.Log(successfulParse);
        Debug.Log(instanceOut.savedWithVersion);
        Debug.Log(instanceOut.userId);

		// Besides parse failures, the exact strings -1.0f for savedWithVersion and -1 for userId
		// also make the result null.
		if (!successfulParse || instanceOut.savedWithVersion == "-1.0f" || instanceOut.userId == "-1")
        {
            return null;
        }
        else
        {
            return instanceOut;
        }
    }


    /// <summary>
    /// Decodes the JSON first. A result that is not a Hashtable makes the cast throw, and a null
    /// decode result gives a null return.
    /// </summary>
    public static TransactionObject Deserialize(string json, System.Func<Hashtable, string, IHashable> deserializeDataObjectBasedOnTransactionType)
    {
        Hashtable ht = (Hashtable)MiniJSON.jsonDecode(json);

        return Deserialize(ht, deserializeDataObjectBasedOnTransactionType);
    }
}
