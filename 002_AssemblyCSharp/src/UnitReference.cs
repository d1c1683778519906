/*
 * Holds a UnitBase and exposes it cast as a turret, living or building unit, caching each cast.
 */
using UnityEngine;

public class UnitReference : MonoBehaviour
{
	public UnitBase unit;
	
	private LivingUnit _livingUnit;
	private BuildingUnit _buildingUnit;
	private TurretUnit _turretUnit;
	
	public TurretUnit TurretUnit{
		get {
			// A failed cast leaves the field null, so it is tried again on each access.
			if(_turretUnit == null)
			{
				_turretUnit = unit as TurretUnit;
			}
			return _turretUnit;
		}
	}
	public LivingUnit LivingUnit{
		get {
			if(_livingUnit == null)
			{
				_livingUnit = unit as LivingUnit;
			}
			return _livingUnit;
		}
	}
	
	public BuildingUnit BuildingUnit{
		get {
			if(_buildingUnit == null)
			{
				_buildingUnit = unit as BuildingUnit;
			}
			return _buildingUnit;
		}
	}
}
