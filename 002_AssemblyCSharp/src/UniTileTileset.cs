using UnityEngine;

/// <summary>
/// Unity component holding tile and template arrays; only templates starts empty.
/// </summary>
public class UniTileTileset : MonoBehaviour
{
	public UniTileTile[] tiles;
	public UniTileTemplate[] templates = new UniTileTemplate[0];
}
