using UnityEngine;


/// <summary>
/// Who controls a player: Human is 0, Computer is 1.
/// </summary>
public enum PlayerController
{
	Human,
	Computer
}
