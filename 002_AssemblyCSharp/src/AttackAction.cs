/*
 * Decides, on a cooldown, how the AI player sends attacking units. It tries three things in turn:
 * a demolition unit into a zone with no enemy combat units, units against a priority target still
 * standing, and then either random units or a stored unit combination. The constructor copies the
 * player's selected units, drops peasants to get the combat pool, derives the combos from that
 * pool and collects the priority targets in the scene. Every later spawn draws unit types from
 * these lists. Each spawn path queues units through GameManager, then either spawns the queue at a
 * point in a chosen zone or clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackAction : CRBTAction {
	/// <summary>
	/// Seconds between attack decisions per smartness level; a higher level waits less, so a High
	/// AI reconsiders every 5 seconds against 20 for Low.
	/// </summary>
	private const float LOW_COOLDOWN = 20f;
	private const float MEDIUM_COOLDOWN = 10f;
	private const float HIGH_COOLDOWN = 5f;

    private const string COOLDOWN_NAME = "attackCooldown";
    private const int MEDIUM_UBCP_THRESHOLD_BEFORE_RANDOM = 20;
    private const int HIGH_UBCP_THRESHOLD_BEFORE_RANDOM = 15;
    private const int MEDIUM_UBCP_THRESHOLD_BEFORE_COMBO_LEGIT = 10;
    private const int HIGH_UBCP_THRESHOLD_BEFORE_COMBO_LEGIT = 10;

    /// <summary>
    /// Combo picked at random and kept across failed attempts, so the AI keeps saving toward the
    /// same combo until it spawns; it is set back to null only after a successful spawn.
    /// </summary>
    private UnitCombo _lastStoredUnitCombination;
    /// <summary>
    /// Counts failed combo attempts, both for lack of resources and for a failed queue or spawn
    /// position.
    /// </summary>
    private int _numberOfTimesTryingToBuildCombo = 0;
    private bool _hasCombos = false;
    private List<SelectedUnit> _playerSelectedUnits = new List<SelectedUnit>();
    private List<SelectedUnit> _playerSelectedCombatUnits = new List<SelectedUnit>();
    private List<UnitCombo> _playerUnitCombos = new List<UnitCombo>();
    private List<AIPrioTarget> _prioTargets = new List<AIPrioTarget>();
    
    public AttackAction(Player player, AIBrain brain) {
        _player = player;
        _brain = brain;
        
        // The selection is copied into a new list and then filtered, and the combat pool is only
        // filled here in the constructor.
        _playerSelectedUnits = new List<SelectedUnit>(_player.SelectedUnits);
        
        foreach (SelectedUnit su in _playerSelectedUnits) {
            if (su.unitType != UnitType.Peasant) {
                _playerSelectedCombatUnits.Add(su);
            }
        }
        
        // _hasCombos stays false when no combos exist, which sends every later decision down the
        // random-units path whatever the smartness.
        _playerUnitCombos = AIUtility.GetUnitCombinations(_playerSelectedCombatUnits);
        if (_playerUnitCombos.Count > 0) {
            _hasCombos = true;
        }
        
        // Priority targets are gathered once here; targets created later are not picked up, and
        // defeated ones are pruned in Execute.
        AIPrioTarget[] prioTargetsInScene = (AIPrioTarget[]) Object.FindObjectsOfType(typeof (AIPrioTarget));
        _prioTargets.AddRange(prioTargetsInScene);
        
        // Starts the named timer so the first decision waits a full _cooldown, which is the
        // 1-second base value until SetCooldown runs.
        _brain.ResetCooldown(COOLDOWN_NAME);
    }
    
    /// <summary>
    /// Maps the smartness to its cooldown length and restarts the timer; a value outside the three
    /// cases keeps the previous length.
    /// </summary>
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
    /// Runs only once the cooldown has elapsed. The smartness is rerolled and the timer restarted
    /// before any attempt, so a failed attempt still waits a full cooldown before the next try.
    /// Returns Success on the first path that spawns units, Failure otherwise.
    /// </summary>
    public override ReturnStatus Execute() {
        float time = _brain.GetTimeSinceCooldownStart(COOLDOWN_NAME);
        if (time >= _cooldown) {
            AISmartness smartness = AIUtility.GetSmartnessRandomized(_brain.AISetting.GetAttackSmartness());
            SetCooldown(smartness);
           
            if (TryToSendAttackingDemo()) {
                return ReturnStatus.Success;
            }

            if (_prioTargets != null && _prioTargets.Count > 0) {
                AIPrioTarget prioTarget = null;
                // Walks backwards so RemoveAt keeps the remaining indices valid; defeated targets
                // met on the way are dropped, and the last undefeated entry in the list is chosen.
                for (int i = _prioTargets.Count-1; i >= 0; i--) {
                    AIPrioTarget prioTargetTemp = _prioTargets[i];
                    if (!prioTargetTemp.IsPrioTargetDefeated()) {
                        prioTarget = prioTargetTemp;
                        break;
                    } else {
                        _prioTargets.RemoveAt(i);
                    }
                }

                // Once every target is defeated the list is nulled, and the null check above then
                // skips this whole block on later calls.
                if (_prioTargets.Count == 0) {
                    _prioTargets = null;
                }

                if (prioTarget != null) {
                    if (SpawnUnitsToTakeOutPrioTarget(prioTarget)) {
                        return ReturnStatus.Success;
                    }
                }
            }
            
            // Low smartness, or a pool with no combos, spawns random units in a random zone;
            // Medium and High try the stored combo instead and do not fall back to random units
            // when it fails.
            if (smartness == AISmartness.Low || !_hasCombos) {
                if (SpawnRandomUnits(false)) {
                    SendDebug("A2", "Smartness: " + smartness + ", Rnd");
                    return ReturnStatus.Success;
                }
            } else if (smartness == AISmartness.Medium || smartness == AISmartness.High) {
                if (TryToSpawnUnitCombination(smartness)) {
                    SendDebug("A2", "Smartness: " + smartness + ", Combo success");
                    return ReturnStatus.Success;
                }
            }
        }

        return ReturnStatus.Failure;
    }

    /// <summary>
    /// Sends one demolition unit only when it is selected and affordable. The enemy's combat
    /// build-cost points are read per active zone, and the first zone at zero or below is used; the
    /// unit spawns in the available zone closest to it. If queuing fails for a zone, the next zone
    /// is tried.
    /// </summary>
    private bool TryToSendAttackingDemo() {
        if (AppManager.Current.IsUnitSelected(UnitType.Demolition, _playerSelectedCombatUnits) && _player.Resources >= UnitManager.Current.GetUnitBuildCost(UnitType.Demolition) ) {
            int[] bps = AIUtility.GetZonesCombatUnitBuildCostPointsForPlayer(PlayerManager.Current.GetEnemyPlayer(_player), _brain.DifficultySetting.GetActiveMapZones().Length);
            for (int i = 0; i < bps.Length; i++) {
                int bp = bps[i];
                if (bp <= 0) {
                    if (GameManager.Current.AddUnitToSpawnQueue(_player, UnitType.Demolition)) {
                        int spawnZone = AIUtility.GetClosestAvailableZoneFromZone(_player, i, _brain.DifficultySetting.GetActiveMapZones());
                        Vector3 spawnPos = AIUtility.GetSpawnPointInZone(_player, spawnZone, 0.1f, _brain.DifficultySetting.GetActiveMapZones().Length, true, true);
                        GameManager.Current.SpawnQueuedUnits(_player, spawnPos);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private bool TryToSpawnUnitCombination(AISmartness smartness) {
        if (_lastStoredUnitCombination == null) {
            StoreUnitCombination();
        }

        if (_lastStoredUnitCombination != null) {
            // The combo must cost strictly less than the current resources; e.g. a combo costing
            // 30 with 30 resources is skipped and counted as a failed try.
            if (AIUtility.GetUnitBuildCostPointsForUnits(_player, _lastStoredUnitCombination.allUnitsToSpawnInCombo) < _player.Resources) {
                bool allQueued = true;
                // Queuing stops at the first unit that cannot be added; the partly filled queue is
                // cleared below.
                foreach (UnitType unitType in _lastStoredUnitCombination.allUnitsToSpawnInCombo) {
                    if (!GameManager.Current.AddUnitToSpawnQueue(_player, unitType)) {
                        allQueued = false;
                        break;
                    }
                }

                Vector3 attackPosition = Vector3.zero;
                // Spawns only if every unit was queued and a zone was found; otherwise the queue
                // is emptied so no partial combo spawns, and the stored combo is kept for the next
                // try.
                if (allQueued && TryToGetSpawnPosition(smartness, out attackPosition)) {
                    GameManager.Current.SpawnQueuedUnits(_player, attackPosition);
                    _lastStoredUnitCombination = null;
                    return true;
                } else {
                    GameManager.Current.ClearQueuedUnits(_player);
                    _numberOfTimesTryingToBuildCombo++;
                }
            } else {
                _numberOfTimesTryingToBuildCombo++;
            }
        }
        return false;
    }

    /// <summary>
    /// Medium aims at the zone with the least build-cost advantage for the player, High at the one
    /// with the most, Low at a random available zone; each is then moved to the closest available
    /// zone. A result of -1 means no zone, giving false and Vector3.zero.
    /// </summary>
    private bool TryToGetSpawnPosition(AISmartness smartness, out Vector3 spawnPosition) {
        int zoneToCheck = -1;
        int spawnZone = -1;
        switch (smartness) {
            case AISmartness.Low:
                zoneToCheck = AIUtility.GetRandomAvailableZone(_player, _brain.DifficultySetting.GetActiveMapZones());
                spawnZone = AIUtility.GetClosestAvailableZoneFromZone(_player, zoneToCheck, _brain.DifficultySetting.GetActiveMapZones());
                break;
            case AISmartness.Medium:
                zoneToCheck = AIUtility.GetZoneWithLeastUnitBuildCostPointsAdvantageForPlayer(_player, _brain.DifficultySetting.GetActiveMapZones().Length);
                spawnZone = AIUtility.GetClosestAvailableZoneFromZone(_player, zoneToCheck, _brain.DifficultySetting.GetActiveMapZones());
                break;
            case AISmartness.High:
                zoneToCheck = AIUtility.GetZoneWithMostUnitBuildCostPointsAdvantageForPlayer(_player, _brain.DifficultySetting.GetActiveMapZones().Length);
                spawnZone = AIUtility.GetClosestAvailableZoneFromZone(_player, zoneToCheck, _brain.DifficultySetting.GetActiveMapZones());
                break;
        }

        if (spawnZone != -1) {
            spawnPosition = AIUtility.GetSpawnPointInZone(_player, spawnZone, 0.1f, _brain.DifficultySetting.GetActiveMapZones().Length, true, true);
            return true;
        }
        spawnPosition = Vector3.zero;
        return false;
    }

    
    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so any index from 0 to Count-1 can be
    /// chosen; with no combos the stored combo stays null.
    /// </summary>
    private void StoreUnitCombination() {
        if (_playerUnitCombos.Count > 0) {
            _lastStoredUnitCombination = _playerUnitCombos[Random.Range(0, _playerUnitCombos.Count)];
        }
    }
    
    /// <summary>
    /// The count check runs before each queue, so with maxSpawns 3 the loop can queue up to four
    /// units, fewer when queuing fails or the combat pool is empty.
    /// </summary>
    private bool SpawnUnitsToTakeOutPrioTarget(AIPrioTarget prioTarget) {
        UnitType unitToSpawn = UnitType.Footman;
        int numSpawned = 0;
        int maxSpawns = 3;
        while (TryToGetRandomCombatUnit(out unitToSpawn) && numSpawned <= maxSpawns) {
            if (GameManager.Current.AddUnitToSpawnQueue(_player, unitToSpawn)) {
                numSpawned++;
            } else {
                break;
            }
        }

        if (numSpawned > 0) {
            UnitBase unit = prioTarget.prioTarget;
            
            if (unit != null) {
                int availableZones = _brain.DifficultySetting.GetActiveMapZones().Length;
                // Spawns in the zone containing the target, then sets the spawn point's z to the
                // target's own z so the units appear level with it.
                int enemyZone = AIUtility.GetZoneFromVectorPosition(unit.GetCenterPosition(), availableZones);
                Vector3 spawnPos = AIUtility.GetSpawnPointInZone(_player, enemyZone, 0.1f, availableZones, true, true);
                spawnPos.z = unit.GetCenterPosition().z;
                GameManager.Current.SpawnQueuedUnits(_player, spawnPos);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Queues random combat units until the queue rejects one. A batch worth 10 build points or
    /// less is cleared and counts as failure; e.g. two units costing 5 each total 10 and are
    /// dropped. An empty combat pool queues nothing and also fails.
    /// </summary>
    private bool SpawnRandomUnits(bool spawnInZoneWithMostAdvantage) {
        int numSpawned = 0;
        UnitType unitToSpawn = UnitType.Footman;
        int totalBuildPoints = 0;
        while (TryToGetRandomCombatUnit(out unitToSpawn)) {
            if (GameManager.Current.AddUnitToSpawnQueue(_player, unitToSpawn)) {
                totalBuildPoints += UnitManager.Current.GetUnitBuildCost(unitToSpawn);
                numSpawned++;
            } else {
                break;
            }
        }

        if (totalBuildPoints <= 10) {
            GameManager.Current.ClearQueuedUnits(_player);
            return false;
        }

        int zoneToSpawn = AIUtility.GetRandomAvailableZone(_player, _brain.DifficultySetting.GetActiveMapZones());
        if (spawnInZoneWithMostAdvantage) {
            zoneToSpawn = AIUtility.GetZoneWithMostUnitBuildCostPointsAdvantageForPlayer(_player, _brain.DifficultySetting.GetActiveMapZones().Length);
        }
        GameManager.Current.SpawnQueuedUnits(_player, AIUtility.GetSpawnPointInZone(_player, zoneToSpawn, 0.1f, _brain.DifficultySetting.GetActiveMapZones().Length, true, true));
        return true;
    }
    
    /// <summary>
    /// Picks a uniformly random entry from the combat pool; when the pool is empty it returns false
    /// with Footman in the out value.
    /// </summary>
    private bool TryToGetRandomCombatUnit(out UnitType unitToSpawn) {
        if (_playerSelectedCombatUnits.Count > 0) {
            unitToSpawn = _playerSelectedCombatUnits[Random.Range(0, _playerSelectedCombatUnits.Count)].unitType;
            return true;
        }
        unitToSpawn = UnitType.Footman;
        return false;
    }
}
