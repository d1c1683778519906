/*
 * Implements the platform manager interface with empty bodies: each method returns at once and
 * never invokes the callback it receives.
 */
using System;

public class CanvasIAPPlatformManager : IIAPPlatformManager {
	public CanvasIAPPlatformManager() {

	}

	public void Initialize(IAP[] iaps, IIAPVerficationChecker iapVerificationChecker, Action<InitializeStatus> initializeStatus) {
	}

	public void PurchaseIAP(IAP iap, Action<PurchaseStatus> iapPurchasedCallback) {
	}

	public void RestoreAllPurchasedIAPs(Action<RestoreStatus> allIAPsRestoredCallback) {
	}

	public void UpdateIAPsWithServerData(IAP[] iaps, Action<UpdateIAPsWithServerDataStatus> updatedIAPsWithServerDataCallback) {
	}
}
