/// <summary>
/// String names for achievement notifications, each equal to its own constant's name.
/// </summary>
public class AchievementMessages
{
	public const string NotifyAchievementCompleted = "NotifyAchievementCompleted";
	public const string NotifyAchievementProgressChanged = "NotifyAchievementProgressChanged";
	public const string NotifyTestAchievementNotifier = "NotifyTestAchievementNotifier";   
}
