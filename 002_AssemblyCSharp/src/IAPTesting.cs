/*
 * Debug MonoBehaviour that drives an IAPManager by hand. Start builds the game's IAP list, sets up
 * encrypted prefs and initializes the manager with a server verification checker. OnGUI then draws
 * buttons to print the IAPs, refresh server data, run a purchase that either succeeds or is
 * interrupted, and restore purchases. Every result goes through Log, which writes it both to the
 * Unity console and to an on-screen text area.
 */
using UnityEngine;

public class IAPTesting : MonoBehaviour {

	public IAPManager iapManager;

	private GameIAPs gameIaps;
	private int _logRows = 0;
	private string _logText = string.Empty;

	// Print all IAPs
	private void PrintIAPStuff()
	{
		// Without an assigned manager, only the console warning is written; nothing reaches the
		// on-screen log.
		if (iapManager != null)
		{
			foreach (var iap in iapManager.IAPs)
			{
				LogIAPInfo(iap);
			}
		}
		else
		{
			Debug.Log("No IAP manager set!");
		}
	}
	
	private void InitIAP()
	{
		Debug.Log ("************** INIT IAP ***************");
		
		var iapVerificationChecker = new IAPVerificationChecker(true, "https://castleraid2.example", "/iab/validate");
		
		// The first callback reports initialization. The second receives the server data refresh,
		// logs each product's description and title, then prints every IAP.
		iapManager.Initialize(gameIaps, true, iapVerificationChecker, (initStatus) =>
		{
			Log ("Init status: "+initStatus.ToString());
		}, (updateDataStatus) =>
		{
			Log ("Update data status: "+updateDataStatus.ToString());
			Log ("Reading updated data!");
			
			foreach(var iapData in updateDataStatus.updatedIAPsServerData)
			{
				Log (iapData.description+" ---> "+iapData.title);
			}
			
			Debug.Log ("After!");
			
			// Print IAP data
			PrintIAPStuff();
		});

	}

	void Start()
	{
		gameIaps = new GameIAPs();

        // Init encriptor
        EncryptedPlayerPrefs.Initialize(new string[] { "<ENCRYPTION_KEY_1>", "<ENCRYPTION_KEY_2>", "<ENCRYPTION_KEY_3>", "<ENCRYPTION_KEY_4>", "<ENCRYPTION_KEY_5>", "<ENCRYPTION_KEY_6>", "<ENCRYPTION_KEY_7>", "<ENCRYPTION_KEY_8>", "<ENCRYPTION_KEY_9>", "<ENCRYPTION_KEY_10>" } );

		// Runs last, because Initialize is handed gameIaps, which must already be built.
		InitIAP();
	}

	// Logs IAP info
	private void LogIAPInfo(IAP iap)
	{
		Log("------> Purchased: " + iap.isPurchased + ":" +
		    iap.ProductIdentifier +
		    " (" + iap.displayName + " -> serv data: " + iap.ServerData.description+ " price: "+iap.ServerData.formattedPrice+" lastupd: "+iap.ServerData.lastUpdate+")\n\n");
	}

	// Fake bying functionality for testing purposes
	private void TestBuy(bool fail)
	{
	    // Sets a static flag on the Android platform manager, and it stays as set until the next
	    // TestBuy call.
	    if (fail)
	    {
	        AndroidIAPPlatformManager._DEBUG_SIMULATE_INTERRUPT = true;
	    }
        else
        {
            AndroidIAPPlatformManager._DEBUG_SIMULATE_INTERRUPT = false;
        }

		// The product is looked up here only for its display name; the purchase itself is
		// requested by identifier.
		var iap = iapManager.GetIAPFromProductIdentifier("castleraid2.unlockmultiplayer");
		
		Log ("Buying " + iap.displayName);
		iapManager.PurchaseIAP ("castleraid2.unlockmultiplayer", (purchaseStatus) => {		
			Log ("----------> ##### Status: "+purchaseStatus.statusDescription+" - "+purchaseStatus.serverResponseMessage+", Success: "+purchaseStatus.success);
		});
	}

	void OnGUI() 
	{
		if (GUILayout.Button("\n\n\nPRINT IAP STT\n\n\n"))
		{
			PrintIAPStuff();			
		}
		
		if (GUILayout.Button("\n\n\nUPDATEA IAP DATA \n\n\n"))
		{
			iapManager.UpdateIAPsWithServerData((success) => 
			{
				Log ("Update IAP with server data returned: "+success.success);
			});
		}

		
		if (GUILayout.Button("\nTEST BUY (FAIL!)\n"))
		{
			TestBuy(true);
		}
				
		if (GUILayout.Button("\nTEST BUY\n"))
		{
			TestBuy(false);
		}
		
		
		if (GUILayout.Button("\nRESTORE\n"))
		{
			iapManager.RestoreAllPurchasedIAPs( (restoreStatus) => 
			{
				Log ("RESTORE FINISHED result ->" + restoreStatus.statusType);
			});
		}		
		
		
		// Redrawn on every GUI pass with the accumulated log, and the returned text is ignored, so
		// edits typed into it are dropped.
		GUILayout.TextArea(_logText);
		
	}

	public void Log(string txt)
	{
		Debug.Log(txt);
		
		// After 41 lines the next call clears the buffer before appending, so the text area holds
		// at most 41 lines.
		if (_logRows > 40)
		{
			_logText = string.Empty;
			_logRows = 0;
		}
		
		_logText = _logText + txt + "\n";
		_logRows++;
	}
}
