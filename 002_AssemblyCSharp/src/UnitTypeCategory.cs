/// <summary>
/// Broad groups of units: living, building, barricade, turret and chest.
/// </summary>
public enum UnitTypeCategory
{
	LivingUnit,
	BuildingUnit,
	BarricadeUnit,
	TurretUnit,
    ChestUnit
}
