/// <summary>
/// Result of a sprite fade: completed, or aborted because already running.
/// </summary>
public enum SpriteFaderStatus
{
	CompletedOrAlreadyFaded,
	AbortedOrAlreadyRunning
}
