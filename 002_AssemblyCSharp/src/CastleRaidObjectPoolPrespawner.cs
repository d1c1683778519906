/*
 * Warms up objects at scene start. Start launches a coroutine that acts only when MelneVelManager
 * is loaded and usePrespawning is set. It creates every configured prefab through
 * InstantiateUtility and, if prespawnSelectedUnits is set, unit prefabs for both players' selected
 * units. It parks them off screen, waits one frame and releases them all through
 * InstantiateUtility.Destroy. The component's own GameObject is destroyed afterwards whether or
 * not anything was spawned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CastleRaidObjectPoolPrespawner : MonoBehaviour {

	public ObjectPoolPrespawnItem[] objectsToPrespawn;
    public bool prespawnSelectedUnits;
    public bool usePrespawning = true;

	private void Start () {
		StartCoroutine (Prespawn ());
	}

	/// <summary>
	/// Instantiates every configured pool object and selected unit prefab, waits one frame, then
	/// destroys them all again. This only happens when MelneVelManager is loaded and prespawning is
	/// on. The prespawner removes itself either way.
	/// </summary>
	private IEnumerator Prespawn()
	{
        // Make sure to only prespawn objects if we are loading AppManager.
        
        if( MelneVelManager.IsLoaded && usePrespawning )
        {
	        // Far along x so the instances stay out of view during the one frame they exist.
	        Vector3 offScreenPosition = new Vector3(9999, 0, 0);
            

	        // Every instance, from the configured items and from the unit prefabs, goes here so
	        // one loop can release them all.
	        List<GameObject> spawnedObjects = new List<GameObject>();

            foreach( var item in objectsToPrespawn )
            {
				for(int i = 0; i < item.numberOfItemsToSpawn; ++i)
	        	{
	        		GameObject go = (GameObject)InstantiateUtility.Instantiate(item.obj, true);
	            	go.transform.position = offScreenPosition;

	            	spawnedObjects.Add(go);
				}
            }

            if( prespawnSelectedUnits )
            {
                foreach( var selectedUnit in AppManager.Current.LeftPlayerSelectedUnits )
                {
                    // Copies per unit type follow the unit cap from the active game settings,
                    // clamped to 0..10: a cap of 25 spawns 10, and a negative cap spawns none.
                    int itemsToSpawn = Mathf.Clamp(CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(selectedUnit.unitType).unitCap, 0, 10);

                    for(int i = 0; i < itemsToSpawn; ++i)
	        		{
                        GameObject go = (GameObject)InstantiateUtility.Instantiate(UnitManager.Current.GetPrefabForUnitType(selectedUnit.unitType), true);
	            		go.transform.position = offScreenPosition;

	            		spawnedObjects.Add(go);
					}
                }

                foreach( var selectedUnit in AppManager.Current.RightPlayerSelectedUnits )
                {
                    int itemsToSpawn = Mathf.Clamp(CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(selectedUnit.unitType).unitCap, 0, 10);

                    for(int i = 0; i < itemsToSpawn; ++i)
	        		{
                        GameObject go = (GameObject)InstantiateUtility.Instantiate(UnitManager.Current.GetPrefabForUnitType(selectedUnit.unitType), true);
	            		go.transform.position = offScreenPosition;

	            		spawnedObjects.Add(go);
					}
                }
            }

	        // Keeps the instances alive for one frame before they are released.
	        yield return null;

            foreach( var go in spawnedObjects )
            {
                InstantiateUtility.Destroy(go);
            }
            spawnedObjects.Clear();
		}

        Destroy(gameObject);
        yield return null;
	}

    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
