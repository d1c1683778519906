/*
 * Static helpers that an AI player uses to read the battlefield and choose where and what to
 * spawn. The playfield is cut along world z into zoneCount equal bands spanning the screen's world
 * height, and IsVectorPositionInZone underlies every per-zone query. Zone tallies sum unit build
 * costs for non-peasant units of each player, and comparing them with the enemy's gives per-zone
 * advantages. Other helpers build unit combos and counter picks from a selected-unit list, aim the
 * missile superweapon at enemy clusters, and draw an AISmartness level from three configured
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AIUtility
{
	/// <summary>
	/// Picks a point inside the player's HUD spawn zone. The x offset falls in [0, 0.4·width] and
	/// the z offset in [-0.4·height, 0.4·height], because each draw is halved and then scaled by
	/// 0.8. The y value is fixed at 0.18.
	/// </summary>
	public static Vector3 GetRandomSpawnPositionForPlayer(Player player)
	{
		float width = player.PlayerHudManager.unitMenuBar.spawnZone.GetWidth();
		float height = player.PlayerHudManager.unitMenuBar.spawnZone.GetHeight();
		Vector3 position = player.PlayerHudManager.unitMenuBar.spawnZone.GetPosition();
		float num = UnityEngine.Random.Range(0f, width) * 0.5f;
		float num2 = UnityEngine.Random.Range(0f - height, height) * 0.5f;
		position.x += num * 0.8f;
		position.y = 0.18f;
		position.z += num2 * 0.8f;
		return position;
	}

	/// <summary>
	/// Returns one attacker chosen uniformly at random, or null when no zone reports an attacker.
	/// GetBuildingsUnderAttackForPlayer only checks whether the result is null.
	/// </summary>
	public static LivingUnit GetUnitAttackingBuilding(BuildingUnit building)
	{
		List<LivingUnit> unitsAttackingBuilding = GetUnitsAttackingBuilding(building);
		if (unitsAttackingBuilding.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, unitsAttackingBuilding.Count);
			return unitsAttackingBuilding[index];
		}
		return null;
	}

	/// <summary>
	/// Gathers the attackers from every melee attack zone and, when the building enables them, from
	/// its ranged zones too. Nothing removes duplicates, so a unit reported by two zones appears
	/// twice.
	/// </summary>
	public static List<LivingUnit> GetUnitsAttackingBuilding(BuildingUnit building)
	{
		List<LivingUnit> list = new List<LivingUnit>();
		foreach (AttackZone attackZone in building.attackZones)
		{
			List<UnitBase> attackers = attackZone.GetAttackers();
			// The foreach casts each UnitBase attacker to LivingUnit.
			foreach (LivingUnit item in attackers)
			{
				list.Add(item);
			}
		}
		if (building.useRangedAttackZones)
		{
			foreach (AttackZone rangedAttackZone in building.rangedAttackZones)
			{
				List<UnitBase> attackers = rangedAttackZone.GetAttackers();
				foreach (LivingUnit item2 in attackers)
				{
					list.Add(item2);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Combat units are all spawned units except peasants.
	/// </summary>
	public static List<LivingUnit> GetAllCombatUnitsForPlayer(Player player)
	{
		List<LivingUnit> list = new List<LivingUnit>();
		List<LivingUnit> spawnedUnitsForPlayer = UnitManager.Current.GetSpawnedUnitsForPlayer(player);
		foreach (LivingUnit item in spawnedUnitsForPlayer)
		{
			if (item.unitType != UnitType.Peasant)
			{
				list.Add(item);
			}
		}
		return list;
	}

	public static int GetAmountOfCombatUnitsForPlayer(Player player)
	{
		return AIUtility.GetAllCombatUnitsForPlayer(player).Count;
	}

	/// <summary>
	/// Left counts units whose center x is below 0 and Right counts those above 0. A unit exactly
	/// at x = 0 counts for neither side.
	/// </summary>
	public static int GetAmountOfCombatUnitsForPlayerOnPlayerSide(Player player, PlayerSide playerSide)
	{
		List<LivingUnit> allCombatUnitsForPlayer = AIUtility.GetAllCombatUnitsForPlayer(player);
		int num = 0;
		foreach (LivingUnit item in allCombatUnitsForPlayer)
		{
			if (playerSide == PlayerSide.Left)
			{
				if (item.GetCenterPosition().x < 0f)
				{
					num++;
					continue;
				}
			}
			if (playerSide == PlayerSide.Right && item.GetCenterPosition().x > 0f)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// availableZones uses -1 for an unavailable zone. A value of 1 at the requested zone returns
	/// that zone at once, but the search below accepts any value other than -1. Example: zone 3
	/// with [-1,1,-1,-1,0] gives candidates 1 (distance 2) and 4 (distance 1), so 4 is returned.
	/// The strict comparison keeps the lower index on ties. If no entry qualifies, the input zone
	/// comes back unchanged.
	/// </summary>
	public static int GetClosestAvailableZoneFromZone(Player player, int zone, int[] availableZones)
	{
		// An input of -1 is logged and passed straight back.
		if (zone == -1)
		{
			Debug.LogError("Got sent in zone[-1]!");
			return zone;
		}
		if (availableZones[zone] == 1)
		{
			return zone;
		}
		int num = 1000;
		int result = zone;
		for (int i = 0; i < availableZones.Length; i++)
		{
			if (availableZones[i] != -1)
			{
				int num2 = Mathf.Abs(zone - i);
				if (num2 < num)
				{
					num = num2;
					result = i;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Requires at least one entry that isn't -1; with none the candidate list is empty and the
	/// index lookup fails.
	/// </summary>
	public static int GetRandomAvailableZone(Player player, int[] availableZones)
	{
		List<int> list = new List<int>();
		for (int i = 0; i < availableZones.Length; i++)
		{
			if (availableZones[i] != -1)
			{
				list.Add(i);
			}
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// The advantage is own zone cost minus enemy zone cost. Because best starts at 0, only a
	/// strictly positive advantage can win; otherwise a random zone is returned. Example: own
	/// [5,0,3] against enemy [2,4,3] gives [3,-4,0], so zone 0 is picked.
	/// </summary>
	public static int GetZoneWithMostUnitBuildCostPointsAdvantageForPlayer(Player player, int zoneCount)
	{
		int[] zonesCombatUnitBuildCostPointsForPlayer = AIUtility.GetZonesCombatUnitBuildCostPointsForPlayer(player, zoneCount);
		int[] zonesCombatUnitBuildCostPointsForPlayer2 = AIUtility.GetZonesCombatUnitBuildCostPointsForPlayer(PlayerManager.Current.GetEnemyPlayer(player), zoneCount);
		int num = 0;
		int result = UnityEngine.Random.Range(0, zoneCount);
		for (int i = 0; i < zonesCombatUnitBuildCostPointsForPlayer.Length; i++)
		{
			int num2 = zonesCombatUnitBuildCostPointsForPlayer[i] - zonesCombatUnitBuildCostPointsForPlayer2[i];
			if (num2 > num)
			{
				num = num2;
				result = i;
			}
		}
		return result;
	}

	/// <summary>
	/// This is the mirror of the previous method. With the start at 9999, any realistic difference
	/// replaces the random default. The first minimum is kept on ties.
	/// </summary>
	public static int GetZoneWithLeastUnitBuildCostPointsAdvantageForPlayer(Player player, int zoneCount)
	{
		int[] zonesCombatUnitBuildCostPointsForPlayer = AIUtility.GetZonesCombatUnitBuildCostPointsForPlayer(player, zoneCount);
		int[] zonesCombatUnitBuildCostPointsForPlayer2 = AIUtility.GetZonesCombatUnitBuildCostPointsForPlayer(PlayerManager.Current.GetEnemyPlayer(player), zoneCount);
		int num = 9999;
		int result = UnityEngine.Random.Range(0, zoneCount);
		for (int i = 0; i < zonesCombatUnitBuildCostPointsForPlayer.Length; i++)
		{
			int num2 = zonesCombatUnitBuildCostPointsForPlayer[i] - zonesCombatUnitBuildCostPointsForPlayer2[i];
			if (num2 < num)
			{
				num = num2;
				result = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Sums build costs of the player's non-peasant units whose center lies in one zone.
	/// </summary>
	public static int GetZoneCombatUnitBuildCostPointsForPlayer(Player player, int zone, int zoneCount)
	{
		int num = 0;
		float screenWorldHeight = IglooSceneManager.Current.GetScreenWorldHeight();
		float screenWorldWidth = IglooSceneManager.Current.GetScreenWorldWidth();
		List<LivingUnit> spawnedUnitsForPlayer = UnitManager.Current.GetSpawnedUnitsForPlayer(player);
		foreach (LivingUnit item in spawnedUnitsForPlayer)
		{
			if (item.unitType != UnitType.Peasant && AIUtility.UnitIsInZone(item, zone, zoneCount))
			{
				num += AIUtility.GetUnitBuildCostPointsForUnit(item.unitType);
			}
		}
		return num;
	}

	/// <summary>
	/// A positive result means the player has more combat build cost in the zone than the enemy.
	/// </summary>
	public static int GetZoneCombatUnitBuildCostPointsAdvantageForPlayer(Player player, int zone, int zoneCount)
	{
		int zoneCombatUnitBuildCostPointsForPlayer = AIUtility.GetZoneCombatUnitBuildCostPointsForPlayer(player, zone, zoneCount);
		int zoneCombatUnitBuildCostPointsForPlayer2 = AIUtility.GetZoneCombatUnitBuildCostPointsForPlayer(PlayerManager.Current.GetEnemyPlayer(player), zone, zoneCount);
		return zoneCombatUnitBuildCostPointsForPlayer - zoneCombatUnitBuildCostPointsForPlayer2;
	}

	/// <summary>
	/// Each unit is tested against every zone. A unit sitting exactly on a shared boundary falls in
	/// both bands, so it adds its cost to both.
	/// </summary>
	public static int[] GetZonesCombatUnitBuildCostPointsForPlayer(Player player, int zoneCount)
	{
		int[] array = new int[zoneCount];
		List<LivingUnit> spawnedUnitsForPlayer = UnitManager.Current.GetSpawnedUnitsForPlayer(player);
		foreach (LivingUnit item in spawnedUnitsForPlayer)
		{
			if (item.unitType != UnitType.Peasant)
			{
				for (int i = 0; i < zoneCount; i++)
				{
					if (AIUtility.UnitIsInZone(item, i, zoneCount))
					{
						array[i] += AIUtility.GetUnitBuildCostPointsForUnit(item.unitType);
					}
				}
			}
		}
		return array;
	}

	public static int GetUnitBuildCostPointsForUnits(Player player, IList<UnitType> units)
	{
		int num = 0;
		foreach (UnitType unit in units)
		{
			num += AIUtility.GetUnitBuildCostPointsForUnit(unit);
		}
		return num;
	}

	public static int GetUnitBuildCostPointsForUnit(UnitType unitType)
	{
		return UnitManager.Current.GetUnitBuildCost(unitType);
	}

	/// <summary>
	/// Each combo is a lead unit plus companions, and it is added only when the lead and every
	/// companion type are selected. Entries are appended in the fixed order written below, so a
	/// Tank with three Archers comes first.
	/// </summary>
	public static List<UnitCombo> GetUnitCombinations(List<SelectedUnit> selectedCombatUnits)
	{
		List<UnitCombo> list = new List<UnitCombo>();
		AIUtility.TryToAddCombo(selectedCombatUnits, UnitType.Tank, new UnitType[3]
		{
			UnitType.Archer,
			UnitType.Archer,
			UnitType.Archer
		}, ref list);
		AIUtility.TryToAddCombo(selectedCombatUnits, UnitType.Warlock, new UnitType[1] { UnitType.Tank }, ref list);
		AIUtility.TryToAddCombo(selectedCombatUnits, UnitType.Wizard, new UnitType[1] { UnitType.Tank }, ref list);
		AIUtility.TryToAddCombo(selectedCombatUnits, UnitType.Archer, new UnitType[2]
		{
			UnitType.Archer,
			UnitType.Archer
		}, ref list);
		AIUtility.TryToAddCombo(selectedCombatUnits, UnitType.Knight, new UnitType[2]
		{
			UnitType.Knight,
			UnitType.Knight
		}, ref list);
		AIUtility.TryToAddCombo(selectedCombatUnits, UnitType.Footman, new UnitType[2]
		{
			UnitType.Footman,
			UnitType.Footman
		}, ref list);
		AIUtility.TryToAddCombo(selectedCombatUnits, UnitType.Rogue, new UnitType[2]
		{
			UnitType.Rogue,
			UnitType.Rogue
		}, ref list);
		return list;
	}

	/// <summary>
	/// Combos whose cost reaches playerResources are skipped, because the cost must be strictly
	/// lower. The method prefers the cheapest combo costing more than unitBuildCostPoints and
	/// otherwise falls back to the most expensive one at or below it. Example: points 10, resources
	/// 30, costs 8/12/15/30: 30 is skipped and 12 is returned; with points 20 the result is 15. It
	/// returns null when every combo is skipped.
	/// </summary>
	public static UnitCombo GetMatchingComboBasedOnUnitBuildCostPoints(int unitBuildCostPoints, int playerResources, List<UnitCombo> availableCombos)
	{
		UnitCombo unitCombo = null;
		UnitCombo unitCombo2 = null;
		int num = 10000;
		int num2 = -1;
		foreach (UnitCombo availableCombo in availableCombos)
		{
			if (availableCombo.comboCost >= playerResources)
			{
				continue;
			}
			if (availableCombo.comboCost > unitBuildCostPoints)
			{
				if (availableCombo.comboCost < num)
				{
					unitCombo = availableCombo;
					num = availableCombo.comboCost;
				}
			}
			else if (availableCombo.comboCost > num2)
			{
				unitCombo2 = availableCombo;
				num2 = availableCombo.comboCost;
			}
		}
		if (unitCombo != null)
		{
			return unitCombo;
		}
		if (unitCombo2 != null)
		{
			return unitCombo2;
		}
		return null;
	}

	/// <summary>
	/// The combo cost is the build cost of the lead plus each companion. A repeated companion type
	/// is only checked for being selected, so one selection covers every copy. If any companion is
	/// missing, the combo is discarded and false is returned.
	/// </summary>
	private static bool TryToAddCombo(List<SelectedUnit> selectedUnits, UnitType forUnitType, UnitType[] unitsToAdd, ref List<UnitCombo> combos)
	{
		if (AppManager.Current.IsUnitSelected(forUnitType, selectedUnits))
		{
			UnitCombo unitCombo = new UnitCombo();
			bool flag = true;
			unitCombo.unitToComboWith = forUnitType;
			unitCombo.allUnitsToSpawnInCombo = new List<UnitType>();
			unitCombo.allUnitsToSpawnInCombo.Add(forUnitType);
			int num = UnitManager.Current.GetUnitBuildCost(forUnitType);
			UnitType[] array = unitsToAdd;
			foreach (UnitType unitType in array)
			{
				if (AppManager.Current.IsUnitSelected(unitType, selectedUnits))
				{
					unitCombo.allUnitsToSpawnInCombo.Add(unitType);
					num += UnitManager.Current.GetUnitBuildCost(unitType);
					continue;
				}
				flag = false;
				break;
			}
			if (flag)
			{
				unitCombo.comboCost = num;
				combos.Add(unitCombo);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Fixed counter table: Archer and Wizard are countered by Rogue. Warlock is countered by
	/// Knight, else Rogue. Demolition is countered by two Footmen, else two Rogues, else two
	/// Archers. Any other type, or no selected counter, yields false and an empty array.
	/// </summary>
	public static bool TryToGetBestCounterUnitsForUnit(UnitType unitTypeToCounter, List<SelectedUnit> availableUnits, out UnitType[] bestCounterUnit)
	{
		switch (unitTypeToCounter)
		{
		case UnitType.Archer:
			if (AppManager.Current.IsUnitSelected(UnitType.Rogue, availableUnits))
			{
				bestCounterUnit = new UnitType[1] { UnitType.Rogue };
				return true;
			}
			break;
		case UnitType.Wizard:
			if (AppManager.Current.IsUnitSelected(UnitType.Rogue, availableUnits))
			{
				bestCounterUnit = new UnitType[1] { UnitType.Rogue };
				return true;
			}
			break;
		case UnitType.Warlock:
			if (AppManager.Current.IsUnitSelected(UnitType.Knight, availableUnits))
			{
				bestCounterUnit = new UnitType[1] { UnitType.Knight };
				return true;
			}
			if (AppManager.Current.IsUnitSelected(UnitType.Rogue, availableUnits))
			{
				bestCounterUnit = new UnitType[1] { UnitType.Rogue };
				return true;
			}
			break;
		case UnitType.Demolition:
			if (AppManager.Current.IsUnitSelected(UnitType.Footman, availableUnits))
			{
				bestCounterUnit = new UnitType[2]
				{
					UnitType.Footman,
					UnitType.Footman
				};
				return true;
			}
			if (AppManager.Current.IsUnitSelected(UnitType.Rogue, availableUnits))
			{
				bestCounterUnit = new UnitType[2]
				{
					UnitType.Rogue,
					UnitType.Rogue
				};
				return true;
			}
			if (AppManager.Current.IsUnitSelected(UnitType.Archer, availableUnits))
			{
				bestCounterUnit = new UnitType[2]
				{
					UnitType.Archer,
					UnitType.Archer
				};
				return true;
			}
			break;
		}
		bestCounterUnit = new UnitType[0];
		return false;
	}

	/// <summary>
	/// Counters are appended per enemy unit, so five enemy Archers produce five Rogue entries.
	/// </summary>
	public static List<UnitType> GetBestCounterUnitsForUnits(List<LivingUnit> unitsToBeCountered, List<SelectedUnit> availableUnits)
	{
		List<UnitType> list = new List<UnitType>();
		foreach (LivingUnit item in unitsToBeCountered)
		{
			if (AIUtility.TryToGetBestCounterUnitsForUnit(item.unitType, availableUnits, out var bestCounterUnit))
			{
				list.AddRange(bestCounterUnit);
			}
		}
		return list;
	}

	/// <summary>
	/// Only the centers of enemy units are tried as aim points. The count must beat the previous
	/// best strictly, so a position needs at least one unit within the radius, and ties keep the
	/// earlier unit. bestPosition stays Vector3.zero when false is returned.
	/// </summary>
	public static bool TryToGetMissilePositionWithMostEnemyUnits(Player player, out Vector3 bestPosition)
	{
		List<LivingUnit> spawnedUnitsForPlayer = UnitManager.Current.GetSpawnedUnitsForPlayer(PlayerManager.Current.GetEnemyPlayer(player));
		SuperWeaponTypeInfo superWeaponTypeInfo = null;
		foreach (SuperWeaponTypeInfo superWeaponSetting in CRGameSettingsManager.Current.GetActiveGameSettings().GetSuperWeaponSettings())
		{
			// There is no break, so when several Missile entries exist the last one is used.
			if (superWeaponSetting.superWeaponType == SuperWeaponType.Missile)
			{
				superWeaponTypeInfo = superWeaponSetting;
			}
		}
		int num = 0;
		bestPosition = Vector3.zero;
		bool result = false;
		if (superWeaponTypeInfo != null && spawnedUnitsForPlayer.Count > 0)
		{
			foreach (LivingUnit item in spawnedUnitsForPlayer)
			{
				int count = SuperWeaponManager.Current.GetUnitsWithinSuperWeaponRadiusAtPosition(player, superWeaponTypeInfo, item.GetCenterPosition()).Count;
				if (count > num)
				{
					num = count;
					bestPosition = item.GetCenterPosition();
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Same search, but only centers of enemy units of priorityTarget are tried as aim points. The
	/// count is whatever the radius query returns at that point.
	/// </summary>
	public static bool TryToGetMissilePositionWithMostEnemyUnitsBasedOnPriorityTarget(Player player, UnitType priorityTarget, out Vector3 bestPosition)
	{
		List<LivingUnit> spawnedUnitsForPlayer = UnitManager.Current.GetSpawnedUnitsForPlayer(PlayerManager.Current.GetEnemyPlayer(player));
		SuperWeaponTypeInfo superWeaponTypeInfo = null;
		foreach (SuperWeaponTypeInfo superWeaponSetting in CRGameSettingsManager.Current.GetActiveGameSettings().GetSuperWeaponSettings())
		{
			if (superWeaponSetting.superWeaponType == SuperWeaponType.Missile)
			{
				superWeaponTypeInfo = superWeaponSetting;
			}
		}
		int num = 0;
		bestPosition = Vector3.zero;
		bool result = false;
		if (superWeaponTypeInfo != null && spawnedUnitsForPlayer.Count > 0)
		{
			foreach (LivingUnit item in spawnedUnitsForPlayer)
			{
				if (item.unitType != priorityTarget)
				{
					continue;
				}
				int count = SuperWeaponManager.Current.GetUnitsWithinSuperWeaponRadiusAtPosition(player, superWeaponTypeInfo, item.GetCenterPosition()).Count;
				if (count > num)
				{
					num = count;
					bestPosition = item.GetCenterPosition();
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Only the home base, missile tower and magic tower are checked, in that order.
	/// </summary>
	public static List<BuildingUnit> GetBuildingsUnderAttackForPlayer(Player player)
	{
		List<BuildingUnit> result = new List<BuildingUnit>();
		if (AIUtility.GetUnitAttackingBuilding(player.homeBase) != null)
		{
			result.Add(player.homeBase);
		}
		if (AIUtility.GetUnitAttackingBuilding(player.missileTower) != null)
		{
			result.Add(player.missileTower);
		}
		if (AIUtility.GetUnitAttackingBuilding(player.magicTower) != null)
		{
			result.Add(player.magicTower);
		}
		return result;
	}

	public static List<LivingUnit> GetUnitsForPlayerInZone(Player player, int zone, int zoneCount)
	{
		List<LivingUnit> list = new List<LivingUnit>();
		List<LivingUnit> spawnedUnitsForPlayer = UnitManager.Current.GetSpawnedUnitsForPlayer(player);
		foreach (LivingUnit item in spawnedUnitsForPlayer)
		{
			if (AIUtility.UnitIsInZone(item, zone, zoneCount))
			{
				list.Add(item);
			}
		}
		return list;
	}

	/// <summary>
	/// For each zone: if the enemy has combat cost there and own cost ≤ enemy cost × maxDiff, the
	/// entry is the deficit (enemy − own); otherwise it is -1. Example: maxDiff 0.5, own 2, enemy
	/// 6: 2 ≤ 3, so the entry is 4. A zone with no enemy cost is always -1.
	/// </summary>
	public static int[] GetZonesUnderAttackAndWithoutEnoughUnitBuildPointsForPlayer(Player player, float maxDiff, int zoneCount)
	{
		int[] array = new int[zoneCount];
		int[] zonesCombatUnitBuildCostPointsForPlayer = AIUtility.GetZonesCombatUnitBuildCostPointsForPlayer(player, zoneCount);
		int[] zonesCombatUnitBuildCostPointsForPlayer2 = AIUtility.GetZonesCombatUnitBuildCostPointsForPlayer(PlayerManager.Current.GetEnemyPlayer(player), zoneCount);
		for (int i = 0; i < zoneCount; i++)
		{
			if (zonesCombatUnitBuildCostPointsForPlayer2[i] != 0 && (float)zonesCombatUnitBuildCostPointsForPlayer[i] <= (float)zonesCombatUnitBuildCostPointsForPlayer2[i] * maxDiff)
			{
				array[i] = zonesCombatUnitBuildCostPointsForPlayer2[i] - zonesCombatUnitBuildCostPointsForPlayer[i];
			}
			else
			{
				array[i] = -1;
			}
		}
		return array;
	}

	/// <summary>
	/// Marks 1 for a zone holding at least one resource of that side and -1 otherwise. This matches
	/// the -1 convention of the zone-picking helpers.
	/// </summary>
	public static int[] GetZonesWithAvailableTreeResources(int zoneCount, PlayerSide playerSideToCheck)
	{
		int[] array = new int[zoneCount];
		List<Resource> allResources = ResourceManager.Current.GetAllResources(playerSideToCheck);
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = -1;
		}
		foreach (Resource item in allResources)
		{
			int zoneFromVectorPosition = AIUtility.GetZoneFromVectorPosition(item.GetPosition(), zoneCount);
			// GetZoneFromVectorPosition returns -1 for positions outside every band; such
			// resources are skipped here.
			if (zoneFromVectorPosition >= 0 && zoneFromVectorPosition < array.Length)
			{
				array[zoneFromVectorPosition] = 1;
			}
		}
		return array;
	}

	/// <summary>
	/// Returns the first resource, in list order, whose position lies in the zone, or null.
	/// </summary>
	public static Resource GetRandomResourceWithinZone(PlayerSide playerSideToCheck, int zone, int zoneCount)
	{
		List<Resource> allResources = ResourceManager.Current.GetAllResources(playerSideToCheck);
		foreach (Resource item in allResources)
		{
			if (AIUtility.IsVectorPositionInZone(item.GetPosition(), zone, zoneCount))
			{
				return item;
			}
		}
		return null;
	}

	public static bool UnitIsInZone(LivingUnit unit, int zone, int zoneCount)
	{
		return AIUtility.IsVectorPositionInZone(unit.GetCenterPosition(), zone, zoneCount);
	}

	/// <summary>
	/// Zones are tested from 0 upward, so a position on a shared boundary maps to the lower index.
	/// </summary>
	public static int GetZoneFromVectorPosition(Vector3 pos, int zoneCount)
	{
		for (int i = 0; i < zoneCount; i++)
		{
			if (AIUtility.IsVectorPositionInZone(pos, i, zoneCount))
			{
				return i;
			}
		}
		Debug.LogWarning("Did not find any zone which " + pos + " is in!");
		return -1;
	}

	/// <summary>
	/// Bands run from -H/2 to +H/2 along z, where H is the screen's world height; both ends are
	/// inclusive. Example: H = 10 and zoneCount = 5 give bands 2 units tall, so zone 1 covers z in
	/// [-3, -1].
	/// </summary>
	public static bool IsVectorPositionInZone(Vector3 pos, int zone, int zoneCount)
	{
		float screenWorldHeight = IglooSceneManager.Current.GetScreenWorldHeight();
		float num = screenWorldHeight / (float)zoneCount;
		float num2 = (0f - screenWorldHeight) * 0.5f;
		float num3 = num2 + (float)zone * num;
		float num4 = num3 + num;
		if (pos.z >= num3 && pos.z <= num4)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Counts units of the given type owned by the enemy of player, zone by zone. It returns -1
	/// when no zone has any, and the lower zone on ties.
	/// </summary>
	public static int GetZoneWithMostOfUnitTypeOwnedByPlayer(Player player, UnitType unitType, int zoneCount)
	{
		int num = 0;
		int result = -1;
		for (int i = 0; i < zoneCount; i++)
		{
			List<LivingUnit> unitsForPlayerInZone = AIUtility.GetUnitsForPlayerInZone(PlayerManager.Current.GetEnemyPlayer(player), i, zoneCount);
			int num2 = 0;
			foreach (LivingUnit item in unitsForPlayerInZone)
			{
				if (item.unitType == unitType)
				{
					num2++;
				}
			}
			if (num2 > num)
			{
				num = num2;
				result = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns Peasant when nothing is selected. With two or more choices it draws among the
	/// non-peasants (and non-Demolition if excluded), or returns Peasant if there is none.
	/// </summary>
	public static UnitType GetRandomCombatUnitForPlayer(Player player, bool exludeDemo)
	{
		UnitType result = UnitType.Peasant;
		if (player.SelectedUnits.Count > 0)
		{
			// A single selection is returned as it is, even Demolition when exludeDemo is set.
			if (player.SelectedUnits.Count == 1)
			{
				if (player.SelectedUnits[0].unitType == UnitType.Peasant)
				{
					return UnitType.Peasant;
				}
				return player.SelectedUnits[0].unitType;
			}
			List<UnitType> choices = new List<UnitType>();
			foreach (SelectedUnit selectedUnit in player.SelectedUnits)
			{
				if (selectedUnit.unitType != UnitType.Peasant && !(exludeDemo && selectedUnit.unitType == UnitType.Demolition))
				{
					choices.Add(selectedUnit.unitType);
				}
			}
			if (choices.Count > 0)
			{
				result = choices[UnityEngine.Random.Range(0, choices.Count)];
			}
		}
		return result;
	}

	public static LivingUnit GetUnitFromPlayer(Player player, UnitType unitType)
	{
		List<LivingUnit> spawnedUnitsForPlayer = UnitManager.Current.GetSpawnedUnitsForPlayer(player);
		foreach (LivingUnit item in spawnedUnitsForPlayer)
		{
			if (item.unitType == unitType)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// The z value is the center of the zone's band within the spawn zone's height. Example: height
	/// 10, zoneCount 5 gives band 2, so zone 0 lands at -4 and zone 2 at 0. The point is then
	/// optionally jittered by up to half a band on x and z. optimalX places x at 0.8 of the
	/// half-width from the spawn zone's center, mirrored for the Right side. Finally z is clamped
	/// to ±0.8 of half the screen's world height.
	/// </summary>
	public static Vector3 GetSpawnPointInZone(Player player, int zone, float maxOffset, int zoneCount, bool randomizeZInsideZone, bool optimalX)
	{
		float height = player.PlayerHudManager.unitMenuBar.spawnZone.GetHeight();
		float width = player.PlayerHudManager.unitMenuBar.spawnZone.GetWidth();
		float num = height / (float)zoneCount;
		Vector3 position = player.PlayerHudManager.unitMenuBar.spawnZone.GetPosition();
		position.y = SceneDepths.GetSceneDepth(SceneDepth.Units);
		position.z = (0f - height) * 0.5f + num * 0.5f + (float)zone * num;
		if (randomizeZInsideZone)
		{
			position = AIUtility.RandomizeAroundPoint(position, num * 0.5f);
		}
		if (optimalX)
		{
			float num2 = 0.5f * width;
			float num3 = 0.8f * num2;
			if (player.PlayerSide == PlayerSide.Right)
			{
				num3 *= -1f;
			}
			position.x = player.PlayerHudManager.unitMenuBar.spawnZone.GetPosition().x + num3;
		}
		float num4 = IglooSceneManager.Current.GetScreenWorldHeight() * 0.5f;
		float num5 = num4 * 0.8f;
		position.z = Mathf.Clamp(position.z, 0f - num5, num5);
		return position;
	}

	/// <summary>
	/// Offsets x and z independently by up to ±maxOffset; y is untouched.
	/// </summary>
	public static Vector3 RandomizeAroundPoint(Vector3 point, float maxOffset)
	{
		Vector3 result = point;
		result.x += UnityEngine.Random.Range(0f - maxOffset, maxOffset);
		result.z += UnityEngine.Random.Range(0f - maxOffset, maxOffset);
		return result;
	}

	/// <summary>
	/// Each of the three labels is registered with the setting value at the same index, and the
	/// drawn label maps to an AISmartness. Any array length other than 3, or an unmatched draw,
	/// logs an error and falls back to Low.
	/// </summary>
	public static AISmartness GetSmartnessRandomized(int[] smartnessSetting)
	{
		if (smartnessSetting.Length == 3)
		{
			RandomizeMachine randomizeMachine = new RandomizeMachine();
			randomizeMachine.AddRandomObject("low", smartnessSetting[0]);
			randomizeMachine.AddRandomObject("medium", smartnessSetting[1]);
			randomizeMachine.AddRandomObject("high", smartnessSetting[2]);
			string text = (string)randomizeMachine.GetRandomObject();
			if (text == "low")
			{
				return AISmartness.Low;
			}
			if (text == "medium")
			{
				return AISmartness.Medium;
			}
			if (text == "high")
			{
				return AISmartness.High;
			}
		}
		Debug.LogError("defenceSmartness is configured incorrectly for map: [" + AppManager.Current.currentLevel.ToString() + "], it should have three values but has [" + smartnessSetting.Length + "] ! Executing low option");
		return AISmartness.Low;
	}
}
