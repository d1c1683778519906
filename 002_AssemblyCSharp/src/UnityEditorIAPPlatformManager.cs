/*
 * Fakes store operations for editor runs. Initialization, restore and server data updates answer
 * at once with success. A purchase reports success only after a delay.
 */
using System;
using System.Collections.Generic;

public class UnityEditorIAPPlatformManager : IIAPPlatformManager
{
	private bool _purchasing;
	
	#region IIAPPlatformManager implementation
	
	public void Initialize (IAP[] iaps, IIAPVerficationChecker iapVerificationChecker, Action<InitializeStatus> initializeCallback)
	{
		// Success :)
		initializeCallback( new InitializeStatus(InitializeStatusType.Success));
	}
	
	public void PurchaseIAP (IAP iap, Action<PurchaseStatus> iapPurchasedCallback)
	{
			
		var ps = new PurchaseStatus(PurchaseStatusType.Success);
		ps.serverResponseMessage = "Test purchase from Unity";
		
		// The callback fires 1.5 seconds later, scheduled with IAPManager.Current as the host.
		InvokeUtility.RunActionDelayed(new Action(() =>
		{
			_purchasing = false;
			iapPurchasedCallback(ps);
		}), 1.5f, IAPManager.Current);
	}
	
	public void RestoreAllPurchasedIAPs(Action<RestoreStatus> allIAPsRestoredCallback)
	{
			
		List<string> iaps2Restore = new List<string>();
		iaps2Restore.Add("magic_well");
		iaps2Restore.Add("magic_well_3");
		
		// Always reports the same two product identifiers, whatever IAPs were passed to
		// Initialize.
		var rs = new RestoreStatus(RestoreStatusType.Success, iaps2Restore);			
		allIAPsRestoredCallback(rs);

	}

	public void UpdateIAPsWithServerData(IAP[] iaps, Action<UpdateIAPsWithServerDataStatus> updatedIAPsWithServerDataCallback )
	{
		// Faking an update
		var updatedIaps = new List<UpdatedIAPsServerData>();

		foreach(var iap in iaps)
		{
			var idata = new UpdatedIAPsServerData(iap); 
			// Each IAP gets the fixed price "1.99", so an empty array still yields a success
			// status with an empty list.
			idata.price = "1.99";
			updatedIaps.Add(idata);
		}

		var status = new UpdateIAPsWithServerDataStatus(UpdateIAPsWithServerDataStatusType.Success, updatedIaps);
		updatedIAPsWithServerDataCallback(status);
	}

	#endregion
}
