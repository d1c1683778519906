/*
 * A pass-through state that hands the unit straight to LookingForPOI when entered.
 */
using UnityEngine;

public class DeployAndCheckBase : OffensiveUnitState
{
	public DeployAndCheckBase(LivingUnit unit) : base(unit)
	{
	}

	public override void BeginState(State previousState)
	{
		this.GoToState<LookingForPOI>();
	}

	public override void EndState(State newState)
	{
	}
}
