/*
 * Warms up objects by instantiating each configured prefab a set number of times off to the side.
 * It keeps them for one frame, destroys them, then invokes a completion callback. The work happens
 * at most once and only when MelneVelManager.IsLoaded is true; otherwise the callback fires
 * straight away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolPrespawner : MonoBehaviour
{
    public ObjectPoolPrespawnItem[] objectsToPrespawn;
    public bool usePrespawning = true;
    bool _havePrespawned = false;

    void Start()
    {
    }

    public void Prespawn(System.Action doneCallback)
    {
        StartCoroutine(PrespawnCR(doneCallback));
    }

    IEnumerator PrespawnCR(System.Action doneCallback)
    {
        if (!usePrespawning || _havePrespawned)
        {
            if (doneCallback != null)
                doneCallback();
        }
        else
        {
            if (MelneVelManager.IsLoaded && usePrespawning)
            {
                // The flag is set only in this branch. A call made before MelneVelManager is
                // loaded still reports done but leaves prespawning to a later call.
                _havePrespawned = true;

                List<GameObject> spawnedObjects = new List<GameObject>();

                foreach (ObjectPoolPrespawnItem item in objectsToPrespawn)
                {
                    for (int i = 0; i < item.numberOfItemsToSpawn; i++)
                    {
                        GameObject go = InstantiateUtility.Instantiate(item.obj, true);
                        go.transform.position = new Vector3(30, 0, 0);
                        spawnedObjects.Add(go);
                    }
                }

                // The copies live until the end of this frame before being destroyed.
                yield return new WaitForEndOfFrame();

                foreach (GameObject go in spawnedObjects)
                {
                    InstantiateUtility.Destroy(go);
                }

                spawnedObjects.Clear();
            }

            if (doneCallback != null)
                doneCallback();
        }

        yield return new WaitForEndOfFrame();
    }

    void OnDestroy()
    {
        // If this component is destroyed mid-prespawn, the pending callback is dropped.
        StopAllCoroutines();
    }
}
