/*
 * Holds inspector settings, an atlas, tile layers, a column range defaulting to 0 to 999 and a
 * realign flag, with no logic of its own.
 */
using UnityEngine;


public class TileSkinner : MonoBehaviour
{
	public TileMapAtlas				tileMapAtlas;
	public TileLayer[]				tileLayers;
	public int						minCol = 0;
	public int						maxCol = 999;
	
	public bool 					realignTilesWhenSkinning = true;
	
	
}
