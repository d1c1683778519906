using System;
using UnityEngine;
using System.Collections.Generic;

public class IAPManager : MonoBehaviour
{
	private bool _restoring;
	private bool _purchasing;
	private bool _updatingIAPsWithServerData;

	private static IAPManager _current = null;

	public bool debugDoNotSyncWithLocalData = false;

	private bool  _initialized = false;
	private bool _initializing = false;
	
	private IAP[] _iaps;
	private IIAPPlatformManager _iapPlatformManager;

	public bool IsInitialized
	{
		get { return _initialized; }
	}

	public static IAPManager Current
	{
		get { return _current; }
	}

	private void Awake()
	{
		_current = this;
	}

	private void OnDestroy()
	{
		_current = null;
	}

	public void Initialize(IGameIAPs gameIAPs, bool updateIAPsWithServerData, IIAPVerficationChecker iapVerificationChecker, Action<InitializeStatus> initializeCallback, Action<UpdateIAPsWithServerDataStatus> updatedIAPsWithServerDataCallback)
	{
		if (!_initialized)
		{
			if (!_initializing)
			{
				// get list of IAPs
				_iaps = gameIAPs.GetAvailableIAPs();

				_initializing = true;

                SyncWithLocalIAPs();

                // Get IAP platform manager for the current platform and initialize
#if UNITY_EDITOR
                _iapPlatformManager = new UnityEditorIAPPlatformManager();
#elif UNITY_IPHONE
                #if USING_COCOATOUCH
			    if (!EncryptedPlayerPrefs.Initialized)
			    {
			        CppBridge.GKStartLoginProcess();
			    }
                _iapPlatformManager = new iOSIAPPlatformManager();
                #endif
#elif UNITY_ANDROID
                _iapPlatformManager = new AndroidIAPPlatformManager();
#endif

				if (_iapPlatformManager != null)
				{
                    _iapPlatformManager.Initialize(_iaps, iapVerificationChecker, (InitializeStatus initStatus) =>
                    {
                        _initializing = false;

                        if (initStatus.success)
                        {
                            _initialized = true;
                        }
                        else
                        {
                            _initialized = false;
                        }

                        // Fire the initialize callback
                        if (initializeCallback != null)
                        {
                            initializeCallback(initStatus);
                        }

                        // If initialization successful and we want to also update server-side data, do it now
                        if (_initialized && updateIAPsWithServerData)
                        {
                            UpdateIAPsWithServerData(updatedIAPsWithServerDataCallback);
                        }
                    });
				}
				else
				{
					_initializing = false;
					_initialized = false;
					
					var initStatus = new InitializeStatus(InitializeStatusType.Failed);
					initStatus.statusDescription = "No iap manager for the current platform";
					
					// Fire the initialize callback
					if (initializeCallback != null)
					{
						initializeCallback(initStatus);
					}
					
				}
			}
			else
			{
				// Fire the initialize callback with a state already in progress
				if (initializeCallback != null) { initializeCallback(new InitializeStatus(InitializeStatusType.AlreadyInProgress) ); }			
			}
		}
		else
		{
			// Fire the initialize callback with a state already initialized
			if (initializeCallback != null) { initializeCallback(new InitializeStatus(InitializeStatusType.AlreadyInitialized) ); }
		}
	}

	public IAP[] IAPs
	{
		get
		{ return _iaps; }
	}

	public void PurchaseIAP(IAP iap, Action<PurchaseStatus> iapPurchasedCallback)
	{
		if (_initialized)
		{
			if (!_purchasing)
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					// If we couldn't reach internet return immediately
					{
						_purchasing = false;
						iapPurchasedCallback(new PurchaseStatus(PurchaseStatusType.InternetUnreachable));
						return;
					}
				}

				_purchasing = true;
					
				_iapPlatformManager.PurchaseIAP(iap, (PurchaseStatus purchaseStatus) =>
				{
					if (purchaseStatus.statusType == PurchaseStatusType.Success)
					{
						SetIAPAsPurchasedOrRestored(iap, false);
					}

					_purchasing = false;

					// Fire the iap purchased callback
					iapPurchasedCallback(purchaseStatus);
				});
			}
			else
			{
				iapPurchasedCallback(new PurchaseStatus(PurchaseStatusType.AlreadyInProgress));
			}
		}
		else
		{
			iapPurchasedCallback(new PurchaseStatus(PurchaseStatusType.NotInitialized));
		}
	}

	// Purchases an IAP with a given product id
    public void PurchaseIAP(string productIdentifier, Action<PurchaseStatus> iapPurchasedCallback)
    {
        IAP iap = null;

        foreach (var IAP in _iaps)
        {
            if (IAP.ProductIdentifier == productIdentifier)
            {
                iap = IAP;
                break;
            }
        }

        if (iap == null)
        {
            iapPurchasedCallback(new PurchaseStatus(PurchaseStatusType.Failed));
        }
        else
        {
			PurchaseIAP(iap, iapPurchasedCallback);
        }
    }

	// Gets and array of all IAPs in a given category
	public IAP[] GetIAPsFromCategory(string categoryName)
	{
		if (!_initialized)
		{
			Debug.LogError("IAPManager not initialized, you should initialize it before using GetIAPsFromCategory!");
		}

		if (_iaps != null)
		{
			categoryName = categoryName.ToLower();

			var array = new List<IAP>();

			foreach (var IAP in _iaps)
			{
				if (IAP.category == categoryName)
				{
					array.Add(IAP);
				}
			}

			return array.ToArray();
		}

		return null;
	}

	// Saves all IAPs
	private void SaveIAPsLocally()
	{
		if (_iaps != null)
		{
            SerializeItem iapsItem = new SerializeItem("iaps", null, "1.0");

		    foreach (var iap in _iaps)
		    {
                iapsItem.AddItem(SerializeIAP(iap));
		    }

            EncryptedPlayerPrefs.SetString("IAPs", iapsItem.Serialize());
		}
	}


	public void _DEBUG_LogStoreKitEventHandlerHooks()
	{
	}

	private void _DEBUG_TestCorruptingIAPData()
	{
		EncryptedPlayerPrefs.SetString("IAPs", "dfadfsgjdfsuyqwwehjdsbadscbmczmcxzzcbmbxzmcxzadjksuyeqwi");
	}

	// Sync with local storage purchased IAPs
	private void SyncWithLocalIAPs()
	{
		var jsonString = EncryptedPlayerPrefs.GetString("IAPs", null);

		// deserialize merge IAPs
		if (jsonString != null && jsonString != string.Empty)
		{
		    SerializeItem itemRoot = SerializeItem.Deserialize(jsonString);

		    foreach (var item in itemRoot.Items)
		    {
		        DeserializeAndMergeWithLocalIAPs(item);
            }		    
		}
		else
		{
			Debug.LogError("Warning! Could not find any encrypted IAP data.");
		}
	}

	// Deserialized a list of IAPs from file and merges them with the current values in memory
    private bool DeserializeAndMergeWithLocalIAPs(SerializeItem serializedItem)
    {
        // Loop through all items and deserialize them
        if (serializedItem != null)
        {
            // If we find the matching product identifier then save the deserialized value and merge it locally
            string productIdentifier = serializedItem.GetItemStringValue("productIdentifier", "error");
            var localIap = GetIAPFromProductIdentifier(productIdentifier);

            if (localIap != null)
            {
                // Load local values
                localIap.isPurchased = serializedItem.GetItemBoolValue("isPurchased", false);

                localIap.ServerData.currencyCode = serializedItem.GetItemStringValue("serverData.currencyCode", localIap.ServerData.currencyCode);
                localIap.ServerData.currencySymbol = serializedItem.GetItemStringValue("serverData.currencySymbol", localIap.ServerData.currencySymbol);
                localIap.ServerData.description = serializedItem.GetItemStringValue("serverData.description", localIap.ServerData.description);
                localIap.ServerData.formattedPrice = serializedItem.GetItemStringValue("serverData.formattedPrice", localIap.ServerData.formattedPrice);
                localIap.ServerData.price = serializedItem.GetItemStringValue("serverData.price", localIap.ServerData.price);
                localIap.ServerData.title = serializedItem.GetItemStringValue("serverData.title", localIap.ServerData.title);
                localIap.ServerData.lastUpdate = serializedItem.GetItemLongValue("serverData.lastUpdate", localIap.ServerData.lastUpdate);

                return true;
            }

            return false;
        }

        return false;
    }

	// Restores all purchased IAPs
    public void RestoreAllPurchasedIAPs(Action<RestoreStatus> allIAPsRestoredCallback)
    {
        if (_initialized)
        {
			if (!_restoring)
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					// If we couldn't reach internet return immediately
					{
						_restoring = false;
						allIAPsRestoredCallback(new RestoreStatus(RestoreStatusType.InternetUnreachable, null));
						return;
					}
				}

				_restoring = true;

            	_iapPlatformManager.RestoreAllPurchasedIAPs((RestoreStatus restoreStatus) =>
                {
					if (restoreStatus.successfullyRestoredIAPIds != null)
					{
	                    foreach (var id in restoreStatus.successfullyRestoredIAPIds)
	                    {
	                        var iap = GetIAPFromProductIdentifier(id);

	                        if (iap != null)
	                        {
								SetIAPAsPurchasedOrRestored(iap, true);
	                        }
	                    }
					}

					_restoring = false;

					// Fire the all iaps restored callback
					allIAPsRestoredCallback(restoreStatus);
	            });
	        }
	        else
	        {
				allIAPsRestoredCallback(new RestoreStatus(RestoreStatusType.AlreadyInProgress, null));
	        }
	    }
	    else
	    {
			allIAPsRestoredCallback(new RestoreStatus(RestoreStatusType.NotInitialized, null));
	    }
	}

    private SerializeItem SerializeIAP(IAP iap)
    {
        SerializeItem itemIap = new SerializeItem("iap");

        itemIap.AddItem("productIdentifier", iap.ProductIdentifier);
        itemIap.AddItem("isPurchased", iap.isPurchased);
        itemIap.AddItem("isConsumable", iap.isConsumable);
        itemIap.AddItem("displayName", iap.displayName);
        itemIap.AddItem("description", iap.description);
        itemIap.AddItem("category", iap.category);
        itemIap.AddItem("jsonPayload", iap.payload.toJson());

        itemIap.AddItem("serverData.currencyCode", iap.ServerData.currencyCode);
        itemIap.AddItem("serverData.currencySymbol", iap.ServerData.currencySymbol);
        itemIap.AddItem("serverData.description", iap.ServerData.description);
        itemIap.AddItem("serverData.formattedPrice", iap.ServerData.formattedPrice);
        itemIap.AddItem("serverData.price", iap.ServerData.price);
        itemIap.AddItem("serverData.title", iap.ServerData.title);
        itemIap.AddItem("serverData.lastUpdate", iap.ServerData.lastUpdate);

        return itemIap;
    }

	private void SetIAPAsPurchasedOrRestored(IAP iap, bool restored)
	{
		if (iap != null)
		{
			// Change state of the product if consumable is not true, if so just save it
			if (!iap.isConsumable)
			{
				iap.isPurchased = true;
			}

			// Fire events
			if (!restored)
			{
				Messenger<IAP>.Invoke("NotifyIAPPurchased", iap); // Event: Purchase
			}
			else
			{
				Messenger<IAP>.Invoke("NotifyIAPRestored", iap); // Event: Restore
			}

			// Save all IAPs
			SaveIAPsLocally();
		}
	}

	public string OnSetupForRelease()
	{
		debugDoNotSyncWithLocalData = false;

		return "IAPManager prepared for release!";
	}

	public void UpdateIAPsWithServerData(Action<UpdateIAPsWithServerDataStatus> updatedIAPsWithServerDataCallback)
	{
		if (_initialized)
		{
			if (!_updatingIAPsWithServerData)
			{
				if (Application.internetReachability == NetworkReachability.NotReachable) 
				{
					// If we couldn't reach internet return immediately
					{
						_updatingIAPsWithServerData = false;

						// Fire the callback
						if (updatedIAPsWithServerDataCallback != null)
						{
							updatedIAPsWithServerDataCallback(new UpdateIAPsWithServerDataStatus(UpdateIAPsWithServerDataStatusType.InternetUnreachable, new List<UpdatedIAPsServerData>() ) );
						}

						return;
					}
				}

				_updatingIAPsWithServerData = true;

				_iapPlatformManager.UpdateIAPsWithServerData(_iaps, (UpdateIAPsWithServerDataStatus status) =>
				{
					if (status.statusType == UpdateIAPsWithServerDataStatusType.Success)
					{
						// Update IAPs
						if (status.updatedIAPsServerData != null)
						{
							foreach(var updatedData in status.updatedIAPsServerData)
							{
								UpdateIAPWithServerData(updatedData);
							}
						}

						// Save locally
						SaveIAPsLocally();
					}

					_updatingIAPsWithServerData = false;

					// Fire the game callback
					Messenger.Invoke("NotifyIAPsUpdatedWithServerData");

					// Fire the callback
					if (updatedIAPsWithServerDataCallback != null)
					{
						updatedIAPsWithServerDataCallback(status);
					}
				});
			}
			else
			{
				// Fire the callback
				if (updatedIAPsWithServerDataCallback != null)
				{
					updatedIAPsWithServerDataCallback(new UpdateIAPsWithServerDataStatus(UpdateIAPsWithServerDataStatusType.AlreadyInProgress, null) );
				}
			}	
		}
		else
		{
			// Fire the callback
			if (updatedIAPsWithServerDataCallback != null)
			{
				updatedIAPsWithServerDataCallback(new UpdateIAPsWithServerDataStatus(UpdateIAPsWithServerDataStatusType.NotInitialized, null) );
			}
		}	
	}

	private void UpdateIAPWithServerData(UpdatedIAPsServerData updatedData)
	{
		updatedData.Iap.ServerData.currencyCode = updatedData.currencyCode;
		updatedData.Iap.ServerData.currencySymbol = updatedData.currencySymbol;
		updatedData.Iap.ServerData.description = updatedData.description;
		updatedData.Iap.ServerData.formattedPrice = updatedData.formattedPrice;
		updatedData.Iap.ServerData.price = updatedData.price;
		updatedData.Iap.ServerData.title = updatedData.title;
		updatedData.Iap.ServerData.lastUpdate = DateTime.UtcNow.Ticks;
	}

	// Resets IAP data
	public void ResetIAPsLocally()
	{
		EncryptedPlayerPrefs.DeleteKey("IAPs");
	}
	
	// Gets an IAP object from product identifier
	public IAP GetIAPFromProductIdentifier(string productIdentifier)
	{
		if(!_initialized && !_initializing )
		{
			Debug.LogError("IAPManager not initialized, you should initialize it before using GetIAPFromProductIdentifier!");
		}

		if (_iaps != null)
		{
			foreach (var IAP in _iaps)
			{
				if (IAP.ProductIdentifier == productIdentifier)
				{
					return IAP;
				}
			}
		}

		return null;
	}
}

public class RestoreStatus
{
	public bool success;
	public List<string> successfullyRestoredIAPIds = new List<string>();
	public RestoreStatusType statusType;
	public string statusDescription;
	public string serverResponseMessage;
	public string serverResponseCode;

	public RestoreStatus(RestoreStatusType statusType, List<string> successfullyRestoredIAPIds)
	{
		this.statusType = statusType;
		success = false;
		this.successfullyRestoredIAPIds = successfullyRestoredIAPIds;

		switch (statusType)
		{
			case RestoreStatusType.Success:
				success = true;
				statusDescription = "Products successfully restored!";
				break;
			case RestoreStatusType.Failed:
				success = false;
				statusDescription = "Restoring products failed";
				break;
			case RestoreStatusType.InternetUnreachable:
				success = false;
				statusDescription = "Restoring products failed, could not reach internet";
				break;
			case RestoreStatusType.AlreadyInProgress:
				success = false;
				statusDescription = "Restoring already in progress";
				break;
			case RestoreStatusType.NotInitialized:
				success = false;
				statusDescription = "Unable to communicate with store";
				break;
			case RestoreStatusType.Unknown:
				success = false;
				statusDescription = "Restoring products failed, an unknown error occured";
				break;
		}
	}

	public override string ToString ()
	{
		return statusType + " [Msg: "+serverResponseMessage+", Code: "+serverResponseCode+"]";
	}
}


#region UpdateIAPsWithServerData-Stuff

public class UpdatedIAPsServerData
{
	private IAP _iap;
	public string title = "...";
	public string description = "...";
	public string price = "...";
	public string currencySymbol = "...";
	public string currencyCode = "...";
	public string formattedPrice = "...";


	public UpdatedIAPsServerData(IAP iap)
	{
		_iap = iap;
	}

	public IAP Iap
	{
		get {return _iap;}
	}
}


public class UpdateIAPsWithServerDataStatus
{
	public bool success;
	public UpdateIAPsWithServerDataStatusType statusType;

	public string statusDescription;
	public List<UpdatedIAPsServerData> updatedIAPsServerData = new List<UpdatedIAPsServerData>();
	
	public string serverResponseMessage;
	public string serverResponseCode;
	
	public UpdateIAPsWithServerDataStatus(UpdateIAPsWithServerDataStatusType statusType,  List<UpdatedIAPsServerData> updatedIAPsServerData)
	{
		this.statusType = statusType;
		success = false;
		this.updatedIAPsServerData = updatedIAPsServerData;

		switch (statusType)
		{
			case UpdateIAPsWithServerDataStatusType.Success:
				success = true;
				statusDescription = "Products successfully updated!";
				break;
			case UpdateIAPsWithServerDataStatusType.Failed:
				success = false;
				statusDescription = "Couldn't update products data";
				break;
			case UpdateIAPsWithServerDataStatusType.InternetUnreachable:
				success = false;
				statusDescription = "Couldn't update products data, could not reach internet";
				break;
			case UpdateIAPsWithServerDataStatusType.AlreadyInProgress:
				success = false;
				statusDescription = "Couldn't update products data, another update is already in progress";
				break;
			case UpdateIAPsWithServerDataStatusType.NotInitialized:
				success = false;
				statusDescription = "Unable to communicate with store";
				break;
			case UpdateIAPsWithServerDataStatusType.Unknown:
				success = false;
				statusDescription = "Couldn't update products data, an unknown error occured";
				break;
		}
	}

	public override string ToString ()
	{
		return statusType+" ["+serverResponseMessage+" (Code:"+serverResponseCode+") ]";
	}
}
#endregion


#region InitializeStatus and PurchaseStatus

public class InitializeStatus
{
	public bool success;
	public InitializeStatusType statusType;
	
	public string statusDescription;
	public string serverResponseMessage;
	public string serverResponseCode;
	
	public InitializeStatus(InitializeStatusType statusType)
	{
		this.statusType = statusType;
		success = false;
		
		switch (statusType)
		{
			case InitializeStatusType.Success:
				success = true;
				statusDescription = "Initialization successful";
				break;
			case InitializeStatusType.Failed:
				success = false;
				statusDescription = "Initialization failed";
				break;
			case InitializeStatusType.Unknown:
				success = false;
				statusDescription = "Initialization failed, an unknown error occured";
				break;
		}
	}
	
	public override string ToString ()
	{
		return statusType+" ["+serverResponseMessage+" (Code:"+serverResponseCode+") ]";
	}
}


public class PurchaseStatus
{
	public bool success;
	public PurchaseStatusType statusType;
	
	public string statusDescription = string.Empty;
	public string serverResponseMessage = string.Empty;
	public string serverResponseCode = string.Empty;
	
	public PurchaseStatus(PurchaseStatusType statusType)
	{
		this.statusType = statusType;
		this.success = success;
		
		switch (statusType)
		{
			case PurchaseStatusType.Success:
				success = true;
				statusDescription = "Product successfully purchased!";
				break;
			case PurchaseStatusType.Failed:
				success = false;
				statusDescription = "Purchase failed";
				break;
			case PurchaseStatusType.Cancelled:
				success = false;
				statusDescription = "Purchase was cancelled";
				break;
			case PurchaseStatusType.InternetUnreachable:
				success = false;
				statusDescription = "Purchase failed, could not reach internet";
				break;
			case PurchaseStatusType.VerificationFailed:
				success = false;
				statusDescription = "Purchase failed, purchase verification failed";
				break;
			case PurchaseStatusType.AlreadyInProgress:
				success = false;
				statusDescription = "Purchase failed, another purchase is already in progress";
				break;
			case PurchaseStatusType.NotInitialized:
				success = false;
				statusDescription = "Unable to communicate with store";
				break;
			case PurchaseStatusType.Unknown:
				success = false;
				statusDescription = "Purchase failed, an unknown error occured";
				break;
		}
	}
	
	public override string ToString ()
	{
		return statusType+" ["+serverResponseMessage+" (Code:"+serverResponseCode+") ]";
	}
}


#endregion
