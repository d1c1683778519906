/// <summary>
/// Carries one leaderboard's best score and service id, which is "ERROR" until assigned.
/// </summary>
public class LeaderboardGameServiceInfo
{
	public float bestScore;
	public string gameServiceId = "ERROR";
}
