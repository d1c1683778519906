/*
 * Holds inspector references to an atlas, a default level file, further level files and tile
 * layers, with no logic of its own.
 */
using UnityEngine;

public class TileLevelLoaderSaver : MonoBehaviour 
{
	public 	TileMapAtlas 	tileMapAtlas;
	
	public TextAsset	defaultTileLevelFile;
	
	public TextAsset[]	tileLevelFiles;
	
	public TileLayer[] tileLayers;
}
