/// <summary>
/// Corner anchors for resizing: bottom corners 0 and 1, top corners 2 and 3.
/// </summary>
public enum UniTileResizeMode
{
	ANCHOR_BOTTOM_LEFT	= 0,
	ANCHOR_BOTTOM_RIGHT	= 1,
	ANCHOR_TOP_LEFT		= 2,
	ANCHOR_TOP_RIGHT	= 3
}
