/// <summary>
/// Walkability of a tile: walkable, non-walkable, or the separate Inherited state.
/// </summary>
public enum TileWalkableType
{
	Walkable = 0,
	NonWalkable = 1,
	Inherited = 2
}
