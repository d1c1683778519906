/*
 * IAP notice strings, each equal to its constant's name: update, purchase, restore.
 */
using UnityEngine;

public static class IAPMessages
{
	public const string NotifyIAPsUpdatedWithServerData = "NotifyIAPsUpdatedWithServerData";
	public const string NotifyIAPPurchased = "NotifyIAPPurchased";
	public const string NotifyIAPRestored = "NotifyIAPRestored";
}
