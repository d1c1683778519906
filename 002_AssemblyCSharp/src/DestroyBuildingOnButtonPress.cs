/*
 * Debug controls: releasing A deals 1000 damage to this object's BuildingUnit, and releasing B
 * reinitializes it for its current owner.
 */
using UnityEngine;

public class DestroyBuildingOnButtonPress : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
        if(Input.GetKeyUp(KeyCode.A))
        {
			// Needs a BuildingUnit on the same GameObject.
			BuildingUnit buildingUnit = gameObject.GetComponent<BuildingUnit>();			
			buildingUnit.Damage(1000, 1000, true, null, null);
        }
		if(Input.GetKeyUp(KeyCode.B))
        {
			BuildingUnit buildingUnit = gameObject.GetComponent<BuildingUnit>();			
			buildingUnit.InitializeBuildingUnit(buildingUnit.ownedByPlayer);
        }
	}		
}
