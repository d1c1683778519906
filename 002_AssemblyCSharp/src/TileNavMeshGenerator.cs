/*
 * Holds inspector references for tile layers, a mesh prefab, a parent transform, an atlas and a
 * level mesh, with no logic of its own.
 */
using UnityEngine;

public class TileNavMeshGenerator : MonoBehaviour
{
	public TileLayer[]	tileLayers;
	
	public GameObject 	meshPrefab;
	
	public Transform	navMeshesParent;
	
	public TileMapAtlas	tileMapAtlas;
	
	public GameObject 	levelMesh;
}
