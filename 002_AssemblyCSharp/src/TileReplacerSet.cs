/// <summary>
/// The set of replaceable tiles made in the tile replacer editor. Nothing reads it at runtime.
/// </summary>
[System.Serializable]
public class TileReplacerSet
{
}
