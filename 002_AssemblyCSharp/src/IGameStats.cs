/// <summary>
/// Supplies the array of Stat entries the game makes available.
/// </summary>
public interface IGameStats
{
	Stat[] GetAvailableStats();	
}
