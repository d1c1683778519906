using UnityEngine;

/// <summary>
/// Barricade1 starts at 4, so Barricade1–10 are 4–13 and the gates 14, 15.
/// </summary>
public enum ObstacleTypes
{
	Barricade1 = 4,
	Barricade2,
	Barricade3,
	Barricade4,
	Barricade5,
	Barricade6,
	Barricade7,
	Barricade8,
	Barricade9,
	Barricade10,
	HomebaseGateLeft,
	HomebaseGateRight
}
