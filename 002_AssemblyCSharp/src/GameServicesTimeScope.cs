/*
 * Scope for ShowLeaderboards; Unknown is -1, and Today through AllTime are 1 to 3.
 */
using UnityEngine;


public enum GameServicesTimeScope
{
	Unknown = -1,
	Today = 1,
	ThisWeek = 2,
	AllTime = 3
}
