/*
 * Decides, on a cooldown, how the AI player reacts to threats. It tries in turn to counter an
 * enemy demolition unit, to defend a building under attack, and to reinforce zones where the enemy
 * outweighs the player. The constructor builds a combat pool without peasants, a second pool that
 * also drops demolition units for counters, and the combos, and subscribes to the brain's unit
 * deaths, which Destroy undoes. Countered demolition units are tracked so each is answered once,
 * and are forgotten when they die. Units are queued through GameManager and spawned at a point in
 * the target zone.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceAction : CRBTAction {
    /// <summary>
    /// Seconds between defence decisions per smartness; High reacts every second, Low every 10.
    /// </summary>
    private const float LOW_COOLDOWN = 10f;
	private const float MEDIUM_COOLDOWN = 3f;
	private const float HIGH_COOLDOWN = 1f;

    private const string COOLDOWN_NAME = " defenceCooldown";
    /// <summary>
    /// Enemy demolition units that already had a counter spawned; entries leave the list in
    /// OnUnitDied.
    /// </summary>
    private List<LivingUnit> _demoUnitsAlreadyDealtWith = new List<LivingUnit>();
    private List<SelectedUnit> _playerSelectedUnits = new List<SelectedUnit>();
    private List<SelectedUnit> _playerSelectedCombatUnits = new List<SelectedUnit>();
    private List<SelectedUnit> _playerSelectedCombatUnitsWithoutDemo = new List<SelectedUnit>();
    private List<UnitCombo> _playerUnitCombos = new List<UnitCombo>();
    /// <summary>
    /// Weighted coin deciding on each turn whether to try countering a demolition unit.
    /// </summary>
    private RandomizeMachine _tryToDefendDemoChance = new RandomizeMachine();
	
	public DefenceAction(Player player, AIBrain brain) {
		_player = player;
		_brain = brain;

        _playerSelectedUnits = new List<SelectedUnit>(_player.SelectedUnits);
        _playerSelectedCombatUnitsWithoutDemo = new List<SelectedUnit>();

        foreach (SelectedUnit su in _playerSelectedUnits) {
            if (su.unitType != UnitType.Peasant) {
                _playerSelectedCombatUnits.Add(su);
                if (su.unitType != UnitType.Demolition) {
                    _playerSelectedCombatUnitsWithoutDemo.Add(su);
                }
            }
        }
        
        _playerUnitCombos = AIUtility.GetUnitCombinations(_playerSelectedCombatUnits);

        // Weights true by defendDemoChance and false by the remainder; e.g. 0.7 gives a 70% chance
        // to try a counter.
        _tryToDefendDemoChance.AddRandomObject(true, _brain.AISetting.defendDemoChance);
        _tryToDefendDemoChance.AddRandomObject(false, 1f - _brain.AISetting.defendDemoChance);

        _brain.ResetCooldown(COOLDOWN_NAME);

        //check on death to see if any demo played agaisnt is destroyed
        _brain.UnitDied += OnUnitDied;
	}

    /// <summary>
    /// Unsubscribes before the base cleanup so the brain's UnitDied event no longer holds this
    /// action.
    /// </summary>
    public override void Destroy () {
        _brain.UnitDied -= OnUnitDied;
        base.Destroy ();
    }

    private void OnUnitDied (UnitBase unit, UnitBase killedBy) {
        // The exact-type comparison matches only objects whose runtime type is LivingUnit itself,
        // not subclasses of it.
        if (unit.GetType() == typeof (LivingUnit)) {
            LivingUnit livingUnit = (LivingUnit) unit;
            if (_demoUnitsAlreadyDealtWith.Contains(livingUnit)) {
                _demoUnitsAlreadyDealtWith.Remove(livingUnit);
            }
        }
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

	/// <summary>
	/// Rerolls smartness and restarts the timer once the cooldown elapses, then stops at the first
	/// path that succeeds. The last path also reports success when no zone needs help, so Failure
	/// comes only from a cooldown still running or a zone that could not be reinforced.
	/// </summary>
	public override ReturnStatus Execute() {
        float time = _brain.GetTimeSinceCooldownStart(COOLDOWN_NAME);
        if (time >= _cooldown) {
            AISmartness smartness = AIUtility.GetSmartnessRandomized(_brain.AISetting.GetDefenceSmartness());
            SetCooldown(smartness);

            if (TryFendOffDemolitionAttack()) {
                SendDebug("D2", (int) Time.time + " " + smartness.ToString() + ":  Fend demo!");
                return ReturnStatus.Success;//continue
            }
            
            if (TryToDefendBase(smartness)) {
                SendDebug("D2", (int) Time.time + " " + smartness.ToString() + ":  Defend base!");                
                return ReturnStatus.Success;//continue
            }

            if (TryToFixUnresolvedZonesIfNeeded(smartness)) {
                return ReturnStatus.Success;
            }
        }

        return ReturnStatus.Failure;
	}

    private bool TryFendOffDemolitionAttack() {
        // Rolls the weighted machine on each call, so a demolition threat may be ignored on one
        // turn and answered on a later one.
        bool tryToCounter = (bool) _tryToDefendDemoChance.GetRandomObject();
        if (tryToCounter) {
            // Only one enemy demolition unit is looked at; if it is dead or already answered,
            // nothing is spawned against demolition this turn.
            LivingUnit enemyDemo = AIUtility.GetUnitFromPlayer(PlayerManager.Current.GetEnemyPlayer(_player), UnitType.Demolition);
            if (enemyDemo != null && !enemyDemo.IsKilled && !_demoUnitsAlreadyDealtWith.Contains(enemyDemo)) {
                // The counter aims at where the enemy demolition unit is heading, or where it
                // stands once it has stopped (its agent then has no target).
                Vector3 enemyDemoPosition = enemyDemo.GetNavmeshAgentTargetPosition();
                if (enemyDemoPosition == VectorUtility.undefined)
                    enemyDemoPosition = enemyDemo.GetCenterPosition();
                bool spawnUnits = false;
                UnitType[] bestCounterUnitTypes;
                // Counter types come only from the pool without demolition units; every type that
                // queues counts, so a partial set still spawns.
                if (AIUtility.TryToGetBestCounterUnitsForUnit(UnitType.Demolition, _playerSelectedCombatUnitsWithoutDemo, out bestCounterUnitTypes)) {
                    foreach (UnitType counterUnitType in bestCounterUnitTypes) {
                        if (GameManager.Current.AddUnitToSpawnQueue(_player, counterUnitType)) {
                            spawnUnits = true;
                        }
                    }
                }

                // With no counter queued, fills the queue with whatever the pool can afford
                // instead.
                if (!spawnUnits) {
                    if (QueueAsManyRandomUnitsThatCanBeAfforded() > 0) {
                        spawnUnits = true;
                    }
                }

                if (spawnUnits) {
                    // Spawns in the zone of the demolition unit's destination, level with it on z,
                    // and records the unit so it is not countered again while alive.
                    int enemyDemoZone = AIUtility.GetZoneFromVectorPosition(enemyDemoPosition, _brain.DifficultySetting.GetActiveMapZones().Length);
                    Vector3 spawnPoint = AIUtility.GetSpawnPointInZone(_player, enemyDemoZone, 0f, _brain.DifficultySetting.GetActiveMapZones().Length, true, true);
                    spawnPoint.z = enemyDemoPosition.z;
                    GameManager.Current.SpawnQueuedUnits(_player, spawnPoint);
                    _demoUnitsAlreadyDealtWith.Add(enemyDemo);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Handles at most one building per call: the first whose attackers lead to at least one queued
    /// unit. The attackers' total build cost, read for the enemy player, is raised by 20% as the
    /// target. For example, attackers worth 50 give 60, and random combat units are queued until
    /// their points reach 60 or the queue rejects one.
    /// </summary>
    private bool TryToDefendBase(AISmartness smartness) {
        List<BuildingUnit> buildingsUnderAttack = AIUtility.GetBuildingsUnderAttackForPlayer(_player);
        foreach (BuildingUnit building in buildingsUnderAttack) {
            bool fixedZone = false;
            List<LivingUnit> unitsAttackingBuilding = AIUtility.GetUnitsAttackingBuilding(building);
            UnitType[] unitTypesAttackingBuilding = new UnitType[unitsAttackingBuilding.Count];
            for (int i = 0; i < unitsAttackingBuilding.Count; i++) {
                unitTypesAttackingBuilding[i] = unitsAttackingBuilding[i].unitType;
            }
            if (unitTypesAttackingBuilding.Length > 0) {
                float totalCostOfAttackingUnits = AIUtility.GetUnitBuildCostPointsForUnits(PlayerManager.Current.GetEnemyPlayer(_player), unitTypesAttackingBuilding);
                totalCostOfAttackingUnits *= 1.2f; //add an extra 20% increase
                // All three smartness levels share the same branch, so smartness does not change
                // how a base is defended.
                switch (smartness) {
                    case AISmartness.Low:
                    case AISmartness.Medium:
                    case AISmartness.High:
                        float unitCostPoints = 0f;
                        UnitType randomUnit = AIUtility.GetRandomCombatUnitForPlayer(_player, true);
                        while (GameManager.Current.AddUnitToSpawnQueue(_player, randomUnit)) {
                            unitCostPoints += AIUtility.GetUnitBuildCostPointsForUnit(randomUnit); 
                            // Set on the first queued unit, so the units spawn even when the queue
                            // runs out before reaching the target cost.
                            fixedZone = true;
                            if (unitCostPoints >= totalCostOfAttackingUnits) {
                                break;
                            }
                            randomUnit = AIUtility.GetRandomCombatUnitForPlayer(_player, true);
                        }
                        break;
                }

                if (fixedZone) {
                    // The defenders spawn in the zone of the first attacker in the list.
                    int zoneToDefend = AIUtility.GetZoneFromVectorPosition(unitsAttackingBuilding[0].GetCenterPosition(), _brain.DifficultySetting.GetActiveMapZones().Length);
                    Vector3 spawnPos = AIUtility.GetSpawnPointInZone(_player, zoneToDefend, 0f, _brain.DifficultySetting.GetActiveMapZones().Length, true, true);
                    GameManager.Current.SpawnQueuedUnits(_player, spawnPos);
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// extra is 0.3 for every smartness level. The utility returns one entry per zone, -1 for zones
    /// that need no help, so index i is the zone number. The first zone that cannot be reinforced
    /// ends the call with false, leaving later zones for the next turn; with nothing to fix the
    /// result is true.
    /// </summary>
    private bool TryToFixUnresolvedZonesIfNeeded(AISmartness smartness) {
        float extra = 0.3f;
        switch (smartness) {
            case AISmartness.Low:
                break;
            case AISmartness.Medium:
                extra = 0.3f;
                break;
            case AISmartness.High:
                extra = 0.3f;
                break;
        }
        int[] unresolvedZones = AIUtility.GetZonesUnderAttackAndWithoutEnoughUnitBuildPointsForPlayer(_player, extra, _brain.DifficultySetting.GetActiveMapZones().Length);
        for (int i = 0; i < unresolvedZones.Length; i++) {
            if (unresolvedZones[i] != -1) {
                // Low spawns random units, Medium tries a matching combo and falls back to random
                // units, High tries only a combo.
                switch (smartness) {
                    case AISmartness.Low:
                        if (!SpawnRandomUnitsToDefendZone(i)) {
                            return false;
                        }
                        SendDebug("D2", (int) Time.time + " " + smartness.ToString() + ":  Fix unresolved: " + i);
                        break;
                    case AISmartness.Medium:
                        if (!SpawnComboCheapestMatchingComboUnitToDefendZone(i, true)) {
                            return false;
                        }
                        SendDebug("D2", (int) Time.time + " " + smartness.ToString() + ":  Fix unresolved: " + i);
                        break;
                    case AISmartness.High:
                        if (!SpawnComboCheapestMatchingComboUnitToDefendZone(i, false)) {
                            return false;
                        }
                        SendDebug("D2", (int) Time.time + " " + smartness.ToString() + ":  Fix unresolved: " + i);
                        break;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Queues the best counter types for the given units, taken from the pool without demolition
    /// units, and returns how many were queued; a rejected type clears the out flag but the
    /// remaining types are still tried.
    /// </summary>
    private int AddUnitsBasedOnUnitsToCounter(List<LivingUnit> unitsToBeCountered, out bool managedToAddAllOffTheCounterUnits) {
        int numUnitsToAdded = 0;

        List<UnitType> betterDefenceUnitTypes = AIUtility.GetBestCounterUnitsForUnits(unitsToBeCountered, _playerSelectedCombatUnitsWithoutDemo);

        managedToAddAllOffTheCounterUnits = true;
        foreach (UnitType betterDefenceUnitType in betterDefenceUnitTypes) {
            if (GameManager.Current.AddUnitToSpawnQueue(_player, betterDefenceUnitType)) {
                numUnitsToAdded++;
            } else {
                 managedToAddAllOffTheCounterUnits = false;
            }
        }
        return numUnitsToAdded;
    }

    /// <summary>
    /// Goes through the pool in list order rather than at random, queuing each type again on every
    /// pass; a type is marked tried once the queue rejects it. The loop ends only when every type
    /// has been rejected once, so it relies on the queue eventually refusing each type. An empty
    /// pool returns 0 at once.
    /// </summary>
    private int QueueAsManyRandomUnitsThatCanBeAfforded() {
        int numUnitsToAdded = 0;

        bool[] unitIndexesTried = new bool[_playerSelectedCombatUnitsWithoutDemo.Count];
        for (int i = 0; i < unitIndexesTried.Length; i++) {
            unitIndexesTried[i] = false;
        }
        while(!HaveWeTriedAllUnits(unitIndexesTried)) {
            for (int i = 0; i < _playerSelectedCombatUnitsWithoutDemo.Count; i++) {
                if (!unitIndexesTried[i]) {
                    if (GameManager.Current.AddUnitToSpawnQueue(_player, _playerSelectedCombatUnitsWithoutDemo[i].unitType)) {
                        numUnitsToAdded++;
                    } else {
                        unitIndexesTried[i] = true;
                    }
                }
            }
        }

        return numUnitsToAdded;
    }

    /// <summary>
    /// Returns true for an empty array, which ends the loop above at once when the pool is empty.
    /// </summary>
    private bool HaveWeTriedAllUnits(bool[] unitIndexesTried) {
        foreach (bool hasUnitBeenTried in unitIndexesTried) {
            if (!hasUnitBeenTried) {
                return false;
            }
        }
        return true;
    }

    
	/// <summary>
	/// Keeps queuing random combat units until the cost of the whole spawn queue reaches the
	/// enemy's combat build-cost points in the zone; e.g. 40 against 35 succeeds. The units spawn
	/// in the available zone closest to the threatened one; if the queue rejects a unit first,
	/// nothing spawns and false is returned.
	/// </summary>
	private bool SpawnRandomUnitsToDefendZone(int zone) {
		int zoneToSpawn = AIUtility.GetClosestAvailableZoneFromZone(_player, zone, _brain.DifficultySetting.GetActiveMapZones());
		
		bool fixedZone = false;
		
		while (GameManager.Current.AddUnitToSpawnQueue(_player, AIUtility.GetRandomCombatUnitForPlayer(_player, true))) {
            int currentUnitCost = AIUtility.GetUnitBuildCostPointsForUnits(_player, UnitManager.Current.GetUnitsSpawnQueueForPlayer(_player));
            // Both sides are recomputed after every unit, and the cost is taken over the full
            // spawn queue rather than only the units added in this loop.
            int zoneCostToDefend = AIUtility.GetZoneCombatUnitBuildCostPointsForPlayer(PlayerManager.Current.GetEnemyPlayer(_player), zone, _brain.DifficultySetting.GetActiveMapZones().Length);
            if (currentUnitCost >= zoneCostToDefend) {
                fixedZone = true;
                break;
            }
        }

        if (fixedZone) {
            GameManager.Current.SpawnQueuedUnits(_player, AIUtility.GetSpawnPointInZone(_player, zoneToSpawn, 0.1f, _brain.DifficultySetting.GetActiveMapZones().Length, true, true));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Works on the shortfall in the zone, the enemy's combat points minus the player's; e.g. 40
    /// against 25 asks for a combo near 15 within the floored resources. No shortfall skips the
    /// combo, and a combo that cannot be fully queued is cleared. In both cases the fallback flag
    /// decides between random units and false.
    /// </summary>
    private bool SpawnComboCheapestMatchingComboUnitToDefendZone(int zone, bool fallbackToRandomUnits) {
        int bpForZone = AIUtility.GetZoneCombatUnitBuildCostPointsForPlayer(_player, zone, _brain.DifficultySetting.GetActiveMapZones().Length);
        int enemyBPForZone = AIUtility.GetZoneCombatUnitBuildCostPointsForPlayer(PlayerManager.Current.GetEnemyPlayer(_player), zone, _brain.DifficultySetting.GetActiveMapZones().Length); 
        int bpToAchieve = enemyBPForZone - bpForZone;

        if (bpToAchieve > 0) {
            if (_playerUnitCombos != null) {
                UnitCombo defenceCombo = AIUtility.GetMatchingComboBasedOnUnitBuildCostPoints(bpToAchieve, Mathf.FloorToInt(_player.Resources), _playerUnitCombos);
                if (defenceCombo == null) {
                    SendDebug("D2","No match to def: " + zone);
                }
                if (defenceCombo != null) {
                    SendDebug("D2","Match to def: " + zone);
                    bool managedToQueueAllUnitsInCombo = true;
                    foreach (UnitType defUnit in defenceCombo.allUnitsToSpawnInCombo) {
                        if (!GameManager.Current.AddUnitToSpawnQueue(_player, defUnit)) {
                            managedToQueueAllUnitsInCombo = false;
                            break;
                        }
                    }

                    if (managedToQueueAllUnitsInCombo) {
                        int zoneToSpawn = AIUtility.GetClosestAvailableZoneFromZone(_player, zone, _brain.DifficultySetting.GetActiveMapZones());
                        GameManager.Current.SpawnQueuedUnits(_player, AIUtility.GetSpawnPointInZone(_player, zoneToSpawn, 0.1f, _brain.DifficultySetting.GetActiveMapZones().Length, true, true));
                        return true;
                    } else {
                        GameManager.Current.ClearQueuedUnits(_player);                    
                    }
                }
            }
        }

        if (fallbackToRandomUnits) {
            return SpawnRandomUnitsToDefendZone(zone);
        }

        return false;
    }
}
