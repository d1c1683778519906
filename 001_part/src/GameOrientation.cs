/// <summary>
/// Two orientations, landscape and portrait; Landscape is the default value 0.
/// </summary>
public enum GameOrientation
{
    Landscape,
    Portrait
}
