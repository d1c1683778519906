/*
 * A state whose entry and exit hooks are both empty, so entering it changes nothing.
 */
using UnityEngine;

public class Dead : OffensiveUnitState
{
	public Dead(LivingUnit unit) : base(unit)
	{
	}

	public override void BeginState(State previousState)
	{
	}

	public override void EndState(State newState)
	{
	}

	private bool _fadeOutUnits = true;
}
