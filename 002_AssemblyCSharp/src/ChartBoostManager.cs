using UnityEngine;


/// <summary>
/// Nothing in this class raises these events, and C# lets only the declaring class raise them, so
/// attached handlers never run.
/// </summary>
public class ChartBoostManager
{
	// Fired after an interstitial has failed to load.  Implement to collect details in the event of a failure.
	public static event System.Action<string> didFailToLoadInterstitialEvent;	

	// Fired when the interstitial is dismissed.
	public static event System.Action<string> didDismissInterstitialEvent;

	// Fired when the interstitial is closed.
	public static event System.Action<string> didCloseInterstitialEvent;

	// Fired when the interstitial is clicked.
	public static event System.Action<string> didClickInterstitialEvent;

	// Fired when the interstitial is cached.
	public static event System.Action<string> didCacheInterstitialEvent;
}
