/*
 * Behaviour-tree action that spawns peasants for an AI player on a cooldown, with the spawn zone
 * chosen by a smartness level drawn from the AI settings at each attempt. The brain keeps two
 * named timers: the spawn interval, reset whenever SetCooldown runs, and the time since the first
 * Execute. The constructor copies the player's selected units, keeps the non-peasant ones, and
 * reads the peasant unit cap from game settings. Execute returns Success only when units were
 * queued and spawned.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnalyzeAndSpawnPeasantAction : CRBTAction
{
	private const float LOW_COOLDOWN = 10f;

	private const float MEDIUM_COOLDOWN = 3f;

	private const float HIGH_COOLDOWN = 1f;

	private const string COOLDOWN_NAME = " peasantBuildInterval";

	private const string ELAPSED_TIME_SINCE_FIRST_EXECUTE_NAME = " elapsedTimeSinceFirstExecute";

	/// <summary>
	/// Peasant cap read from game settings; Execute stops spawning once the player's side has this
	/// many.
	/// </summary>
	private int _maxPeasants;

	private List<SelectedUnit> _playerSelectedUnits = new List<SelectedUnit>();

	/// <summary>
	/// Snapshot of non-peasant selections, used in the High branch to pick a Footman or Archer.
	/// </summary>
	private List<SelectedUnit> _playerSelectedCombatUnits = new List<SelectedUnit>();

	private bool _firstExecute = true;

	/// <summary>
	/// Cleared for good once the first missile window has passed, so the time check stops running.
	/// </summary>
	private bool _checkForWithinMissileTimeFrame = true;

	public AnalyzeAndSpawnPeasantAction(Player player, AIBrain brain)
	{
		_player = player;
		_brain = brain;
		_playerSelectedUnits = new List<SelectedUnit>(_player.SelectedUnits);
		foreach (SelectedUnit playerSelectedUnit in _playerSelectedUnits)
		{
			if (playerSelectedUnit.unitType != UnitType.Peasant)
			{
				_playerSelectedCombatUnits.Add(playerSelectedUnit);
			}
		}
		_brain.ResetCooldown(" peasantBuildInterval");
		_maxPeasants = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(UnitType.Peasant).unitCap;
	}

	/// <summary>
	/// Maps smartness to seconds between attempts (Low 10, Medium 3, High 1) and restarts the
	/// interval timer. An unlisted value leaves the cooldown unchanged but still restarts the
	/// timer.
	/// </summary>
	public void SetCooldown(AISmartness smartness)
	{
		switch (smartness)
		{
		case AISmartness.Low:
			_cooldown = 10f;
			break;
		case AISmartness.Medium:
			_cooldown = 3f;
			break;
		case AISmartness.High:
			_cooldown = 1f;
			break;
		}
		_brain.ResetCooldown(" peasantBuildInterval");
	}

	public override ReturnStatus Execute()
	{
		// Starts the elapsed-time timer on the first call; the missile window is measured from
		// here.
		if (_firstExecute)
		{
			_brain.ResetCooldown(" elapsedTimeSinceFirstExecute");
			_firstExecute = false;
		}
		float timeSinceCooldownStart = _brain.GetTimeSinceCooldownStart(" peasantBuildInterval");
		if (timeSinceCooldownStart >= _cooldown && UnitManager.Current.GetUnitTypeCountForPlayerSide(_player.PlayerSide, UnitType.Peasant) < _maxPeasants)
		{
			// Smartness is redrawn on every attempt that passes the cooldown and cap checks.
			// SetCooldown restarts the timer even when nothing gets spawned afterwards.
			AISmartness smartnessRandomized = AIUtility.GetSmartnessRandomized(_brain.AISetting.GetPeasantSmartness());
			SetCooldown(smartnessRandomized);
			int num = -1;
			int num2 = -1;
			switch (smartnessRandomized)
			{
			case AISmartness.Low:
				// The most-advantaged zone is snapped to an available zone, then snapped again to
				// get the spawn zone.
				num = AIUtility.GetClosestAvailableZoneFromZone(_player, AIUtility.GetZoneWithMostUnitBuildCostPointsAdvantageForPlayer(_player, _brain.DifficultySetting.GetActiveMapZones().Length), _brain.DifficultySetting.GetActiveMapZones());
				num2 = AIUtility.GetClosestAvailableZoneFromZone(_player, num, _brain.DifficultySetting.GetActiveMapZones());
				// Spawning goes ahead if the player has any combat unit, or if the enemy has no
				// combat unit with center x below 0.
				if (num != -1 && (AIUtility.GetAmountOfCombatUnitsForPlayer(_player) != 0 || AIUtility.GetAmountOfCombatUnitsForPlayerOnPlayerSide(PlayerManager.Current.GetEnemyPlayer(_player), PlayerSide.Left) <= 0))
				{
					bool flag = false;
					// The integer overload excludes its maximum, so one to three peasants are
					// queued. Queuing stops early once AddUnitToSpawnQueue returns false.
					int num5 = Random.Range(1, 4);
					for (int j = 0; j < num5 && GameManager.Current.AddUnitToSpawnQueue(_player, UnitType.Peasant); j++)
					{
						flag = true;
					}
					if (flag)
					{
						SendDebug("P2", (int)Time.time + " " + smartnessRandomized.ToString() + ": Most UBCP zone: " + num + " | " + num2);
						GameManager.Current.SpawnQueuedUnits(_player, AIUtility.GetSpawnPointInZone(_player, num2, 0.1f, _brain.DifficultySetting.GetActiveMapZones().Length, true, true));
						return ReturnStatus.Success;
					}
				}
				break;
			case AISmartness.Medium:
				num = GetZoneWithClosestResources();
				num2 = AIUtility.GetClosestAvailableZoneFromZone(_player, num, _brain.DifficultySetting.GetActiveMapZones());
				if (num != -1 && (AIUtility.GetAmountOfCombatUnitsForPlayer(_player) != 0 || AIUtility.GetAmountOfCombatUnitsForPlayerOnPlayerSide(PlayerManager.Current.GetEnemyPlayer(_player), PlayerSide.Left) <= 0))
				{
					bool flag2 = false;
					// Queues peasants until the queue refuses one.
					while (GameManager.Current.AddUnitToSpawnQueue(_player, UnitType.Peasant))
					{
						flag2 = true;
					}
					if (flag2)
					{
						SendDebug("P2", (int)Time.time + " " + smartnessRandomized.ToString() + ":  Closest res zone: " + num + " | " + num2);
						GameManager.Current.SpawnQueuedUnits(_player, AIUtility.GetSpawnPointInZone(_player, num2, 0.1f, _brain.DifficultySetting.GetActiveMapZones().Length, true, true));
						return ReturnStatus.Success;
					}
				}
				break;
			case AISmartness.High:
				num = GetSafestZoneWithResources();
				if (num >= 0)
				{
					num2 = AIUtility.GetClosestAvailableZoneFromZone(_player, num, _brain.DifficultySetting.GetActiveMapZones());
					if (AIUtility.GetAmountOfCombatUnitsForPlayer(_player) != 0 || AIUtility.GetAmountOfCombatUnitsForPlayerOnPlayerSide(PlayerManager.Current.GetEnemyPlayer(_player), PlayerSide.Left) <= 0)
					{
						bool flag3 = false;
						// While the time since the first Execute is below the missile cooldown,
						// this fills the queue with peasants and adds one Footman, or an Archer if
						// no Footman is selected. Outside that window only a single peasant is
						// queued.
						if (_checkForWithinMissileTimeFrame && AreWeWithinTimeForFirstSuperweaponMissile())
						{
							while (GameManager.Current.AddUnitToSpawnQueue(_player, UnitType.Peasant))
							{
								flag3 = true;
							}
							if (AppManager.Current.IsUnitSelected(UnitType.Footman, _playerSelectedCombatUnits))
							{
								GameManager.Current.AddUnitToSpawnQueue(_player, UnitType.Footman);
							}
							else if (AppManager.Current.IsUnitSelected(UnitType.Archer, _playerSelectedCombatUnits))
							{
								GameManager.Current.AddUnitToSpawnQueue(_player, UnitType.Archer);
							}
						}
						else if (GameManager.Current.AddUnitToSpawnQueue(_player, UnitType.Peasant))
						{
							flag3 = true;
						}
						if (flag3)
						{
							SendDebug("P2", (int)Time.time + " " + smartnessRandomized.ToString() + ":  Safest zone: " + num + " | " + num2);
							Vector3 spawnPointInZone = AIUtility.GetSpawnPointInZone(_player, num2, 0.1f, _brain.DifficultySetting.GetActiveMapZones().Length, true, true);
							Resource randomResourceWithinZone = AIUtility.GetRandomResourceWithinZone(_player.PlayerSide, num2, _brain.DifficultySetting.GetActiveMapZones().Length);
							if (randomResourceWithinZone != null)
							{
								// Aligns the spawn z with the first resource found in the spawn
								// zone.
								spawnPointInZone.z = randomResourceWithinZone.GetPosition().z;
							}
							GameManager.Current.SpawnQueuedUnits(_player, spawnPointInZone);
							return ReturnStatus.Success;
						}
					}
				}
				break;
			}
		}
		return ReturnStatus.Failure;
	}

	/// <summary>
	/// Returns true while the elapsed time is below the missile superweapon's cooldown. On the
	/// first false, or when no missile setting exists, it clears the flag so Execute never calls it
	/// again.
	/// </summary>
	private bool AreWeWithinTimeForFirstSuperweaponMissile()
	{
		float timeSinceCooldownStart = _brain.GetTimeSinceCooldownStart(" elapsedTimeSinceFirstExecute");
		SuperWeaponTypeInfo superWeaponSettingForWeapon = CRGameSettingsManager.Current.GetActiveGameSettings().GetSuperWeaponSettingForWeapon(SuperWeaponType.Missile);
		if (superWeaponSettingForWeapon != null && superWeaponSettingForWeapon.coolDown > timeSinceCooldownStart)
		{
			return true;
		}
		_checkForWithinMissileTimeFrame = false;
		return false;
	}

	/// <summary>
	/// Scores each zone that has resources as the player's advantage minus the enemy's advantage.
	/// Since the enemy's advantage is the negation of the player's, the score is twice the
	/// advantage: own 6 against enemy 2 scores 8. The highest score wins, the first zone seeds the
	/// maximum, and -1 means no zone has resources.
	/// </summary>
	public int GetSafestZoneWithResources()
	{
		int[] zonesWithAvailableTreeResources = AIUtility.GetZonesWithAvailableTreeResources(_brain.DifficultySetting.GetActiveMapZones().Length, _player.PlayerSide);
		bool flag = false;
		int num = -100000;
		int result = -1;
		for (int i = 0; i < zonesWithAvailableTreeResources.Length; i++)
		{
			if (zonesWithAvailableTreeResources[i] == 1)
			{
				int num2 = AIUtility.GetZoneCombatUnitBuildCostPointsAdvantageForPlayer(_player, i, _brain.DifficultySetting.GetActiveMapZones().Length);
				int num3 = AIUtility.GetZoneCombatUnitBuildCostPointsAdvantageForPlayer(PlayerManager.Current.GetEnemyPlayer(_player), i, _brain.DifficultySetting.GetActiveMapZones().Length);
				int num4 = num2 - num3;
				if (!flag)
				{
					flag = true;
					num = num4;
					result = i;
				}
				else if (num4 > num)
				{
					num = num4;
					result = i;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Chooses the resource whose x is nearest the home base's x and returns its zone. The result
	/// is -1 if there are no resources or that resource lies outside every band.
	/// </summary>
	public int GetZoneWithClosestResources()
	{
		int result = -1;
		float num = -1f;
		foreach (Resource item in ResourceManager.Current.GetAllResources(_player.PlayerSide))
		{
			float num2 = Mathf.Abs(item.transform.position.x - _player.homeBase.transform.position.x);
			if (num < 0f || num2 < num)
			{
				result = AIUtility.GetZoneFromVectorPosition(item.transform.position, _brain.DifficultySetting.GetActiveMapZones().Length);
				num = num2;
			}
		}
		return result;
	}
}
