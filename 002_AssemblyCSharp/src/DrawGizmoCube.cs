/*
 * Draws a filled editor box sized from the mesh bounds, the box collider, or the fixed width,
 * height and depth, checked in that order.
 */
using UnityEngine;

public class DrawGizmoCube : MonoBehaviour 
{
    public bool useHeightAndWidthOfCollider;
    public bool useHeightAndWidthOfMesh;
    private BoxCollider _boxCollider;
    
    public float gizmoWidth = 0.5f;
    public float gizmoHeight = 0.5f;
    public float gizmoDepth = 0.5f;
    public Color gizmoColor = Color.green;    
    public bool showGizmos = true;
    
    void OnDrawGizmos()
    {
        if(showGizmos)
        {
            Gizmos.color = gizmoColor;
            if(useHeightAndWidthOfMesh)
            {
                MeshFilter meshFilter = GetComponent<MeshFilter>();
                if(meshFilter != null && meshFilter.sharedMesh != null)
                {
                    // The matrix carries position, rotation and the bounds size, and the cube's
                    // own size is the local scale, so bounds (2,1,1) with scale (1,1,1) give a
                    // 2×1×1 box; the bounds centre is also multiplied by the bounds size.
                    Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(meshFilter.sharedMesh.bounds.size.x, meshFilter.sharedMesh.bounds.size.y, meshFilter.sharedMesh.bounds.size.z));
                    Gizmos.DrawCube(meshFilter.sharedMesh.bounds.center, new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z));
                }
            }
            else if(useHeightAndWidthOfCollider)
            {
                if(_boxCollider == null)
                {
                    // Fetched once and cached; without a BoxCollider the next line throws.
                    _boxCollider = gameObject.GetComponent<BoxCollider>();
                }
                Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(_boxCollider.size.x, _boxCollider.size.y, _boxCollider.size.z));
                Gizmos.DrawCube(new Vector3(0,0,0), new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z));
            }
            else
            {
                // This branch ignores rotation and scale and draws an axis-aligned box in world
                // space.
                Gizmos.DrawCube(transform.position, new Vector3(gizmoWidth, gizmoHeight, gizmoDepth));
            }
        }
    }
}
