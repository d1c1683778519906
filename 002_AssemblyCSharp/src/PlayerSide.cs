using UnityEngine;


/// <summary>
/// Player sides Left, Right, Both and None, numbered 0 through 3.
/// </summary>
public enum PlayerSide
{
	Left,
	Right,
	Both,
	None
}
