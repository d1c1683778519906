/*
 * Turns the object's box collider into a ground-level trigger on the "NarrowZone" layer. Living
 * units that are not killed have unit avoidance switched off while inside the zone and back on
 * when they leave.
 */
using UnityEngine;
public class NarrowZone : MonoBehaviour
{
	public NarrowZone()
	{
	}

	public void OnSetup()
	{
		if (base.gameObject.collider != null)
		{
			BoxCollider collider = (BoxCollider)base.gameObject.collider;
			if (collider != null)
			{
				collider.isTrigger = true;
				// Only the height is set, to 3; the authored width and depth are kept.
				collider.size = new Vector3(collider.size.x, 3f, collider.size.z);
			}
		}
		base.gameObject.layer = LayerMask.NameToLayer("NarrowZone");
		// Only y changes, moving the zone to the on-ground scene depth.
		base.transform.position = new Vector3(base.transform.position.x, SceneDepths.GetSceneDepth(SceneDepth.OnGround), base.transform.position.z);
	}

	private void OnTriggerEnter(Collider other)
	{
		// Killed units are ignored, both on entering and on leaving.
		if (other.tag == "Unit")
		{
			LivingUnit unit = other.GetComponent<UnitReference>().LivingUnit;
			if (!unit.IsKilled)
			{
				unit.DisableUnitAvoidance();
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Unit")
		{
			LivingUnit unit = other.GetComponent<UnitReference>().LivingUnit;
			if (!unit.IsKilled)
			{
				unit.EnableUnitAvoidance();
			}
		}
	}
}
