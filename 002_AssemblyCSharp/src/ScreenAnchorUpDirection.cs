/*
 * Picks whether Y or Z counts as the up axis for anchoring.
 */
using UnityEngine;

public enum ScreenAnchorUpDirection
{
	Y, Z
}
