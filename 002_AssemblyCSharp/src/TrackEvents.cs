/// <summary>
/// Lists the events the game can track, grouped by area: app start, game sessions, purchases,
/// social and service links, world map, game-over choices, options, unit selection, upgrades and
/// purchases, difficulty, shop and restores, sudden death, slideshows, tutorial chapters, and
/// achievement or leaderboard views. Only FirstAppStart has an explicit value, 0. Every later
/// member counts up by one in declaration order, so inserting a member anywhere shifts the number
/// of every member after it.
/// </summary>
public enum TrackEvents
{
	FirstAppStart = 0,
	AppStart,
	
	GameSessionStarted,
	GameSessionEnded,
	GameSessionAborted,
	GameSessionPaused,
	GameSessionResumed,

	IAP,
	IGIP,
	
	CloseButton,
	BackButton,
	
	OpenFacebook,
	OpenTwitter,
	OpenEveryplay,
	OpenGameCenter,
	OpenGameServices,
	OpenWebsite,

	OpenWorldMapMultiPlayer,
	OpenWorldMapSinglePlayer,
	
	LevelSelected,
	
	MultiplayerSwitchSides,
	StartRandomBattle,

	EveryplayReplayPressed,
	EveryplayReplayViewed,
	EveryplayReplayShared,
		
	GameOverStatisticsPressed,
	GameOverSwitchAndRematchPressed,
	GameOverRematchPressed,
	GameOverMapPressed,
	GameOverBragPressed,
	GameOverBragSharedFacebook,
	GameOverBragSharedTwitter,
	
	OptionsScreen,
	EnableMusic,
	DisableMusic,
	EnableSound,
	DisableSound,
	EnableTutorial,
	DisableTutorial,	
	UnitSelectRandomize,	
	UnitsSelected,
	UnitsSelectedRandomly,
	
	OpenUnitUpgrade,
	UnitPurchaseOpened,

	UnitPurchaseStarted,
	UnitPurchaseSuccessful,
	UnitPurchaseError,
	UnitUpgraded,
	UnitUpgradeCancelled,

	DifficultySelected,
	DifficultySelectionOpened,

	ShopOpened,
	ShopPurchaseStarted,
	ShopPurchaseSuccessful,
	ShopPurchaseCancelled,
	RestorePurchasesStarted,
	RestorePurchasesSuccessful,
	RestorePurchasesCancelled,
	RestorePurchasesError,	

	EnableSuddenDeath,
	DisableSuddenDeath,	
	
	SlideShowStarted,
	SlideShowSlideSkipped,
	SlideShowSlideFinished,
	SlideShowEnded,
	
	TutorialChapterStarted,
	TutorialChapterSkipped,
	TutorialChapterEnded,

	OpenAchievementsView,
	OpenLeaderboardsView
}
