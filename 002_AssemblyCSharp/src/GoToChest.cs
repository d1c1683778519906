/*
 * Walks a unit toward its chest target, re-checking every 0.5 seconds, and opens the chest on
 * arrival. An enemy or barricade found along the way is attacked first. Any other target, or a
 * chest already killed, sends the unit back to LookingForPOI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoToChest : OffensiveUnitState
{
	public GoToChest(LivingUnit unit) : base(unit)
	{
	}

	public override void BeginState(State previousState)
	{
		if (this.unit.targetUnit != null && this.unit.targetUnit.unitType == UnitType.Chest)
		{
			this.unit.StopMoving(false);
			base.StartCoroutine(this.MoveToChestCR());
		}
		else
		{
			this.GoToState<LookingForPOI>();
		}
	}

	private IEnumerator MoveToChestCR()
	{
		while (this.unit.targetUnit != null && this.unit.targetUnit.unitType == UnitType.Chest && !this.unit.targetUnit.IsKilled)
		{
			// Attacking an enemy or barricade takes priority; the chest is approached only when
			// both searches fail.
			if (!SharedUnitBehaviors.TryFindingAndAttackingEnemy(this.unit, false) && !SharedUnitBehaviors.TryFindingAndAttackingBarricades(this.unit))
			{
				this.unit.MoveToPosition(this.unit.targetUnit.GetCenterPosition());
				yield return null;
				// Arrival means a squared remaining path distance under 0.2, which is about 0.45
				// units.
				if (this.unit.GetRemainingSqrMovingDistance() < 0.2f)
				{
					if (!this.unit.targetUnit.IsKilled)
					{
						ChestUnit chestUnit = (ChestUnit)this.unit.targetUnit;
						chestUnit.ActivateChestForUnitAndKill(this.unit, false);
					}
					if (!this.unit.IsKilled)
					{
						this.GoToState<LookingForPOI>();
					}
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
		this.GoToState<LookingForPOI>();
	}

	public override void EndState(State newState)
	{
	}
}
