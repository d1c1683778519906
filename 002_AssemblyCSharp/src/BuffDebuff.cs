/*
 * Base status effect for one unit, driven by BuffDebuffManager, which calls ActivateOrRefresh,
 * then Tick about once a second while useTick is set, and End once duration seconds pass.
 */
using UnityEngine;

public class BuffDebuff  {
	public LivingUnit forUnit;
	public bool active = false;
	public float activationTime;
	public bool useTick = true;
	public float duration = 5.0f;
	
	public BuffDebuff(LivingUnit forUnit)
	{
		//default duration
		this.forUnit = forUnit;
		this.duration = 5.0f;
		this.useTick = true;
	}

	public virtual void ActivateOrRefresh ()
	{
		Debug.Log("BuffDebuff - Activate or Refresh!");
	}
	
	public virtual void Tick ()
	{
		Debug.Log("BuffDebuff - Tick!");
	}
	
	public virtual void End ()
	{
		Debug.Log("BuffDebuff - End");
	}
	
}
