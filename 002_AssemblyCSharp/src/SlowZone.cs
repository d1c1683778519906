/*
 * A trigger zone that gives each entering unit a named move-speed multiplier, 0.25 by default, and
 * removes it when the unit leaves.
 */
using UnityEngine;
public class SlowZone : MonoBehaviour
{
	public float slowMultiplier = 0.25f;

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Unit")
		{
			LivingUnit unit = other.GetComponent<UnitReference>().LivingUnit;
			// A multiplier of zero or less is never added, but leaving still removes the named
			// multiplier.
			if (this.slowMultiplier > 0f)
			{
				unit.AddMoveSpeedMultiplier("MULTIPLIER_MOVE_SPEED_SLOW_ZONE", this.slowMultiplier, true);
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Unit")
		{
			LivingUnit unit = other.GetComponent<UnitReference>().LivingUnit;
			unit.RemoveMoveSpeedMultiplier("MULTIPLIER_MOVE_SPEED_SLOW_ZONE");
		}
	}
}
