/// <summary>
/// Parameter keys: install and session IDs, purchases, level, score, tutorial progress.
/// </summary>
public enum HummingbirdTrackerParams
{
	AppInstallId,
	GameSessionId,
	SelectedBoosters,
	IAPItem,
	IAPCost,
	IGIPItem,
	IGIPCost,
	PurchaseType,
	Level,
	ShareScoreType,
	AdSystem,
	FinalScore,
	TutorialChapter,
	TutorialStep
}
