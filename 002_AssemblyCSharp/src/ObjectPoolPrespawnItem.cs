using UnityEngine;

/// <summary>
/// A prefab and how many pooled copies of it are made up front.
/// </summary>
[System.Serializable]
public class ObjectPoolPrespawnItem
{
	public GameObject obj;
	public int numberOfItemsToSpawn;
}
