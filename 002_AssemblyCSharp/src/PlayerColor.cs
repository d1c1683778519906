using UnityEngine;


/// <summary>
/// Two player colors: Blue is 0 and Red is 1.
/// </summary>
public enum PlayerColor
{
	Blue,
	Red
}
