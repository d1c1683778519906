/*
 * Lists the score leaderboards the game offers, one per level and difficulty, and gives each an id
 * for Game Center and one for Google Play Game Services. GetAvailableLeaderboards walks the level
 * settings that are active in CRGameSettingsManager. For each level and difficulty it gets a
 * dotted id from GetLeaderboardIdForLevel and a Google Play id from GetAndroidLeaderboardId, then
 * wraps the pair in a Leaderboard through CreateLeaderboard. Both lookups are switch statements
 * over Level and DifficultyMode that return null outside Level1–Level20 and the Casual, Normal and
 * Heroic modes. A combination that yields null on either side is dropped, and the class holds no
 * state of its own.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Builds a fresh array on every call to GetAvailableLeaderboards, so two calls never hand back the
/// same Leaderboard instances.
/// </summary>
public class GameLeaderboards : IGameLeaderboards
{
	// Main name of the game, use to create the leaderboard Id.
	public const string leaderboardIdGamePart = "castleraid2";
	
	// Leaderboard ids for Android (Google Game Services)
	private const string LEAD_LEVEL_1__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_1_CASUAL>";
	/// <summary>
	/// Each level from 1 to 20 has one Google Play id per difficulty, sixty in all;
	/// GetAndroidLeaderboardId is their only reader, so a new level needs three constants plus a
	/// case in each of its three inner switches.
	/// </summary>
	private const string LEAD_LEVEL_1__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_1_NORMAL>";
	private const string LEAD_LEVEL_1__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_1_HEROIC>";

	private const string LEAD_LEVEL_2__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_2_CASUAL>";
	private const string LEAD_LEVEL_2__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_2_NORMAL>";
	private const string LEAD_LEVEL_2__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_2_HEROIC>";

	private const string LEAD_LEVEL_3__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_3_CASUAL>";
	private const string LEAD_LEVEL_3__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_3_NORMAL>";
	private const string LEAD_LEVEL_3__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_3_HEROIC>";

	private const string LEAD_LEVEL_4__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_4_CASUAL>";
	private const string LEAD_LEVEL_4__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_4_NORMAL>";
	private const string LEAD_LEVEL_4__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_4_HEROIC>";

	private const string LEAD_LEVEL_5__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_5_CASUAL>";
	private const string LEAD_LEVEL_5__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_5_NORMAL>";
	private const string LEAD_LEVEL_5__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_5_HEROIC>";

	private const string LEAD_LEVEL_6__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_6_CASUAL>";
	private const string LEAD_LEVEL_6__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_6_NORMAL>";
	private const string LEAD_LEVEL_6__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_6_HEROIC>";

	private const string LEAD_LEVEL_7__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_7_CASUAL>";
	private const string LEAD_LEVEL_7__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_7_NORMAL>";
	private const string LEAD_LEVEL_7__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_7_HEROIC>";

	private const string LEAD_LEVEL_8__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_8_CASUAL>";
	private const string LEAD_LEVEL_8__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_8_NORMAL>";
	private const string LEAD_LEVEL_8__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_8_HEROIC>";

	private const string LEAD_LEVEL_9__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_9_CASUAL>";
	private const string LEAD_LEVEL_9__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_9_NORMAL>";
	private const string LEAD_LEVEL_9__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_9_HEROIC>";

	private const string LEAD_LEVEL_10__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_10_CASUAL>";
	private const string LEAD_LEVEL_10__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_10_NORMAL>";
	private const string LEAD_LEVEL_10__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_10_HEROIC>";

	private const string LEAD_LEVEL_11__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_11_CASUAL>";
	private const string LEAD_LEVEL_11__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_11_NORMAL>";
	private const string LEAD_LEVEL_11__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_11_HEROIC>";

	private const string LEAD_LEVEL_12__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_12_CASUAL>";
	private const string LEAD_LEVEL_12__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_12_NORMAL>";
	private const string LEAD_LEVEL_12__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_12_HEROIC>";

	private const string LEAD_LEVEL_13__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_13_CASUAL>";
	private const string LEAD_LEVEL_13__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_13_NORMAL>";
	private const string LEAD_LEVEL_13__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_13_HEROIC>";

	private const string LEAD_LEVEL_14__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_14_CASUAL>";
	private const string LEAD_LEVEL_14__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_14_NORMAL>";
	private const string LEAD_LEVEL_14__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_14_HEROIC>";

	private const string LEAD_LEVEL_15__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_15_CASUAL>";
	private const string LEAD_LEVEL_15__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_15_NORMAL>";
	private const string LEAD_LEVEL_15__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_15_HEROIC>";

	private const string LEAD_LEVEL_16__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_16_CASUAL>";
	private const string LEAD_LEVEL_16__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_16_NORMAL>";
	private const string LEAD_LEVEL_16__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_16_HEROIC>";

	private const string LEAD_LEVEL_17__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_17_CASUAL>";
	private const string LEAD_LEVEL_17__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_17_NORMAL>";
	private const string LEAD_LEVEL_17__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_17_HEROIC>";

	private const string LEAD_LEVEL_18__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_18_CASUAL>";
	private const string LEAD_LEVEL_18__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_18_NORMAL>";
	private const string LEAD_LEVEL_18__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_18_HEROIC>";

	private const string LEAD_LEVEL_19__CASUAL  = "<GPGS_LEADERBOARD_LEVEL_19_CASUAL>";
	private const string LEAD_LEVEL_19__NORMAL  = "<GPGS_LEADERBOARD_LEVEL_19_NORMAL>";
	private const string LEAD_LEVEL_19__HEROIC  = "<GPGS_LEADERBOARD_LEVEL_19_HEROIC>";

    private const string LEAD_LEVEL_20__CASUAL = "<GPGS_LEADERBOARD_LEVEL_20_CASUAL>";
	private const string LEAD_LEVEL_20__NORMAL = "<GPGS_LEADERBOARD_LEVEL_20_NORMAL>";
	private const string LEAD_LEVEL_20__HEROIC = "<GPGS_LEADERBOARD_LEVEL_20_HEROIC>";
	
    public GameLeaderboards()
	{
	}
	
	// Build all possible leaderboard ids and the info about these leaderboards.
	public Leaderboard[] GetAvailableLeaderboards()
	{
        List<Leaderboard> leaderboards = new List<Leaderboard>();
        // The level list is read from whatever settings are active at call time, so the result can
        // differ between calls if the active settings change.
        LevelSetting[] levelSettings = CRGameSettingsManager.Current.GetActiveGameSettings().levelSettings;
        // Output order follows the order of levelSettings and then of each level's
        // difficultySettings.
        foreach(LevelSetting levelSetting in levelSettings)
        {
            // Only difficulties listed in a level's settings get a leaderboard; a level with an
            // empty difficultySettings contributes nothing.
            foreach (LevelDifficultySetting diffSetting in levelSetting.difficultySettings)
            {
                // For example, Level3 on Heroic gives "castleraid2.level3.heroic".
                string leadId = GetLeaderboardIdForLevel(levelSetting.level, diffSetting.difficultyMode);
                
                // We need 2 leaderboard ids, one for iOS and one for Android, which have different character restrictions.
                string leadIdAndroid = GetAndroidLeaderboardId(levelSetting.level, diffSetting.difficultyMode);
                // Both ids must resolve, so a level past Level20 or an unhandled mode is skipped
                // silently rather than producing a Leaderboard with a null id.
                if (leadId != null && leadIdAndroid != null)
                    leaderboards.Add(CreateLeaderboard(leadId, leadId, leadIdAndroid));
            }
        }
        // Can be empty when no active level and difficulty resolves to both ids.
        return leaderboards.ToArray();
    }

    /// <summary>
    /// The game id and the Game Center id are the same dotted string here; only the Google Play id
    /// differs.
    /// </summary>
    private Leaderboard CreateLeaderboard(string leaderboardGameId, string leaderboardIOsId, string leaderboardGoogleGameServiceId)
    {
        // The service array and the id array are parallel: index 0 pairs GameCenter with the iOS
        // id and index 1 pairs GooglePlayGameServices with the Google Play id, so reordering one
        // without the other mismatches services and ids.
        Leaderboard leaderboard = new Leaderboard(new GameServiceType[] { GameServiceType.GameCenter, GameServiceType.GooglePlayGameServices },
                                                  new string[] { leaderboardIOsId, leaderboardGoogleGameServiceId },
                                                  new DefaultScoreComparer());

        // No best score is known when the leaderboard is created.
        leaderboard.bestScore = null;
        leaderboard.gameId = leaderboardGameId;
        return leaderboard;

    }

    /// <summary>
    /// Joins the game prefix, level token and difficulty token with dots; being public and static,
    /// it can be called without a GameLeaderboards instance.
    /// </summary>
    public static string GetLeaderboardIdForLevel(Level level, DifficultyMode difficultyMode)
    {
		string levelPart = GetLeaderboardIdLevelPart(level);
		string difficultyPart = GetLeaderboardIdDifficultyPart(difficultyMode);

		// If either token lookup returns null, the whole id is null rather than a partial string.
		if(levelPart != null && difficultyPart != null)
		{
			// Worked case: Level12 and Casual give "castleraid2" + "." + "level12" + "." +
			// "casual", which is "castleraid2.level12.casual".
			string leaderboardId = leaderboardIdGamePart + "." + levelPart + "." + difficultyPart;
			return leaderboardId;
		}
		// Callers such as GetAvailableLeaderboards treat this null as "no leaderboard for this
		// combination".
		return null;
	}

    /// <summary>
    /// Picks one of the sixty Google Play constants by switching on difficulty first and then on
    /// level.
    /// </summary>
    private static string GetAndroidLeaderboardId(Level level, DifficultyMode difficultyMode)
    {
        // A mode outside Casual, Normal and Heroic matches no case and falls straight to the null
        // return.
        switch (difficultyMode)
        {
            case DifficultyMode.Casual:
                switch (level)
                {
                    case Level.Level1: return LEAD_LEVEL_1__CASUAL;
                    case Level.Level2: return LEAD_LEVEL_2__CASUAL;
                    case Level.Level3: return LEAD_LEVEL_3__CASUAL;
                    case Level.Level4: return LEAD_LEVEL_4__CASUAL;
                    case Level.Level5: return LEAD_LEVEL_5__CASUAL;
                    case Level.Level6: return LEAD_LEVEL_6__CASUAL;
                    case Level.Level7: return LEAD_LEVEL_7__CASUAL;
                    case Level.Level8: return LEAD_LEVEL_8__CASUAL;
                    case Level.Level9: return LEAD_LEVEL_9__CASUAL;
                    case Level.Level10: return LEAD_LEVEL_10__CASUAL;
                    case Level.Level11: return LEAD_LEVEL_11__CASUAL;
                    case Level.Level12: return LEAD_LEVEL_12__CASUAL;
                    case Level.Level13: return LEAD_LEVEL_13__CASUAL;
                    case Level.Level14: return LEAD_LEVEL_14__CASUAL;
                    case Level.Level15: return LEAD_LEVEL_15__CASUAL;
                    case Level.Level16: return LEAD_LEVEL_16__CASUAL;
                    case Level.Level17: return LEAD_LEVEL_17__CASUAL;
                    case Level.Level18: return LEAD_LEVEL_18__CASUAL;
                    case Level.Level19: return LEAD_LEVEL_19__CASUAL;
                    case Level.Level20: return LEAD_LEVEL_20__CASUAL;
                }
                // Reached only for a level without a case; control falls through to the null
                // return below.
                break;

            case DifficultyMode.Normal:
                switch (level)
                {
                    case Level.Level1: return LEAD_LEVEL_1__NORMAL;
                    case Level.Level2: return LEAD_LEVEL_2__NORMAL;
                    case Level.Level3: return LEAD_LEVEL_3__NORMAL;
                    case Level.Level4: return LEAD_LEVEL_4__NORMAL;
                    case Level.Level5: return LEAD_LEVEL_5__NORMAL;
                    case Level.Level6: return LEAD_LEVEL_6__NORMAL;
                    case Level.Level7: return LEAD_LEVEL_7__NORMAL;
                    case Level.Level8: return LEAD_LEVEL_8__NORMAL;
                    case Level.Level9: return LEAD_LEVEL_9__NORMAL;
                    case Level.Level10: return LEAD_LEVEL_10__NORMAL;
                    case Level.Level11: return LEAD_LEVEL_11__NORMAL;
                    case Level.Level12: return LEAD_LEVEL_12__NORMAL;
                    case Level.Level13: return LEAD_LEVEL_13__NORMAL;
                    case Level.Level14: return LEAD_LEVEL_14__NORMAL;
                    case Level.Level15: return LEAD_LEVEL_15__NORMAL;
                    case Level.Level16: return LEAD_LEVEL_16__NORMAL;
                    case Level.Level17: return LEAD_LEVEL_17__NORMAL;
                    case Level.Level18: return LEAD_LEVEL_18__NORMAL;
                    case Level.Level19: return LEAD_LEVEL_19__NORMAL;
                    case Level.Level20: return LEAD_LEVEL_20__NORMAL;
                }
                break;

            case DifficultyMode.Heroic:
                switch (level)
                {
                    case Level.Level1: return LEAD_LEVEL_1__HEROIC;
                    case Level.Level2: return LEAD_LEVEL_2__HEROIC;
                    case Level.Level3: return LEAD_LEVEL_3__HEROIC;
                    case Level.Level4: return LEAD_LEVEL_4__HEROIC;
                    case Level.Level5: return LEAD_LEVEL_5__HEROIC;
                    case Level.Level6: return LEAD_LEVEL_6__HEROIC;
                    case Level.Level7: return LEAD_LEVEL_7__HEROIC;
                    case Level.Level8: return LEAD_LEVEL_8__HEROIC;
                    case Level.Level9: return LEAD_LEVEL_9__HEROIC;
                    case Level.Level10: return LEAD_LEVEL_10__HEROIC;
                    case Level.Level11: return LEAD_LEVEL_11__HEROIC;
                    case Level.Level12: return LEAD_LEVEL_12__HEROIC;
                    case Level.Level13: return LEAD_LEVEL_13__HEROIC;
                    case Level.Level14: return LEAD_LEVEL_14__HEROIC;
                    case Level.Level15: return LEAD_LEVEL_15__HEROIC;
                    case Level.Level16: return LEAD_LEVEL_16__HEROIC;
                    case Level.Level17: return LEAD_LEVEL_17__HEROIC;
                    case Level.Level18: return LEAD_LEVEL_18__HEROIC;
                    case Level.Level19: return LEAD_LEVEL_19__HEROIC;
                    case Level.Level20: return LEAD_LEVEL_20__HEROIC;
                }
                break;
        }
        // Null here makes GetAvailableLeaderboards skip the combination.
        return null;
    }

    /// <summary>
    /// Lowercase level token for the dotted id, for example Level7 gives "level7"; any other Level
    /// value gives null.
    /// </summary>
    private static string GetLeaderboardIdLevelPart(Level level)
	{
		switch(level)
		{
			case Level.Level1: return "level1";
			case Level.Level2: return "level2";
			case Level.Level3: return "level3";
			case Level.Level4: return "level4";
			case Level.Level5: return "level5";
			case Level.Level6: return "level6";
			case Level.Level7: return "level7";
			case Level.Level8: return "level8";
			case Level.Level9: return "level9";
			case Level.Level10: return "level10";
			case Level.Level11: return "level11";
			case Level.Level12: return "level12";
			case Level.Level13: return "level13";
			case Level.Level14: return "level14";
			case Level.Level15: return "level15";
			case Level.Level16: return "level16";
			case Level.Level17: return "level17";
			case Level.Level18: return "level18";
			case Level.Level19: return "level19";
			case Level.Level20: return "level20";
		}
		return null;
	}
	
	/// <summary>
	/// Lowercase difficulty token; a mode outside the three handled ones gives null, which makes
	/// GetLeaderboardIdForLevel return null too.
	/// </summary>
	private static string GetLeaderboardIdDifficultyPart(DifficultyMode mode)
	{
		switch(mode)
		{
			case DifficultyMode.Casual: return "casual";
			case DifficultyMode.Normal: return "normal";
			case DifficultyMode.Heroic: return "heroic";
		}
		return null;
	}
}
