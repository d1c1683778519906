using UnityEngine;


/// <summary>
/// Obstacle categories: Barricade 0, HomebaseGate 1, Unknown 99.
/// </summary>
public enum ObstacleTypeCategory
{
	Barricade,
	HomebaseGate,
	Unknown = 99
}
