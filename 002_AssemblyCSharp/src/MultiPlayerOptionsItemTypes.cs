/*
 * Multiplayer option item kinds: Boolean 0, Numeric 1, NamedRange 2.
 */
using UnityEngine;

public enum MultiPlayerOptionsItemTypes
{
	Boolean,
	Numeric,
	NamedRange
}
