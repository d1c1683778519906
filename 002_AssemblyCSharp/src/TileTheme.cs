/*
 * Visual theme of a tile set: sketch, grass, winter or desert.
 */
using UnityEngine;

public enum TileTheme
{
	Sketch,
	Grass,
	Winter,
	Desert
}
