/// <summary>
/// Nine screen anchor points, numbered row by row from 0 to 8.
/// </summary>
public enum ScreenAnchorPosition
{
	UpperLeft = 0,
	UpperCenter = 1,
	UpperRight = 2,
	MiddleLeft = 3,
	MiddleCenter = 4,
	MiddleRight = 5,
	BottomLeft = 6,
	BottomCenter = 7,
	BottomRight = 8
}
