/// <summary>
/// Result of updating in-app purchases from server data; values past Failed are explicit.
/// </summary>
public enum UpdateIAPsWithServerDataStatusType
{
	Success,
	Failed,
	InternetUnreachable				= 3,
	AlreadyInProgress				= 5,
	NotInitialized					= 6,
	Unknown							= 99
}
