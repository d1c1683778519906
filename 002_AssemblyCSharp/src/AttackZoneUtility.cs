/*
 * Picks the attack zone a unit should head for, preferring zones with the fewest registered
 * attackers and breaking ties by squared distance to the unit's center. The by-group variant first
 * finds the nearest zone, then limits the choice to zones sharing its group id. The nearest-zone
 * search starts from 9999, so it ignores zones at a squared distance of 9999 or more. An empty
 * array yields null from every method.
 */
using UnityEngine;

public static class AttackZoneUtility
{
	public static AttackZone GetFreeOrClosestAttackZoneByGroup(UnitBase forUnit, AttackZone[] usedAttackZones)
	{
		int fewestAttackers = 9999;
		float distanceFromClosestZone = 9999f;
		// If no zone is nearer than the starting value, closestZone is null and null is returned
		// without the group scan.
		AttackZone closestZone = GetClosestAttackZone(forUnit, usedAttackZones);
		AttackZone referenceZone = closestZone;

		if (closestZone != null)
		{
			fewestAttackers = closestZone.RegisteredAttackersCount;
			distanceFromClosestZone = VectorUtility.SqrMagnitude(forUnit.GetCenterPosition(), referenceZone.GetPosition());
		}
		
		if (closestZone != null)
		{
			foreach (AttackZone zone in usedAttackZones)
			{
				// Only zones in the nearest zone's group compete. The nearest zone is visited
				// again, but an equal count and equal distance keep the current pick.
				if (zone.groupId == closestZone.groupId)
				{
					if (zone.RegisteredAttackersCount < fewestAttackers)
					{
						referenceZone = zone;
						fewestAttackers = referenceZone.RegisteredAttackersCount;
						distanceFromClosestZone = VectorUtility.SqrMagnitude(forUnit.GetCenterPosition(), zone.GetPosition());
					}
					else if (zone.RegisteredAttackersCount == fewestAttackers)
					{
						float distance = VectorUtility.SqrMagnitude(forUnit.GetCenterPosition(), zone.GetPosition());
						if (distance < distanceFromClosestZone)
						{
							referenceZone = zone;
							distanceFromClosestZone = distance;
						}
					}
				}
			}
		}

		return referenceZone;
	}

	private static AttackZone GetClosestAttackZone(UnitBase forUnit, AttackZone[] usedAttackZones)
	{
		float closestDistance = 9999f;
		AttackZone closestZone = null;
		
		foreach (AttackZone zone in usedAttackZones)
		{
			float distance = VectorUtility.SqrMagnitude(forUnit.GetCenterPosition(), zone.GetPosition());
			if (distance < closestDistance)
			{
				closestZone = zone;
				closestDistance = distance;
			}
		}
		
		return closestZone;
	}
	
	
	// This will get the attack zone with the FEWEST registered attackers, or the CLOSEST zone if the number of registered attackers are the same
	public static AttackZone GetFreeOrClosestAttackZone(UnitBase forUnit, AttackZone[] usedAttackZones)
	{
		int fewestAttackers = 9999;
		AttackZone closestZone = null;
		float distanceFromClosestZone = 9999f;
		
		foreach (AttackZone zone in usedAttackZones)
		{
			// With counts 2, 1, 1 at squared distances 4, 25, 9, the third zone is picked. The
			// second wins on count, then the third ties it and is nearer.
			if (zone.RegisteredAttackersCount < fewestAttackers)
			{
				fewestAttackers = zone.RegisteredAttackersCount;
				closestZone = zone;
				distanceFromClosestZone = VectorUtility.SqrMagnitude(forUnit.GetCenterPosition(), zone.GetPosition());
			}
			else if (zone.RegisteredAttackersCount == fewestAttackers)
			{
				float distance = VectorUtility.SqrMagnitude(forUnit.GetCenterPosition(), zone.GetPosition());
				if (distance < distanceFromClosestZone)
				{
					closestZone = zone;
					distanceFromClosestZone = distance;
				}
			}
		}

		return closestZone;
	}
}
