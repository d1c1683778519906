/*
 * Five-second effect, without ticking, that registers a 0.5 move-speed multiplier under a fixed
 * key on activation and removes that key on End.
 */
using UnityEngine;

public class FrostSlowDebuff : BuffDebuff
{
	public FrostSlowDebuff(LivingUnit forUnit) : base (forUnit)
	{
		this.useTick = false;
		this.duration = 5.0f;
	}
	
	public override void ActivateOrRefresh ()
	{
		if(forUnit != null)
		{
			forUnit.AddMoveSpeedMultiplier("MULTIPLIER_MOVE_SPEED_FROST_DEBUFF", 0.5f, true);
		}
	}
	
	public override void End ()
	{
		if(forUnit != null)
		{
			forUnit.RemoveMoveSpeedMultiplier("MULTIPLIER_MOVE_SPEED_FROST_DEBUFF");
		}
	}
}
