/*
 * Turns gameplay events into achievement reports sent through GameServicesManager. Game code calls
 * the public event methods on the instance exposed by Current. Each method checks whether the
 * event involves the main player (the right-side player), updates per-match flags, counters or
 * timestamps, and then calls AchievementCompleted or IncrementAchievement. Those two helpers act
 * only in single-player mode unless told otherwise, and only for ids the service returns an
 * achievement for. InitializeForNewGame must run before a match, because it resets per-match state
 * and creates the coroutine wrapper that the guarding check needs. GameStarted starts the
 * match-length timer, and GameOver checks the end-of-match conditions and then syncs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAchievementsManager : MonoBehaviour
{
	/// <summary>
	/// Per-match training flags that GameOver reads for the footmen-only and no-peasants wins;
	/// InitializeForNewGame clears them.
	/// </summary>
	private bool _nonFootmanTrained = false;
	private bool _footmanTrained = false;
	private bool _peasantTrained = false;
	/// <summary>
	/// Set when a harvest unit not owned by the main player harvests; while it stays false, a win
	/// reports the enemy-no-resources achievement.
	/// </summary>
	private bool _enemyHarvestedResources = false;
	/// <summary>
	/// Counted only for chests the main player collects; the 1-chest and 3-chest achievements fire
	/// exactly when the count reaches those values.
	/// </summary>
	private int _treasureChestsCollected = 0;
	/// <summary>
	/// Kills and damage passes from the current FrostboltRain cast; ResetMagicTowerDamageInfo
	/// clears both.
	/// </summary>
	private int _magicTowerKillCount = 0;
	private int _magicTowerDamageCount = 0;
	/// <summary>
	/// Time.time of the last enemy building kill; 0 means no building has been destroyed yet this
	/// match.
	/// </summary>
	private float _timeWhenKillingLastEnemyTower = 0f;
	
	/// <summary>
	/// Main-player units currently guarding, mapped to the Time.time at which each one started.
	/// </summary>
	private Dictionary<LivingUnit, float> _unitGuardingStartTimes = new Dictionary<LivingUnit, float>();
	/// <summary>
	/// Runs UnitGuardingChangedCheckTimesCR; it stays null until InitializeForNewGame creates it.
	/// </summary>
	private ExtCoroutine _unitGuardingChangedCheckTimesCR = null;

	/// <summary>
	/// Created on the first GameStarted call and reused for later matches, so its Tick handler is
	/// attached only once.
	/// </summary>
	private Timer _gameLengthTimer = null;
	/// <summary>
	/// Kill count per main-player living unit, used for the five-kills-with-one-unit achievement.
	/// </summary>
	private Dictionary<UnitBase, int> _killCountForLivingUnits = new Dictionary<UnitBase, int>();

	/// <summary>
	/// Resets per-match state; call it before each match so flags from the previous one do not leak
	/// into GameOver.
	/// </summary>
	public void InitializeForNewGame()
	{
		_nonFootmanTrained = false;
		_footmanTrained = false;
		_peasantTrained = false;
		_enemyHarvestedResources = false;
		_treasureChestsCollected = 0;
		_timeWhenKillingLastEnemyTower = 0f;

		// UnitGuardingChanged calls methods on this wrapper without a null check, so it has to
		// exist before any guarding event arrives.
		if (_unitGuardingChangedCheckTimesCR == null)
		{
			_unitGuardingChangedCheckTimesCR = new ExtCoroutine(this);
		}
		_killCountForLivingUnits.Clear();
		// Clears both FrostboltRain counters along with the other per-match values.
		ResetMagicTowerDamageInfo();
	}

	#region Singleton

	/// <summary>
	/// Current instance
	/// </summary>
	private static GameAchievementsManager _current = null;

	/// <summary>
	/// Sets the current instance
	/// </summary>
	private void Awake()
	{
		// check for any duplicate instances of this script
		if (_current == null)
		{
			// set the current instance
			_current = this;
		}
		else
		{
			// show an alert stating another instance already exists
			MsgBox.Show( @"Warning! Trying to create another Game Achievements manager but one already exists!" );
		}
	}

	/// <summary>
	/// The instance registered by Awake; it is null before Awake and again after that instance is
	/// destroyed.
	/// </summary>
	public static GameAchievementsManager Current
	{
		get { return _current; }
	}

	/// <summary>
	/// Stops the guarding check and detaches the timer handler so neither calls into a destroyed
	/// object.
	/// </summary>
	private void OnDestroy()
	{
		if (_unitGuardingChangedCheckTimesCR != null)
		{
			_unitGuardingChangedCheckTimesCR.Stop();
		}
		if (_gameLengthTimer != null)
		{
			_gameLengthTimer.Tick -= GameLengthTimerTicked;
		}

		// if the instance is being destroyed and if the current instance contains this script
		if (_current == this)
		{
			// set the current instance equal to null (no more current instance)
			_current = null;
		}
	}

	#endregion

	/// <summary>
	/// Reports the single-unit achievement when this profile reaches level 3 or above. It then
	/// scans every profile of the current player for the all-units achievement; both reports work
	/// outside single-player mode too.
	/// </summary>
	public void UpgradedUnit(UnitProfile unitProfile)
	{
		// Fully upgrade 1 unit
		if (unitProfile.upgradeLevel >= 3)
		{
			AchievementCompleted("castleraid2.fully_upgrade_1_unit", true, false);
		}

		// Fully upgrade all units
		bool allUnitsMaxedOut = false;
		// The flag becomes true as soon as any profile is below level 3. The all-units achievement
		// fires only if no such profile is found.
		foreach (UnitProfile curUnitProfile in AppManager.Current.currentPlayerProfile.unitProfiles)
		{
			if (curUnitProfile.upgradeLevel < 3)
			{
				allUnitsMaxedOut = true;
				break;
			}
		}

		if (!allUnitsMaxedOut)
		{
			AchievementCompleted("castleraid2.fully_upgrade_all_units", true, false);
		}
	}

	public void TutorialCompleted()
	{
		AchievementCompleted("castleraid2.complete_tutorial");
	}

	/// <summary>
	/// Counts the main player's units among those the dragon damaged that are now dead; ten or more
	/// from one call completes the achievement.
	/// </summary>
	public void DragonDamagedUnits(List<LivingUnit> unitsDamaged)
	{
		int unitsKilledCount = 0;
		foreach (LivingUnit unitDamaged in unitsDamaged)
		{
			if (unitDamaged.IsKilled && IsMainPlayer(unitDamaged.ownedByPlayer))
			{
				unitsKilledCount++;
			}
		}

		if (unitsKilledCount >= 10)
		{
			AchievementCompleted("castleraid2.dragon_killed_10_units");
		}
	}
	
	/// <summary>
	/// Reaching Level11 reports the greenlands achievement. After that, every level's progress is
	/// checked for each difficulty.
	/// </summary>
	public void LevelUnlocked(Level level)
	{
		if (level == Level.Level11)
		{
			AchievementCompleted("castleraid2.enter_the_greenlands");
		}

		Level currentHightestBeatenLevel = AppManager.Current.currentPlayerProfile.GetHighestBeatenLevel();

		bool defeatedEveryLevelCausal = true;
		bool defeatedEveryLevelNormal = true;
		bool defeatedEveryLevelHeroic = true;

		// If there is no level progress at all, all three flags are set false, so no "every level"
		// achievement is reported.
		if (AppManager.Current.currentPlayerProfile.levelProgression.Length > 0)
		{
			foreach (LevelProgress curLevelProgress in AppManager.Current.currentPlayerProfile.levelProgression)
			{
				bool levelDefeated_Casual = false;
				bool levelDefeated_Normal = false;
				bool levelDefeated_Heroic = false;

				// A higher difficulty counts as beating the lower ones. For example, a level won
				// only on Heroic counts for Normal and Casual as well.
				if (curLevelProgress.GetDifficultyItemByMode(DifficultyMode.Heroic).defeated)
				{
					levelDefeated_Heroic = true;

					levelDefeated_Normal = true;
					levelDefeated_Casual = true;
				}
				if (curLevelProgress.GetDifficultyItemByMode(DifficultyMode.Normal).defeated)
				{
					levelDefeated_Normal = true;

					levelDefeated_Casual = true;
				}
				if (curLevelProgress.GetDifficultyItemByMode(DifficultyMode.Casual).defeated)
				{
					levelDefeated_Casual = true;
				}

				if (!levelDefeated_Heroic)
				{
					defeatedEveryLevelHeroic = false;
				}
				if (!levelDefeated_Normal)
				{
					defeatedEveryLevelNormal = false;
				}
				if (!levelDefeated_Casual)
				{
					defeatedEveryLevelCausal = false;
				}
			}
		}
		else
		{
			defeatedEveryLevelCausal = false;
			defeatedEveryLevelNormal = false;
			defeatedEveryLevelHeroic = false;
		}

		if (defeatedEveryLevelCausal)
		{
			AchievementCompleted("castleraid2.defeat_every_level_casual");
		}
		if (defeatedEveryLevelNormal)
		{
			AchievementCompleted("castleraid2.defeat_every_level_normal");
		}
		if (defeatedEveryLevelHeroic)
		{
			AchievementCompleted("castleraid2.defeat_every_level_heroic");
		}
	}
	
	/// <summary>
	/// Despite the parameter name, this takes the unit that picked up the chest; chests taken by
	/// the other side are ignored.
	/// </summary>
	public void UnitCollectedChest(UnitBase killedBy)
	{
		if (IsMainPlayer(killedBy.ownedByPlayer))
		{
			_treasureChestsCollected++;

			// Equality checks mean each achievement is reported once per match, on the exact chest
			// that reaches the count.
			if (_treasureChestsCollected == 1)
			{
				AchievementCompleted("castleraid2.collect_1_treasure_chest");
			}
			if (_treasureChestsCollected == 3)
			{
				AchievementCompleted("castleraid2.collect_3_treasure_chests");
			}
		}
	}
	
	/// <summary>
	/// A null unit is ignored, and so is harvesting by the main player.
	/// </summary>
	public void ResourceHarvested(HarvestUnit harvestUnit)
	{
		if ((harvestUnit != null) && (!IsMainPlayer(harvestUnit.ownedByPlayer)))
		{
			_enemyHarvestedResources = true;
		}
	}
	
	/// <summary>
	/// Like DragonDamagedUnits, but three dead main-player units from one trap hit is enough.
	/// </summary>
	public void SpikeTrapDamagedUnits(List<LivingUnit> unitsDamaged)
	{
		int unitsKilledCount = 0;
		foreach (LivingUnit unitDamaged in unitsDamaged)
		{
			if (unitDamaged.IsKilled && IsMainPlayer(unitDamaged.ownedByPlayer))
			{
				unitsKilledCount++;
			}
		}

		if (unitsKilledCount >= 3)
		{
			AchievementCompleted("castleraid2.3_units_die_from_spikes");
		}
	}
	
	/// <summary>
	/// Handles three achievements: enemy kill totals, two enemy buildings destroyed within 15
	/// seconds, and five kills by a single unit.
	/// </summary>
	public void UnitKilled(UnitBase unitKilled, UnitBase killedBy)
	{
		if (unitKilled != null)
		{
			// Enemy killed
			if (!IsMainPlayer(unitKilled.ownedByPlayer))
			{
				// Only living enemy units killed by a main-player unit add to the kill totals; the
				// totals count in any session mode.
				if ((unitKilled.unitTypeCategory == UnitTypeCategory.LivingUnit) && (killedBy != null) && (IsMainPlayer(killedBy.ownedByPlayer)))
				{
					IncrementAchievement("castleraid2.kill_1000_enemies", false, true);
					IncrementAchievement("castleraid2.kill_10000_enemies", false, true);
				}

				if (!IsAchievementCompleted("castleraid2.destroy_2_towers_in_15_seconds"))
				{
					if (unitKilled.unitTypeCategory == UnitTypeCategory.BuildingUnit)
					{
						// A first building kill only records its time. For example, a tower
						// destroyed at t=100 and another at t=112 gives a gap of 12, which is
						// within 15 seconds, so the achievement fires.
						if (_timeWhenKillingLastEnemyTower > 0f)
						{
							if ((Time.time - _timeWhenKillingLastEnemyTower) <= 15f)
							{
								AchievementCompleted("castleraid2.destroy_2_towers_in_15_seconds");
							}
						}
						// Updated after the check, so each new building kill is measured against
						// the one just before it.
						_timeWhenKillingLastEnemyTower = Time.time;
					}
				}
			}
		}

		if (!IsAchievementCompleted("castleraid2.kill_5_units_with_1_unit"))
		{
			if ((killedBy != null) && IsMainPlayer(killedBy.ownedByPlayer))
			{
				// A main-player unit that dies loses its running count. This removal happens only
				// when a main-player unit made the kill.
				if ((unitKilled != null) && _killCountForLivingUnits.ContainsKey(unitKilled))
				{
					_killCountForLivingUnits.Remove(unitKilled);
				}

				if ((unitKilled != null) && 
					(killedBy != null) && 
					(unitKilled.unitTypeCategory == UnitTypeCategory.LivingUnit) && 
					(killedBy.unitTypeCategory == UnitTypeCategory.LivingUnit))
				{
					int killCountForSingleUnit = 0;
					// The first kill stores 1, and each later kill by the same unit adds one. The
					// fifth kill reaches 5 and reports the achievement.
					if (_killCountForLivingUnits.TryGetValue(killedBy, out killCountForSingleUnit))
					{
						killCountForSingleUnit++;
						_killCountForLivingUnits[killedBy] = killCountForSingleUnit;

						if (killCountForSingleUnit >= 5f)
						{
							AchievementCompleted("castleraid2.kill_5_units_with_1_unit", true, true);
						}
					}
					else
					{
						_killCountForLivingUnits.Add(killedBy, 1);
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads the session mode from AppManager; the achievement helpers use this for their
	/// single-player gate.
	/// </summary>
	private bool IsSinglePlayerGame()
	{
		return (AppManager.Current.activeGameSessionMode == GameSessionMode.SinglePlayer);
	}
	
	public void FiredMissile(Player player)
	{
		IncrementAchievement("castleraid2.fire_100_missiles", false, true);
		IncrementAchievement("castleraid2.fire_500_missiles", false, true);
	}

	/// <summary>
	/// An id the service does not know counts as not completed.
	/// </summary>
	private bool IsAchievementCompleted(string achievementId)
	{
		Achievement achievement = GameServicesManager.Current.GetAchievement(achievementId);
		if (achievement != null)
		{
			return achievement.completed;
		}
		return false;
	}

	/// <summary>
	/// Called at match start and after the last damage pass of a FrostboltRain cast.
	/// </summary>
	public void ResetMagicTowerDamageInfo()
	{
		_magicTowerKillCount = 0;
		_magicTowerDamageCount = 0;
	}

	/// <summary>
	/// Checks once per second whether any guarding unit has been guarding for 300 seconds. For
	/// example, a unit that started at t=40 qualifies once Time.time reaches 340.
	/// </summary>
	private IEnumerator UnitGuardingChangedCheckTimesCR()
	{
		while (true)
		{
			foreach (KeyValuePair<LivingUnit, float> kvp in _unitGuardingStartTimes)
			{
				float elapsedTime = Time.time - kvp.Value;
				if (elapsedTime >= 5f * 60f)
				{
					AchievementCompleted("castleraid2.guard_zone_5_minutes");
					// Stops further checks once the achievement is reported; the break leaves the
					// loop over the dictionary.
					_unitGuardingChangedCheckTimesCR.Stop();
					break;
				}
			}
			
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Does nothing once the achievement is completed, and ignores null units and units of the
	/// other side.
	/// </summary>
	public void UnitGuardingChanged(LivingUnit unitGaurding, bool guarding)
	{
		if (!IsAchievementCompleted("castleraid2.guard_zone_5_minutes"))
		{
			if ((unitGaurding != null) && IsMainPlayer(unitGaurding.ownedByPlayer))
			{
				if (guarding)
				{
					// A repeated guarding event keeps the original start time, so it does not
					// restart that unit's five minutes.
					if (!_unitGuardingStartTimes.ContainsKey(unitGaurding))
					{
						_unitGuardingStartTimes.Add(unitGaurding, Time.time);

						// One checker serves all guarding units; it is only started if it is not
						// already running.
						_unitGuardingChangedCheckTimesCR.StartIfNotRunning(UnitGuardingChangedCheckTimesCR());
					}
				}
				else
				{
					if (_unitGuardingStartTimes.ContainsKey(unitGaurding))
					{
						_unitGuardingStartTimes.Remove(unitGaurding);
					}

					// The checker stops only when no unit is left guarding.
					if (_unitGuardingStartTimes.Count == 0)
					{
						_unitGuardingChangedCheckTimesCR.Stop();
					}
				}
			}
		}
	}

	/// <summary>
	/// Only super weapons fired by the main player count. A FrostboltRain cast arrives as several
	/// calls, applyDamageTotalCount in all, and the counters add up across those calls.
	/// </summary>
	public void SuperWeaponDamagedPlayers(Player player, SuperWeaponTypeInfo superWeaponTypeInfo, List<LivingUnit> hitUnits, int applyDamageIndex, int applyDamageTotalCount)
	{
		SuperWeaponType superWeaponType = superWeaponTypeInfo.superWeaponType;

		if (IsMainPlayer(player))
		{
			if (superWeaponType == SuperWeaponType.Missile)
			{
				// A single missile hit can complete both achievements: three or more peasants, and
				// seven or more units of any type.
				int peasantsHitCount = 0;
				foreach (LivingUnit unit in hitUnits)
				{
					if (unit.unitType == UnitType.Peasant)
					{
						peasantsHitCount++;
					}
				}
				if (peasantsHitCount >= 3)
				{
					AchievementCompleted("castleraid2.hit_3_peasants_missile");
				}
				if (hitUnits.Count >= 7)
				{
					AchievementCompleted("castleraid2.hit_7_units_missile");
				}
			}
			else if (superWeaponType == SuperWeaponType.FrostboltRain)
			{
				// Units dead after this pass add to the cast's running kill total.
				foreach (LivingUnit unit in hitUnits)
				{
					if (unit.IsKilled)
					{
						_magicTowerKillCount++;
					}
				}

				_magicTowerDamageCount++;
				if (_magicTowerKillCount >= 5)
				{
					AchievementCompleted("castleraid2.kill_5_units_magic");
				}

				// Ratio of magic tower health; 0.2 or less with at least one kill from this cast
				// reports the low-health achievement.
				float healthPercentage = (player.magicTower.CurrentHealth / player.magicTower.MaxHealth);
				if ((_magicTowerKillCount >= 1) && (healthPercentage <= 0.2f))
				{
					AchievementCompleted("castleraid2.use_magic_20_percent_hp");
				}

				// For example, with three passes the counters reset after the third call, so kills
				// never carry into the next cast.
				if (_magicTowerDamageCount == applyDamageTotalCount)
				{
					ResetMagicTowerDamageInfo();
				}
			}
		}
	}

	/// <summary>
	/// A null player is never the main player; only the right side is.
	/// </summary>
	private bool IsMainPlayer(Player player)
	{
		if (player == null)
		{
			return false;
		}
		else if (player.PlayerSide == PlayerSide.Right)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// With singlePlayerOnly true, the report happens only in single-player sessions; with false,
	/// it happens in any mode. Ids the service does not return are skipped.
	/// </summary>
	private void AchievementCompleted(string achievementId, bool syncToDisk = true, bool singlePlayerOnly = true)
	{
		bool doAchievement = false;
		if (singlePlayerOnly && IsSinglePlayerGame())
		{
			doAchievement = true;
		}
		else if (!singlePlayerOnly)
		{
			doAchievement = true;
		}

		if (doAchievement)
		{
			Achievement achievement = GameServicesManager.Current.GetAchievement(achievementId);
			if (achievement != null)
			{
				GameServicesManager.Current.ReportAchievementCompleted(achievementId, syncToDisk, true);
			}
		}
	}

	/// <summary>
	/// Adds one to progress using the same gating as AchievementCompleted. Callers increment
	/// several tiered ids together so every tier advances.
	/// </summary>
	private void IncrementAchievement(string achievementId, bool syncToDisk = true, bool singlePlayerOnly = true)
	{
		bool doAchievement = false;
		if (singlePlayerOnly && IsSinglePlayerGame())
		{
			doAchievement = true;
		}
		else if (!singlePlayerOnly)
		{
			doAchievement = true;
		}

		if (doAchievement)
		{
			Achievement achievement = GameServicesManager.Current.GetAchievement(achievementId);
			if (achievement != null)
			{
				bool syncIfProgressBeyondCurrentAchievement = false;
				if (!achievement.completed)
				{
					syncIfProgressBeyondCurrentAchievement = true;
				}
				GameServicesManager.Current.IncrementAchievementProgress(achievementId, 1, syncToDisk, true);
			}
		}
	}

	/// <summary>
	/// Skipped if the 20-minute achievement is already completed. Otherwise the timer is reset and
	/// restarted with a 1-second interval for each match.
	/// </summary>
	public void GameStarted()
	{
		if (!IsAchievementCompleted("castleraid2.longer_than_20_minutes"))
		{
			if (_gameLengthTimer == null)
			{
				_gameLengthTimer = new Timer();
				_gameLengthTimer.Tick += GameLengthTimerTicked;
			}

			_gameLengthTimer.InitializeResetAndStart(this, 1f);
		}
	}

	/// <summary>
	/// Fires once elapsed time passes 1200 seconds and then stops the timer.
	/// </summary>
	private void GameLengthTimerTicked(float elapsedTime)
	{
		float maxTimeInSeconds = 20f * 60f;
		if (elapsedTime > maxTimeInSeconds)
		{
			AchievementCompleted("castleraid2.longer_than_20_minutes");

			_gameLengthTimer.Stop();
		}
	}

	/// <summary>
	/// Stops the length timer first in any mode. The remaining checks and the final sync run only
	/// in single-player sessions.
	/// </summary>
	public void GameOver(Player winningPlayer, GameSessionResult sessionResult)
	{
		if (_gameLengthTimer != null)
		{
			_gameLengthTimer.Stop();
		}

		if (IsSinglePlayerGame())
		{
			// A null winner means no match count is added; any non-null winner counts as a played
			// match.
			bool appUserWasInGameSession = false;
			if (winningPlayer != null)
			{
				appUserWasInGameSession = true;
			}

			// Win
			if (IsMainPlayer(winningPlayer))
			{
				// Gladiator and Time Challenges

				int gladiatorChallengesCompleted = 0;
				int timeChallengesCompleted = 0;
				int levelsCompleted = AppManager.Current.currentPlayerProfile.levelProgression.Length;
				// Counts defeated unit challenges and time challenges across every level and
				// difficulty in the profile, not only this match.
				foreach (LevelProgress curLevelProgress in AppManager.Current.currentPlayerProfile.levelProgression)
				{
					foreach (DifficultyItem curDifficultyItem in curLevelProgress.progressionItems)
					{
						foreach (ChallengeModeProgression curChallengeModeProgression in curDifficultyItem.challengeProgressionItems)
						{
							if (curChallengeModeProgression.challengeMode == ChallengeMode.UnitChallenge)
							{
								if (curChallengeModeProgression.defeated)
								{
									gladiatorChallengesCompleted++;
								}
							}
							else if (curChallengeModeProgression.challengeMode == ChallengeMode.TimeChallenge)
							{
								if (curChallengeModeProgression.defeated)
								{
									timeChallengesCompleted++;
								}
							}
						}
					}
				}

				DifficultyItem diffItem = AppManager.Current.currentPlayerProfile.GetDifficultyItem(sessionResult.level, sessionResult.difficultyMode);
				if (diffItem != null)
				{
					ChallengeModeProgression challengeModeProgressionItem = diffItem.GetChallengeItemByMode(sessionResult.challengeMode);
					if (challengeModeProgressionItem != null)
					{
						// For example, with a completion time of 300 and a match lasting 230
						// seconds, 230 is below 240, so the one-minute-left achievement fires.
						if (sessionResult.matchDuration < (challengeModeProgressionItem.completionTime - 60f))
						{
							AchievementCompleted("castleraid2.time_challenge_1_minute_left");
						}
					}

					if (gladiatorChallengesCompleted >= 1)
					{
						AchievementCompleted("castleraid2.1_gladiator_challenge");
					}
					if (gladiatorChallengesCompleted >= 5)
					{
						AchievementCompleted("castleraid2.5_gladiator_challenges");
					}
					if (gladiatorChallengesCompleted >= 20)
					{
						AchievementCompleted("castleraid2.20_gladiator_challenges");
					}

					if (timeChallengesCompleted >= 1)
					{
						AchievementCompleted("castleraid2.1_time_challenge");
					}
					if (timeChallengesCompleted >= 5)
					{
						AchievementCompleted("castleraid2.5_time_challenges");
					}
					if (timeChallengesCompleted >= 20)
					{
						AchievementCompleted("castleraid2.20_time_challenges");
					}
				}

				// Both of the winner's weapon towers must be destroyed.
				if (winningPlayer.magicTower.IsKilled && winningPlayer.missileTower.IsKilled)
				{
					// Win with both heavy weapons towers destroyed
					AchievementCompleted("castleraid2.win_with_towers_destroyed");
				}

				float healthPercentage = (winningPlayer.homeBase.CurrentHealth / winningPlayer.homeBase.MaxHealth);
				if (healthPercentage <= 0.1f)
				{
					// Receive victory with 10% health or less
					AchievementCompleted("castleraid2.win_game_10_percent_hp");
				}

				if (!_peasantTrained)
				{
					AchievementCompleted("castleraid2.win_without_peasants");
				}
				// Reports only when the home base and both towers are all at full health.
				if (!((winningPlayer.homeBase.CurrentHealth < winningPlayer.homeBase.MaxHealth) ||
				      (winningPlayer.magicTower.CurrentHealth < winningPlayer.magicTower.MaxHealth) ||
				      (winningPlayer.missileTower.CurrentHealth < winningPlayer.missileTower.MaxHealth)))
				{
					AchievementCompleted("castleraid2.win_no_building_damage");
				}
				// Requires at least one footman and no other type; training a peasant also sets
				// the non-footman flag.
				if (_footmanTrained && !_nonFootmanTrained)
				{
					AchievementCompleted("castleraid2.win_with_footmen_only");
				}
				// This covers wins that reach 20 minutes even if the timer tick did not report it.
				if (sessionResult.matchDuration >= (20f * 60f))
				{
					AchievementCompleted("castleraid2.longer_than_20_minutes");
				}
				if (!_enemyHarvestedResources)
				{
					AchievementCompleted("castleraid2.enemy_no_resources");
				}
			}

			if (appUserWasInGameSession)
			{
				IncrementAchievement("castleraid2.play_10_matches");
				IncrementAchievement("castleraid2.play_100_matches");
				IncrementAchievement("castleraid2.play_500_matches");
			}
			// Syncs after all the reports above, which use the default disk sync.
			GameServicesManager.Current.SyncAchievementsAndLeaderboards(null);
		}
	}

	/// <summary>
	/// Reported in any session mode.
	/// </summary>
	public void WatchedReplay()
	{
		AchievementCompleted("castleraid2.watch_replay", true, false);
	}

	/// <summary>
	/// Ten or more units queued for the main player in one call completes the achievement.
	/// </summary>
	public void UnitsTrained(List<UnitType> unitsToSpawnForPlayer, Player player)
	{
		if (IsMainPlayer(player))
		{
			if (unitsToSpawnForPlayer.Count >= 10)
			{
				AchievementCompleted("castleraid2.train_10_units_at_once");
			}
		}
	}

	/// <summary>
	/// Updates the per-match flags for the footmen-only and no-peasants checks. Tiered training
	/// totals advance in any session mode.
	/// </summary>
	public void UnitTrained(UnitType unitType, Player player)
	{
		if (IsMainPlayer(player) )
		{
			if (unitType == UnitType.Footman)
			{
				_footmanTrained = true;
			}
			else
			{
				_nonFootmanTrained = true;
			}
			if (unitType == UnitType.Peasant)
			{
				_peasantTrained = true;
			}

			IncrementAchievement("castleraid2.train_500_units", false, true);
			IncrementAchievement("castleraid2.train_1500_units", false, true);
			IncrementAchievement("castleraid2.train_3000_units", false, true);
		}
	}
}
