/*
 * Scene holder of the zone groups that ResourceManager finds by object name.
 */
using UnityEngine;

public class ResourceSpawnZoneGroups : MonoBehaviour
{
	public ResourceSpawnZoneGroup[] spawnZoneGroups;
}
