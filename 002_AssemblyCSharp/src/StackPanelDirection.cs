/// <summary>
/// Order in which a stack panel lays out its items horizontally.
/// </summary>
public enum StackPanelDirection
{
	LeftToRight = 0,
	RightToLeft = 1
}
