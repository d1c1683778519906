/*
 * Holds tile entries that each pair a texture with four corner bits and a rotation, and finds an
 * entry by its four-bit key string or by an atlas tile's texture name, with or without a rotation.
 * Every lookup scans autoTileInfos in array order and returns the first match, or null when
 * nothing matches.
 */
using UnityEngine;
using System;

[Serializable]
public class AutoTileInfo
{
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
	public int	upperLeftBit;
	public int	upperRightBit;
	public int	lowerLeftBit;
	public int	lowerRightBit;
	
	public TileInstance.Rotation useTileRotation;
	
	
	public string GetName()
	{
		if ( this.tileTexture == null )
		{
			return string.Empty;
		}
		else
		{
			return this.tileTexture.name;	
		}
	}
	
	/// <summary>
	/// Joins the corners in the order upper-left, upper-right, lower-left, lower-right, so bits
	/// 1,0,1,1 give "1011", the key GetAutoTileFromBitString compares against.
	/// </summary>
	public string GetBitsAsString()
	{
		return this.upperLeftBit.ToString() + this.upperRightBit.ToString() + this.lowerLeftBit.ToString() + this.lowerRightBit.ToString();
	}
}

public class AutoTiler : MonoBehaviour
{
	public TileMapAtlas	tileMapAtlas;
	
	public TileLayer tileLayer;
	
	public AutoTileInfo[] autoTileInfos;
	
	
	/// <summary>
	/// When several entries share a key, the earliest one in autoTileInfos wins.
	/// </summary>
	public AutoTileInfo GetAutoTileFromBitString(string bitString)
	{
		foreach (AutoTileInfo autoTileInfo in this.autoTileInfos)
		{
			if ( autoTileInfo.GetBitsAsString() == bitString )
			{
				return autoTileInfo;	
			}
		}
		
		return null;	// no results found
	}
	
	/// <summary>
	/// Entries with no texture are skipped; tile.tileTexture must be non-null or reading its name
	/// throws.
	/// </summary>
	public AutoTileInfo GetAutoTileInfoFromTileMapTile(TileMapAtlasTile tile, TileInstance.Rotation matchingRotation)
	{
		foreach (AutoTileInfo autoTileInfo in this.autoTileInfos)
		{
			if ( autoTileInfo.tileTexture != null && autoTileInfo.tileTexture.name == tile.tileTexture.name && autoTileInfo.useTileRotation == matchingRotation )
			{
				return autoTileInfo;	// found it	
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Ignores rotation, so the first entry with a matching texture name is returned whatever
	/// rotation it uses.
	/// </summary>
	public AutoTileInfo GetAutoTileInfoFromTileMapTile(TileMapAtlasTile tile)
	{
		foreach (AutoTileInfo autoTileInfo in this.autoTileInfos)
		{
			if ( autoTileInfo.tileTexture != null && autoTileInfo.tileTexture.name == tile.tileTexture.name )
			{
				return autoTileInfo;	// found it	
			}
		}
		
		return null;	
	}
}
