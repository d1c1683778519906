/*
 * Declares the game's statistics: the string constants are the stat ids other code uses to report
 * values, and GetAvailableStats pairs each id with a player-facing display name and a value type.
 */
using System.Collections.Generic;

public class GameStats : IGameStats
{
    public const string UnitsKilled = "UnitsKilled";
    public const string ResourcesHarvested = "ResourcesHarvested";
    public const string PeasantsBuilt = "PeasantsBuilt";
    public const string FootmenBuilt = "FootmenBuilt";
    public const string ArchersBuilt = "ArchersBuilt";
    public const string KnightsBuilt = "KnightsBuilt";
    public const string RoguesBuilt = "RoguesBuilt";
    public const string WizardsBuilt = "WizardsBuilt";
    public const string WarlocksBuilt = "WarlocksBuilt";
    public const string DemosBuilt = "DemosBuilt";
    public const string TanksBuilt = "TanksBuilt";

    public const string UnitsKilledWithMortar = "UnitsKilledWithMortar";
    public const string UnitsKilledWithMagic = "UnitsKilledWithMagic";

    public GameStats()
    {
    }

    /// <summary>
    /// Builds a new array of thirteen Stat entries on every call, in the order they are added; all
    /// are integers except ResourcesHarvested, which is a float.
    /// </summary>
    public Stat[] GetAvailableStats()
    {
        List<Stat> stats = new List<Stat>();

        stats.Add(CreateStat(UnitsKilled, "Units killed", StatValueType.IntValue));
        stats.Add(CreateStat(ResourcesHarvested, "Resources gathered", StatValueType.FloatValue));
        stats.Add(CreateStat(PeasantsBuilt, "Peasants trained", StatValueType.IntValue));
        stats.Add(CreateStat(FootmenBuilt, "Footmen trained", StatValueType.IntValue));
        stats.Add(CreateStat(ArchersBuilt, "Archers trained", StatValueType.IntValue));
        stats.Add(CreateStat(KnightsBuilt, "Knights trained", StatValueType.IntValue));
        stats.Add(CreateStat(RoguesBuilt, "Rogues trained", StatValueType.IntValue));
        stats.Add(CreateStat(WizardsBuilt, "Wizards trained", StatValueType.IntValue));
        stats.Add(CreateStat(WarlocksBuilt, "Warlocks trained", StatValueType.IntValue));
        stats.Add(CreateStat(DemosBuilt, "Demos trained", StatValueType.IntValue));
        stats.Add(CreateStat(TanksBuilt, "Tanks trained", StatValueType.IntValue));

        // Display names need not follow the ids: the mortar stat shows as "Missile kills" and the
        // magic stat as "Ice Blast kills", so editing a label leaves its id unchanged.
        stats.Add(CreateStat(UnitsKilledWithMortar, "Missile kills", StatValueType.IntValue));
        stats.Add(CreateStat(UnitsKilledWithMagic, "Ice Blast kills", StatValueType.IntValue));

        return stats.ToArray();
    }

    /// <summary>
    /// Fills a Stat through an object initializer; no check is made on the id or the name.
    /// </summary>
    private Stat CreateStat(string statId, string displayName, StatValueType valueType)
    {
        return new Stat()
        {
            id = statId,
            displayName = displayName,
            valueType = valueType,
        };
    }
}
