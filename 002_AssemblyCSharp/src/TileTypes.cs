/*
 * Shape of a tile piece: fill, edge, corner or concave corner.
 */
using UnityEngine;

public enum TileTypes
{
	Fill,
	Edge,
	Corner,
	ConcaveCorner
}
