/*
 * Queues game transactions locally and uploads them to the backend in batches. Register either
 * merges a new data object into a pending one of the same type, through a caller-supplied
 * MergeFunc, or appends a new TransactionObject. Every change rewrites the queue as JSON in
 * EncryptedPlayerPrefs. Initialize must come first: it stores the settings and the two callbacks,
 * reloads and filters the saved queue, and, with autoSync, starts a five-second sync loop;
 * NotifyLoggedIn also triggers a sync. A sync posts at most _batchSize objects grouped by type,
 * marks those answered OK as synced, and later removes synced objects older than the last-sync
 * time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

public class BribetiaTransactionManager : MonoBehaviour 
{
	/// <summary>
	/// Returns true when it handled the new object against a stored one, and may replace either
	/// object through ref. If mergedObjectIsNew comes back true, no new entry is added. If
	/// shouldStoreObject comes back false, no new entry is added either.
	/// </summary>
	public delegate bool MergeFunc<T1, T2, T3, T4, T5>(ref T1 newObject, ref T2 storedObject, T3 transactionType, out T4 mergedObjectIsNew, out T5 shouldStoreObject);

	public const string TransactionStorageUpdated = "TransactionStorageUpdated";

	/// <summary>
	/// Stamped on every stored transaction. Entries loaded with any other stamp are dropped in
	/// Initialize and never batched.
	/// </summary>
	const string CURRENT_TRANSACTION_MANAGER_VERSION = "0.104b";
	const string UNSYNCED_TRANSACTIONS_KEY = "UNSYNCED_TRANSACTIONS";

	public const string BatchSyncedMessage = "BatchSyncedMessage";

	Func<long> _getLastSyncTimeFunction;
	Func<Hashtable, string, IHashable> _deserializeDataObjectBasedOnTransactionType;

	int _batchSize = 10;
	/// <summary>
	/// The default "-1" is one of the values BelongsToMe treats as unowned.
	/// </summary>
	string _userId = "-1";
	
	string _batchEndpoint = "/batch";

	List<TransactionObject> _allUnsyncedTransactions = new List<TransactionObject>();
	
	/// <summary>
	/// True while a batch request is outstanding. It blocks a second sync and makes Register skip
	/// merging, so new objects are appended instead.
	/// </summary>
	public bool _syncing = false;
	
	public bool autoSync = true;

	static BribetiaTransactionManager _current = null;

	public static BribetiaTransactionManager Current {
		get { return _current; }
	}
	
	void Awake()
	{
		_current = this;
	}

	void OnEnable()
	{
		Messenger.AddListener("NotifyLoggedIn", OnNotifyLoggedIn);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("NotifyLoggedIn", OnNotifyLoggedIn);
	}

	void OnDestroy()
	{		
		StopAllCoroutines();
		
		_current = null;
	}

	/// <summary>
	/// Both callbacks are required; if either is missing, it logs an error and returns with the
	/// earlier state unchanged. Stale-version entries are removed after loading, before any sync
	/// can include them.
	/// </summary>
	public void Initialize(int batchSize, string userId, string batchEndpoint, Func<long> getLastSyncTimeFunction, Func<Hashtable, string, IHashable> deserializeDataObjectBasedOnTransactionType)
	{
		if(getLastSyncTimeFunction == null || deserializeDataObjectBasedOnTransactionType == null)
		{
			Debug.LogError("No GetLastSyncTimeFunction or DeserializeDataObjectBasedOnTransactionType is defined!");
			return;
		}


		_batchSize = batchSize;
		_userId = userId;
		_batchEndpoint = batchEndpoint;

		// Set the time function
		_getLastSyncTimeFunction = getLastSyncTimeFunction;
		_deserializeDataObjectBasedOnTransactionType = deserializeDataObjectBasedOnTransactionType;

		// Load locally stored transaction
		LoadLocallyStoredUnsyncedTransactions();
		DeleteTransactionsSavedWithWrongVersion();
		PrintUnsyncedTransactions();

		if(autoSync)
		{
			// Then keep syncing periodically
			StartCoroutine(SyncNewTransactions(5.0f));
		}
	}

	void OnNotifyLoggedIn()
	{
		if(autoSync && BribetiaAuthManager.Current.IsLoggedIn && BribetiaAuthManager.Current.IsConnected)
		{
			SyncUnsyncedTransactionsAndCleanup();
		}
	}
	
	/// <summary>
	/// Syncs at once, then every syncInterval seconds, until the coroutine is stopped, as OnDestroy
	/// does.
	/// </summary>
	IEnumerator SyncNewTransactions(float syncInterval)
	{
		while(true) 
		{
			SyncUnsyncedTransactionsAndCleanup();
			
			yield return new WaitForSeconds(syncInterval);
		}
	}

	/// <summary>
	/// Matches the runtime type exactly, so subclasses of T are excluded. Synced objects still
	/// newer than the last-sync time are included.
	/// </summary>
	public List<T> GetUnsyncedTransactionsDataObjects<T>(string transactionType)
	{
		List<T> unsyncedTransactionsDataObjects = new List<T>();

		foreach(TransactionObject transactionObject in _allUnsyncedTransactions)
		{
			if(transactionObject.transactionType == transactionType && 
			   !IsTransactionObjectSyncedAndOld(transactionObject) && 
			   BelongsToMe(transactionObject) && 
			   transactionObject.transactionDataObject.GetType() == typeof(T))
			{
				T dataObject = (T)transactionObject.transactionDataObject;

				unsyncedTransactionsDataObjects.Add(dataObject);
			}
		}

		return unsyncedTransactionsDataObjects;
	}

	/// <summary>
	/// Only pending objects of the same type are offered to mergeFunction, and the scan stops at
	/// the first call that returns true. shouldStoreObject keeps the value from the last call, even
	/// one that returned false. Both paths save the queue, and TransactionStorageUpdated is always
	/// sent.
	/// </summary>
	public void Register(IHashable dataObj, string transactionType, MergeFunc<IHashable, IHashable, string, bool, bool> mergeFunction)
	{
		bool merged = false;
		bool shouldStoreObject = true;

		if(!_syncing)
		{
			foreach(TransactionObject transactionObject in _allUnsyncedTransactions)
			{
				if(!transactionObject.synced 
				   && transactionObject.transactionType == transactionType)
				{
					// Try to merge it!
					bool mergedObjectIsNew = false;

					// Passing the field by ref lets mergeFunction replace the stored data object
					// in place.
					if(mergeFunction(ref dataObj, ref transactionObject.transactionDataObject, transactionType, out mergedObjectIsNew, out shouldStoreObject))
					{
						if(mergedObjectIsNew)
						{
							merged = true;
						}

						break;
					}
				}
			}
		}

		if (!merged && shouldStoreObject) 
		{
			StoreTransactionForLaterSync(dataObj, transactionType);
		} 
		else 
		{
			SaveUnsyncedTransactionsLocally();
		}

		Messenger.Invoke(TransactionStorageUpdated);	
	}
	
	TransactionObject StoreTransactionForLaterSync(IHashable objToStore, string transactionType)
	{
		TransactionObject transactionObject = new TransactionObject();
		transactionObject.synced = false;
		transactionObject.savedWithVersion = CURRENT_TRANSACTION_MANAGER_VERSION;
		transactionObject.userId = _userId;
		transactionObject.transactionType = transactionType;
		transactionObject.transactionDataObject = objToStore;
		
		_allUnsyncedTransactions.Add(transactionObject);

		// And save locally!
		SaveUnsyncedTransactionsLocally();
		
		return transactionObject;
	}
	
	/// <summary>
	/// Rewrites the whole queue as {"UNSYNCED_TRANSACTIONS": [...]}. Synced-and-old entries are
	/// left out, so they are gone after the next load even if still held in memory.
	/// </summary>
	void SaveUnsyncedTransactionsLocally()
	{
		Hashtable saveUnsyncedTransactions = new Hashtable();
		
		ArrayList unsyncedTransactionObjects = new ArrayList();
		foreach(TransactionObject transactionObject in _allUnsyncedTransactions)
		{
			if(!IsTransactionObjectSyncedAndOld(transactionObject)) // only save the ones we need to sync now
			{
				unsyncedTransactionObjects.Add(transactionObject.GetHashtable());
			}
		}
		
		saveUnsyncedTransactions.Add(UNSYNCED_TRANSACTIONS_KEY, unsyncedTransactionObjects);
		
		EncryptedPlayerPrefs.SetString(UNSYNCED_TRANSACTIONS_KEY, saveUnsyncedTransactions.toJson());
		EncryptedPlayerPrefs.Save();
	}
	
	/// <summary>
	/// Clears memory first, so the saved JSON is the only source. Entries that are null or that
	/// Deserialize returns as null are skipped; the casts assume the shape written by
	/// SaveUnsyncedTransactionsLocally.
	/// </summary>
	void LoadLocallyStoredUnsyncedTransactions()
	{
		_allUnsyncedTransactions.Clear();
		
		string storedUnsyncedTransactionsJson = EncryptedPlayerPrefs.GetString(UNSYNCED_TRANSACTIONS_KEY, null);
		if(!string.IsNullOrEmpty(storedUnsyncedTransactionsJson))
		{
			Hashtable storedUnsyncedTransactionsHashtable = (Hashtable)MiniJSON.jsonDecode(storedUnsyncedTransactionsJson);
			
			if(storedUnsyncedTransactionsHashtable.ContainsKey(UNSYNCED_TRANSACTIONS_KEY))
			{
				ArrayList storedUnsyncedTransactionsArrayList = (ArrayList)storedUnsyncedTransactionsHashtable[UNSYNCED_TRANSACTIONS_KEY];
				
				foreach(Hashtable transactionObjHash in storedUnsyncedTransactionsArrayList)
				{
					if(transactionObjHash != null) 
					{
						TransactionObject newTransactionObject = TransactionObject.Deserialize(transactionObjHash, _deserializeDataObjectBasedOnTransactionType);
						
						if(newTransactionObject != null)
						{
							_allUnsyncedTransactions.Add(newTransactionObject);
						}
					}
				}
			}
		}
	}

	void DeleteTransactionsSavedWithWrongVersion()
	{
		// Walking backwards keeps RemoveAt from shifting entries that have not been checked yet.
		for(int i = _allUnsyncedTransactions.Count-1; i >= 0; i--)
		{
			if(_allUnsyncedTransactions[i].savedWithVersion != CURRENT_TRANSACTION_MANAGER_VERSION)
			{
				_allUnsyncedTransactions.RemoveAt(i);
			}
		}
	}

	void PrintUnsyncedTransactions()
	{
		if(_allUnsyncedTransactions.Count > 0)
		{
			string debugString = string.Empty;

			foreach(TransactionObject transactionObject in _allUnsyncedTransactions)
			{
				debugString += transactionObject.synced+" "+transactionObject.syncTime+" | "+transactionObject.savedWithVersion+" | "+transactionObject.userId+" | "+transactionObject.transactionType.ToString();
				debugString += "\n";
				debugString += transactionObject.transactionDataObject.GetHashtable().toJson();
				debugString += "\n\n";
			}

		}
	}

	bool BelongsToMe(TransactionObject transactionObject)
	{
		// With _userId "42", entries owned by "42", "", "-1" or "0" match, and "7" does not.
		return (transactionObject.userId == string.Empty || transactionObject.userId == "-1" || transactionObject.userId == "0" || transactionObject.userId == _userId);
	}

	/// <summary>
	/// Returns early while syncing, when the queue is empty, or when the user is not logged in or
	/// not connected. batch and batchPayload are both keyed by type and filled in the same order,
	/// so the server's status list for a type matches the sent objects by index. Collection stops
	/// at _batchSize: with size 10 and 25 pending, the first 10 in list order are sent and the rest
	/// wait for later cycles.
	/// </summary>
	public void SyncUnsyncedTransactionsAndCleanup()
	{		
		if(_syncing || _allUnsyncedTransactions.Count == 0 || !BribetiaAuthManager.Current.IsLoggedIn || !BribetiaAuthManager.Current.IsConnected)
		{
			return;
		}
		
		_syncing = true;
		
		Hashtable batch = new Hashtable();
		Hashtable batchPayload = new Hashtable();
		
		int countBatchedObjects = 0;
		foreach(TransactionObject transactionObject in _allUnsyncedTransactions)
		{
			if(!transactionObject.synced && // try to sync the ones we haven't successfully synced yet
			   transactionObject.savedWithVersion == CURRENT_TRANSACTION_MANAGER_VERSION && // don't sync things that were stored with old version
			   BelongsToMe(transactionObject)
			   ) 
			{
				if(!batch.ContainsKey(transactionObject.transactionType)) 
				{
					batch.Add(transactionObject.transactionType, new List<TransactionObject>());
				}
				
				if(!batchPayload.ContainsKey(transactionObject.transactionType)) 
				{
					batchPayload.Add(transactionObject.transactionType, new ArrayList());
				}
				
				((List<TransactionObject>)batch[transactionObject.transactionType]).Add(transactionObject);
				((ArrayList)batchPayload[transactionObject.transactionType]).Add(transactionObject.transactionDataObject.GetHashtable());
				
				if(++countBatchedObjects >= _batchSize) 
				{
					break;
				}
			}
		}
		
		if(batchPayload.Count > 0) 
		{
			BribetiaAuthManager.Current.SignedRequest("POST", "/batch", batchPayload.toJson(), (err, response) => {
				
				// Nothing is marked synced, so the same objects are sent again next cycle.
				if (err != null) 
				{
					_syncing = false;
					return;
				}
				
				// So this is a success,
				// at least on the server side
				bool success = true;

				Hashtable responseData = (Hashtable)response;
				
				Debug.Log(responseData.toJson());
				
				// First update the synced status on all the transactions
				foreach(DictionaryEntry responseEntry in responseData)
				{
					// A response key that was not sent gives null from the Hashtable, which marks
					// the response unsuccessful. Nothing is then saved or cleaned up, though flags
					// already set in memory stay set.
					List<TransactionObject> transactionObjects = (List<TransactionObject>)batch[(string)responseEntry.Key];

					if(transactionObjects != null)
					{
						int transactionCounter = 0;
						// The i-th status applies to the i-th object sent for that type. Only "OK"
						// marks it synced, with the current UTC ticks; any other status leaves it
						// pending.
						foreach(string status in (ArrayList)responseEntry.Value) 
						{
							TransactionObject transactionObject = transactionObjects[transactionCounter];
							
							
							if(status.Equals("OK")) 
							{
								transactionObject.synced = true;
								transactionObject.syncTime = DateTime.UtcNow.Ticks;
							}
							
							transactionCounter++;
						}
					}
					else
					{
						success = false;
						Debug.LogError("List for key "+responseEntry.Key+" is null. Response data: "+responseData.toJson());
					}
				}
				
				// Then save
				if(success)
				{
					SaveUnsyncedTransactionsLocally();
					Messenger.Invoke(BatchSyncedMessage);
					// Then do the cleanup
					CleanupCachedTransactions();
				}
				
				_syncing = false;
			});
		} 
		else 
		{
			_syncing = false;
		}
	}
	
	/// <summary>
	/// Public, so callers can prune and re-save outside a sync.
	/// </summary>
	public void CleanupCachedTransactions()
	{
		// Remove syncedtransactions
		RemoveSyncedAndOldTransactionObjects();		
		
		// And cache updates locally!
		SaveUnsyncedTransactionsLocally();
	}

	void RemoveSyncedAndOldTransactionObjects()
	{
		for(int i = _allUnsyncedTransactions.Count-1; i >= 0; i--)
		{
			TransactionObject transactionObject = _allUnsyncedTransactions[i];
			
			if(IsTransactionObjectSyncedAndOld(transactionObject))
			{
				// Not any changes since we saved AND it has been synced
				// It's OK to remove it from the transactions
				_allUnsyncedTransactions.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Without a last-sync callback nothing counts as old, so nothing is removed. Otherwise an
	/// object synced at tick T is old once the callback returns a value greater than T, so the
	/// callback must use the same tick scale.
	/// </summary>
	bool IsTransactionObjectSyncedAndOld(TransactionObject transactionObject)
	{
		// Sanity check
		if(_getLastSyncTimeFunction == null)
		{
			Debug.LogError("No GetLastSyncTimeFunction is defined!");
			return false;
		}

		// If it's synced and it's old enough, then we can finalize it
		return (transactionObject.synced && transactionObject.syncTime < _getLastSyncTimeFunction());
	}
}
