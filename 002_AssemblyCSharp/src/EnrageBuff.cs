/*
 * Effect that lasts 300 seconds without ticking; it registers an attack-speed multiplier and an
 * enraged sprite color on activation and removes both on End.
 */
using UnityEngine;

public class EnrageBuff : BuffDebuff
{
	public static float ENRAGE_ATTACK_SPEED_MULTIPLIER = 0.5f;
	public static float ENRAGE_MOVE_SPEED_MULTIPLIER = 2.0f;
	public EnrageBuff(LivingUnit forUnit) : base (forUnit)
	{
		this.useTick = false;
		this.duration = 300.0f;
	}
	
	public override void ActivateOrRefresh ()
	{
		if(forUnit != null)
		{
			// End removes the multiplier by this same key, so the two strings must match.
			forUnit.AddAttackSpeedMultiplier("MULTIPLIER_ATTACK_SPEED_ENRAGE_BUFF", ENRAGE_ATTACK_SPEED_MULTIPLIER, true);
			forUnit.AddEnragedSpriteColor();
		}
	}
	
	public override void End ()
	{
		if(forUnit != null)
		{
			forUnit.RemoveAttackSpeedMultiplier("MULTIPLIER_ATTACK_SPEED_ENRAGE_BUFF");
			forUnit.RemoveEnragedSpriteColor();
		}
	}
}
