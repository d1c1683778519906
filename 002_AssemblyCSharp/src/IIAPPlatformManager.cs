/*
 * Platform purchase contract: initialize with the IAP list and an IIAPVerficationChecker, purchase
 * one IAP, refresh the list from server data, or restore all purchases; every result arrives
 * through a typed status callback.
 */
using System;

public interface IIAPPlatformManager
{
	void Initialize( IAP[] iaps, IIAPVerficationChecker iapVerificationChecker, Action<InitializeStatus> initializeCallback );
	void	PurchaseIAP( IAP iap, Action<PurchaseStatus> iapPurchasedCallback );
	void UpdateIAPsWithServerData( IAP[] iaps, Action<UpdateIAPsWithServerDataStatus> updatedIAPsWithServerDataCallback );
	void RestoreAllPurchasedIAPs( Action<RestoreStatus> allIAPsRestoredCallback );
}
