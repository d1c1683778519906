/// <summary>
/// Init results: AlreadyInProgress is 5, AlreadyInitialized 6, and Unknown 99.
/// </summary>
public enum InitializeStatusType
{
	Success,
	Failed,
	AlreadyInProgress = 5,
	AlreadyInitialized,
	Unknown = 99
}
