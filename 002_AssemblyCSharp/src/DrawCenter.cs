/*
 * Draws an editor cross at the object's position, and can remove itself when play starts.
 */
using UnityEngine;

public class DrawCenter : MonoBehaviour
{
    public bool autoDestroyOnStart = false;
    public bool drawCenterGizmo = true;
    public float gizmoRadius = 0.33f;
    public Color gizmoColor = Color.red;

    void Start()
    {
        if (autoDestroyOnStart)
            Destroy(this);
    }
    
    void OnDrawGizmos() 
    {
        if (drawCenterGizmo)
        {
            Gizmos.color = gizmoColor;
            // Both lines lie in the world XZ plane and each spans twice the radius, giving 0.66
            // units at the default 0.33.
            Gizmos.DrawLine(transform.position+(Vector3.forward*gizmoRadius), transform.position+(Vector3.back*gizmoRadius));
            Gizmos.DrawLine(transform.position+(Vector3.left*gizmoRadius), transform.position+(Vector3.right*gizmoRadius));
        }
    }
}
