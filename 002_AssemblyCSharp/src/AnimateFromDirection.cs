/// <summary>
/// Four edges an animation starts from, numbered clockwise from Top.
/// </summary>
public enum AnimateFromDirection
{
	Top,
	Right,
	Bottom,
	Left
}
