using UnityEngine;

/// <summary>
/// A row prefab of a VirtualizedScrollList and the key its rows are added with.
/// </summary>
[System.Serializable]
public class RowDisplayPrefabBind
{
	public string key;
	public GameObject prefab;
}
