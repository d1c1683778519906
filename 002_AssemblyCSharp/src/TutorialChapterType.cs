/// <summary>
/// TutorialChapterType Added this class was to keep track on all available chapters of a game
/// </summary>
public enum TutorialChapterType
{
	TutorialIntro,
	UnitUnlocked,
	GuardZone,
	Barricades,
	Chests,
	Spikes,
	Dragon,
	Turrets,
	/// <summary>
	/// None is 99, leaving room for new chapters before it.
	/// </summary>
	None = 99
}
