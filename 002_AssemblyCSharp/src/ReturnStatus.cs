/// <summary>
/// Three outcomes for an operation: succeeded, failed, or still running.
/// </summary>
public enum ReturnStatus
{
	Success = 0,
	Failure = 1,
	Running = 2
}
