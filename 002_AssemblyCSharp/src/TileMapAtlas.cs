/*
 * Catalogues map tiles in named groups and looks them up by numeric id, by saved name, or by
 * instance. A tile image can cover several grid slots; its extra slot ids live in
 * additionalTileIds in row-major order, and TwoDimToOneDimUtlity converts between row/column and
 * flat indices. Tile size is counted in 32-pixel slots taken from the texture size. Every lookup
 * scans the groups and tiles in array order and returns the first match, or null.
 */
using UnityEngine;
using System;

[Serializable]
public class TileMapAtlasTile 
{
	public int						tileId = -1;
	public Texture2D tileTexture
	{
		get
		{
			return null;
		}
		set
		{
		}
	}
	public float 					probability = 1f;
	public int[]					additionalTileIds = new int[0]; // used when the tile images spans multiple tile slots
	public RowCol[]					additionalTileOffsets = new RowCol[0];
	public TileTheme 				tileTheme;
	public bool						randomHorizontalFlip;
	public TileMapAtlasTileRotation atlasRotation;
	public TileMapAtlasTileFlip		atlasFlip;
	
	public bool 					allowRealigning;
	
	public string					tileLoadSaveAlias = string.Empty;

	/// <summary>
	/// A whitespace-only alias counts as empty, so the texture name is used instead.
	/// </summary>
	public string GetLoadSaveAliasOrName()
	{
		if ( this.tileLoadSaveAlias.Trim() == string.Empty )
		{
			return this.tileTexture.name;
		}
		else
		{
			return tileLoadSaveAlias;
		}
	}	
	
	/// <summary>
	/// Integer division: a 96-pixel-wide texture gives 3 columns, and 100 pixels also gives 3.
	/// </summary>
	public int GetTileCols()
	{
		return this.tileTexture.width / 32;
	}
	
	public int GetTileRows()
	{
		return this.tileTexture.height / 32;
	}

	/// <summary>
	/// Returns the texture's pixel size multiplied by scale, not a count of slots.
	/// </summary>
	public int GetTileWidth(int scale)
	{
		return this.tileTexture.width * scale;
	}
	
	public int GetTileHeight(int scale)
	{
		return this.tileTexture.height * scale;
	}

	/// <summary>
	/// Row-major: row 1, column 2 of a 3-column tile gives index 5; an index past the array's end
	/// throws.
	/// </summary>
	public int GetAdditionalTileId(int rowOffset, int colOffset)
	{
		int index = TwoDimToOneDimUtlity.TwoDimToOneDim(rowOffset, colOffset, this.GetTileCols());
		return this.additionalTileIds[index];
	}
}

[Serializable]
public class TileMapAtlasTileGroup
{
	public string					groupName = string.Empty;
	public TileLandscapeType		landscapeType;
	public TileWalkableType			walkableType;
	/// <summary>
	/// Appended to each tile's alias or texture name when GetTileWithName compares names.
	/// </summary>
	public string 					saveLoadAppendToken = string.Empty;
	public TileMapAtlasTile[]		tiles;
	public int						offsetTilesVertically;
}

public static class TwoDimToOneDimUtlity
{
	/// <summary>
	/// Index 7 with width 3 gives row 2, column 1; a width of 0 throws DivideByZeroException.
	/// </summary>
	public static RowCol OneDimToTwoDim(int index, int width)
	{
		int col = index % width;
		// index / width is already integer division, so FloorToInt receives a whole number;
		// negative indices round toward zero.
		int row = Mathf.FloorToInt(index / width);
		return new RowCol(row, col);
	}
	
	public static int TwoDimToOneDim(int row, int col, int width)
	{
		return row * width + col;
	}
}

[Serializable]
public class RowCol
{
	public int	row = -1;
	public int	col = -1;
	
	public RowCol(int row, int col)
	{
		this.row = row;
		this.col = col;
	}
}

public class TileMapAtlas : MonoBehaviour
{
	public UnityEngine.Object		outputFolder;
	public TileMapAtlasTileGroup[]	tileGroups;
	public string					tileMapAtlasName = "TileMap";
	
	void OnLevelWasLoaded(int level)
	{
	}

	public void ClearAllTextureReferencesAtRuntime()
	{
		foreach (TileMapAtlasTileGroup tileGroup in this.tileGroups)
		{
			foreach (TileMapAtlasTile tile in tileGroup.tiles)
			{
				tile.tileTexture = null;
			}
		}	
	}

	public TileMapAtlasTile GetTileWithId(int tileId, int tileLayerCols)
	{
		int index = 0;	
		return this.GetTileWithId(tileId, out index, tileLayerCols);
	}
	
	/// <summary>
	/// A direct tileId match sets the out index to 0; otherwise the out index is the position in
	/// additionalTileIds. A tile with additional ids {11, 20, 21} searched for 20 returns that tile
	/// with index 1. An earlier tile's additional id beats a later tile's direct id.
	/// </summary>
	public TileMapAtlasTile GetTileWithId(int tileId, out int additionalTileIndex, int tileLayerCols)
	{
		foreach (TileMapAtlasTileGroup tileGroup in this.tileGroups)
		{
			foreach (TileMapAtlasTile tile in tileGroup.tiles)
			{
				if ( tile.tileId == tileId )
				{
					additionalTileIndex = 0;	// so 0
					return tile;
				}
				// look at this tiles tile ids to see if it is there instead
				else if ( tile.additionalTileIds.Length > 0 )
				{
					int additionalIndex = 0;
					foreach (int additionalTileId in tile.additionalTileIds)
					{
						if ( additionalTileId == tileId )
						{
							additionalTileIndex = additionalIndex;
							return tile;
						}	
						additionalIndex++;
					}
				}
			}
		}
		
		// The out parameter must be assigned on every path, so the not-found result also reports
		// 0.
		additionalTileIndex = 0;
		
		return null;
	}
	
	int[] GetAllTileIdsForTile(TileMapAtlasTile tile, int tileLayerCols)
	{
		RowCol rowCol = TwoDimToOneDimUtlity.OneDimToTwoDim(tile.tileId, tileLayerCols);	
		
		int cols = tile.GetTileCols();
		int rows = tile.GetTileRows();
		
		for (int col = 0; col < cols; col++)
		{
			for (int row = 0; row < rows; row++)
			{
				int curCol = (rowCol.col+col);

				
			}
		}
		
		
		return null;
	}
	
	/// <summary>
	/// Matches either alias plus token or texture name plus token: alias "grass" in a group with
	/// token "_B" matches "grass_B". With an empty alias, the token alone matches that tile.
	/// </summary>
	public TileMapAtlasTile GetTileWithName(string tileName)
	{
		foreach (TileMapAtlasTileGroup tileGroup in this.tileGroups)
		{
			foreach (TileMapAtlasTile tile in tileGroup.tiles)
			{
				string tileSaveAlias = tile.tileLoadSaveAlias + tileGroup.saveLoadAppendToken;
				string loadSaveAlias = tile.tileTexture.name + tileGroup.saveLoadAppendToken;
				
				if ( tileSaveAlias == tileName || loadSaveAlias == tileName )
				{
					return tile;
				}
			}
		}
		
		return null;
	}

	
	// very slow!!! Use sparingly
	public TileMapAtlasTileGroup GetTileGroupForTile(TileMapAtlasTile tile)
	{
		foreach (TileMapAtlasTileGroup tileGroup in this.tileGroups)
		{
			foreach (TileMapAtlasTile groupTile in tileGroup.tiles)
			{
				// Reference comparison, so only the exact instance matches, not an equal-looking
				// tile.
				if ( groupTile == tile )
				{
					return tileGroup;
				}
			}
		}	
		
		return null;
	}
}
