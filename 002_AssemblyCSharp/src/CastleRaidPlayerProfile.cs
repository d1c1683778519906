/*
 * Keeps the player's persistent progress: a gold bar balance, one profile per unit type and one
 * progress record per level. Every change to gold, unit state or level progress is saved right
 * away through PlayerProfileManager, and gold changes are also broadcast with the new total.
 * Lookups scan the unitProfiles and levelProgression arrays linearly by unit type or level. The
 * arrays set which units and levels exist: Deserialize only fills in entries that match them and
 * never adds new ones. Unit prices, upgrade costs and unlock levels come from the active game
 * settings.
 */
using System;
using UnityEngine;

public class CastleRaidPlayerProfile : PlayerProfile {
	/// <summary>
	/// Change the balance through AddGoldbars or TryToRemoveGoldBars so that each change is saved
	/// and broadcast; GoldBars only reads it.
	/// </summary>
	public int _goldBars = 0;
	public int GoldBars { get { return _goldBars; } }
	public UnitProfile[] unitProfiles;
	public LevelProgress[] levelProgression;

	/// <summary>
	/// Returns the first profile whose unit type equals the argument, or null when no profile has
	/// that type.
	/// </summary>
	public UnitProfile GetUnitProfileByUnitType (UnitType unitType) {
		foreach (UnitProfile unitProfile in unitProfiles) {
			if (unitProfile.unitType.Equals(unitType)) {
				return unitProfile;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null and logs an error when the index is negative or at least the array length.
	/// </summary>
	public LevelProgress GetLevelProgression (int index) {
		if (index >= 0 && levelProgression.Length > index) {
			return levelProgression[index];
		}
		Debug.LogError("Level " + index + " not added in player profile.");
		return null;
	}

	/// <summary>
	/// Logs an error when the level is missing. Deserialize and UnlockAllMaps call this too, so any
	/// saved or configured level that has no entry is logged and skipped.
	/// </summary>
	public LevelProgress GetLevelProgressByLevel (Level level) {
		foreach (LevelProgress _levelProgress in levelProgression) {
			if (_levelProgress.level.Equals(level)) {
				return _levelProgress;
			}
		}
		Debug.LogError("Level " + level.ToString() + " not added in player profile.");
		return null;
	}

	/// <summary>
	/// Walks the levels in array order and counts each level's difficulty items that are not
	/// defeated. The first level with exactly three such items ends the walk and the level before
	/// it is returned, or Level.None if it is the first. If the walk reaches the last level without
	/// stopping, that level is returned. Example: with levels A, B and C, where A has one
	/// undefeated item and B has three, the result is A. An empty array gives Level.None.
	/// </summary>
	public Level GetHighestBeatenLevel () {
		for (int i = 0; i < levelProgression.Length; i++) {
			int counter = 0;
			foreach (DifficultyItem difficultyItem in levelProgression[i].progressionItems) {
				if (!difficultyItem.defeated) {
					counter++;
				}
			}
			if (counter == 3) {
				if (i > 0) {
					return levelProgression[i - 1].level;
				}
				return Level.None;
			}
			else if (i == levelProgression.Length - 1) {
				return levelProgression[i].level;
			}
		}
		return Level.None;
	}

	/// <summary>
	/// The tutorial always counts as beaten. Any other level counts once any one of its difficulty
	/// items is defeated.
	/// </summary>
	public bool GetIfLevelHasBeenBeaten (Level level) {
		if (level == Level.Tutorial) {
			return true;
		}
		for (int i = 0; i < levelProgression.Length; i++) {
			if (levelProgression[i].level == level) {
				foreach (DifficultyItem difficultyItem in levelProgression[i].progressionItems) {
					if (difficultyItem.defeated) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The returned bool is the item's defeated flag, and the time is passed out even when that
	/// flag is false. A missing item gives float.MaxValue, so it loses any comparison for the lower
	/// time.
	/// </summary>
	public bool TryToGetCompletionTimeOnDifficultyMode (Level level, DifficultyMode mode, out float completionTime) {
		DifficultyItem difficultyItem = GetDifficultyItem(level, mode);
		if (difficultyItem != null) {
			completionTime = difficultyItem.completionTime;
			return difficultyItem.defeated;
		}
		completionTime = float.MaxValue;
		return false;
	}

	/// <summary>
	/// The score passed out is the item's score when it is above zero, and 0 when the score is zero
	/// or lower or when no item matches.
	/// </summary>
	public bool TryToGetscoreOnDifficultyMode (Level level, DifficultyMode mode, out  int score) {
		int bestScore = 0;
		DifficultyItem difficultyItem = GetDifficultyItem(level, mode);
		if (difficultyItem != null && difficultyItem.score > bestScore) {
			score = difficultyItem.score;
			return true;
		}
		score = bestScore;
		return true;
	}

	/// <summary>
	/// Returns the first item that matches both the level and the mode, or null.
	/// </summary>
	public DifficultyItem GetDifficultyItem (Level level, DifficultyMode mode) {
		foreach (LevelProgress _levelProgress in levelProgression) {
			if (_levelProgress.level == level) {
				foreach (DifficultyItem difficultyItem in _levelProgress.progressionItems) {
					if (difficultyItem.difficultyMode == mode) {
						return difficultyItem;
					}
				}
			}
		}
		return null;
	}

	public void AddGoldbars (int goldbarsToAdd) {
		_goldBars += goldbarsToAdd;
		PlayerProfileManager.Current.SavePlayerProfilesLocally();
		Messenger<int>.Invoke("NotifyPlayerProfileGoldbarsUpdated", _goldBars);
	}

	public bool TryToRemoveGoldBars (int goldToRemove) {
		// The balance never goes negative. With 10 bars, a request to remove 12 returns false and
		// changes nothing.
		if (_goldBars - goldToRemove >= 0) {
			_goldBars -= goldToRemove;
			PlayerProfileManager.Current.SavePlayerProfilesLocally();
			Messenger<int>.Invoke("NotifyPlayerProfileGoldbarsUpdated", _goldBars);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unit types that have no profile report upgrade level 0.
	/// </summary>
	public int GetUpgradeLevelForUnit (UnitType unitType) {
		foreach (UnitProfile unitProfile in unitProfiles) {
			if (unitProfile.unitType == unitType) {
				return unitProfile.upgradeLevel;
			}
		}
		return 0;
	}

	/// <summary>
	/// Checks only the locked flag, so a unit opened through UnlockUnitMultiplayer still reports
	/// false here.
	/// </summary>
	public bool IsUnitUnlocked (UnitType unitType) {
		foreach (UnitProfile unitProfile in unitProfiles) {
			if (unitProfile.unitType == unitType && !unitProfile.locked) {
				return true;
			}
		}
		return false;
	}

	public bool TryToPurchaseUnit (UnitType unitType) {
		foreach (UnitProfile unitProfile in unitProfiles) {
			if (unitProfile.unitType == unitType) {
				UnitTypeInfo unitTypeInfo = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(unitProfile.unitType);
				// TryToRemoveGoldBars saves before the purchased flag is set, so the profile is
				// saved a second time below to keep that flag.
				if (TryToRemoveGoldBars(unitTypeInfo.purchaseUnlockCost)) {
					unitProfile.purchased = true;
					PlayerProfileManager.Current.SavePlayerProfilesLocally();
					return true;
				}
				return false;
			}
		}
		return false;
	}
	
	public int TryToUpgradeUnit (UnitType unitType) {
		foreach (UnitProfile unitProfile in unitProfiles) {
			if (unitProfile.unitType == unitType) {
				// Example: at upgrade level 2 the settings for level 3 are looked up, and on
				// success 3 is returned. Returns -1 for a missing unit, missing settings or too
				// little gold.
				int nextLevel = unitProfile.upgradeLevel + 1;
				UnitUpgradeSettings unitUpgradeSettings = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitUpgradeSettingsForUpgradeLevel(unitType, nextLevel);
				if (unitUpgradeSettings != null) {
					if (TryToRemoveGoldBars(unitUpgradeSettings.upgradeCost)) {
						// The gold is removed first, so the level only rises once payment has
						// succeeded. The save afterwards stores the new level.
						unitProfile.upgradeLevel++;
						PlayerProfileManager.Current.SavePlayerProfilesLocally();
						GameAchievementsManager.Current.UpgradedUnit(unitProfile);
						return unitProfile.upgradeLevel;
					}
					return -1;
				}
				MsgBox.DebugShow("No upgrade settings could be found for: " + unitType);
				return -1;
			}
		}
		return -1;
	}

	public void UnlockAllMaps () {
		// Opens multiplayer use of every configured level that the profile holds. Saving once at
		// the end covers all the level registrations.
		foreach (LevelSetting level in CRGameSettingsManager.Current.GetActiveGameSettings().levelSettings) {
			LevelProgress levelProgress = GetLevelProgressByLevel(level.level);
			if (levelProgress != null) {
				UnlockNewUnitsThisLevelForMultiplayer(level.level);
				levelProgress.RegisterMultiplayerUnlockedThroughPurchase();
			}
		}
		PlayerProfileManager.Current.SavePlayerProfilesLocally();
		Messenger.Invoke("NotifyAllLevelsUnlocked");
	}

	public void RegisterCompletedLevel (Level level, DifficultyMode difficultyMode, ChallengeMode challengeMode, bool challengeModeCompleted, float completionTime, int score) {
		LevelProgress levelProgress = GetLevelProgressByLevel(level);
		if (levelProgress != null) {
			// Units tied to this level are unlocked before the completion is recorded.
			UnlockNewUnitsThisLevel(level);
			levelProgress.RegisterCompleted(difficultyMode, challengeMode, challengeModeCompleted, completionTime, score);
			PlayerProfileManager.Current.SavePlayerProfilesLocally();
		}
		// The score is reported even if the level has no progress entry. A null leaderboard id
		// skips the report.
		string leaderboardString = GameLeaderboards.GetLeaderboardIdForLevel(level, difficultyMode);
		if (leaderboardString != null) {
			GameServicesManager.Current.ReportScore(score, leaderboardString, true, true);
		}
	}

	/// <summary>
	/// Unlocks each locked unit whose settings name this level in lockedByLevel. Each unlock saves
	/// separately.
	/// </summary>
	public void UnlockNewUnitsThisLevel (Level level) {
		foreach (UnitProfile unitProfile in unitProfiles) {
			if (unitProfile.locked) {
				if (CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(unitProfile.unitType).lockedByLevel == level) {
					UnlockUnit(unitProfile.unitType);
				}
			}
		}
	}

	public void UnlockNewUnitsThisLevelForMultiplayer (Level level) {
		foreach (UnitProfile unitProfile in unitProfiles) {
			if (unitProfile.locked) {
				if (CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(unitProfile.unitType).lockedByLevel == level) {
					UnlockUnitMultiplayer(unitProfile.unitType);
				}
			}
		}
	}

	/// <summary>
	/// Returns true whenever the unit type has a profile, even if it was already unlocked. It saves
	/// only when the flag actually changes.
	/// </summary>
	public bool UnlockUnit (UnitType unitType) {
		foreach (UnitProfile unitProfile in unitProfiles) {
			if (unitProfile.unitType == unitType) {
				if (unitProfile.locked) {
					unitProfile.locked = false;
					PlayerProfileManager.Current.SavePlayerProfilesLocally();
				}
				return true;
			}
		}
		return false;
	}

	public bool UnlockUnitMultiplayer (UnitType unitType) {
		foreach (UnitProfile unitProfile in unitProfiles) {
			if (unitProfile.unitType == unitType) {
				// Only units still locked for single player get the multiplayer flag. The locked
				// flag itself is left unchanged.
				if (unitProfile.locked && !unitProfile.unlockedMultiplayer) {
					unitProfile.unlockedMultiplayer = true;
					PlayerProfileManager.Current.SavePlayerProfilesLocally();
				}
				return true;
			}
		}
		return false;
	}

	public override void Deserialize (SerializeItem serializedData) {
		// Every missing key keeps the current value. A unit entry without a type is read as
		// Peasant.
		_goldBars = serializedData.GetItemIntValue("goldBars", _goldBars);
		
		SerializeItem serializedUnits = serializedData.GetItemByKey("unitProfiles");
		foreach (SerializeItem serializedUnit in serializedUnits.Items) {
			UnitType unitType = serializedUnit.GetItemEnumValue<UnitType>("unitType", UnitType.Peasant);
			UnitProfile unitProfile = GetUnitProfileByUnitType(unitType);
			if (unitProfile != null) {
				unitProfile.Deserialize(serializedUnit);
			}
		}

		// Level
		SerializeItem serializedLevels = serializedData.GetItemByKey("levelProgress");
		foreach (SerializeItem serializedLevel in serializedLevels.Items) {
			Level level = serializedLevel.GetItemEnumValue<Level>("level", Level.None);
			LevelProgress levelProgress = GetLevelProgressByLevel(level);
			if (levelProgress != null) {
				levelProgress.Deserialize(serializedLevel);
			}
		}

		// The base profile is read after the subclass data. Serialize writes the base data first.
		base.Deserialize (serializedData);
	}

	public override SerializeItem Serialize () {
		SerializeItem serializedData = base.Serialize();
		// The keys "unitProfiles", "levelProgress" and "goldBars" must match the ones Deserialize
		// reads.
		SerializeItem serializedUnitArray = serializedData.AddItem("unitProfiles");
		foreach (UnitProfile unitProfile in unitProfiles) {
			serializedUnitArray.AddItem(unitProfile.Serialize());
		}
		
		// Serialize level progression
		SerializeItem serializedLevelProgression = serializedData.AddItem("levelProgress");
		foreach (LevelProgress levelPprogress in levelProgression) {
			serializedLevelProgression.AddItem(levelPprogress.Serialize());
		}
		serializedData.AddItem("goldBars", _goldBars);
		return serializedData;
	}
}
