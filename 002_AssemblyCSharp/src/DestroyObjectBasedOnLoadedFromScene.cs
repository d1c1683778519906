/*
 * Holds a scene name in a field; Awake does nothing with it.
 */
using UnityEngine;

public class DestroyObjectBasedOnLoadedFromScene : MonoBehaviour
{
    public string loadedFromScene;
    private void Awake()
    {
    }
}
