/*
 * Holds the whole game configuration as nested settings objects, per-level entries and loading
 * tips. Deserialize loads it from a Hashtable and Serialize writes it back with the same keys. The
 * remaining methods are lookups that scan the arrays linearly and return the first match, with a
 * logged fallback or null when nothing matches. Two formulas turn a finished match into a score
 * and a diamond reward using ScoreSettings and DiamondGainSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CRGameSettings : Hashtableable
{
	public string configVersion;	
	
	public LevelSetting[] levelSettings;
	
	public SuperweaponSettings superWeaponSettings;
	
	public GamePlayerSettings gamePlayerSettings;
	
	public UnitSettings unitSettings;
	
	public AISettings aiSettings;
	
	public ScoreSettings scoreSettings; //score settings
	
	public DiamondGainSettings diamondGainSettings; //diamond gain settings

	public string[] tips;
	
	public void Deserialize (Hashtable ht)
	{
		// A null table leaves every field as it was.
		if(ht == null)
			return;
		
		SerializationHelpers.getString(ht["configVersion"], ref this.configVersion);
		
		// Sub-settings are created before merging, so one whose key is absent still exists for the
		// getters and for Serialize, holding its field defaults.
		if(superWeaponSettings == null)
			superWeaponSettings = new SuperweaponSettings();
		if(unitSettings == null)
			unitSettings = new UnitSettings();
		if(aiSettings == null)
			aiSettings = new AISettings();
		if(gamePlayerSettings == null)
			gamePlayerSettings = new GamePlayerSettings();
		if(scoreSettings == null)
			scoreSettings = new ScoreSettings();
		if(diamondGainSettings == null)
			diamondGainSettings = new DiamondGainSettings();
		
		// Each present value is cast to Hashtable, so a value of another type throws
		// InvalidCastException.
		if(ht.ContainsKey("superWeaponSettings"))
			superWeaponSettings.Deserialize((Hashtable)ht["superWeaponSettings"]);
		if(ht.ContainsKey("unitSettings"))
			unitSettings.Deserialize((Hashtable)ht["unitSettings"]);
		if(ht.ContainsKey("aiSettings"))
			aiSettings.Deserialize((Hashtable)ht["aiSettings"]);
		if(ht.ContainsKey("gamePlayerSettings"))
			gamePlayerSettings.Deserialize((Hashtable)ht["gamePlayerSettings"]);
		if(ht.ContainsKey("scoreSettings"))
			scoreSettings.Deserialize((Hashtable)ht["scoreSettings"]);
		if(ht.ContainsKey("diamondGainSettings"))
			diamondGainSettings.Deserialize((Hashtable)ht["diamondGainSettings"]);
		if(ht.ContainsKey("tips"))
		{
			// Tips are replaced only when the value is exactly an ArrayList; any other type keeps
			// the previous tips, and a non-string element throws on the cast in the loop.
			if(ht["tips"].GetType() == typeof(ArrayList))
			{
				ArrayList arr = (ArrayList)ht["tips"];
				List<string> nameList = new List<string>();
				foreach(String name in arr)
				{
					nameList.Add(name);
				}
				tips = nameList.ToArray();
			}	
		}
		SerializationHelpers.DeserializeList(ht["levelSettings"], levelSettings, ref levelSettings);
	}
	
	public Hashtable Serialize ()
	{	
		Hashtable mainHash = new Hashtable();
		// configVersion and tips must be non-null here, since both are dereferenced.
		mainHash.Add("configVersion", configVersion.ToString());
		mainHash.Add("superWeaponSettings", superWeaponSettings.Serialize());
		mainHash.Add("unitSettings", unitSettings.Serialize());
		mainHash.Add("aiSettings", aiSettings.Serialize());
		mainHash.Add("gamePlayerSettings", gamePlayerSettings.Serialize());
		mainHash.Add("scoreSettings", scoreSettings.Serialize());
		mainHash.Add("diamondGainSettings", diamondGainSettings.Serialize());
		mainHash.Add("levelSettings", SerializationHelpers.ToList(levelSettings));
		ArrayList arr = new ArrayList();
		foreach(String tip in tips)
		{
			arr.Add(tip);
		}
		mainHash.Add("tips", arr);
		return mainHash;
	}
	
	public SuperWeaponTypeInfo [] GetSuperWeaponSettings ()
	{
		return superWeaponSettings.superWeapons;
	}
	
	public SuperWeaponTypeInfo GetSuperWeaponSettingForWeapon(SuperWeaponType superWeaponType)
	{
		// First entry with the matching weapon type, or null when there is none.
		foreach(SuperWeaponTypeInfo swtInfo in GetSuperWeaponSettings())
		{
			if(swtInfo.superWeaponType == superWeaponType)
				return swtInfo;
		}
		return null;
	}
	
	public UnitSettings GetUnitSettings ()
	{
		return unitSettings;
	}
	
	public int GetUnitUpgradesMaxSettings (UnitType unitType)
	{
		//base unit is 0 but also counts
		UnitUpgradeSettings[] unitUpgradeSettings = GetUnitUpgradeSettings(unitType);
		// Count of upgrade entries for the unit type, 0 when the type is unknown or has no upgrade
		// array.
		if(unitUpgradeSettings != null)
			return unitUpgradeSettings.Length;
		else
			return 0;
	}
	
	public UnitUpgradeSettings[] GetUnitUpgradeSettings(UnitType unitType)
	{
		// Returns the upgrade array of the first matching unit type, or null.
		foreach(UnitTypeInfo unitInfo in unitSettings.units)
		{
			if(unitInfo.unitType == unitType)
			{
				return unitInfo.unitUpgradeSettings;
			}
		}
		return null;
	}
	
	public UnitUpgradeSettings GetUnitUpgradeSettingsForUpgradeLevel (UnitType unitType, int upgradeLevel)
	{
		foreach(UnitTypeInfo unitInfo in unitSettings.units)
		{
			if(unitInfo.unitType == unitType)
			{
				foreach(UnitUpgradeSettings unitUpgradeSetting in unitInfo.unitUpgradeSettings)
				{
					if(unitUpgradeSetting.upgradeLevel == upgradeLevel)
					{
						return unitUpgradeSetting;	
					}
				}
			}
		}
		return null;
	}
	
	
	
	/// <summary>
	/// Returns the first entry in array order, not the lowest level value, and Level.None when no
	/// level enables dragons; GetFirstLevelWithChestsEnabled works the same way for chests.
	/// </summary>
	public Level GetFirstLevelWithDragonsEnabled()
	{
		foreach(LevelSetting level in levelSettings)
		{
			if(level.useDragon == true)
			{
				return level.level;
			}
		}
		return Level.None;
	}
	
	public Level GetFirstLevelWithChestsEnabled()
	{
		foreach(LevelSetting level in levelSettings)
		{
			if(level.useChests == true)
			{
				return level.level;
			}
		}
		return Level.None;
	}
	
	public UnitTypeInfo GetUnitSettingsForUnit(UnitType unitType)
	{
		// Both a null unitSettings and an unknown type give null.
		if(unitSettings != null)
		{
			foreach(UnitTypeInfo unitInfo in unitSettings.units)
			{
				if(unitInfo.unitType == unitType)
				{
					return unitInfo;
				}
			}
		}
		return null;
	}
	
	public float GetResourceRegenTime(Level level)
	{
		// GetLevelSettingForLevel substitutes the first entry instead of returning null, so this
		// default and the ones in the next five getters apply only when that returned entry is
		// itself null.
		LevelSetting levelSetting = GetLevelSettingForLevel(level);
		if(levelSetting != null)
			return levelSetting.regenTime;

		UnityEngine.Debug.LogError("No resource settings found for level: " + level);
		return 2.0f;	
	}

	public float GetResourceRegenAmount(Level level)
	{
		LevelSetting levelSetting = GetLevelSettingForLevel(level);
		if(levelSetting != null)
			return levelSetting.regenAmount;
		
		UnityEngine.Debug.LogError("No resource settings found for level: " + level);
		return 1.0f;
	}

	public float GetResourcesMinSpawnTime(Level level)
	{
		LevelSetting levelSetting = GetLevelSettingForLevel(level);
		if(levelSetting != null)
			return levelSetting.spawnMinTime;
		
		UnityEngine.Debug.LogError("No resource settings found for level: " + level);
		return 1.0f;
	}

	public float GetResourcesMaxSpawnTime(Level level)
	{
		LevelSetting levelSetting = GetLevelSettingForLevel(level);
		if(levelSetting != null)
			return levelSetting.spawnMaxTime;
		
		UnityEngine.Debug.LogError("No resource settings found for level: " + level);
		return 3.0f;
	}

	public int GetResourcesSpawnClusterSize(Level level)
	{
		LevelSetting levelSetting = GetLevelSettingForLevel(level);
		if(levelSetting != null)
			return levelSetting.spawnClusterSize;
	
		UnityEngine.Debug.LogError("No resource settings found for level: " + level);
		return 3;
	}	
	
	public int GetResourceMaxSpawnItems(Level level)
	{
		LevelSetting levelSetting = GetLevelSettingForLevel(level);
		if(levelSetting != null)
			return levelSetting.spawnMaxResourceItems;
	
		UnityEngine.Debug.LogError("No resource settings found for level: " + level);
		return 15;
	}	
	
	public float GetResourceAvailableHarvestAmount(Level level)
	{
		LevelSetting levelSetting = GetLevelSettingForLevel(level);
		if(levelSetting != null)
			return levelSetting.resourceAvailableHarvestAmount;
	
		UnityEngine.Debug.LogError("No resource settings found for level: " + level);
		return 9.0f;
	}	
	
	public LevelSetting GetLevelSettingForLevel(Level level)
	{
		foreach(LevelSetting levelSetting in levelSettings)
		{
			if(levelSetting.level == level)
			{
				return levelSetting;
			}
		}
		
		// When no entry matches, this logs and returns levelSettings[0]; an empty array throws
		// IndexOutOfRangeException.
		UnityEngine.Debug.LogError("level settings not found in gamesettingsmanager, defaulting to level 1 settings");
		return levelSettings[0];
	}
	
	public AISetting GetAISettingForDifficulty (DifficultyMode difficultyMode)
	{
		foreach(AISetting aiSetting in aiSettings.aiSettings)
		{
			if(aiSetting.difficultyMode == difficultyMode)
			{
				return aiSetting;
			}
		}
		
		// Falls back to the first AI entry after logging, or to null when the array is empty.
		UnityEngine.Debug.LogError("Could not get AISettings for difficulty mode: " + difficultyMode);
		if(aiSettings != null && aiSettings.aiSettings.Length > 0)
			return aiSettings.aiSettings[0];

		return null;
	}
	
	public LevelDifficultySetting GetLevelDifficultySettingForLevelAndDifficulty (Level level, DifficultyMode difficultyMode)
	{
		LevelSetting levelSetting = GetLevelSettingForLevel(level);
		
		foreach(LevelDifficultySetting difficultySetting in levelSetting.difficultySettings)
		{
			// DifficultyMode.None is served by the first Heroic entry; because this check runs
			// before the exact match, an entry tagged None only wins if it comes before every
			// Heroic entry.
			if(difficultyMode == DifficultyMode.None && difficultySetting.difficultyMode == DifficultyMode.Heroic)
			{
				return difficultySetting;
			}
			
			if(difficultySetting.difficultyMode == difficultyMode)
			{
				return difficultySetting;
			}
		}
		
		// Null when the level has no entry for the mode.
		return null;
	}
	
	public int GetCalculatedScoreFromParameters (DifficultyMode diff, Level level, float timePlayed, int resourceCostPool)
	{
		// Worked example with the defaults: Normal gives 1000 × 2 = 2000. A 300 s limit puts the
		// thresholds at 150 and 450 s, so 300 s played gives 1 − 0.5 = 0.5 and a bonus of 1000,
		// for 3000. A cost pool of 800 is capped at 500, returning 3500.
		float score = scoreSettings.baseWinScore;
		switch(diff) {
			case DifficultyMode.Normal:
				score *= scoreSettings.normalMultiplier;
				break;
			case DifficultyMode.Heroic:
				score *= scoreSettings.heroicMultiplier;
				break;
			default:
				score *= scoreSettings.casualMultiplier;
				break;
		}
				
		float totalTimeSeconds = GetLevelSettingForLevel(level).timeChallengeTimeLimit;

		float upperThreshold = scoreSettings.upperTimeThresholdMultiplier * totalTimeSeconds;
		float lowerThreshold = scoreSettings.lowerTimeThresholdMultiplier * totalTimeSeconds;
		// Mathf.InverseLerp clamps to 0..1, so finishing at or below the lower threshold gives the
		// full timeMaxMultiplier bonus, and finishing at or above the upper threshold gives none.
		float inverseLerpP = 1.0f - Mathf.InverseLerp(lowerThreshold, upperThreshold, timePlayed);
		float timeBonusMaxMultiplier = inverseLerpP * scoreSettings.timeMaxMultiplier;
		score += timeBonusMaxMultiplier * score;

		// The capped pool is added after the multipliers, so it is never scaled; the int cast
		// truncates the final sum.
		score += Mathf.Clamp(resourceCostPool, 0, scoreSettings.unitCostPoolCap);
		return (int)score;
	}
	
	public int GetCalculatedDiamondGainFromParameters (Level levelPlayed, DifficultyMode diff, PlayerSide winningPlayerSide, int unitKilledResourceCost, int amountOfResourcesGathered)
	{
		// Example with the defaults: a Right win on Heroic gives 100 × 3 = 300. A killed cost of
		// 150 is capped at 100 and 40 gathered adds 40, for 440. Level value 5 with 10 level
		// settings gives exponent 1 + 0.5 × 0.48 = 1.24, so about 1896 before the random term.
		float totalDiams = 0f;
		if(winningPlayerSide == PlayerSide.Right)
		{
			totalDiams = diamondGainSettings.baseWinDiamonds;
		}
		else
		{
			totalDiams = diamondGainSettings.baseLoseDiamonds;
		}
		switch(diff) {
			case DifficultyMode.Normal:
				totalDiams *= diamondGainSettings.normalMultiplier;
				break;
			case DifficultyMode.Heroic:
				totalDiams *= diamondGainSettings.heroicMultiplier;
				break;
			default:
				totalDiams *= diamondGainSettings.casualMultiplier;
				break;
		}
		float totalCost = Mathf.Clamp(unitKilledResourceCost * diamondGainSettings.unitCostPoolMultiplier, 0f, diamondGainSettings.maxUnitCostPoolCap);
		totalDiams += totalCost;
		float gatheredComponent = Mathf.Clamp(amountOfResourcesGathered * diamondGainSettings.resourceGainMultiplier, 0f, diamondGainSettings.maxResourceGain);
		totalDiams += gatheredComponent;
		
		if(levelSettings.Length > 0)
		{
			// Uses the Level enum's numeric value, not the entry's index in levelSettings, so the
			// exponent grows with that value.
			float levelPlayedi = (int)levelPlayed;
			float totalLevelsf = levelSettings.Length;
			float levelLerp = 1f + ((levelPlayedi / totalLevelsf) * diamondGainSettings.levelMultiplier);
			totalDiams = Mathf.Pow(totalDiams, levelLerp);
		}
		
		// The int overload of Random.Range excludes maxRandomRange; the final cast truncates.
		totalDiams += UnityEngine.Random.Range(diamondGainSettings.minRandomRange, diamondGainSettings.maxRandomRange);
		
		return (int)totalDiams;
	}
	
	public float GetPlayerStartResources ()
	{
		return gamePlayerSettings.startResources;
	}
	
	public float GetPlayerMaxResources ()
	{
		return gamePlayerSettings.maxResources;
	}
	
	public float GetPlayerMaxBaseHealth ()
	{
		return gamePlayerSettings.maxBaseHealth;
	}
	
	public float GetPlayerMaxArcherHealth ()
	{
		return gamePlayerSettings.maxArcherHealth;
	}
	
	public float GetPlayerMaxMortarHealth ()
	{
		return gamePlayerSettings.maxMortarHealth;
	}
	
	public float GetTimeBeforeSuddenDeathInSeconds()
	{
		return gamePlayerSettings.timeBeforeSuddenDeathInSeconds;
	}
	
	public float GetSuddenDeathEndPercentage ()
	{
		return gamePlayerSettings.suddenDeathEndPercentage;
	}
	
	public float GetTimeBeforeStep2ResourceGenModifierInSeconds ()
	{
		return gamePlayerSettings.timeBeforeStep2ResourceGenModifierInSeconds;	
	}
	
	public float GetDamageModifierForUnitVsUnit (LivingUnit damageFrom, LivingUnit damageTo)
	{
		// Looks up the attacker's unit entry and returns the multiplier listed for the defender's
		// unit type, or 1.0 when none is listed.
		UnitTypeInfo attackingUnitTypeInfo = GetUnitSettingsForUnit(damageFrom.unitType);
		foreach(DamageUnitMultiplier damageUnitMultiplier in attackingUnitTypeInfo.damageUnitMultipliers)
		{
			if(damageUnitMultiplier.forUnitType == damageTo.unitType)
			{
				return damageUnitMultiplier.damageMultiplier;
			}
		}
		return 1.0f;
	}
	
	public string GetRandomTip ()
	{
		string tip = string.Empty;
		// Random.Range(int, int) excludes the upper bound, so the index stays within tips; an
		// empty array yields string.Empty.
		if(tips.Length > 0)
		{
			int randTip = UnityEngine.Random.Range(0, tips.Length);
			tip = tips[randTip];
		}
		return tip;
	}
}
