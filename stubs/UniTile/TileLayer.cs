// Stand-in for UniTile's TileLayer, UniTileTile and UniTileTemplate: a tile map layer holding its size and tile ids.
using UnityEngine;

public class TileLayer : MonoBehaviour
{
	/// <summary>Columns (x) and rows (y).</summary>
	public Vector2 layerSize;
	/// <summary>Atlas tile id per cell, row by row (col + row * columns); -1 is an empty cell.</summary>
	public int[] tileIds;

	public int GetTileId(int col, int row)
	{
		int cols = (int)layerSize.x;
		if (tileIds == null || col < 0 || row < 0 || col >= cols || row >= (int)layerSize.y || col + row * cols >= tileIds.Length)
			return -1;
		return tileIds[col + row * cols];
	}
}

[System.Serializable]
public class UniTileTile { }

[System.Serializable]
public class UniTileTemplate { }
