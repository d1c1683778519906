/*
 * On Awake removes this object's mesh filter and mesh renderer, leaving its other components.
 */
using UnityEngine;

public class DestroyMeshOnAwake : MonoBehaviour 
{	
	void Awake()
	{
		Destroy(GetComponent<MeshFilter>());
		Destroy(GetComponent<MeshRenderer>());
	}
}
