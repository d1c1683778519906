/*
 * Serializable key/value string pair that Unity can store in serialized fields.
 */
using UnityEngine;

[System.Serializable]
public class UniTileProperty
{
	public string key;
	public string value;
}
