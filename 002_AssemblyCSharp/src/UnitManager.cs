/*
 * Tracks, per player, the spawned units, a queue of unit types waiting to spawn, and a last-build
 * timestamp for each selected unit, with one instance reachable through Current. Initialize builds
 * the timestamp records from each player's selected units. AddUnitToSpawnQueue fills a player's
 * queue, and SpawnUnitsInQueueForPlayer turns that queue into units: it lays them out on a circle,
 * marks heroic units, checks cooldown and cap, applies multiplayer handicaps, then clears the
 * queue and schedules availability notices. SpawnUnit creates, names, initializes and registers
 * one unit, and DestroyUnit unregisters and destroys it. Serializable priority records and a
 * lookup table with a fallback priority follow the manager.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UnitManager : MonoBehaviour
{
	public GameObject healthBarPrefab;
	public GameObject levelSymbolPrefab;
	public GameObject buildingHealthBarPrefab;

	//	Each unit has a prefab that contains its model and specific components
	public UnitPrefab[] unitPrefabs;
	/// <summary>
	/// Registry of live unit objects per player, created lazily by GetSpawnedUnitsForPlayer;
	/// SpawnUnit adds to it and DestroyUnit removes from it.
	/// </summary>
	private Dictionary<Player,List<LivingUnit>> _spawnedPlayerUnits;
	/// <summary>
	/// Unit types waiting to spawn per player, emptied at the end of each
	/// SpawnUnitsInQueueForPlayer call that finds an entry.
	/// </summary>
	private Dictionary<Player,List<UnitType>> _playerUnitsSpawnQueue;
	/// <summary>
	/// One record per selected unit holding its last build time; only Initialize fills these lists
	/// with records.
	/// </summary>
	private Dictionary<Player,List<AvailableUnit>> _playerAvailableUnits;
	
	/// <summary>
	/// Next group id handed to a multi-unit batch; Initialize resets it to 0.
	/// </summary>
	private int groupIdIndex = 0;
	
	private CircleSpawner _circleSpawner;
	
	/// <summary>
	/// Next id for units whose prefab id is still -1; Initialize does not reset it, so ids keep
	/// growing across games.
	/// </summary>
	private int spawnId = 0;
	
	static UnitManager _current = null;
	public static UnitManager Current {
		get {
			return _current;
		}
	}
	private bool _unitCapOverriden = false;
	private int _overridenUnitCap = -1;
	
	void Awake()
	{
		// Cleared again in OnDestroy, so Current is null once this object is gone.
		_current = this;
		_spawnedPlayerUnits = new Dictionary<Player, List<LivingUnit>>();
		_playerUnitsSpawnQueue = new Dictionary<Player, List<UnitType>>();
		_playerAvailableUnits = new Dictionary<Player,List<AvailableUnit>>();
		
		_circleSpawner = new CircleSpawner(0.4f,0.4f);
	}
	
	void OnEnable()
	{
		Messenger.AddListener("NotifyGameEnded", OnNotifyGameEnded);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("NotifyGameEnded", OnNotifyGameEnded);
	}
	
	void OnNotifyGameEnded()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Linear search of unitPrefabs; when no entry matches, it logs an error and returns the first
	/// entry's prefab instead.
	/// </summary>
	public GameObject GetPrefabForUnitType(UnitType unitType)
	{
		foreach(UnitPrefab unitPrefab in unitPrefabs)
		{
			if(unitPrefab.unitType == unitType)
			{
				return unitPrefab.prefab;
			}
		}
		Debug.LogError("YOU FOOL! no unit prefab for unit "+unitType.ToString());
		return unitPrefabs[0].prefab;
	}

	/// <summary>
	/// Call this after players have their SelectedUnits and before spawning, since
	/// TryBuildUnitBasedOnCooldown indexes this dictionary directly; the Clear prevents a
	/// duplicate-key exception when it runs again.
	/// </summary>
	public void Initialize()
	{
		groupIdIndex = 0;
		
		_playerAvailableUnits.Clear();

		foreach(Player player in PlayerManager.Current.GetAllPlayers())
		{
			List<AvailableUnit> playerAvailableUnits = new List<AvailableUnit>();
			foreach(SelectedUnit selectedUnit in player.SelectedUnits)
			{
				// Backdating by buildCooldown makes the unit ready at once: with cooldown 5 at
				// Time.time 12, lastBuildTime is 7 and GetUnitCooldownForPlayer gives 5 - (12 - 7)
				// = 0.
				playerAvailableUnits.Add(new AvailableUnit{unit=selectedUnit, lastBuildTime = Time.time - GetUnitTypeInfo(selectedUnit.unitType).buildCooldown});
			}
			_playerAvailableUnits.Add(player,playerAvailableUnits);
		}
	}
	
	/// <summary>
	/// Does nothing for a player who has never had a queue; unitsToSpawnForPlayer is the live queue
	/// list, not a copy.
	/// </summary>
	public void SpawnUnitsInQueueForPlayer(Player player, Player enemyPlayer, Vector3 spawnPosition)
	{
		List<UnitType> unitsToSpawnForPlayer;
		if(_playerUnitsSpawnQueue.TryGetValue(player, out unitsToSpawnForPlayer))
		{
			// -1 marks an ungrouped unit, which is what a single-unit batch keeps.
			int unitGroupId = -1;
			if(unitsToSpawnForPlayer.Count >= 2) // We only create unit groups if we are spawning more than 1 unit
			{
				unitGroupId = groupIdIndex++;
			}

			bool isHeroicUnitSpawned = false;
			
			// Per-slot counts indexed by the position of the type in player.SelectedUnits, sized
			// for five slots.
			int[] spawnedUnitTypeCount = new int[5];
			
			// One offset per queued unit, used in queue order through spawnPointIndex.
			List<Vector2> spawnPoints = _circleSpawner.CalculateSpawnPoints(unitsToSpawnForPlayer.Count);

			int spawnPointIndex = 0;
			List<SelectedUnit> playerSelectedUnits = player.SelectedUnits;
			foreach(UnitType unitType in unitsToSpawnForPlayer)
			{
				LivingUnit unit = null;
				bool heroicUnit = false;
				for(int selectedUnitIndex = 0; selectedUnitIndex < playerSelectedUnits.Count; selectedUnitIndex++)
				{
					if(unitType == playerSelectedUnits[selectedUnitIndex].unitType)
					{
						spawnedUnitTypeCount[selectedUnitIndex]++;
						// Every Nth unit of the same selected type in one batch becomes heroic,
						// with N being heroicUnitSpawnSize. With N = 3, the 3rd and 6th count as
						// heroic. Peasant is never heroic. Counts reset on every call, so
						// heroes never carry over between batches.
						if(spawnedUnitTypeCount[selectedUnitIndex] % CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettings().heroicUnitSpawnSize == 0 && unitType != UnitType.Peasant)
						{
							heroicUnit = true;
							isHeroicUnitSpawned = true;
						}
						break;
					}
				}
				
				// The 2D point's x and y become world x and z around spawnPosition.
				Vector3 spawnPointOffset = spawnPosition + new Vector3(spawnPoints[spawnPointIndex].x,0.0f,spawnPoints[spawnPointIndex].y);
				
				// The cooldown check runs first and stamps lastBuildTime even when the cap then
				// blocks the spawn; a type missing from the available units never spawns.
				if(TryBuildUnitBasedOnCooldown(player, unitType) && !IsUnitCapReached(player, unitType))
				{
					unit = SpawnUnit(unitType, player, enemyPlayer, spawnPointOffset, heroicUnit, unitGroupId);
				}

				// Handicaps apply only outside single-player mode and only to units that actually
				// spawned.
				if((AppManager.Current.activeGameSessionMode != GameSessionMode.SinglePlayer) && (unit != null))
				{
					MultiPlayerOption applicableHandicap = null;
					
					// The side's option is used only when the player's Handicap is at most that
					// option's maxVal; otherwise no handicap applies.
					if(player.PlayerSide == PlayerSide.Left && player.Handicap <= MultiPlayerOptionsManager.Current.GetOptionByType(MultiPlayerOptionsEnums.LeftPlayerHandicap).maxVal)
					{
						applicableHandicap = MultiPlayerOptionsManager.Current.GetOptionByType(MultiPlayerOptionsEnums.LeftPlayerHandicap);
					}
					else if(player.PlayerSide == PlayerSide.Right && player.Handicap <= MultiPlayerOptionsManager.Current.GetOptionByType(MultiPlayerOptionsEnums.RightPlayerHandicap).maxVal)
					{
						applicableHandicap = MultiPlayerOptionsManager.Current.GetOptionByType(MultiPlayerOptionsEnums.RightPlayerHandicap);
					}
					
					if(applicableHandicap != null)
					{
						// CurrentVal 1 passes 75% of MaxHealth and 2 passes 50%, so a 200-health
						// unit gets 150 or 100; any other value applies nothing.
						if(applicableHandicap.CurrentVal == 1f)
						{
							float diff = 0.75f * unit.MaxHealth;
							unit.ApplyHandicap(diff);
						}
						else if(applicableHandicap.CurrentVal == 2f)
						{
							float diff = 0.50f * unit.MaxHealth;
							unit.ApplyHandicap(diff);
						}
					}
				}
				
				spawnPointIndex++;
			}
			
			//Assign Medal To World
			GameAchievementsManager.Current.UnitsTrained(unitsToSpawnForPlayer, player);
			
			PlaySpawnSound(player, unitsToSpawnForPlayer, isHeroicUnitSpawned);
			
			// Must come after PlaySpawnSound, which reads this same list and returns early if it
			// is already empty.
			ClearUnitsInQueueForPlayer(player);
			
			// One delayed availability notice per selected type that appeared in the batch,
			// whether or not any of it spawned.
			for(int selectedUnitIndex = 0; selectedUnitIndex < playerSelectedUnits.Count; selectedUnitIndex++)
			{
				if(spawnedUnitTypeCount[selectedUnitIndex] > 0)
				{
					NotifyWhenUnitIsAvailable(playerSelectedUnits[selectedUnitIndex].unitType, player);
				}
			}
		}
	}
	
	/// <summary>
	/// Raises NotifyUnitAvailable after that type's buildCooldown from the active settings, with
	/// this component passed as host of the delay.
	/// </summary>
	private void NotifyWhenUnitIsAvailable(UnitType unitType, Player player)
	{
		InvokeUtility.RunActionDelayed(() => {
			Messenger<UnitType, Player>.Invoke("NotifyUnitAvailable", unitType, player);
		}, CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(unitType).buildCooldown,this);
	}
	
	/// <summary>
	/// Returns true for any type in the player's available units and records now as its build time;
	/// it does not compare elapsed time with the cooldown itself.
	/// </summary>
	private bool TryBuildUnitBasedOnCooldown(Player player, UnitType unitType)
	{
		List<AvailableUnit> playerAvailableUnits = _playerAvailableUnits[player];
		foreach(AvailableUnit availableUnit in playerAvailableUnits)
		{
			if(availableUnit.unit.unitType == unitType)
			{
				availableUnit.lastBuildTime = Time.time;
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Counts only spawned units of the type against unitCap from the settings, so OverrideUnitCap
	/// has no effect here.
	/// </summary>
	public bool IsUnitCapReached(Player player, UnitType unitType)
	{
		List<LivingUnit> unitsForPlayer = GetSpawnedUnitsForPlayer(player);
		int amountOfUnits = 0;
		foreach(LivingUnit unit in unitsForPlayer)
		{
			if(unit.unitType == unitType)
			{
				amountOfUnits++;
			}
		}
		if(amountOfUnits >= GetUnitTypeInfo(unitType).unitCap)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Adds queued entries of the type to the count: with cap 5, 3 spawned and 2 queued, 5 &gt;= 5
	/// returns true.
	/// </summary>
	public bool IsUnitCapReachedAddingSpawnQueueSize(Player player, UnitType unitType)
	{
		List<LivingUnit> unitsForPlayer = GetSpawnedUnitsForPlayer(player);
		int amountOfUnits = 0;
		foreach(LivingUnit unit in unitsForPlayer)
		{
			if(unit.unitType == unitType)
			{
				amountOfUnits++;
			}
		}
		amountOfUnits += GetUnitsSpawnQueueSizeForPlayer(player, unitType);
		if(amountOfUnits >= GetUnitTypeInfo(unitType).unitCap)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Plays the sound of the selected type with the most entries in the batch; a count must exceed
	/// the current max, so the first type to reach it wins, e.g. A,B,B,A picks B.
	/// </summary>
	private void PlaySpawnSound(Player player, List<UnitType> unitsToSpawnForPlayer, bool isHeroicUnitGroup)
	{
		if(unitsToSpawnForPlayer.Count == 0)
		{
			return;
		}

		int[] amount = new int[5];
		int max = 0;
		int index = 0;
		foreach (UnitType unitType in unitsToSpawnForPlayer)
		{
			for(int j = 0; j < player.SelectedUnits.Count; j++)
			{
				if (unitType == player.SelectedUnits[j].unitType)
				{
					amount[j]++;
					if (amount[j] > max)
					{
						max = amount[j];
						index = j;
					}
					break;
				}
			}
		}

		// When no queued type is among the selected units, index stays 0 and slot 0's type is
		// used.
		UnitType unitTypeToPlaySound = player.SelectedUnits[index].unitType;

		CastleRaidSoundManager.Current.PlayRandomUnitSpawnSound(unitTypeToPlaySound, player.PlayerColor, isHeroicUnitGroup);
	}

	public void AddUnitToSpawnQueue(Player player, UnitType unitType)
	{
		// No cap, cost or duplicate check happens here; the notice follows every add.
		GetUnitsSpawnQueueForPlayer(player).Add(unitType);
		Messenger<UnitType, Player>.Invoke("NotifyUnitAddedToSpawnQueue", unitType, player);
	}
	
	public bool RemoveUnitFromSpawnQueue(Player player, UnitType unitType)
	{
		// Removes only the first matching entry, and the notice fires even when nothing was
		// removed.
		bool removed = GetUnitsSpawnQueueForPlayer(player).Remove(unitType);
		Messenger<UnitType, Player>.Invoke("NotifyUnitRemovedFromSpawnQueue", unitType, player);
		return removed;
	}

	public void ClearUnitsInQueueForPlayer(Player player)
	{
		GetUnitsSpawnQueueForPlayer(player).Clear();
	}

	public int GetUnitBuildCost(UnitType unitType)
	{
		UnitTypeInfo unitInfo = GetUnitTypeInfo(unitType);
		
		return unitInfo.buildCost;
	}

	/// <summary>
	/// Searches the active settings on every call and returns null when the type has no entry.
	/// </summary>
	public UnitTypeInfo GetUnitTypeInfo(UnitType unitType)
	{
		foreach(UnitTypeInfo unitTypeInfo in CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettings().units)
		{
			if(unitTypeInfo.unitType == unitType)
			{
				return unitTypeInfo;
			}
		}
		return null;
	}
	
	public LivingUnit SpawnUnit(UnitType unitType, Player player, Player enemyPlayer, Vector3 position, bool isHeroicUnit = false, int unitGroupId = -1)
	{
		GameAchievementsManager.Current.UnitTrained(unitType, player);
		
		// Only the first building whose bounds contain the position is checked, in the order magic
		// tower, home base, missile tower.
		Bounds boundsMagicTower = player.magicTower.collider.bounds;
		Bounds boundsHomeBase = player.homeBase.collider.bounds;
		Bounds boundsMissileTower = player.missileTower.collider.bounds;
		
		Vector3 finalSpawnPosition = position;
		
		if(boundsMagicTower.Contains(position))
		{
			finalSpawnPosition = OffsetSpawnPositionUntilOutOfBounds(boundsMagicTower,finalSpawnPosition,player);
		}
		else if(boundsHomeBase.Contains(position))
		{
			finalSpawnPosition = OffsetSpawnPositionUntilOutOfBounds(boundsHomeBase,finalSpawnPosition,player);
		}
		else if(boundsMissileTower.Contains(position))
		{
			finalSpawnPosition = OffsetSpawnPositionUntilOutOfBounds(boundsMissileTower,finalSpawnPosition,player);
		}
		
		UnitTypeInfo unitTypeInfo = GetUnitTypeInfo(unitType);
		LivingUnit unit = InstantiateUtility.Instantiate(GetPrefabForUnitType(unitTypeInfo.unitType), true).GetComponent<LivingUnit>();
		unit.transform.position = finalSpawnPosition;
		unit.transform.parent = transform;
		
		// A prefab id of -1 means none was assigned, so the unit takes the next spawnId.
		if(unit.id == -1)
		{
			unit.id = spawnId;
			spawnId++;
		}
		
		unit.unitGroupId = unitGroupId;
		
		// Only non-Peasant heroic units get the [H] tag in their object name.
		if(unitType != UnitType.Peasant)
		{
			if(isHeroicUnit)
			{
				unit.name = unit.unitType + " [H] (" + player.PlayerColor + ") id: " + unit.id + " / Grp id: " + unit.unitGroupId;
			}
			else
			{
				unit.name = unit.unitType + " ("  + player.PlayerColor + ") id: " + unit.id + " / Grp id: " + unit.unitGroupId;
			}
		}
		else
		{
			unit.name = unit.unitType + " (" + player.PlayerColor + ") id: " + unit.id + " / Grp id: " + unit.unitGroupId;
		}
		
		int level = 0;
		foreach(SelectedUnit selectedUnit in player.SelectedUnits)
		{
			if(selectedUnit.unitType == unit.unitType && selectedUnit.unitUpgradeSettings != null)
			{
				level = selectedUnit.unitUpgradeSettings.upgradeLevel;
				break;
			}
		}
		UnitUpgradeSettings unitUpgradeSettings = player.GetUnitUpgradeSettings(unitType);
		// The check is on the exact runtime type, so a unit whose type is neither LivingUnit nor
		// HarvestUnit gets no initialize call here.
		if(unit.GetType() == typeof(LivingUnit))
		{
			unit.InitializeLivingUnit(player, true, unitUpgradeSettings, isHeroicUnit);
		}
		else if(unit.GetType() == typeof(HarvestUnit))
		{
			((HarvestUnit)unit).InitializeHarvestUnit(player, unitUpgradeSettings);
		}
		
		// Registered after initialization and before NotifyUnitSpawned, so listeners already find
		// it in the player's list.
		GetSpawnedUnitsForPlayer(player).Add(unit);
		
		Messenger<LivingUnit,Player>.Invoke("NotifyUnitSpawned",unit, player);
		
		return unit;
	}

	/// <summary>
	/// Steps 0.1 along x, toward +x for the left side and -x for the right, until the point leaves
	/// the bounds; it always moves at least one step, e.g. left side at x 0.95 with max 1.0 ends at
	/// 1.05.
	/// </summary>
	private Vector3 OffsetSpawnPositionUntilOutOfBounds(Bounds bound, Vector3 originalPosition, Player player)
	{
		float xDisplacementSpacing = 0.1f;
		if(player.PlayerSide == PlayerSide.Right)
		{
			xDisplacementSpacing *= -1.0f;
		}

		Vector3 displacedPosition = originalPosition;
		displacedPosition.x += xDisplacementSpacing;

		while(bound.Contains(displacedPosition))
		{
			displacedPosition.x += xDisplacementSpacing;
		}

		return displacedPosition;
	}
	
	public void DestroyUnit(LivingUnit unit)
	{
		// Unregisters before destroying, so the registry holds no destroyed units.
		GetSpawnedUnitsForPlayer(unit.ownedByPlayer).Remove(unit);
		InstantiateUtility.Destroy(unit.gameObject);
	}

	public void DestroyAllUnits()
	{
		foreach(Player player in PlayerManager.Current.GetAllPlayers())
		{
			List<LivingUnit> units = GetSpawnedUnitsForPlayer(player);
			// Iterates backwards because DestroyUnit removes from this same list.
			for(int i=units.Count-1; i>=0; --i)
			{
				DestroyUnit(units[i]);
			}
		}
	}
	
	public int GetUnitsSpawnQueueSizeForPlayer(Player player)
	{
		return GetUnitsSpawnQueueForPlayer(player).Count;
	}
	
	public int GetUnitsSpawnQueueSizeForPlayer(Player player, UnitType unitType)
	{
		int amountInQueue = 0;
		List<UnitType> spawnQueue = GetUnitsSpawnQueueForPlayer(player);
		foreach(UnitType queueUnit in spawnQueue)
		{
			if(queueUnit == unitType)
			{
				amountInQueue++;
			}
		}
		return amountInQueue;
	}
	
	public int GetAmountOfUnitsForPlayer(Player player)
	{
		List<LivingUnit> playerUnits = GetSpawnedUnitsForPlayer(player);
		return playerUnits.Count;
	}
	
	public int GetAmountOfUnitsForPlayer(Player player, UnitType unitType)
	{
		List<LivingUnit> playerUnits = GetSpawnedUnitsForPlayer(player);
		int amountOfUnits = 0;
		foreach(LivingUnit unit in playerUnits)
		{
			if(unit.unitType == unitType)
			{
				amountOfUnits++;
			}
		}
		return amountOfUnits;
	}
	
	public void OverrideUnitCap(int newUnitCap)
	{
		_unitCapOverriden = true;
		_overridenUnitCap = newUnitCap;
	}
	
	public void ResetOverrideUnitCap()
	{
		_unitCapOverriden = false;
		_overridenUnitCap = -1;
	}
	
	/// <summary>
	/// An override replaces the cap for every unit type at once.
	/// </summary>
	public int GetUnitCap(UnitType unitType)
	{
		if(!_unitCapOverriden)
		{
			return GetUnitTypeInfo(unitType).unitCap;
		}
		return _overridenUnitCap;
	}
	
	public float GetUnitCooldownForPlayer(Player player, UnitType unitType)
	{
		List<AvailableUnit> availableUnits = GetAvailableUnitsForPlayer(player);
		foreach(AvailableUnit availableUnit in availableUnits)
		{
			if(availableUnit.unit.unitType == unitType)
			{
				UnitTypeInfo unitInfo = GetUnitTypeInfo(availableUnit.unit.unitType);
				// Remaining time is cooldown minus elapsed, clamped to 0..1000: cooldown 8 built 3
				// seconds ago gives 5; an unknown type logs and returns 1000.
				float cd = unitInfo.buildCooldown - (Time.time - availableUnit.lastBuildTime);
				cd = Mathf.Clamp(cd,0f,1000f);
				return cd;
			}
		}
		Debug.LogError("Tried getting cooldown for a unit not available: "+unitType+", player: "+player.PlayerSide);
		return 1000f;
	}
	
	public List<AvailableUnit> GetAvailableUnitsForPlayer(Player player)
	{
		List<AvailableUnit> availableUnitsForPlayer = null;
		if(!_playerAvailableUnits.TryGetValue(player,out availableUnitsForPlayer))
		{
			availableUnitsForPlayer = new List<AvailableUnit>();
			_playerAvailableUnits.Add(player,availableUnitsForPlayer);
		}
		
		return _playerAvailableUnits[player];
	}
	
	public int GetUnitTypeCountForPlayerSide(PlayerSide playerSide, UnitType unitType)
	{
		Player player = PlayerManager.Current.GetPlayerOnSide(playerSide);
		List<LivingUnit> units = GetSpawnedUnitsForPlayer(player);
		int unitTypeCount = 0;
		foreach(LivingUnit unit in units)
		{
			if(unit.unitType == unitType)
			{
				unitTypeCount++;
			}
		}
		return unitTypeCount;
	}
	
	/// <summary>
	/// Units that are killed but not yet destroyed stay registered, so IsKilled filters them out
	/// across all players.
	/// </summary>
	public List<LivingUnit> GetAllAliveUnits()
	{
		List<LivingUnit> aliveUnits = new List<LivingUnit>();
		
		foreach(var unitList in _spawnedPlayerUnits)
		{
			foreach(var unit in unitList.Value)
			{
				if(!unit.IsKilled)
				{
					aliveUnits.Add(unit);
				}
			}
		}
		
		return aliveUnits;
	}
	
	public List<LivingUnit> GetSpawnedUnitsForPlayer(Player player)
	{
		// A null player gets a fresh unregistered list, so anything added to it is lost.
		if(player == null)
		{
			Debug.LogError("PLAYER IS NULL");
			return new List<LivingUnit>();
		}
		List<LivingUnit> playerUnits = null;
		if(!_spawnedPlayerUnits.TryGetValue(player,out playerUnits))
		{
			playerUnits = new List<LivingUnit>();
			_spawnedPlayerUnits.Add(player,playerUnits);
		}
		
		return _spawnedPlayerUnits[player];
	}
	
	/// <summary>
	/// Adds one entry per non-Peasant unit, so a type appears once for each unit of that type.
	/// </summary>
	public List<UnitType> GetCombatUnitTypesForPlayer(Player player)
	{
		List<LivingUnit> playerUnits = GetSpawnedUnitsForPlayer(player);
		
		List<UnitType> uniqueUnitTypes = new List<UnitType>();
		
		foreach(LivingUnit unit in playerUnits)
		{
			if(unit.unitType != UnitType.Peasant)
			{
				uniqueUnitTypes.Add(unit.unitType);
			}
		}
		
		return uniqueUnitTypes;
	}
	
	public List<UnitType> GetUnitsSpawnQueueForPlayer(Player player)
	{
		List<UnitType> playerUnitQueue = null;
		if(!_playerUnitsSpawnQueue.TryGetValue(player, out playerUnitQueue))
		{
			playerUnitQueue = new List<UnitType>();
			_playerUnitsSpawnQueue.Add(player, playerUnitQueue);
		}
		
		return _playerUnitsSpawnQueue[player];
	}
	
	void OnDestroy()
	{
		CancelInvoke();
		StopAllCoroutines();
		_current = null;
	}
}

/// <summary>
/// Pairs a unit type with a priority that defaults to 100.
/// </summary>
[System.Serializable]
public class UnitPriority
{
	public UnitType unitType;
	public int priority = 100;
	
	public UnitPriority()
	{
	}
	
	public UnitPriority(UnitType unitType, int priority)
	{
		this.unitType = unitType;
		this.priority = priority;
	}
}

[System.Serializable]
public class UnitPriorityTable
{
	public UnitPriority[] unitPriorities;
	public int defaultPriority = 100;
	
	public UnitPriorityTable()
	{
	}
	
	/// <summary>
	/// Returns the first matching entry's priority, or defaultPriority when none matches.
	/// </summary>
	public int GetUnitPriority(UnitType unitType)
	{
		foreach(UnitPriority unitPriority in unitPriorities)
		{
			if(unitType == unitPriority.unitType)
			{
				return unitPriority.priority;
			}
		}
		return defaultPriority;
	}
}
