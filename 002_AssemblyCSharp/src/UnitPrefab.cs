/*
 * Serializable pairing of a unit type with its prefab.
 */
using UnityEngine;

[System.Serializable]
public class UnitPrefab {	
	public UnitType unitType;
	public GameObject prefab;
}
