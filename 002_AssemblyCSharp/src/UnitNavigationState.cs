/// <summary>
/// Navigation goal of a unit: an enemy, the enemy base, or unknown.
/// </summary>
public enum UnitNavigationState
{
	Unknown,
	LookingForEnemy,
	MovingToEnemyBase
}
