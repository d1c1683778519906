/*
 * Builds the achievement catalogue that the game supports on two services, Game Center and Google
 * Play Game Services. GetAvailableAchievements calls CreateAchivement once per achievement,
 * passing a game-side id constant, a step count and a Google id string. Each game id constant is
 * also passed as the Game Center id. Each result pairs a service array with an id array by index.
 * The string constants at the end of the class are the game-side ids that the entries refer to.
 */
using UnityEngine;


//class to return the supported game achivements
public class GameAchievements : IGameAchievements {

	/// <summary>
	/// Builds a fresh list on every call and returns its 44 entries in the order they are added
	/// below, so callers get a new array each time.
	/// </summary>
	public Achievement[] GetAvailableAchievements()
	{
		System.Collections.Generic.List<Achievement> achList = new System.Collections.Generic.List<Achievement> ();


		achList.Add(CreateAchivement (WinWithFootmenOnly, 1, WinWithFootmenOnly, "Win a singleplayer game with footmen only"));
		achList.Add(CreateAchivement (Hit3PeasantsMissileTower, 1, Hit3PeasantsMissileTower, "GPGS_ACHIEVEMENT_ID_01"));
		achList.Add(CreateAchivement (Hit7UnitsMissileTower, 1, Hit7UnitsMissileTower, "GPGS_ACHIEVEMENT_ID_02"));
		achList.Add(CreateAchivement (Kill5UnitsMagicTower, 1, Kill5UnitsMagicTower, "GPGS_ACHIEVEMENT_ID_03"));
		achList.Add(CreateAchivement (UseMagicTowerAt20Percent, 1, UseMagicTowerAt20Percent, "GPGS_ACHIEVEMENT_ID_04"));
		achList.Add(CreateAchivement (OneGladiatorChallenge, 1, OneGladiatorChallenge, "GPGS_ACHIEVEMENT_ID_05"));
		achList.Add(CreateAchivement (FiveGladiatorChallenges, 1, FiveGladiatorChallenges, "GPGS_ACHIEVEMENT_ID_06"));
		achList.Add(CreateAchivement (TwentyGladiatorChallenges, 1, TwentyGladiatorChallenges, "GPGS_ACHIEVEMENT_ID_07"));
		achList.Add(CreateAchivement (DefeatEveryLevelCasual, 1, DefeatEveryLevelCasual, "GPGS_ACHIEVEMENT_ID_08"));
		achList.Add(CreateAchivement (DefeatEveryLevelNormal, 1, DefeatEveryLevelNormal, "GPGS_ACHIEVEMENT_ID_09"));
		achList.Add(CreateAchivement (DefeatEveryLevelHeroic, 1, DefeatEveryLevelHeroic, "GPGS_ACHIEVEMENT_ID_10"));
		achList.Add(CreateAchivement (OneTimeChallenge, 1, OneTimeChallenge, "GPGS_ACHIEVEMENT_ID_11"));
		achList.Add(CreateAchivement (FiveTimeChallenges, 1, FiveTimeChallenges, "GPGS_ACHIEVEMENT_ID_12"));
		achList.Add(CreateAchivement (TwentyTimeChallenges, 1, TwentyTimeChallenges, "GPGS_ACHIEVEMENT_ID_13"));
		achList.Add(CreateAchivement (TimeChallenge1MinuteLeft, 1, TimeChallenge1MinuteLeft, "GPGS_ACHIEVEMENT_ID_14"));
		achList.Add(CreateAchivement (FullyUpgrade1Unit, 1, FullyUpgrade1Unit, "GPGS_ACHIEVEMENT_ID_15"));
		achList.Add(CreateAchivement (FullyUpgradeAllUnits, 1, FullyUpgradeAllUnits, "GPGS_ACHIEVEMENT_ID_16"));
		achList.Add(CreateAchivement (WinGameWith10PercentHp, 1, WinGameWith10PercentHp, "GPGS_ACHIEVEMENT_ID_17"));
		achList.Add(CreateAchivement (WinGameWithNoDamageOnYourBuildings, 1, WinGameWithNoDamageOnYourBuildings, "GPGS_ACHIEVEMENT_ID_18"));
		achList.Add(CreateAchivement (EnterTheGreenlands, 1, EnterTheGreenlands, "GPGS_ACHIEVEMENT_ID_19"));
		achList.Add(CreateAchivement (Kill5UnitsWith1Unit, 1, Kill5UnitsWith1Unit, "GPGS_ACHIEVEMENT_ID_20"));
		achList.Add(CreateAchivement (Train10UnitsAtOnce, 1, Train10UnitsAtOnce, "GPGS_ACHIEVEMENT_ID_21"));
		achList.Add(CreateAchivement (Destroy2TowersIn15Seconds, 1, Destroy2TowersIn15Seconds, "GPGS_ACHIEVEMENT_ID_22"));
		achList.Add(CreateAchivement (GiveEnemyNoResources, 1, GiveEnemyNoResources, "GPGS_ACHIEVEMENT_ID_23"));
		achList.Add(CreateAchivement (WinWithoutPeasants, 1, WinWithoutPeasants, "GPGS_ACHIEVEMENT_ID_24"));
		achList.Add(CreateAchivement (PlayGameLongerThan20Minutes, 1, PlayGameLongerThan20Minutes, "GPGS_ACHIEVEMENT_ID_25"));
		achList.Add(CreateAchivement (Let3UnitsDieFromSpikes, 1, Let3UnitsDieFromSpikes, "GPGS_ACHIEVEMENT_ID_26"));
		achList.Add(CreateAchivement (HaveUnitInGuardZone5Minutes, 1, HaveUnitInGuardZone5Minutes, "GPGS_ACHIEVEMENT_ID_27"));
		achList.Add(CreateAchivement (WinWithBothTowersDestroyed, 1, WinWithBothTowersDestroyed, "GPGS_ACHIEVEMENT_ID_28"));
		// Counted achievements pass their target as maxSteps, here 1000 kills, while the one-shot
		// entries above pass 1.
		achList.Add(CreateAchivement (Kill1000EnemyUnits, 1000, Kill1000EnemyUnits, "GPGS_ACHIEVEMENT_ID_29"));
		achList.Add(CreateAchivement (Kill10000EnemyUnits, 10000, Kill10000EnemyUnits, "GPGS_ACHIEVEMENT_ID_30"));
		achList.Add(CreateAchivement (DragonKilled10UnitsInOneAttack, 1, DragonKilled10UnitsInOneAttack, "GPGS_ACHIEVEMENT_ID_31"));
		achList.Add(CreateAchivement (Collect1TreasureChest, 1, Collect1TreasureChest, "GPGS_ACHIEVEMENT_ID_32"));
		achList.Add(CreateAchivement (Collect3TreasureChest, 1, Collect3TreasureChest, "GPGS_ACHIEVEMENT_ID_33"));

		// The step counts in this group, 10, 100 and 500, match the match counts in the constant
		// names, the same pattern as the training and missile groups below.
		achList.Add(CreateAchivement (Play10Matches, 10, Play10Matches, "GPGS_ACHIEVEMENT_ID_34"));
		achList.Add(CreateAchivement (Play100Matches, 100, Play100Matches, "GPGS_ACHIEVEMENT_ID_35"));
		achList.Add(CreateAchivement (Play500Matches, 500, Play500Matches, "GPGS_ACHIEVEMENT_ID_36"));


		achList.Add(CreateAchivement (Train500Units, 500, Train500Units, "GPGS_ACHIEVEMENT_ID_37"));
		achList.Add(CreateAchivement (Train1500Units, 1500, Train1500Units, "GPGS_ACHIEVEMENT_ID_38"));
		achList.Add(CreateAchivement (Train3000Units, 3000, Train3000Units, "GPGS_ACHIEVEMENT_ID_39"));

		achList.Add(CreateAchivement (Fire100Missiles, 100, Fire100Missiles, "GPGS_ACHIEVEMENT_ID_40"));
		achList.Add(CreateAchivement (Fire500Missiles, 500, Fire500Missiles, "GPGS_ACHIEVEMENT_ID_41"));

		achList.Add(CreateAchivement(CompleteTutorial, 1, CompleteTutorial, "GPGS_ACHIEVEMENT_ID_42"));
		achList.Add(CreateAchivement(WatchReplay, 1, WatchReplay, "GPGS_ACHIEVEMENT_ID_43"));

		// ToArray copies the list into a new array sized to its count, so the list itself is not
		// handed out.
		return achList.ToArray();

	}//GetAvailableAchievements

	//utility
	Achievement CreateAchivement(string achievementGameId, int maxSteps, string achievementIOsId, string achivementGoogleGameServicesId)
	{
		// The display name and description both start out as the game id string, for example
		// "castleraid2.watch_replay" for WatchReplay, since no other text is passed in.
		string displayName = achievementGameId;
		string description = achievementGameId;

		if (displayName == "TODO")
			displayName = achievementGameId;
		if (description == "TODO")
			description = achievementGameId;

		// The two arrays are parallel. Index 0 pairs GameCenter with achievementIOsId and index 1
		// pairs GooglePlayGameServices with the Google id, so reordering one array without the
		// other would attach ids to the wrong service. The object initializer sets gameId,
		// displayName, description and maxSteps after the constructor runs.
		return new Achievement(new GameServiceType[]{GameServiceType.GameCenter, GameServiceType.GooglePlayGameServices}, new string[]{achievementIOsId, achivementGoogleGameServicesId})
	     {gameId = achievementGameId, displayName = displayName, description = description, maxSteps = maxSteps};

	}//CreateAchivement

	/// <summary>
	/// These are const, so their values are compiled into every caller that references them. Each
	/// value is used both as the game id and as the Game Center id, so changing one changes both
	/// ids for that achievement.
	/// </summary>
	public const string Play10Matches = "castleraid2.play_10_matches";
	public const string Play100Matches = "castleraid2.play_100_matches";
	public const string Play500Matches = "castleraid2.play_500_matches";
	public const string WinWithFootmenOnly = "castleraid2.win_with_footmen_only";
	public const string Fire100Missiles = "castleraid2.fire_100_missiles";
	public const string Fire500Missiles = "castleraid2.fire_500_missiles";
	public const string Hit3PeasantsMissileTower = "castleraid2.hit_3_peasants_missile";
	public const string Hit7UnitsMissileTower = "castleraid2.hit_7_units_missile";
	public const string Kill5UnitsMagicTower = "castleraid2.kill_5_units_magic";
	public const string UseMagicTowerAt20Percent = "castleraid2.use_magic_20_percent_hp";
	public const string Train500Units = "castleraid2.train_500_units";
	public const string Train1500Units = "castleraid2.train_1500_units";
	public const string Train3000Units = "castleraid2.train_3000_units";
	public const string DefeatEveryLevelCasual = "castleraid2.defeat_every_level_casual";
	public const string DefeatEveryLevelNormal = "castleraid2.defeat_every_level_normal";
	public const string DefeatEveryLevelHeroic = "castleraid2.defeat_every_level_heroic";
	public const string OneGladiatorChallenge = "castleraid2.1_gladiator_challenge";
	public const string FiveGladiatorChallenges = "castleraid2.5_gladiator_challenges";
	public const string TwentyGladiatorChallenges = "castleraid2.20_gladiator_challenges";
	public const string OneTimeChallenge = "castleraid2.1_time_challenge";
	public const string FiveTimeChallenges = "castleraid2.5_time_challenges";
	public const string TwentyTimeChallenges = "castleraid2.20_time_challenges";
	public const string TimeChallenge1MinuteLeft = "castleraid2.time_challenge_1_minute_left";
	public const string FullyUpgrade1Unit = "castleraid2.fully_upgrade_1_unit";
	public const string FullyUpgradeAllUnits = "castleraid2.fully_upgrade_all_units";
	public const string WatchReplay = "castleraid2.watch_replay";
	public const string WinGameWith10PercentHp = "castleraid2.win_game_10_percent_hp";
	public const string WinGameWithNoDamageOnYourBuildings = "castleraid2.win_no_building_damage";
	public const string EnterTheGreenlands = "castleraid2.enter_the_greenlands";
	public const string Kill5UnitsWith1Unit = "castleraid2.kill_5_units_with_1_unit";
	public const string Train10UnitsAtOnce = "castleraid2.train_10_units_at_once";
	public const string Destroy2TowersIn15Seconds = "castleraid2.destroy_2_towers_in_15_seconds";
	public const string GiveEnemyNoResources = "castleraid2.enemy_no_resources";
	public const string WinWithoutPeasants = "castleraid2.win_without_peasants";
	public const string PlayGameLongerThan20Minutes = "castleraid2.longer_than_20_minutes";
	public const string Let3UnitsDieFromSpikes = "castleraid2.3_units_die_from_spikes";
	public const string HaveUnitInGuardZone5Minutes = "castleraid2.guard_zone_5_minutes";
	public const string WinWithBothTowersDestroyed = "castleraid2.win_with_towers_destroyed";
	public const string Kill1000EnemyUnits = "castleraid2.kill_1000_enemies";
	public const string Kill10000EnemyUnits = "castleraid2.kill_10000_enemies";
	public const string DragonKilled10UnitsInOneAttack = "castleraid2.dragon_killed_10_units";
	public const string Collect1TreasureChest = "castleraid2.collect_1_treasure_chest";
	public const string Collect3TreasureChest = "castleraid2.collect_3_treasure_chests";
	public const string CompleteTutorial = "castleraid2.complete_tutorial";
}//class
