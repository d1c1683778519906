/*
 * Looks up a unit type's attack priority by scanning a serializable array; the first match wins,
 * and unlisted types get zero.
 */
using UnityEngine;

[System.Serializable]
public class AttackPriorities
{
	public AttackPriority[] priorities;

	public int GetPriorityForUnitType(UnitType unitType)
	{
		foreach(AttackPriority priority in priorities)
		{
			if(unitType == priority.unitType)
			{
				return priority.priority;
			}
		}

		return 0;
	}
}

[System.Serializable]
public class AttackPriority
{
	public UnitType unitType;
	public int priority;
}
