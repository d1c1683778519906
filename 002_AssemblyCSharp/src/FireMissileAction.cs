/*
 * Decides, on a cooldown, whether and where the AI fires its missile. It fires only while its
 * missile tower stands, the missile is off cooldown and the enemy has units. Smartness picks the
 * aim error, the priority list of unit types and the targeting style: aiming at one random unit or
 * at the position with the most enemy units. Only enemy units inside the missile zone count as
 * targets.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireMissileAction : CRBTAction {
	private const float LOW_COOLDOWN = 20f;
	private const float MEDIUM_COOLDOWN = 10f;
	private const float HIGH_COOLDOWN = 5f;
    
    private const string COOLDOWN_NAME = "missileActionCooldown";

    /// <summary>
    /// Low has no priority types, so it always falls back to a random unit in range; the Medium and
    /// High lists differ only in whether peasants or archers come first.
    /// </summary>
    private UnitType[] LOW_PRIORITY_LIST = new UnitType[0];
    private UnitType[] MEDIUM_PRIORITY_LIST = new UnitType[] { UnitType.Peasant, UnitType.Archer, UnitType.Wizard, UnitType.Warlock };
	private UnitType[] HIGH_PRIORITY_LIST = new UnitType[] { UnitType.Archer, UnitType.Peasant, UnitType.Wizard, UnitType.Warlock };

    /// <summary>
    /// Largest random offset added to the aim point, so the aim can stray up to 1.5 for Low against
    /// 0.5 for High.
    /// </summary>
    private const float LOW_MAX_MISS_OFFSET = 1.5f;
    private const float MEDIUM_MAX_MISS_OFFSET = 1f;
    private const float HIGH_MAX_MISS_OFFSET = 0.5f;
    
    public FireMissileAction(Player player, AIBrain brain) {
        _player = player;
        _brain = brain;
        _brain.ResetCooldown(COOLDOWN_NAME);
    }

    public void SetCooldown(AISmartness smartness) {
        switch (smartness) {
            case AISmartness.Low:
                _cooldown = LOW_COOLDOWN;
                break;
            case AISmartness.Medium:
                _cooldown = MEDIUM_COOLDOWN;
                break;
            case AISmartness.High:
                _cooldown = HIGH_COOLDOWN;
                break;
        }

        _brain.ResetCooldown(COOLDOWN_NAME);
    }
    
    public override ReturnStatus Execute() {
        float time = _brain.GetTimeSinceCooldownStart(COOLDOWN_NAME);
        // The timer restarts as soon as the cooldown elapses, even when the missile cannot fire,
        // so the next check waits a full cooldown.
        if (time >= _cooldown) {
            AISmartness smartness = AIUtility.GetSmartnessRandomized(_brain.AISetting.GetSuperweaponSmartness());
            SetCooldown(smartness);

            if (!_player.missileTower.IsKilled && SuperWeaponManager.Current.GetSuperWeaponCooldown(SuperWeaponType.Missile, _player.PlayerSide).GetTimeRemaining() <= 0 && UnitManager.Current.GetAmountOfUnitsForPlayer(PlayerManager.Current.GetEnemyPlayer(_player)) > 0) {
                // Low aims at a random target, Medium at the densest spot with a fallback to any
                // unit, High at the densest spot around a priority type with no fallback.
                switch (smartness) {
                    case AISmartness.Low:
                        return ExecuteMissile(LOW_MAX_MISS_OFFSET, LOW_PRIORITY_LIST, true, false);
                    case AISmartness.Medium:
                        return ExecuteMissile(MEDIUM_MAX_MISS_OFFSET, MEDIUM_PRIORITY_LIST, true, true);
                    case AISmartness.High:
                        return ExecuteMissile(HIGH_MAX_MISS_OFFSET, HIGH_PRIORITY_LIST, false, true);
                }
            }
        }
        return ReturnStatus.Failure;
    }

    private ReturnStatus ExecuteMissile(float maxOffset, UnitType[] priorityList, bool fallbackToNonPriorityTargets, bool alwaysFireWhereMostUnits) {
		List<LivingUnit> units = UnitManager.Current.GetSpawnedUnitsForPlayer(PlayerManager.Current.GetEnemyPlayer(_player));
        units = SuperWeaponManager.Current.GetUnitsInsideMissileZone(units);
		if (units.Count > 0) {

			List<UnitType> unitTypesInScene = new List<UnitType>();
			foreach (LivingUnit enemyUnit in units) {
				unitTypesInScene.Add(enemyUnit.unitType);
			}
            
            bool foundPrioTarget = false;
            RandomizeMachine prioTargetMachine = new RandomizeMachine();
            // Only the first priority type present is added before the loop breaks, so the machine
            // holds a single entry and returns that type.
            foreach (UnitType prioTarget in priorityList) {
				if (unitTypesInScene.Contains(prioTarget)) {
                    prioTargetMachine.AddRandomObject(prioTarget, 1f);
                    foundPrioTarget = true;
                    break;
				}
			}

            if (foundPrioTarget) {
                UnitType prioTarget = (UnitType) prioTargetMachine.GetRandomObject();
                if (alwaysFireWhereMostUnits) {  
                    Vector3 missilePosWithMostEnemyUnits;
                    // If no such position is found, the call returns Failure instead of trying a
                    // random unit.
                    if (AIUtility.TryToGetMissilePositionWithMostEnemyUnitsBasedOnPriorityTarget(_player, prioTarget, out missilePosWithMostEnemyUnits)) {
                        Vector3 pos = AIUtility.RandomizeAroundPoint(missilePosWithMostEnemyUnits, maxOffset);
                        GameManager.Current.FireMissileForAI(_player, pos);
                        SendDebug("MI2", "Most, Prio " + prioTarget.ToString());
                        return ReturnStatus.Success;
                    }
                } else {
                    List<LivingUnit> unitsToFire = new List<LivingUnit>();
                    foreach (LivingUnit unit in units) {
                        if (unit.unitType == prioTarget) {
                            unitsToFire.Add(unit);
                        }
                    }
                    // unitsToFire holds at least one unit, since the chosen type was found among
                    // these units, so the index is valid.
                    int randomIndex = Random.Range(0, unitsToFire.Count);

                    LivingUnit targetUnit = (LivingUnit) unitsToFire[randomIndex];
                    Vector3 pos = AIUtility.RandomizeAroundPoint(targetUnit.GetCenterPosition(), maxOffset);
                    GameManager.Current.FireMissileForAI(_player, pos);
                    SendDebug("MI2", "Rnd, Prio " + targetUnit.unitType.ToString());
                    return ReturnStatus.Success;
                }
			} else if (fallbackToNonPriorityTargets) {  
				if (alwaysFireWhereMostUnits) {  
					Vector3 missilePosWithMostEnemyUnits;
					if (AIUtility.TryToGetMissilePositionWithMostEnemyUnits(_player, out missilePosWithMostEnemyUnits)) {
                        Vector3 pos = AIUtility.RandomizeAroundPoint(missilePosWithMostEnemyUnits, maxOffset);
						GameManager.Current.FireMissileForAI(_player, pos);
                        SendDebug("MI2", "Most");
                        return ReturnStatus.Success;
					}
				} else {
					// Random.Range with int bounds never returns units.Count, and units is
					// non-empty here, so the index is valid.
					int randomIndex = Random.Range(0, units.Count);
					
					LivingUnit targetUnit =  (LivingUnit) units[randomIndex];
                    Vector3 pos = AIUtility.RandomizeAroundPoint(targetUnit.GetCenterPosition(), maxOffset);
                    GameManager.Current.FireMissileForAI(_player, pos);
                    SendDebug("MI2", "Rnd");
                    return ReturnStatus.Success;
				}
			}
		}
        return ReturnStatus.Failure;
    }
}
