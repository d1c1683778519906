/// <summary>
/// Kind of target: enemy unit, enemy building, unknown, or none.
/// </summary>
public enum TargetType
{
    EnemyUnit,
    EnemyBuilding,
    Unknown,
    None
}
