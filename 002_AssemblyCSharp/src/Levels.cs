/*
 * Static helpers that map Level values to display names, scene names and a winter flag.
 */
using UnityEngine;

public static class Levels {

	public static string GetLevelFormattedName(Level level) {
        switch (level)
        {
		case Level.Level1:
                return "Frosthaven";
		case Level.Level2:
                return "Silverchime Glades";
		case Level.Level3:
                return "Southfall";
		case Level.Level4:
                return "Hoarfrost";
		case Level.Level5:
                return "Icicle Mines";
		case Level.Level6:
                return "Howling Summits";
		case Level.Level7:
                return "Snowflake Valley";
		case Level.Level8:
                return "Rimewind";
		case Level.Level9:
                return "Crystal Loch";
        case Level.Level10:
                return "Hailrock";
        case Level.Level11:
            return "Flat Plains";
        case Level.Level12:
            return "Cobalt Lake";
        case Level.Level13:
            return "Emerald Forest";
        case Level.Level14:
            return "Shimmering Shores";
        case Level.Level15:
            return "Everblossom Fields";
        case Level.Level16:
            return "Clovercreek";
        case Level.Level17:
            return "Evergreen";
        case Level.Level18:
            return "Shoreville";
        case Level.Level19:
            return "Azurebreeze Falls";
        case Level.Level20:
            return "Great Ledge";
        // Any unlisted value falls back to its enum name.
        default:
	        return level.ToString();
        }
	}
	
	/// <summary>
	/// Scene names are the enum names themselves, so this and GetLevelFromSceneName round-trip,
	/// e.g. Level.Level3 to "Level3" and back.
	/// </summary>
	public static string GetLevelSceneName(Level level) {
		return level.ToString();
	}

    public static Level GetRandomLevel(){
        int levelNumber = UnityEngine.Random.Range(1,21);
        levelNumber = 16; //hardofying the level for now
        return (Level)levelNumber;
    }

	public static Level GetLevelFromSceneName(string levelSceneName) {
		// Enum.Parse is case-sensitive here and throws ArgumentException for a name matching no
		// Level, so callers must pass an exact scene name.
		return (Level) System.Enum.Parse(typeof(Level), levelSceneName);
	}

    public static bool IsLevelWinter(Level level)
    {
        // Level1 through Level9 count as winter; every other value, including Level10 to Level20,
        // returns false.
        if (level == Level.Level1 || 
            level == Level.Level2 || 
            level == Level.Level3 ||
            level == Level.Level4 ||
            level == Level.Level5 ||
            level == Level.Level6 ||
            level == Level.Level7 ||
            level == Level.Level8 ||
            level == Level.Level9)
        {
            return true;
        }
        return false;
    }
	
}
