/// <summary>
/// Supplies the array of Achievement entries the game makes available.
/// </summary>
public interface IGameAchievements
{
	Achievement[] GetAvailableAchievements();
}
