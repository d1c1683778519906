/// <summary>
/// Node states Ready, Visiting, Succeeded and Failed, numbered 0 through 3.
/// </summary>
public enum BTNodeStatus
{
	Ready,
	Visiting,
	Succeeded,
	Failed
}
