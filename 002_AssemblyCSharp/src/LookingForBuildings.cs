/*
 * Every 0.5 seconds, tries to attack an enemy or else a building. If neither is found, it logs an
 * error, waits another 0.5 seconds and returns to LookingForPOI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LookingForBuildings : OffensiveUnitState
{
	public LookingForBuildings(LivingUnit unit) : base(unit)
	{
	}

	public override void BeginState(State previousState)
	{
		// The coroutine is started on the state manager rather than on the state itself.
		this.stateManager.StartCoroutine(this.SearchingForBuildingsCR());
	}

	private IEnumerator SearchingForBuildingsCR()
	{
		for (;;)
		{
			if (!SharedUnitBehaviors.TryFindingAndAttackingEnemy(this.unit, false) && !SharedUnitBehaviors.TryFindingAndAttackingBuildings(this.unit))
			{
				Debug.LogError("Couldn't find any building to attack:... this shouldn't happen. Unit: " + this.unit.unitType.ToString());
				yield return new WaitForSeconds(0.5f);
				this.GoToState<LookingForPOI>();
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	private Vector3 enemyTerritoryEndPosition = Vector3.zero;
}
