/*
 * Whether an atlas tile is drawn unchanged or flipped horizontally.
 */
using UnityEngine;

public enum TileMapAtlasTileFlip
{
	None,
	FlipHorizontal
}
