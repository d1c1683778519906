/*
 * Rotation applied to an atlas tile: none, left, right or half circle.
 */
using UnityEngine;

public enum TileMapAtlasTileRotation
{
	None,
	Left,
	Right,
	HalfCircle
}
