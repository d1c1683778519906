/*
 * Value struct carrying a frostball's index and the total frostball count.
 */
using UnityEngine;


public struct MagicSuperWeaponDoDamageInfo
{
	public int frostballIndex;
	public int frostballTotalCount;
}
