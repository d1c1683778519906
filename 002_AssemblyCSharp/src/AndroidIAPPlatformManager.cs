/*
 * Implements IIAPPlatformManager on top of GoogleIAB calls and the static events of
 * GoogleIABManager. Initialization and inventory queries register one-off handlers, start a
 * GoogleIAB call and remove those handlers once a result reaches the caller's callback. Purchases
 * work the same way. A purchase first asks the inventory whether the product is already owned. An
 * owned item is verified and then either consumed or reported as bought. A new purchase succeeds
 * only when the purchase event carries the expected payload and the signed data passes the
 * verification checker. Initialize must run first, since it stores the checker that every
 * verification uses, and a shared flag lets only one inventory query run at a time.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Result of checking whether one product is owned. errorMessage carries the verifier's or the
/// query's message for VerificationFailed and QueryInventoryFailed, and is empty otherwise.
/// </summary>
public class HasPurchasedStatus {
	public HasPurchasedStatusType statusType;
	public string errorMessage;

	public HasPurchasedStatus(HasPurchasedStatusType statusType, string errorMessage) {
		this.statusType = statusType;
		this.errorMessage = errorMessage;
	}
}

/// <summary>
/// Result of one inventory query; on success purchases and skuInfos are the lists from
/// GoogleIABManager's success event.
/// </summary>
public class QueryInventoryStatus {
	public QueryInventoryStatusType statusType;
	public string serverResponseMessage = string.Empty;
	public List<GooglePurchase> purchases;
	public List<GoogleSkuInfo> skuInfos;

	/// <summary>
	/// Failed or empty results get empty lists rather than null, so callers can loop over them
	/// without checks.
	/// </summary>
	public QueryInventoryStatus(QueryInventoryStatusType statusType, string serverResponseMessage = "") : this(statusType, new List<GooglePurchase>(), new List<GoogleSkuInfo>(), serverResponseMessage) { }
	public QueryInventoryStatus(QueryInventoryStatusType statusType, List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos, string serverResponseMessage = "") {
		this.serverResponseMessage = serverResponseMessage;
		this.statusType = statusType;
		this.purchases = purchases;
		this.skuInfos = skuInfos;
	}
}

public class AndroidIAPPlatformManager : IIAPPlatformManager {
	private const bool USE_RECEIPT_VERIFICATION = true;

	/// <summary>
	/// True while a GoogleIAB.queryInventory call waits for its success or failure event;
	/// QueryInventory sets it and both of its handlers clear it.
	/// </summary>
	private bool _queryingInventory = false;

	/// <summary>
	/// When set, the awaiting-verification handler quits the application instead of verifying.
	/// </summary>
	public static bool _DEBUG_SIMULATE_INTERRUPT = false;

	/// <summary>
	/// Set by Initialize and used by VerifyPurchase, so no verification can run before Initialize.
	/// </summary>
	IIAPVerficationChecker _iapVerificationChecker;

	public AndroidIAPPlatformManager() { }

	/// <summary>
	/// Every verification in this class goes through here, passing Google's signed purchase JSON
	/// and its signature to the checker, which answers through verifyCallback.
	/// </summary>
	public void VerifyPurchase(string signedData, string signature, Action<VerificationStatus> verifyCallback) {
		_iapVerificationChecker.VerifyGooglePlay(signedData, signature, verifyCallback);
	}

	public void Initialize(IAP[] iaps, IIAPVerficationChecker iapVerificationChecker, Action<InitializeStatus> initializeCallback) {
		_iapVerificationChecker = iapVerificationChecker;

		// Register initialization event handlers
		Action billingSupportedEvent = null;
		// Declared as null first so unregisterAllInitListeners can capture both variables before
		// the handlers are assigned; the lambdas read the final values when they run.
		Action<string> billingNotSupportedEvent = null;

		// Both handlers are removed on whichever event arrives first, so initializeCallback runs
		// once and later billing events do not reach it.
		Action unregisterAllInitListeners = () => {
			GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		};

		billingSupportedEvent = () => {
			Dbg.Log("billingSupportedEvent");
			unregisterAllInitListeners();
			initializeCallback(new InitializeStatus(InitializeStatusType.Success));
		};

		billingNotSupportedEvent = (result) => {
			Dbg.Log("billingNotSupportedEvent - " + result);
			unregisterAllInitListeners();
			// The platform's reason string is passed on as serverResponseMessage.
			initializeCallback(new InitializeStatus(InitializeStatusType.Failed) { serverResponseMessage = result });
		};

		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;

		// Joins the childNames strings of a YetiMother found in the scene, in list order, and
		// passes the result through StringEncryptorDecryptor.EncryptDecrypt to GoogleIAB.init;
		// with no YetiMother in the scene nothing is appended.
		YetiMother yetiMother = UnityEngine.Object.FindObjectOfType(typeof(YetiMother)) as YetiMother;
		string theLaw = string.Empty;
		if (yetiMother != null) {
			foreach (string lawArticle in yetiMother.childNames) {
				theLaw += lawArticle;
			}
		}

		GoogleIAB.init(StringEncryptorDecryptor.EncryptDecrypt(theLaw));
	}

	/// <summary>
	/// Builds a string of size characters, each with char code 65 plus a Random.Range(0, 27)
	/// integer; PurchaseIAP uses it as the developer payload.
	/// </summary>
	string GetRandomString(int size)
	{
	    StringBuilder builder = new StringBuilder();
	    char ch;
	    for (int i = 0; i < size; i++)
	    {
	        ch = Convert.ToChar(UnityEngine.Random.Range(0, 27) + 65);
	        builder.Append(ch);
	    }
	    return builder.ToString();
	}

	public void PurchaseIAP(IAP iap, Action<PurchaseStatus> iapPurchasedCallback) {
		PurchaseIAP(iap, iapPurchasedCallback, null);
	}

	/// <summary>
	/// Purchases one product by registering all purchase and consume handlers, then checking
	/// ownership and either buying, consuming or reporting success. Every exit goes through
	/// returnSuccess or returnFailed, which remove the handlers before calling
	/// iapPurchasedCallback.
	/// </summary>
	void PurchaseIAP(IAP iap, Action<PurchaseStatus> iapPurchasedCallback, List<GooglePurchase> purchases) {
		UnityEngine.Debug.Log("Purchasing: " + iap.ProductIdentifier);

		string productId = iap.ProductIdentifier;
		bool isConsumable = iap.isConsumable;
		// A fresh payload for each purchase; purchaseSucceededEvent compares it with the payload
		// the purchase comes back with.
		string developerPayload = GetRandomString(15);

		// Store completed purchase related callbacks so we can unregister them later
		Action<GooglePurchase> purchaseSucceededEvent = null;
		Action<string> purchaseFailedEvent = null;
		Action<string, string> purchaseCompleteAwaitingVerificationEvent = null;
		Action<string> consumePurchaseFailedEvent = null;
		Action<GooglePurchase> consumePurchaseSucceededEvent = null;

		// Verification tracker vars
		var verificationPassed = false;
		var purchasePassed = false;

		// Each flag marks that one of the two purchase events has been handled; the purchase is
		// decided only when both are set, whichever arrives first.
		bool purchaseSucceededEventFinished = false;
		bool purchaseCompleteAwaitingVerificationEventFinished = false;

		// Generic unregister purchase events method call
		Action unregisterAllPurchaseListeners = () => {
			// Unregister purchase event handlers
			GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
			GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
			GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		};

		Action returnSuccess = () => {
			PurchaseStatus purchaseStatus = new PurchaseStatus(PurchaseStatusType.Success);
			unregisterAllPurchaseListeners();
			iapPurchasedCallback(purchaseStatus);
		};

		// Declared before assignment so the lambda can call itself from the ownership re-check
		// below.
		Action<string, PurchaseStatusType> returnFailed = null;
		returnFailed = (result, statusType) => {
			PurchaseStatus purchaseStatus = null;
			string errorMessage = result;
			var shouldEarlyReturn = true;
			Dbg.Log("***** PURCHASE FAILED ---- " + result + " ---- " + statusType);
			// A result containing "1005" is reported as Cancelled instead of statusType.
			if (result != null && result.ToLower().Contains("1005")) {
				purchaseStatus = new PurchaseStatus(PurchaseStatusType.Cancelled);
			}

			// A result containing "1002" does not report yet. Ownership is checked again while the
			// handlers stay registered. An owned item is then consumed or reported as success.
			// Otherwise returnFailed runs again with a message that does not contain "1002", so
			// the re-check happens only once.
			if (result != null && result.ToLower().Contains("1002")) {
				shouldEarlyReturn = false;

				HasPurchasedIAP(productId, (hasPurchasedStatus) => {
					if (hasPurchasedStatus.statusType == HasPurchasedStatusType.Purchased) {
						if (isConsumable) {
							GoogleIAB.consumeProduct(productId);
						} else {
							returnSuccess();
						}
					} else {
						returnFailed("Failed when trying to buy again because of code 1-0-0-2", PurchaseStatusType.Failed);
					}
				});
			} else if (purchaseStatus == null) {
				purchaseStatus = new PurchaseStatus(statusType);
			}

			// Reached by every path except the 1002 re-check. For example, the result "error 1005"
			// gives Cancelled with that text as serverResponseMessage.
			if (shouldEarlyReturn) {
				purchaseStatus.serverResponseMessage = errorMessage;
				unregisterAllPurchaseListeners();
				iapPurchasedCallback(purchaseStatus);
			}
		};

		// Runs after each of the two purchase events and acts only once both are in. For example,
		// a matching payload with invalid verification fails with "reason 1", while valid
		// verification with a payload mismatch fails with "reason 2". Consumables are consumed
		// first, and the consume events then report success or failure.
		Action tryFinalizePurchase = () => {
			if (purchaseSucceededEventFinished && purchaseCompleteAwaitingVerificationEventFinished) {
				Dbg.Log("TRY FINALIZE PURCHASE!");
				if (verificationPassed && purchasePassed) {
					if (isConsumable) {
						Dbg.Log("Consumable product " + productId + " consuming it now!");
						GoogleIAB.consumeProduct(productId);
					} else {
						returnSuccess();
					}
				} else {
					if (!verificationPassed) {
						returnFailed("Verification failed (reason 1)", PurchaseStatusType.VerificationFailed);
					} else {
						returnFailed("Verification failed (reason 2)", PurchaseStatusType.VerificationFailed);
					}
				}
			}
		};

		// Setup purchase method specific event handlers
		consumePurchaseFailedEvent = (result) => {
			Dbg.Log("consumePurchaseFailedEvent - " + result);
			returnFailed(result, PurchaseStatusType.Failed);
		};

		// Consuming finishes a consumable purchase, whether it came from a new purchase, an
		// already owned item or the 1002 re-check.
		consumePurchaseSucceededEvent = (purchase) => {
			Dbg.Log("consumePurchaseSucceededEvent");
			returnSuccess();
		};

		purchaseCompleteAwaitingVerificationEvent = (purchaseData, dataSignature) => {
			Dbg.Log("purchaseCompleteAwaitingVerificationEvent - " + purchaseData + " - " + dataSignature);
			if (!_DEBUG_SIMULATE_INTERRUPT) {
				// Verification may answer later, so the flags are set in its callback, not when
				// the event arrives.
				VerifyPurchase(purchaseData, dataSignature, (verification_status) => {
					Dbg.Log("VerifyPurchase returned: " + verification_status.valid );
					if ( verification_status.valid ) {
						verificationPassed = true;
					} else {
						verificationPassed = false;
					}
					purchaseCompleteAwaitingVerificationEventFinished = true;
					tryFinalizePurchase();
				});
			} else {
				//NOTE: THIS IS USED FOR TESTING, IT SIMULATES THE USER CLOSING THE APP RIGHT AFTER PURCHASE BUT *BEFORE* VERIFICATION HAPPENS TO SEE IF WE PUNISH THEM CORRECTLY ON CONSUMABLES / UNCONSUMABLE
				UnityEngine.Application.Quit();
			}
		};

		purchaseSucceededEvent = (purchase) => {
			Dbg.Log("purchaseSucceededEvent - " + purchase.productId + " " + purchase.developerPayload + " " + purchase.purchaseTime);
			// The purchase counts only when it carries the payload this call sent with
			// purchaseProduct.
			if (developerPayload == purchase.developerPayload) {
				purchasePassed = true;
			} else {
				purchasePassed = false;
			}

			purchaseSucceededEventFinished = true;
			tryFinalizePurchase();
		};

		// A failed purchase ends at once, without waiting for the other events.
		purchaseFailedEvent = (result) => {
			Dbg.Log("purchaseFailedEvent - " + result);
			returnFailed(result, PurchaseStatusType.Failed);
		};

		// Register purchase event handlers
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;

		Dbg.Log("About to purchase: " + productId);

		// Chooses the path from ownership. NotPurchased starts a real purchase with the payload,
		// and Purchased skips buying. Any other status, such as VerificationFailed or
		// QueryInventoryFailed, fails with its lower-cased message.
		Action<HasPurchasedStatus> hasPurchasedCallback = (hasPurchasedStatus) => {
			if (hasPurchasedStatus.statusType == HasPurchasedStatusType.NotPurchased) {
				Dbg.Log("GoogleIAB.purchaseProduct (productId, developerPayload);");
				GoogleIAB.purchaseProduct (productId, developerPayload);
			} else if (hasPurchasedStatus.statusType == HasPurchasedStatusType.Purchased) {
				if (isConsumable) {
					Dbg.Log("Consumable product " + productId + " consuming it now! (2)");
					GoogleIAB.consumeProduct(productId);
				} else {
					returnSuccess();
				}
			}
			else {
				var errorMessage = string.Empty;
				if (hasPurchasedStatus.errorMessage != null) {
					errorMessage = hasPurchasedStatus.errorMessage.ToLower();
				}
				returnFailed("Couldn't check if we had purchased this product (reason " + errorMessage + ")", PurchaseStatusType.Failed);
			}
		};

		// Only the public overload calls this method, and it passes null, so ownership always
		// comes from a fresh inventory query.
		if (purchases == null) {
			HasPurchasedIAP(productId, hasPurchasedCallback);
		} else {
			HasPurchasedIAP(productId, purchases, hasPurchasedCallback);
		}
	}
	
	/// <summary>
	/// Queries Google for the purchases and product details of productIdentifiers. While a query is
	/// in flight, another call is answered at once with Success and empty lists instead of waiting,
	/// so that caller sees no purchases.
	/// </summary>
	void QueryInventory (string[] productIdentifiers, Action<QueryInventoryStatus> callback) {
		// Get all purchases
		if (!_queryingInventory) {
			_queryingInventory = true;
			var productIds = productIdentifiers;

			Action<string> queryInventoryFailedEvent = null;
			Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent = null;
			
			queryInventoryFailedEvent = (result) => {
				GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
				GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
				
				// The flag is cleared before callback runs, so the callback may start the next
				// query.
				_queryingInventory = false;

				callback(new QueryInventoryStatus(QueryInventoryStatusType.Failed, result));
			};
			
			queryInventorySucceededEvent = delegate(List<GooglePurchase> purchases, List<GoogleSkuInfo> infos) {
				GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
				GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
				
				_queryingInventory = false;

				callback(new QueryInventoryStatus(QueryInventoryStatusType.Success, purchases, infos));
			};
			
			GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
			
			GoogleIAB.queryInventory(productIds);
		} else {
			callback(new QueryInventoryStatus(QueryInventoryStatusType.Success, new List<GooglePurchase>(), new List<GoogleSkuInfo>()));
		}
	}

	/// <summary>
	/// Verifies only the first purchase of productId in the Purchased state, and the callback runs
	/// when verification answers. With no such purchase, for example with an empty list,
	/// NotPurchased is reported before this method returns.
	/// </summary>
	private void HasPurchasedIAP(string productId, List<GooglePurchase> purchases, Action<HasPurchasedStatus> hasPurchasedCallback) {
		bool foundPurchase = false;
		foreach(GooglePurchase p in purchases) {
			Dbg.Log("PURCHASED STUFF: " + p.productId);
			if (p.productId == productId && p.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
				foundPurchase = true;
				Action<VerificationStatus> verifyCallback = (verifyResult) => {
					if ( verifyResult.valid ) {
						hasPurchasedCallback(new HasPurchasedStatus(HasPurchasedStatusType.Purchased, string.Empty));
					} else {
						hasPurchasedCallback(new HasPurchasedStatus(HasPurchasedStatusType.VerificationFailed, verifyResult.errorMessage));
					}
				};
				VerifyPurchase(p.originalJson, p.signature, verifyCallback);
				break;
			}
		}
		
		if (!foundPurchase) {
			hasPurchasedCallback(new HasPurchasedStatus(HasPurchasedStatusType.NotPurchased, string.Empty));
		}
	}

	/// <summary>
	/// Gets ownership from a fresh inventory query of just this product; a failed query is reported
	/// as QueryInventoryFailed.
	/// </summary>
	private void HasPurchasedIAP(string productId, Action<HasPurchasedStatus> hasPurchasedCallback) {
		QueryInventory(new string[] { productId },
		               (queryInventoryStatus) => {
			if (queryInventoryStatus.statusType == QueryInventoryStatusType.Success) {
				HasPurchasedIAP(productId, queryInventoryStatus.purchases, hasPurchasedCallback);
			} else {
				hasPurchasedCallback(new HasPurchasedStatus(HasPurchasedStatusType.QueryInventoryFailed, "Query inventory failed")); 
			}
		});
	}

	/// <summary>
	/// Restores owned non-consumables by running PurchaseIAP on each one, which finds them owned
	/// and reports success without buying again. Purchases are handled one at a time, each
	/// ProcessNext coming from the previous one's callback. This matters because each PurchaseIAP
	/// runs its own inventory query, and a query started while another runs gets empty lists.
	/// </summary>
	public void RestoreAllPurchasedIAPs(Action<RestoreStatus> allIAPsRestoredCallback) {
		string[] productIds = new string[IAPManager.Current.IAPs.Length];
		for (int i = 0; i < IAPManager.Current.IAPs.Length; i++) {
			productIds[i] = IAPManager.Current.IAPs[i].ProductIdentifier;
		}

		QueryInventory(productIds, (queryInventoryStatus) => {
			if (queryInventoryStatus.statusType == QueryInventoryStatusType.Success) {
				var successfullyRestoredIAPIds = new List<string>();
				// Really, really, really... stupid... but we need to chain these... because Android...
				AsyncListOperation<GooglePurchase> asyncListOp = new AsyncListOperation<GooglePurchase>(
					queryInventoryStatus.purchases,
					(purchase, asyncListOperation) => {
						// Consumables, product ids with no matching IAP and purchases not in the
						// Purchased state are passed over without a restore attempt.
						if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
							var iap = GetIAPFromProductIdentifier(purchase.productId, IAPManager.Current.IAPs);
							if (iap != null && !iap.isConsumable) {
								PurchaseIAP(GetIAPFromProductIdentifier(purchase.productId, IAPManager.Current.IAPs),
								            (purchaseStatus) => {
									if (purchaseStatus.statusType == PurchaseStatusType.Success) {
										successfullyRestoredIAPIds.Add(purchase.productId);
									}
									asyncListOperation.ProcessNext();
								});
							} else {
								asyncListOperation.ProcessNext();
							}
						} else {
							asyncListOperation.ProcessNext();
						}
					},
					() => {
						// The status is Success whenever the query succeeded; only ids whose
						// PurchaseIAP reported Success are listed.
						allIAPsRestoredCallback(new RestoreStatus(RestoreStatusType.Success, successfullyRestoredIAPIds));
					}
					);
				asyncListOp.ProcessNext();
			} else {
				allIAPsRestoredCallback(new RestoreStatus(RestoreStatusType.Failed, new List<string>()));
			}
		});
	}

	/// <summary>
	/// Linear search by product id; returns null when no IAP matches.
	/// </summary>
	private IAP GetIAPFromProductIdentifier(string productIdentifier, IAP[] iaps) {
		foreach(IAP iap in iaps) {
			if (iap.ProductIdentifier == productIdentifier) return iap;
		}
		return null;
	}

	/// <summary>
	/// Fetches store data for the given IAPs and returns one entry for each SKU Google returned
	/// that matches an IAP; SKUs with no matching IAP are dropped.
	/// </summary>
	public void UpdateIAPsWithServerData(IAP[] iaps, Action<UpdateIAPsWithServerDataStatus> updatedIAPsWithServerDataCallback) {
		string[] productIds = new string[iaps.Length];
		for (int i = 0; i < iaps.Length; i++) {
			productIds[i] = iaps[i].ProductIdentifier;
		}

		QueryInventory(productIds, (queryInventoryStatus) => {
			if (queryInventoryStatus.statusType == QueryInventoryStatusType.Success) {
				foreach(GooglePurchase p in queryInventoryStatus.purchases) {
					Dbg.Log("------ PURCHASE ----- " + p.productId + " " + p.purchaseState);
				}

				var updatedIaps = new List<UpdatedIAPsServerData>();
				foreach(GoogleSkuInfo info in queryInventoryStatus.skuInfos) {
					IAP iap = GetIAPFromProductIdentifier(info.productId, iaps);
					if (iap != null) {
						UpdatedIAPsServerData updatedIAP = new UpdatedIAPsServerData(iap);
						// The store's price string is copied into both formattedPrice and price.
						updatedIAP.formattedPrice = info.price;
						updatedIAP.description = info.description;
						updatedIAP.price = info.price;
						updatedIAP.title = info.title;
						updatedIaps.Add(updatedIAP);
					}
				}

				updatedIAPsWithServerDataCallback(new UpdateIAPsWithServerDataStatus(UpdateIAPsWithServerDataStatusType.Success, updatedIaps));
			} else {
				// A failed query gives an empty list plus the query's server message.
				updatedIAPsWithServerDataCallback(new UpdateIAPsWithServerDataStatus(UpdateIAPsWithServerDataStatusType.Failed, new List<UpdatedIAPsServerData>()) {serverResponseMessage=queryInventoryStatus.serverResponseMessage});
			}
		});	
	}
}
