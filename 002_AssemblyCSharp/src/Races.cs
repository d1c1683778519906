using UnityEngine;

/// <summary>
/// The enum has one member, HumanElves, whose value is 0.
/// </summary>
public enum Races
{
	HumanElves
}
