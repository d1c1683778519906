/*
 * Offensive state that plays the unit's target-dummy animation and stops it moving; leaving the
 * state does nothing.
 */
using UnityEngine;

public class TargetDummy : OffensiveUnitState
{
	public TargetDummy( LivingUnit unit ) : base( unit )
	{
	}
	
	public  override void  BeginState( State previousState )
	{
		unit.TargetDummyAnimation();
		unit.StopMoving(false);
	}
	
	public  override void  EndState( State newState )
	{
	}
}
