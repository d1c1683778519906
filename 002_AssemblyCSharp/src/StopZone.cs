/*
 * Trigger volume that, while enabled, stops each unit entering it by putting it in the Idle state
 * and remembers it. Disable releases all of them, sending peasants to LookingForResources and
 * every other unit to LookingForPOI. Death and despawn messages, listened to only while the
 * component is enabled, drop units from the list so they are not released later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StopZone : MonoBehaviour {
	public bool stopZoneEnabled = false;
	public List<LivingUnit> stoppedUnits = new List<LivingUnit>();
	
	void OnEnable() {
		Messenger<UnitBase, UnitBase>.AddListener("NotifyUnitDied", OnUnitDied);
		Messenger<UnitBase>.AddListener("NotifyUnitDespawned", OnNotifyUnitDespawned);
	}
	
	void OnDisable() {
		Messenger<UnitBase, UnitBase>.RemoveListener("NotifyUnitDied", OnUnitDied);
		Messenger<UnitBase>.RemoveListener("NotifyUnitDespawned", OnNotifyUnitDespawned);
	}
	
	void OnUnitDied(UnitBase unit, UnitBase killedBy) {
		RemoveUnitFromStoppedUnitsList(unit);
	}
	
	void OnNotifyUnitDespawned(UnitBase unit) {
		RemoveUnitFromStoppedUnitsList(unit);
	}
	
	void OnTriggerEnter(Collider other) {
		if (stopZoneEnabled) {
			if(other.tag == "Unit") {
				// Any collider tagged Unit must carry a UnitReference; only units that resolve to
				// a LivingUnit are stopped.
				LivingUnit unit = other.GetComponent<UnitReference>().LivingUnit;
				if (unit != null) {
					// The Contains check keeps a unit that re-enters from being listed twice or
					// forced to Idle again.
					if (!stoppedUnits.Contains(unit)) {
						stoppedUnits.Add(unit);
						unit.stateManager.GoToState<Idle>();						
					}
				}
			}		
		}
	}
	
	public void Enable() {
		stopZoneEnabled = true;
	}
	
	public void Disable() {
		stopZoneEnabled = false;
		
		foreach (LivingUnit unit in stoppedUnits) {
			if(unit.unitType == UnitType.Peasant) {
				unit.stateManager.GoToState<LookingForResources>();				
			} else {
				unit.stateManager.GoToState<LookingForPOI>();				
			}
		}			
		
		// Clearing after the release means the next Enable starts with an empty list.
		stoppedUnits.Clear();
	}
	
	void RemoveUnitFromStoppedUnitsList(UnitBase unit) {
		// The messages carry a UnitBase, so the LivingUnit is looked up by component; units
		// without one are ignored.
		LivingUnit livingUnit = unit.GetComponent<LivingUnit>();
		if (livingUnit != null) {
			stoppedUnits.Remove(livingUnit);					
		}
	}
}
