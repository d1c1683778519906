/*
 * Holds serializable tuning data for levels, difficulty modes, units, upgrades, superweapons,
 * turrets and player settings, and converts each of them to and from a Hashtable with string keys.
 * Each class implements Hashtableable: Deserialize reads its keys into fields through
 * SerializationHelpers, and Serialize writes the same keys back, with enums stored by their
 * ToString names. Nested data is handled by delegation: LevelSetting holds LevelDifficultySetting
 * entries, SuperweaponSettings holds SuperWeaponTypeInfo entries, and GamePlayerSettings holds one
 * TurretSettingsInfo. Some settings stay as text until asked for, and are then decoded into int
 * arrays or SelectedUnitSetting lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings for one Level. The difficulty-specific parts sit in difficultySettings, and the rest
/// are shared values for resource regeneration, spawning, chests, challenges and the dragon.
/// </summary>
[System.Serializable]
public class LevelSetting : Hashtableable
{
	public Level level;
	/// <summary>
	/// Written as a list under "difficultySettings" and rebuilt by DeserializeList, so each element
	/// goes through its own Serialize and Deserialize.
	/// </summary>
	public LevelDifficultySetting[] difficultySettings;
	public float regenAmount;
	public float regenTime;
	public float spawnMinTime;
	public float spawnMaxTime;
	public int spawnClusterSize;
	public int spawnMaxResourceItems;
	public float resourceAvailableHarvestAmount;
	
	public float chestSpawnMinTime = 60f;
	public float chestSpawnMaxTime = 120f;
	public int maxNumberOfChests = 2;
	/// <summary>
	/// Kept as one string so it serializes as a plain value. GetChestSpawnChance turns it into ints
	/// only when it is asked for.
	/// </summary>
	public string chestSpawnChance = "1,1,1,1";
	
	public bool leftSideFlippedTowerPositions;
	public bool rightSideFlippedTowerPositions;
	
	public float timeChallengeTimeLimit = 300f;
	/// <summary>
	/// Each entry is a two-character code, a unit letter followed by an upgrade digit, and
	/// GetUnitChallengeSetup decodes it. An entry "A2" becomes an Archer at upgrade level 2.
	/// </summary>
	public string unitChallengeSetup = "P0,F0,A0,K0";

	public bool useDragon = false;
	public bool useChests = false;

	//dragon settings
	public int dragonExplosionsPerRun = 5;
	public float dragonExplosionRadius = 1.5f;
	public float dragonExplosionMinDamage = 20f;
	public float dragonExplosionMaxDamage= 40f;
	
	public int dragonMinDelayBetweenDragon = 90;
	public int dragonMaxDelayBetweenDragon = 400;

	/// <summary>
	/// Parses chestSpawnChance again on every call, so a change to the string shows up on the next
	/// call without any refresh.
	/// </summary>
	public int[] GetChestSpawnChance()
	{
		return SerializationHelpers.GetItemDataArrayFromString<int>(chestSpawnChance);
	}

	/// <summary>
	/// Reads every key that Serialize writes. The key strings must match exactly in both methods or
	/// a value will not survive a round trip.
	/// </summary>
	public void Deserialize (Hashtable ht)
	{
		// The current array is passed in and also by ref, so the helper can fill the existing
		// array or replace it with a new one.
		SerializationHelpers.DeserializeList(ht["difficultySettings"], difficultySettings, ref difficultySettings);
		
		// Level.None is given to getEnum as its fallback value. Serialize stores the enum by name,
		// and that name is what is read back here.
		SerializationHelpers.getEnum(ht["level"], ref level, Level.None);
		SerializationHelpers.getFloat(ht["regenAmount"], ref regenAmount);
		SerializationHelpers.getFloat(ht["regenTime"], ref regenTime);
		SerializationHelpers.getFloat(ht["spawnMinTime"], ref spawnMinTime);
		SerializationHelpers.getFloat(ht["spawnMaxTime"], ref spawnMaxTime);
		SerializationHelpers.getInt(ht["spawnClusterSize"], ref spawnClusterSize);
		SerializationHelpers.getInt(ht["spawnMaxResourceItems"], ref spawnMaxResourceItems);
		SerializationHelpers.getFloat(ht["resourceAvailableHarvestAmount"], ref resourceAvailableHarvestAmount);
		SerializationHelpers.getFloat(ht["chestSpawnMinTime"], ref chestSpawnMinTime);
		SerializationHelpers.getFloat(ht["chestSpawnMaxTime"], ref chestSpawnMaxTime);
		SerializationHelpers.getInt(ht["maxNumberOfChests"], ref maxNumberOfChests);
		SerializationHelpers.getString(ht["chestSpawnChance"], ref chestSpawnChance);
		SerializationHelpers.getBool(ht["leftSideFlippedTowerPositions"], ref leftSideFlippedTowerPositions);
		SerializationHelpers.getBool(ht["rightSideFlippedTowerPositions"], ref rightSideFlippedTowerPositions);
		SerializationHelpers.getFloat(ht["timeChallengeTimeLimit"], ref timeChallengeTimeLimit);
		SerializationHelpers.getString(ht["unitChallengeSetup"], ref unitChallengeSetup);
		SerializationHelpers.getBool(ht["useDragon"], ref useDragon);
		SerializationHelpers.getBool(ht["useChests"], ref useChests);
		SerializationHelpers.getInt(ht["dragonExplosionsPerRun"], ref dragonExplosionsPerRun);
		SerializationHelpers.getFloat(ht["dragonExplosionRadius"], ref dragonExplosionRadius);
		SerializationHelpers.getFloat(ht["dragonExplosionMinDamage"], ref dragonExplosionMinDamage);
		SerializationHelpers.getFloat(ht["dragonExplosionMaxDamage"], ref dragonExplosionMaxDamage);
		SerializationHelpers.getInt(ht["dragonMinDelayBetweenDragon"], ref dragonMinDelayBetweenDragon);
		SerializationHelpers.getInt(ht["dragonMaxDelayBetweenDragon"], ref dragonMaxDelayBetweenDragon);
	}

	/// <summary>
	/// Builds a new Hashtable on each call. Hashtable.Add throws on a duplicate key, so each key
	/// here must appear exactly once.
	/// </summary>
	public Hashtable Serialize()
	{
		Hashtable ht = new Hashtable();
		// ToList is the counterpart that DeserializeList reads back, and each
		// LevelDifficultySetting is written through its own Serialize.
		ht.Add("difficultySettings", SerializationHelpers.ToList(difficultySettings));
		ht.Add("level", level.ToString());
		ht.Add("regenAmount", regenAmount);
		ht.Add("regenTime", regenTime);
		ht.Add("spawnMinTime", spawnMinTime);
		ht.Add("spawnMaxTime", spawnMaxTime);
		ht.Add("spawnClusterSize", spawnClusterSize);
		ht.Add("spawnMaxResourceItems", spawnMaxResourceItems);
		ht.Add("resourceAvailableHarvestAmount", resourceAvailableHarvestAmount);
		ht.Add("chestSpawnMinTime", chestSpawnMinTime);
		ht.Add("chestSpawnMaxTime", chestSpawnMaxTime);
		ht.Add("maxNumberOfChests", maxNumberOfChests);
		ht.Add("chestSpawnChance", chestSpawnChance);
		ht.Add("leftSideFlippedTowerPositions", leftSideFlippedTowerPositions);
		ht.Add("rightSideFlippedTowerPositions", rightSideFlippedTowerPositions);
		ht.Add("timeChallengeTimeLimit", timeChallengeTimeLimit);
		ht.Add("unitChallengeSetup", unitChallengeSetup);
		ht.Add("useDragon", useDragon);
		ht.Add("useChests", useChests);
		ht.Add("dragonExplosionsPerRun", dragonExplosionsPerRun);
		ht.Add("dragonExplosionRadius", dragonExplosionRadius);
		ht.Add("dragonExplosionMinDamage", dragonExplosionMinDamage);
		ht.Add("dragonExplosionMaxDamage", dragonExplosionMaxDamage);
		ht.Add("dragonMinDelayBetweenDragon", dragonMinDelayBetweenDragon);
		ht.Add("dragonMaxDelayBetweenDragon", dragonMaxDelayBetweenDragon);
		return ht;
	}

	/// <summary>
	/// Decodes unitChallengeSetup into unit choices, keeping the order of the entries and keeping
	/// duplicates. An entry is kept only if it has exactly two characters, a known unit letter and
	/// a digit from 0 to 3. Anything else is dropped without an error. For entries P0, X1, K3 and
	/// A, the result is a Peasant at level 0 and a Knight at level 3. If no entry is valid, the
	/// result is an empty list, never null.
	/// </summary>
	public List<SelectedUnitSetting> GetUnitChallengeSetup()
	{
		var unitSetup = SerializationHelpers.GetItemDataArrayFromString<string>(unitChallengeSetup);
		var unitSettings = new List<SelectedUnitSetting>();

		foreach (var akeyValue in unitSetup)
		{
			if (akeyValue.Length == 2)
			{
				var settings = new SelectedUnitSetting();
				var aBool = true;
				// The letters are case-sensitive, so a lowercase "p" is rejected. The table must
				// stay the same as the one in GetSelectedUnitsPresetType.
				switch (akeyValue[0])
				{
					case 'P':
						settings.unitType = UnitType.Peasant;
						break;
					case 'F':
						settings.unitType = UnitType.Footman;
						break;
					case 'A':
						settings.unitType = UnitType.Archer;
						break;
					case 'K':
						settings.unitType = UnitType.Knight;
						break;
					case 'R':
						settings.unitType = UnitType.Rogue;
						break;
					case 'M':
						settings.unitType = UnitType.Wizard;
						break;
					case 'T':
						settings.unitType = UnitType.Tank;
						break;
					case 'W':
						settings.unitType = UnitType.Warlock;
						break;
					case 'D':
						settings.unitType = UnitType.Demolition;
						break;
					default:
						aBool = false;
						break;
				}
				var bBool = true;
				// Only the digits 0 to 3 are accepted, so "A4" is rejected even though the letter
				// is valid.
				switch (akeyValue[1])
				{
					case '0':
						settings.upgradeLevel = 0;
						break;
					case '1':
						settings.upgradeLevel = 1;
						break;
					case '2':
						settings.upgradeLevel = 2;
						break;
					case '3':
						settings.upgradeLevel = 3;
						break;
					default:
						bBool = false;
						break;
				}
				// Both characters must be valid. A settings object that was only half filled is
				// discarded and never added with a default unit type or level.
				if (aBool && bBool)
				{
					unitSettings.Add(settings);
				}
			}
		}

		return unitSettings;
	}
}

/// <summary>
/// Values for one DifficultyMode, stored inside LevelSetting.difficultySettings. They include which
/// map zones are active, the preset units, the regeneration modifiers for the two resource steps,
/// and the boost amount.
/// </summary>
[System.Serializable]
public class LevelDifficultySetting : Hashtableable
{
	public DifficultyMode difficultyMode;
	/// <summary>
	/// Text form of the active zones. GetActiveMapZones decodes it into ints through
	/// SerializationHelpers.
	/// </summary>
	public string activeMapZones = "1,1,1,1";
	/// <summary>
	/// Uses the same two-character unit code format as LevelSetting.unitChallengeSetup and is
	/// decoded by the same rules.
	/// </summary>
	public string selectedUnitsPresetType = "P0,F0,A0,K0";

	public float resourceRegenModifierStep1 = 1f;
	public float resourceRegenModifierStep2 = 1f;
	
	public int boostAmount = 25;
	
	public int[] GetActiveMapZones()
	{
		return SerializationHelpers.GetItemDataArrayFromString<int>(activeMapZones);
	}
	
	/// <summary>
	/// Does the same parsing as LevelSetting.GetUnitChallengeSetup. Invalid or unknown entries are
	/// skipped, and any change to the letter or digit tables has to be made in both methods.
	/// </summary>
	public List<SelectedUnitSetting> GetSelectedUnitsPresetType()
	{
		var unitSetup = SerializationHelpers.GetItemDataArrayFromString<string>(selectedUnitsPresetType);
		var unitSettings = new List<SelectedUnitSetting>();
		
		foreach (var akeyValue in unitSetup)
		{
			if (akeyValue.Length == 2)
			{
				var settings = new SelectedUnitSetting();
				var aBool = true;
				// The letter table is the same as in GetUnitChallengeSetup: P, F, A, K, R, M, T, W
				// and D, matched case-sensitively.
				switch (akeyValue[0])
				{
					case 'P':
						settings.unitType = UnitType.Peasant;
						break;
					case 'F':
						settings.unitType = UnitType.Footman;
						break;
					case 'A':
						settings.unitType = UnitType.Archer;
						break;
					case 'K':
						settings.unitType = UnitType.Knight;
						break;
					case 'R':
						settings.unitType = UnitType.Rogue;
						break;
					case 'M':
						settings.unitType = UnitType.Wizard;
						break;
					case 'T':
						settings.unitType = UnitType.Tank;
						break;
					case 'W':
						settings.unitType = UnitType.Warlock;
						break;
					case 'D':
						settings.unitType = UnitType.Demolition;
						break;
					default:
						aBool = false;
						break;
				}
				var bBool = true;
				switch (akeyValue[1])
				{
					case '0':
						settings.upgradeLevel = 0;
						break;
					case '1':
						settings.upgradeLevel = 1;
						break;
					case '2':
						settings.upgradeLevel = 2;
						break;
					case '3':
						settings.upgradeLevel = 3;
						break;
					default:
						bBool = false;
						break;
				}
				// An entry is kept only when both the unit letter and the upgrade digit were
				// recognised.
				if (aBool && bBool)
				{
					unitSettings.Add(settings);
				}
			}
		}

		return unitSettings;
	}

	/// <summary>
	/// Reads back the six keys that Serialize writes.
	/// </summary>
	public void Deserialize (Hashtable ht)
	{
		// DifficultyMode.Casual is given to getEnum as its fallback value.
		SerializationHelpers.getEnum(ht["difficultyMode"], ref difficultyMode, DifficultyMode.Casual);
		SerializationHelpers.getString(ht["activeMapZones"], ref activeMapZones);
		SerializationHelpers.getString(ht["selectedUnitsPresetType"], ref selectedUnitsPresetType);
		
		SerializationHelpers.getFloat(ht["resourceRegenModifierStep1"], ref resourceRegenModifierStep1);
		SerializationHelpers.getFloat(ht["resourceRegenModifierStep2"], ref resourceRegenModifierStep2);
		
		SerializationHelpers.getInt(ht["boostAmount"], ref boostAmount);
	}

	/// <summary>
	/// Writes difficultyMode by its enum name so that getEnum in Deserialize can read it back.
	/// </summary>
	public Hashtable Serialize()
	{
		Hashtable ht = new Hashtable();
		ht.Add("difficultyMode", difficultyMode.ToString());
		ht.Add("activeMapZones", activeMapZones);
		ht.Add("selectedUnitsPresetType", selectedUnitsPresetType);
		ht.Add("resourceRegenModifierStep1", resourceRegenModifierStep1);
		ht.Add("resourceRegenModifierStep2", resourceRegenModifierStep2);
		ht.Add("boostAmount", boostAmount);
		return ht;
	}
}
/// <summary>
/// Pairs a unit type with an upgrade level. The string parsers above produce these, and they can
/// also be serialized on their own.
/// </summary>
[System.Serializable]
public class SelectedUnitSetting : Hashtableable
{
	public UnitType unitType;
	public int upgradeLevel;

	/// <summary>
	/// Reads the unit type by name and the upgrade level as an int.
	/// </summary>
	public void Deserialize (Hashtable ht)
	{
		// UnitType.Archer is given to getEnum as its fallback value. The upgradeLevel read below
		// is not limited to 0 to 3, unlike the parsed codes.
		SerializationHelpers.getEnum(ht["unitType"], ref unitType, UnitType.Archer);
		SerializationHelpers.getInt(ht["upgradeLevel"], ref upgradeLevel);
	}

	public Hashtable Serialize()
	{
		Hashtable ht = new Hashtable();
		ht.Add("unitType", unitType.ToString());
		ht.Add("upgradeLevel", upgradeLevel);
		return ht;
	}
}

/// <summary>
/// Stats for one superweapon type: explosion radius, damage range, critical chance and cooldown.
/// </summary>
[System.Serializable]
public class SuperWeaponTypeInfo : Hashtableable
{
	public SuperWeaponType superWeaponType;
	public float explosionRadius;
	public float minDamage;
	public float maxDamage;
	public float crittChance;
	public float coolDown;

	public void Deserialize (Hashtable ht)
	{
		// SuperWeaponType.NA is given to getEnum as its fallback value.
		SerializationHelpers.getEnum(ht["superWeaponType"], ref superWeaponType, SuperWeaponType.NA);
		SerializationHelpers.getFloat(ht["explosionRadius"], ref explosionRadius);
		SerializationHelpers.getFloat(ht["minDamage"], ref minDamage);
		SerializationHelpers.getFloat(ht["maxDamage"], ref maxDamage);
		SerializationHelpers.getFloat(ht["crittChance"], ref crittChance);
		SerializationHelpers.getFloat(ht["coolDown"], ref coolDown);
	}

	/// <summary>
	/// Writes superWeaponType by name and the other stats as floats, using the keys that
	/// Deserialize reads.
	/// </summary>
	public Hashtable Serialize()
	{
		Hashtable ht = new Hashtable();
		ht.Add("superWeaponType", superWeaponType.ToString());
		ht.Add("explosionRadius", explosionRadius);
		ht.Add("minDamage", minDamage);
		ht.Add("maxDamage", maxDamage);
		ht.Add("crittChance", crittChance);
		ht.Add("coolDown", coolDown);
		return ht;
	}
}

/// <summary>
/// Stats for one upgrade level of a unit: its cost, its description text and a set of multipliers.
/// Each multiplier starts at 1f.
/// </summary>
[System.Serializable]
public class UnitUpgradeSettings : Hashtableable {
	public int upgradeLevel = 0;
	public int upgradeCost = 0;
	public string upgradeDescription;
	
	public float attackCooldownMultiplier = 1f;
	public float attackRangeMultiplier = 1f;
	public float healthMultiplier = 1f;
	public float damageMultiplier = 1f;
	public float movementSpeedMultiplier = 1f;
	public float harvestMaxCarryAmountMultiplier = 1f;
	
	/// <summary>
	/// Reads level, cost, description and the six multipliers, using the same key names that
	/// Serialize writes.
	/// </summary>
	public void Deserialize (Hashtable ht)
	{
		SerializationHelpers.getInt(ht["upgradeLevel"], ref upgradeLevel);
		SerializationHelpers.getInt(ht["upgradeCost"], ref upgradeCost);
		SerializationHelpers.getString(ht["upgradeDescription"], ref upgradeDescription);
		SerializationHelpers.getFloat(ht["attackCooldownMultiplier"], ref attackCooldownMultiplier);
		SerializationHelpers.getFloat(ht["attackRangeMultiplier"], ref attackRangeMultiplier);
		SerializationHelpers.getFloat(ht["healthMultiplier"], ref healthMultiplier);
		SerializationHelpers.getFloat(ht["damageMultiplier"], ref damageMultiplier);
		SerializationHelpers.getFloat(ht["movementSpeedMultiplier"], ref movementSpeedMultiplier);
		SerializationHelpers.getFloat(ht["harvestMaxCarryAmountMultiplier"], ref harvestMaxCarryAmountMultiplier);
	}

	/// <summary>
	/// upgradeDescription is added even when it is null, because a Hashtable accepts null values.
	/// </summary>
	public Hashtable Serialize()
	{
		Hashtable ht = new Hashtable();
		ht.Add("upgradeLevel", upgradeLevel);
		ht.Add("upgradeCost", upgradeCost);
		ht.Add("upgradeDescription", upgradeDescription);
		ht.Add("attackCooldownMultiplier", attackCooldownMultiplier);
		ht.Add("attackRangeMultiplier", attackRangeMultiplier);
		ht.Add("healthMultiplier", healthMultiplier);
		ht.Add("damageMultiplier", damageMultiplier);
		ht.Add("movementSpeedMultiplier", movementSpeedMultiplier);
		ht.Add("harvestMaxCarryAmountMultiplier", harvestMaxCarryAmountMultiplier);
		return ht;
	}
}

/// <summary>
/// Wraps the array of superweapon stats so the whole set serializes under one key.
/// </summary>
[System.Serializable]
public class SuperweaponSettings : Hashtableable
{
	public SuperWeaponTypeInfo[] superWeapons;
	
	public void Deserialize (Hashtable ht)
	{
		// The array is filled or replaced the same way as LevelSetting.difficultySettings, and
		// each element goes through SuperWeaponTypeInfo.Deserialize.
		SerializationHelpers.DeserializeList(ht["superWeapons"], superWeapons, ref superWeapons);
	}

	public Hashtable Serialize()
	{
		Hashtable ht = new Hashtable();
		// Each SuperWeaponTypeInfo is written through its own Serialize and stored under
		// "superWeapons".
		ht.Add("superWeapons", SerializationHelpers.ToList(superWeapons));
		return ht;
	}
}

/// <summary>
/// Turret stats: health, normal and piercing damage ranges, cooldown, range, projectile speed and
/// target count. The field initializers give the values used before any Deserialize.
/// </summary>
[System.Serializable]
public class TurretSettingsInfo : Hashtableable
{
	public float maxTurretHealth = 200f;
	
	public float maxDamage = 1f;
	public float minDamage = 2f;
	public float maxPiercingDamage = 1f;
	public float minPiercingDamage = 2f;
	public float attackCooldown = 1f;
	public float attackRange = 2f;
	public float projectileVelocity = 6f;
	public int maxTargets = 3;
	
	/// <summary>
	/// Reads every turret key, with the same names that Serialize writes.
	/// </summary>
	public void Deserialize (Hashtable ht)
	{
		SerializationHelpers.getFloat(ht["maxTurretHealth"], ref maxTurretHealth);
		
		SerializationHelpers.getFloat(ht["maxDamage"], ref maxDamage);
		SerializationHelpers.getFloat(ht["minDamage"], ref minDamage);
		SerializationHelpers.getFloat(ht["maxPiercingDamage"], ref maxPiercingDamage);
		SerializationHelpers.getFloat(ht["minPiercingDamage"], ref minPiercingDamage);
		SerializationHelpers.getFloat(ht["attackCooldown"], ref attackCooldown);
		SerializationHelpers.getFloat(ht["attackRange"], ref attackRange);
		SerializationHelpers.getFloat(ht["projectileVelocity"], ref projectileVelocity);
		SerializationHelpers.getInt(ht["maxTargets"], ref maxTargets);
	}

	/// <summary>
	/// Writes the nine turret keys. GamePlayerSettings stores the result under
	/// "turretSettingsInfo".
	/// </summary>
	public Hashtable Serialize()
	{
		Hashtable ht = new Hashtable();
		ht.Add("maxTurretHealth", maxTurretHealth);
		
		ht.Add("maxDamage", maxDamage);
		ht.Add("minDamage", minDamage);
		ht.Add("maxPiercingDamage", maxPiercingDamage);
		ht.Add("minPiercingDamage", minPiercingDamage);
		ht.Add("attackCooldown", attackCooldown);
		ht.Add("attackRange", attackRange);
		ht.Add("projectileVelocity", projectileVelocity);
		ht.Add("maxTargets", maxTargets);
		
		return ht;
	}
}

/// <summary>
/// Player-wide settings: resources, health caps, sudden-death timing, the step-two timing for the
/// resource modifier, detection ranges, guard-zone modifiers, and the turret settings nested in it.
/// </summary>
[System.Serializable]
public class GamePlayerSettings : Hashtableable
{
	public float startResources;
	public float maxResources;
	
	public float maxBaseHealth;
	public float maxArcherHealth;
	public float maxMortarHealth;
	public float maxBarricadeHealth = 200f;

	public float timeBeforeSuddenDeathInSeconds;
	public float suddenDeathEndPercentage;
	
	public float timeBeforeStep2ResourceGenModifierInSeconds;
	
	public float guardZoneDetectRange = 1f;
	public float barricadeDetectRange = .5f;
	public float barricadeRangedDetectRange = 1.5f;
	public float chestsDetectRange = 2f;
	
	public float chestHealthIfAttacked = 1f;

	public bool guardedUnitsAreStronger = true;
	public float guardZoneAttackRangeModifier = 1f;
	public float guardZoneDamageModifier = 1f;
	
	public TurretSettingsInfo turretSettingsInfo;
	
	/// <summary>
	/// Reads the flat keys first, then the nested turret settings, which are handled differently
	/// because that key may be absent.
	/// </summary>
	public void Deserialize (Hashtable ht)
	{
		SerializationHelpers.getFloat(ht["startResources"], ref startResources);
		SerializationHelpers.getFloat(ht["maxResources"], ref maxResources);
		
		SerializationHelpers.getFloat(ht["maxBaseHealth"], ref maxBaseHealth);
		SerializationHelpers.getFloat(ht["maxArcherHealth"], ref maxArcherHealth);
		SerializationHelpers.getFloat(ht["maxMortarHealth"], ref maxMortarHealth);
		SerializationHelpers.getFloat(ht["maxBarricadeHealth"], ref maxBarricadeHealth);
		
		SerializationHelpers.getFloat(ht["timeBeforeSuddenDeathInSeconds"], ref timeBeforeSuddenDeathInSeconds);
		SerializationHelpers.getFloat(ht["suddenDeathEndPercentage"], ref suddenDeathEndPercentage);
		
		// Reads the time for the step-two resource generation modifier, in seconds.
		SerializationHelpers.getFloat(ht["timeBeforeStep2ResourceGenModifierInSeconds"], ref timeBeforeStep2ResourceGenModifierInSeconds);
		
		SerializationHelpers.getFloat(ht["guardZoneDetectRange"], ref guardZoneDetectRange);
		SerializationHelpers.getFloat(ht["barricadeDetectRange"], ref barricadeDetectRange);
		SerializationHelpers.getFloat(ht["barricadeRangedDetectRange"], ref barricadeRangedDetectRange);
		SerializationHelpers.getFloat(ht["chestsDetectRange"], ref chestsDetectRange);
		
		SerializationHelpers.getFloat(ht["chestHealthIfAttacked"], ref chestHealthIfAttacked);
		
		SerializationHelpers.getBool(ht["guardedUnitsAreStronger"], ref guardedUnitsAreStronger);
		SerializationHelpers.getFloat(ht["guardZoneAttackRangeModifier"], ref guardZoneAttackRangeModifier);
		SerializationHelpers.getFloat(ht["guardZoneDamageModifier"], ref guardZoneDamageModifier);
		
		// A TurretSettingsInfo is created if there is none, so the nested Deserialize below can
		// run and Serialize has an object to write.
		if(turretSettingsInfo == null)
		{
			turretSettingsInfo = new TurretSettingsInfo();
		}
		
		// The turret key is optional. When it is absent, the turret settings already there, or new
		// defaults, are kept. When it is present, the value must be a Hashtable or the cast throws
		// InvalidCastException.
		if(ht.ContainsKey("turretSettingsInfo"))
		{
			turretSettingsInfo.Deserialize((Hashtable)ht["turretSettingsInfo"]);
		}
	}

	/// <summary>
	/// Writes every key that Deserialize reads, in the same groups, ending with the turret
	/// settings.
	/// </summary>
	public Hashtable Serialize()
	{
		Hashtable ht = new Hashtable();
		ht.Add("startResources", startResources);
		ht.Add("maxResources", maxResources);
		
		ht.Add("maxBaseHealth", maxBaseHealth);
		ht.Add("maxArcherHealth", maxArcherHealth);
		ht.Add("maxMortarHealth", maxMortarHealth);
		ht.Add("maxBarricadeHealth", maxBarricadeHealth);
		
		ht.Add("timeBeforeSuddenDeathInSeconds", timeBeforeSuddenDeathInSeconds);
		ht.Add("suddenDeathEndPercentage", suddenDeathEndPercentage);
		
		ht.Add("timeBeforeStep2ResourceGenModifierInSeconds", timeBeforeStep2ResourceGenModifierInSeconds);
		
		ht.Add("guardZoneDetectRange", guardZoneDetectRange);
		ht.Add("barricadeDetectRange", barricadeDetectRange);
		ht.Add("barricadeRangedDetectRange", barricadeRangedDetectRange);
		ht.Add("chestsDetectRange", chestsDetectRange);
		
		ht.Add("chestHealthIfAttacked", chestHealthIfAttacked);
		
		ht.Add("guardedUnitsAreStronger", guardedUnitsAreStronger);
		ht.Add("guardZoneAttackRangeModifier", guardZoneAttackRangeModifier);
		ht.Add("guardZoneDamageModifier", guardZoneDamageModifier);
		
		// turretSettingsInfo must be non-null here, or the call throws. Deserialize makes sure of
		// that by creating one when needed.
		ht.Add("turretSettingsInfo", turretSettingsInfo.Serialize());
		
		return ht;
	}
}
