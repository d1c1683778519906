/// <summary>
/// The tracked statistics. Each name is the id of that stat in GameStats, so ToString() gives the
/// key StatsManager looks it up by.
/// </summary>
public enum EStat
{
	UnitsKilled,
	ResourcesHarvested,
	PeasantsBuilt,
	FootmenBuilt,
	ArchersBuilt,
	KnightsBuilt,
	RoguesBuilt,
	WizardsBuilt,
	WarlocksBuilt,
	DemosBuilt,
	TanksBuilt,
	UnitsKilledWithMortar,
	UnitsKilledWithMagic
}
