/*
 * Answers landscape questions for world x/z positions on a tile map. A position becomes a column
 * and row, and tileLayers are searched in order for a tile group, with the first hit deciding.
 * Awake registers the singleton, takes the grid size from the first layer and maps every atlas
 * tile to its group, so Current and the queries work only after Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileLevelLandscapeMetadata : MonoBehaviour {
	private const float TILE_LAYER_WIDTH = 24f;
	private const float TILE_LAYER_HEIGHT = 16.8f;
	
	public TileLayer[] tileLayers;
	public TileMapAtlas tileMapAtlas;
	
	private int _cols = -1;
	private int _rows = -1;
	
	private Dictionary<TileMapAtlasTile, TileMapAtlasTileGroup> _tileMapTileToTileGroup = new Dictionary<TileMapAtlasTile, TileMapAtlasTileGroup>();
	
	#region Singleton
	private static TileLevelLandscapeMetadata _current = null;
	
	private void Awake() {
		_current = this;
		Initialize();
	}
	
	private void OnDestroy() {
		_current = null;
	}
	
	public static TileLevelLandscapeMetadata Current {
		get { return _current; }
	}
	#endregion

	#region MonoBehaviour
	/// <summary>
	/// tileLayers must be non-empty. A tile listed in two groups would make Add throw on the
	/// duplicate key.
	/// </summary>
	private void Initialize() {
		_cols = (int)tileLayers[0].layerSize.x;
		_rows = (int)tileLayers[0].layerSize.y;
		
		// Create temporary dictionary to avoid backreferences.
		foreach (TileMapAtlasTileGroup tileGroup in tileMapAtlas.tileGroups) {
			foreach (TileMapAtlasTile tileMapTile in tileGroup.tiles) {
				_tileMapTileToTileGroup.Add(tileMapTile, tileGroup);
			}
		}
	}
	#endregion

	#region Class methods
	private string GetTileAlias(int col, int row, TileLayer tileLayer) {
		
		int tileId = tileLayer.GetTileId(col, row);
		TileMapAtlasTile tileMapAtlasTile = tileMapAtlas.GetTileWithId(tileId, _cols);
		if (tileMapAtlasTile != null) {
			return tileMapAtlasTile.GetLoadSaveAliasOrName();
		}
		
		return string.Empty;
	}
	
	private TileMapAtlasTileGroup GetTileGroup(int col, int row, TileLayer tileLayer) {
		int tileId = tileLayer.GetTileId(col, row);
		
		if (tileMapAtlas == null) {
			Debug.Log("Tilemapatlas ref on TileLevelLandscapeMetadata is null!!!");
		} else {
			TileMapAtlasTile tileMapAtlasTile = tileMapAtlas.GetTileWithId(tileId, _cols);
			if (tileMapAtlasTile != null) {
				return _tileMapTileToTileGroup[tileMapAtlasTile];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The map spans 24 by 16.8 world units centred on the origin. With 48 columns and 32 rows,
	/// point (0, 0) shifts to (12, 8.4), giving column floor(0.5*48)=24 and row floor(0.5*32)=16.
	/// Points off the map give negative or out-of-range indices, which are not clamped.
	/// </summary>
	private RowCol CalculateRowColFromWorldCoordinates(float x, float z) {
		// Give (0,0) at -12.0, -8.4 as we have the origin at the middle
		x += TILE_LAYER_WIDTH/2f;
		z += TILE_LAYER_HEIGHT/2f;
		
		// Calculate col and row.
		int col = Mathf.FloorToInt((x / TILE_LAYER_WIDTH) * _cols);
		int row = Mathf.FloorToInt((z / TILE_LAYER_HEIGHT) * _rows);
		
		return new RowCol(row, col);
	}

	/// <summary>
	/// Returns the group from the first layer that has a tile at the position, or null when none
	/// has.
	/// </summary>
	private TileMapAtlasTileGroup GetTileGroupAtWorldPosition(float x, float z) {
		RowCol rowColPair = CalculateRowColFromWorldCoordinates(x, z);
		
		foreach(TileLayer tileLayer in tileLayers) {
			TileMapAtlasTileGroup tileGroup = GetTileGroup(rowColPair.col, rowColPair.row, tileLayer);
			if (tileGroup != null) {
				return tileGroup;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Water returns true, Regular returns false and partial water follows the flag.
	/// RegularPartiallyTransparent with the flag set, and any other type, fall through to the next
	/// layer; with no decisive layer the result is false.
	/// </summary>
	public bool IsWaterAtWorldPosition(float x, float z, bool partialWaterIsTreatedAsWater = true) {
		RowCol rowColPair = CalculateRowColFromWorldCoordinates(x, z);
		
		foreach (TileLayer tileLayer in tileLayers) {
			TileMapAtlasTileGroup tileGroup = GetTileGroup(rowColPair.col, rowColPair.row, tileLayer);
			if (tileGroup != null) {
				
				// If we find water or regularpartialwater and regularpartialtransparent with partial water surfaces, we return true (check layers from top to bottom, ie from hill to regular to hole), if not we return false.
				if (tileGroup.landscapeType == TileLandscapeType.Water) {
					return true;
				} else if (tileGroup.landscapeType == TileLandscapeType.Regular) {
					return false;
				} else if (tileGroup.landscapeType == TileLandscapeType.RegularPartiallyWater) {
	                if (partialWaterIsTreatedAsWater) {
	                    return true;
	                }
					
					return false;
				} else if(tileGroup.landscapeType == TileLandscapeType.RegularPartiallyTransparent) { // also check if it's the transparent one holding a water tile
					if(!partialWaterIsTreatedAsWater)
						return false;
				}
			}
		}
		return false;
	}

	public TileLandscapeType GetLandscapeTypeAtWorldPosition(float x, float z) {
		TileMapAtlasTileGroup tileGroup = GetTileGroupAtWorldPosition(x, z);
		if (tileGroup != null) {
			return tileGroup.landscapeType;
		}
		
		// Unknown means no layer held a tile with a group at that position.
		return TileLandscapeType.Unknown;
	}
	
	private string GetTileAliasFromWorldPosition(float x, float z, TileLayer tileLayer) {
		RowCol rowColPair = CalculateRowColFromWorldCoordinates(x, z);
		
		return GetTileAlias(rowColPair.col, rowColPair.row, tileLayer);
	}
	#endregion
}
