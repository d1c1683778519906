// Stand-in for Prime31's Flurry plug-in (FlurryAndroid, FlurryAndroidManager, FlurryAdPlacement): analytics calls do nothing and no ad is ever received.
using System;
using System.Collections.Generic;

public enum FlurryAdPlacement { StartingScreen }

public static class FlurryAndroid
{
	public static void setUserID(string userId) { }
	public static void onStartSession(string apiKey, bool enableLocationReporting, bool enableTestAds) { }
	public static void logEvent(string eventName) { }
	public static void logEvent(string eventName, Dictionary<string, string> parameters) { }

	public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement placement)
	{
		// Only the failure event is raised here, so spaceDidReceiveAdEvent never fires, while
		// Flurry raises it once an ad arrives.
		P31Runner.Later(() => FlurryAndroidManager.RaiseSpaceDidFailToReceiveAd(adSpace));
	}

	public static void displayAd(string adSpace, FlurryAdPlacement placement, long timeout)
	{
		P31Runner.Later(() => FlurryAndroidManager.RaiseRenderFailed(adSpace));
	}
}

public static class FlurryAndroidManager
{
	public static event Action<string> onAdClosedEvent;
	public static event Action<string> onApplicationExitEvent;
	public static event Action<string> onRenderFailedEvent;
	public static event Action<string> spaceDidFailToReceiveAdEvent;
	public static event Action<string> spaceDidReceiveAdEvent;

	internal static void RaiseRenderFailed(string adSpace) { onRenderFailedEvent?.Invoke(adSpace); }
	internal static void RaiseSpaceDidFailToReceiveAd(string adSpace) { spaceDidFailToReceiveAdEvent?.Invoke(adSpace); }
}
