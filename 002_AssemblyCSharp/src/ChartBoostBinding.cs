/*
 * Every call here returns at once without doing anything, and hasCachedInterstitial always reports
 * false, so callers never see a cached interstitial for any ad space.
 */
using UnityEngine;
using System.Collections.Generic;


public class ChartBoostBinding
{
	public static bool hasCachedInterstitial( string adSpace )
	{
		return false;
	}
	
	
	public static void cacheInterstitial( string adSpace )
	{}
	
	
	public static void showInterstitial( string adSpace )
	{}

	public static void init( string id, string key, bool val)
	{
	}

	public static void trackEventWithMetadata( string ev, Dictionary<string,string> payload)
	{
	}

	public static void trackEvent( string ev)
	{
	}
}
