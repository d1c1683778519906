/*
 * Base component whose version fields gameVersionNumber formats as major.minor.patch with optional
 * -prerelease and +build suffixes; it also holds the game identifier and the test-ads flag, which
 * OnSetupForRelease clears.
 */
using UnityEngine;

public abstract class AppManagerBase : MonoBehaviour
{
	public int vMAJOR;
	public int vMINOR = 1;
	public int vPATCH;
	public string vPRERELEASE = string.Empty;
	public string vBUILD = string.Empty;
	public string gameNameIdentifier;
	
	/// <summary>
	/// Example: 1, 2 and 3 with prerelease beta and build 45 give 1.2.3-beta+45; with both parts
	/// empty the result is 1.2.3.
	/// </summary>
	public string gameVersionNumber
	{
		get {		
			return string.Format ("{0}.{1}.{2}{3}{4}",
				vMAJOR,
				vMINOR,
				vPATCH,
				string.IsNullOrEmpty(vPRERELEASE) ? string.Empty : "-" + vPRERELEASE,
				string.IsNullOrEmpty(vBUILD) ? string.Empty : "+" + vBUILD);
		}
	}
	
	public bool testAds;
	public string OnSetupForRelease () {
		this.testAds = false;
		
		return "AppBaseManager prepared for release, turned on release build flags!";
	}
}
