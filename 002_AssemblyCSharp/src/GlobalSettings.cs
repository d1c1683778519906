/// <summary>
/// Compile-time constants, copied into each use; the bool is false.
/// </summary>
public static class GlobalSettings
{
	public const bool SuperWeaponsCanDamageSender = false;
	public const float DeployEnemyDetectRangeAtTowers = 2f;
}
