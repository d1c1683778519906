/*
 * Configures one tree spawn area: its box zones, winter override, owning side and tracked live
 * trees.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceSpawnZoneGroup : MonoBehaviour
{
    public BoxCollider[] spawnZones;
	public bool forceWinterTrees;

	[HideInInspector]
	public List<Resource> activeResources;

	public PlayerSide availableFor = PlayerSide.Both;
}
