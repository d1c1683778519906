/*
 * Static helpers that let a living unit look for one kind of target through FindPOIUtility and
 * commit to it when one is found. The targets are a barricade, a turret, a chest, an enemy
 * building, a guard zone or an enemy unit. On a hit, a method stores the target (or reserves the
 * guard zone) on the unit, usually stops its movement, switches its state machine to the matching
 * state and returns true. When nothing qualifies, the unit is not touched and false is returned.
 */
using UnityEngine;

public static class SharedUnitBehaviors
{
	/* Barricade Unit */
	public static bool TryFindingAndAttackingBarricades(LivingUnit unit)
	{
		// The barricade search passes the unit itself and measures from its feet position. The
		// turret and chest searches instead use the centre position and a range.
		BarricadeUnit barricadeUnit = FindPOIUtility.FindClosestBarricadeUnit(unit, unit.ownedByPlayer, unit.GetFeetPosition());
		if(barricadeUnit!=null)
		{
			unit.SetTargetUnit(barricadeUnit);
			unit.StopMoving(false);
			unit.stateManager.GoToState<AttackingEnemy>();
			return true;
		}
		
		return false;
	}
	
	public static bool TryFindingAndAttackingTurrets(LivingUnit unit)
	{
		// Turrets are only considered within the unit's own EnemyDetectRange around its centre.
		TurretUnit turretUnit = FindPOIUtility.FindClosestTurretUnit(unit.ownedByPlayer, unit.GetCenterPosition(), unit.EnemyDetectRange);
		if (turretUnit != null)
		{
			unit.SetTargetUnit(turretUnit);
			unit.StopMoving(false);
			unit.stateManager.GoToState<AttackingEnemy>();
			return true;
		}
		
		return false;
	}
	
	public static bool TryFindingAndGetChest(LivingUnit unit) 
	{
		// Units flagged to ignore other living units never go after chests.
		if(!unit.ignoreOtherLivingUnits)
		{
			
			if (unit.IsGuarding) { // don't go far from the guarded zone
				return false;
			}
			
			
			// The chest range comes from the active game settings, not from the unit, so it is the
			// same for every unit.
			float chestsDetectRange = CRGameSettingsManager.Current.GetActiveGameSettings().gamePlayerSettings.chestsDetectRange;
			ChestUnit chestUnit = FindPOIUtility.FindClosestChestUnit(unit.ownedByPlayer, unit.GetCenterPosition(), chestsDetectRange);
			if (chestUnit != null) {
				unit.SetTargetUnit(chestUnit);
				unit.StopMoving(false);
				unit.stateManager.GoToState<GoToChest>();
				return true;
			}		
		}
		
		return false;
	}
	
	public static bool TryFindingAndAttackingBuildings(LivingUnit unit) 
	{
		// No range is passed here, unlike the turret and chest searches.
		BuildingUnit buildingUnit = FindPOIUtility.FindClosestEnemyBuildingUnit(unit.ownedByPlayer, unit.GetCenterPosition());
		if (buildingUnit != null)
		{
			unit.SetTargetUnit(buildingUnit);
			unit.StopMoving(false);
			unit.stateManager.GoToState<AttackingEnemy>();
			return true;
		}
		
		return false;
	}
	
	public static bool TryFindingAndGuardingZone(LivingUnit unit) {
		
		GuardZone guardZone = null;
		// Only a ranged unit that is not already guarding and passes CanGuard looks for a zone;
		// otherwise guardZone stays null and false is returned.
		if ( ! unit.IsGuarding  &&  unit.CanGuard()   &&   unit.isRanged) {
			guardZone = FindPOIUtility.FindUnguardedGuardZoneStraightAhead(unit.ownedByPlayer, unit.GetCenterPosition());
		}
		
		if (guardZone != null) {
			unit.ReserveGuardZone(guardZone);
			unit.stateManager.GoToState<GoToGuardZone>();
			return true;
		}
		
		return false;
	}
	
	
	public static bool TryFindingAndAttackingEnemy(LivingUnit unit, bool onlyUnitsOnThreatTable = false)
	{
		if(!unit.ignoreOtherLivingUnits)
		{
			UnitBase unitToAttack = null;
			
			
			//  *** threat table
			UnitBase unitFromThreatTable = unit.GetHighestThreat();
			// The top threat wins only if it is alive and is not already the current target. If
			// the top threat is already the target, the proximity search runs instead, or nothing
			// happens when onlyUnitsOnThreatTable is true.
			if (unitFromThreatTable != null  &&  unitFromThreatTable != unit.targetUnit  &&  ! unitFromThreatTable.IsKilled)
			{
				unitToAttack = unitFromThreatTable;
			}
			
			//set bool to true if aggro from threat table cannot be overrided by killable enemy units
			else if ( ! onlyUnitsOnThreatTable) {
				
				// *** non-threat table
				unitToAttack = FindPOIUtility.FindClosestOrHighestPriorityAliveEnemy(unit.ownedByPlayer, unit.GetCenterPosition(), unit.EnemyDetectRange, unit.attackPriority, unit.GetCollider());
			}
	
			if (unitToAttack != null)
			{
				unit.SetTargetUnit(unitToAttack);
				unit.StopMoving(false);
				unit.stateManager.GoToState<AttackingEnemy>();
			}
	
			// True only when a new target was set and the unit switched to AttackingEnemy.
			return unitToAttack != null;	
		}			
		else
		{
			return false;
		}
	}
}
