/// <summary>
/// Tile surface kinds, from Transparent at -1 through water mixes to Unknown 99.
/// </summary>
public enum TileLandscapeType
{
	Transparent					= -1,
	Regular						= 0,
	RegularPartiallyTransparent = 1,
	Water						= 2,
	RegularPartiallyWater		= 3,
	Unknown						= 99
}
