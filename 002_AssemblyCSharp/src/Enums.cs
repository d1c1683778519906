/// <summary>
/// Sound categories and the IDs of individual game sounds. GameSounds mixes implicit and explicit
/// values; traced through, every number from 0 to 259 is used exactly once, and None is 999, so
/// each ID is unique. Inserting a member shifts the implicit values after it up to the next
/// explicit assignment, which can make two names share a number.
/// </summary>
public enum GameSoundCategories
{
	DieSounds,
	ArrowSounds,
	SwordSounds,
	HarvestSounds,
	OffensiveSpawnSound,
	HarvestSpawnSound,

	General,
	Explosions,
	Fanfares,
	StabSounds,

	WarlockSounds,
	WizardSounds,
	DemolitionSounds,
	RogueSounds,

	StoryVoices
}

public enum GameSounds
{
	Die1,
	Die2,
	Die3,
	Die4,
	/// <summary>
	/// Die5 is 31, filling the slot between Earthquake (30) and ElectricSpark (32).
	/// </summary>
	Die5 = 31,
	
	/// <summary>
	/// Arrow1 resets to 4, right after Die4 (3); Arrow2 through FireMissile follow as 5 to 23.
	/// </summary>
	Arrow1 = 4,
	Arrow2,
	
	Sword1,
	Sword2,
	Sword3,
	
	Harvest1,
	Harvest2,
	Harvest3,
	
	OffensiveSpawnSound1,
	OffensiveSpawnSound2,
	OffensiveSpawnSound3,
	OffensiveSpawnSound4,
	OffensiveSpawnSound5,
	OffensiveSpawnSound6,
	
	HarvestSpawnSound1,
	HarvestSpawnSound2,
	HarvestSpawnSound3,
	
	
	BuildingExplode,
	Explosion,
	
	FireMissile,
	/// <summary>
	/// ScorchedEarth takes 28, then ButtonTap drops back to 24, so Cash, LosingFanfare and
	/// WinningFanfare are 25, 26 and 27.
	/// </summary>
	ScorchedEarth = 28,
	ButtonTap = 24,
	
	Cash,
	
	LosingFanfare,
	WinningFanfare,
	
	/// <summary>
	/// MenuChangeColor is 29, and Earthquake follows as 30.
	/// </summary>
	MenuChangeColor = 29,
	
	Earthquake,
	
	/// <summary>
	/// ElectricSpark is 32; the entries after it run on through the spawn sounds up to
	/// SpawnHumanArcher6 at 111.
	/// </summary>
	ElectricSpark = 32,
	Splash,
	
	LevelUnlocked,
	
	ButtonBack,
	
	DragonScream,

	SpawnOrcArcher1,
	SpawnOrcArcher2,
	SpawnOrcArcher3,
	SpawnOrcArcher4,
	SpawnOrcArcher5,
	SpawnOrcArcher6,

	SpawnOrcFootman1,
	SpawnOrcFootman2,
	SpawnOrcFootman3,
	SpawnOrcFootman4,
	SpawnOrcFootman5,

	SpawnOrcKnight1,
	SpawnOrcKnight2,
	SpawnOrcKnight3,
	SpawnOrcKnight4,
	SpawnOrcKnight5,
	SpawnOrcKnight6,
	SpawnOrcKnight7,

	SpawnOrcPeasant1,
	SpawnOrcPeasant2,
	SpawnOrcPeasant3,
	SpawnOrcPeasant4,
	SpawnOrcPeasant5,
	SpawnOrcPeasant6,
	SpawnOrcPeasant7,

	SpawnOrcRogue1,
	SpawnOrcRogue2,
	SpawnOrcRogue3,
	SpawnOrcRogue4,
	SpawnOrcRogue5,

	SpawnOrcTank1,
	SpawnOrcTank2,
	SpawnOrcTank3,
	SpawnOrcTank4,
	SpawnOrcTank5,
	SpawnOrcTank6,

	SpawnOrcWarlock1,
	SpawnOrcWarlock2,
	SpawnOrcWarlock3,
	SpawnOrcWarlock4,
	SpawnOrcWarlock5,
	SpawnOrcWarlock6,
	SpawnOrcWarlock7,
	SpawnOrcWarlock8,

	SpawnOrcWizard1,
	SpawnOrcWizard2,
	SpawnOrcWizard3,
	SpawnOrcWizard4,
	SpawnOrcWizard5,

	SpawnOrcDemolition1,
	SpawnOrcDemolition2,
	SpawnOrcDemolition3,
	SpawnOrcDemolition4,
	SpawnOrcDemolition5,
	SpawnOrcDemolition6,
	SpawnOrcDemolition7,
	SpawnOrcDemolition8,
	SpawnOrcDemolition9,
	SpawnOrcDemolition10,

	SpawnHeroicOrcArcher1,
	SpawnHeroicOrcArcher2,

	SpawnHeroicOrcFootman1,

	SpawnHeroicOrcKnight1,
	SpawnHeroicOrcKnight2,
	SpawnHeroicOrcKnight3,

	SpawnHeroicOrcRogue1,
	SpawnHeroicOrcRogue2,

	SpawnHeroicOrcTank1,
	SpawnHeroicOrcTank2,

	SpawnHumanArcher1,
	SpawnHumanArcher2,
	SpawnHumanArcher3,
	SpawnHumanArcher4,
	SpawnHumanArcher5,
	SpawnHumanArcher6,
	/// <summary>
	/// SpawnHumanArcher7 is 243, sitting between SpikesOut (242) and SuperWeaponBuildingExplode
	/// (244) rather than at 112.
	/// </summary>
	SpawnHumanArcher7 = 243,
	
	/// <summary>
	/// SpawnHumanFootman1 is 112, continuing from SpawnHumanArcher6 (111); implicit values then run
	/// up to UnitSelectedInMenu at 230.
	/// </summary>
	SpawnHumanFootman1 = 112,
	SpawnHumanFootman2,
	SpawnHumanFootman3,
	SpawnHumanFootman4,
	SpawnHumanFootman5,
	SpawnHumanFootman6,
	SpawnHumanFootman7,
	SpawnHumanFootman8,
	SpawnHumanFootman9,
	
	SpawnHumanKnight1,
	SpawnHumanKnight2,
	SpawnHumanKnight3,
	SpawnHumanKnight4,
	SpawnHumanKnight5,
	SpawnHumanKnight6,
	SpawnHumanKnight7,
	SpawnHumanKnight8,
	SpawnHumanKnight9,
	SpawnHumanKnight10,
	SpawnHumanKnight11,
	SpawnHumanKnight12,
	SpawnHumanKnight13,
	SpawnHumanKnight14,
	SpawnHumanKnight15,
	SpawnHumanKnight16,

	SpawnHumanPeasant1,
	SpawnHumanPeasant2,
	SpawnHumanPeasant3,
	SpawnHumanPeasant4,
	SpawnHumanPeasant5,
	SpawnHumanPeasant6,
	SpawnHumanPeasant7,
	SpawnHumanPeasant8,
	SpawnHumanPeasant9,
	SpawnHumanPeasant10,
	SpawnHumanPeasant11,

	SpawnHumanRogue1,
	SpawnHumanRogue2,
	SpawnHumanRogue3,
	SpawnHumanRogue4,
	SpawnHumanRogue5,
	SpawnHumanRogue6,

	SpawnHumanTank1,
	SpawnHumanTank2,
	SpawnHumanTank3,
	SpawnHumanTank4,
	SpawnHumanTank5,
	SpawnHumanTank6,

	SpawnHumanWarlock1,
	SpawnHumanWarlock2,
	SpawnHumanWarlock3,
	SpawnHumanWarlock4,
	SpawnHumanWarlock5,
	SpawnHumanWarlock6,
	SpawnHumanWarlock7,
	
	SpawnHumanWizard1,
	SpawnHumanWizard2,
	SpawnHumanWizard3,
	SpawnHumanWizard4,
	SpawnHumanWizard5,
	SpawnHumanWizard6,
	SpawnHumanWizard7,

	SpawnHumanDemolition1,
	SpawnHumanDemolition2,
	SpawnHumanDemolition3,
	SpawnHumanDemolition4,
	SpawnHumanDemolition5,
	SpawnHumanDemolition6,

	SpawnHeroicHumanArcher1,

	SpawnHeroicHumanFootman1,

	SpawnHeroicHumanKnight1,
	SpawnHeroicHumanKnight2,

	SpawnHeroicHumanRogue1,

	SpawnHeroicHumanTank1,

	ChestFalling,

	VoiceIntroGameSlide1_1,

	VoiceIntroGameSlide2_1,
	VoiceIntroGameSlide2_2,

	VoiceIntroGameSlide3_1,
	VoiceIntroGameSlide3_2,

	VoiceIntroGameSlide4_1,

	VoiceIntroGameSlide5_1,
	VoiceIntroGameSlide5_2,
	VoiceIntroGameSlide5_3,
	VoiceIntroGameSlide5_4,

	VoiceIntroChapter1Slide1_1,
	VoiceIntroChapter1Slide2_1,
	VoiceIntroChapter1Slide2_2,
	VoiceIntroChapter1Slide2_3,
	VoiceIntroChapter1Slide3_1,
	VoiceIntroChapter1Slide3_2,
	VoiceIntroChapter1Slide3_3,
	VoiceIntroChapter1Slide3_4,
	VoiceIntroChapter1Slide4_1,
	VoiceIntroChapter1Slide5_1,

	VoiceOutroChapter1Slide1_1,
	VoiceOutroChapter1Slide1_2,
	VoiceOutroChapter1Slide2_1,
	VoiceOutroChapter1Slide2_2,
	VoiceOutroChapter1Slide3_1,

	VoiceIntroChapter2Slide1_1,
	VoiceIntroChapter2Slide2_1,
	VoiceIntroChapter2Slide2_2,
	VoiceIntroChapter2Slide2_3,
	VoiceIntroChapter2Slide3_1,
	VoiceIntroChapter2Slide3_2,
	VoiceIntroChapter2Slide4_1,
	VoiceIntroChapter2Slide4_2,
	VoiceIntroChapter2Slide4_3,
	VoiceIntroChapter2Slide5_1,

	VoiceOutroChapter2Slide1_1,
	VoiceOutroChapter2Slide1_2,
	VoiceOutroChapter2Slide1_3,
	VoiceOutroChapter2Slide2_1,
	VoiceOutroChapter2Slide3_1,
	VoiceOutroChapter2Slide4_1,
	VoiceOutroChapter2Slide4_2,

	RandomizeUnits,
	UnitSelectedInMenu,
	/// <summary>
	/// UnitDeselectedInMenu is 257, just after BaseUnderAttackBlue (256), not 231.
	/// </summary>
	UnitDeselectedInMenu = 257,

	/// <summary>
	/// MenuScreenAnimateInSound is 231, directly after UnitSelectedInMenu (230); the following
	/// entries run to SpikesOut at 242.
	/// </summary>
	MenuScreenAnimateInSound = 231,
	MenuScreenAnimateOutSound,
	ButtonBackTap,
	MoneyBar,
	UnitCardSwishIn,
	UnitCardSwishOut,

	ChestLand,
	DragonWarning,
	ChestBreak,

	RogueStealth,

	SpikesIn,
	SpikesOut,

	/// <summary>
	/// SuperWeaponBuildingExplode is 244, just past SpawnHumanArcher7 (243); entries through
	/// BaseUnderAttackBlue run to 256.
	/// </summary>
	SuperWeaponBuildingExplode = 244,
	BarricadeBuildingExplode,
	TurretBuildingExplode,

	WindLoop,

	ReaverFanfare,
	ReaverBringInSound,

	UnionBringInSound1,
	UnionBringInSound2,

	WarlockAttack,
	WizardShoot,
	WizardHit,
	
	BaseUnderAttackRed,
	BaseUnderAttackBlue,
	
	/// <summary>
	/// Diamond is 258, after UnitDeselectedInMenu (257), and UnitUnlocked follows as 259.
	/// </summary>
	Diamond = 258,
	UnitUnlocked,
	
	/// <summary>
	/// None is 999, far outside 0 to 259, so a sound added just before it takes the next implicit
	/// value after UnitUnlocked, which is 260.
	/// </summary>
	None = 999
}
