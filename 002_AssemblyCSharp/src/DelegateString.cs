/// <summary>
/// Messenger message names: ToString() gives the name the message is sent under (see
/// GameMessages).
/// </summary>
public enum DelegateString
{
	NotifyUnitDied,
	NotifyHarvestUnitReturnedToBase,
	NotifyUnitSpawned
}
