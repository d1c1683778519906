/// <summary>
/// Named integer indices 0 to 8 for navigation mesh layers, with five numbered barricade layers
/// from 4 up.
/// </summary>
public class NavMeshLayers
{
	public const int Default = 0;
	public const int NotWalkable = 1;
	public const int Jump = 2;
	public const int HomeBase = 3;
	public const int Barricade1 = 4;
	public const int Barricade2 = 5;
	public const int Barricade3 = 6;
	public const int Barricade4 = 7;
	public const int Barricade5 = 8;
}
