/*
 * Destroys its GameObject on Awake unless the app is running on the configured platform.
 */
using UnityEngine;

public class DestroyIfNotPlatform : MonoBehaviour
{
    public RuntimePlatform platformToNotDestroyOn;

    private void Awake()
    {
        if (Application.platform != platformToNotDestroyOn)
            Destroy(gameObject);
    }
}
