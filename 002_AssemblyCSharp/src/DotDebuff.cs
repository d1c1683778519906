/*
 * Effect that, for five seconds, calls Damage on its own unit each tick.
 */
using UnityEngine;

public class DotDebuff : BuffDebuff {
	public DotDebuff(LivingUnit forUnit) : base (forUnit)
	{
		this.useTick = true;
		this.duration = 5.0f;
	}
	
	public override void Tick()
	{
		if(forUnit != null)
		{
			forUnit.Damage(0.0f, 10.0f, false, forUnit, null);
		}
	}
	
}
