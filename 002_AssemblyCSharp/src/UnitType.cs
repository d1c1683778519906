/// <summary>
/// Every unit kind, including buildings, barricade, turret and chest, counting up from 0.
/// </summary>
public enum UnitType
{
	Peasant,
	Footman,
	Archer,
	Knight,
	HomeBase,
	MagicTower,
	MissileTower,
	
	Rogue,
	Wizard,	
	Tank,
	Warlock,
	
	Demolition,	
	
	SmallBarricade,
	
	ArrowTurret,

    Chest
}
