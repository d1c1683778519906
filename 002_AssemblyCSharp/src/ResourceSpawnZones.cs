/*
 * Holds an inspector-set array of box colliders that mark spawn zones.
 */
using UnityEngine;

public class ResourceSpawnZones : MonoBehaviour
{
    public BoxCollider[] spawnZones;
}
