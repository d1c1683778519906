/// <summary>
/// Supplies the array of Leaderboard entries the game makes available.
/// </summary>
public interface IGameLeaderboards
{
	Leaderboard[] GetAvailableLeaderboards();	
}
