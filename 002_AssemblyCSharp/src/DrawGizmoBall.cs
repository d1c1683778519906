/*
 * Draws a filled editor sphere of the given radius and colour at the object's position when
 * enabled.
 */
using UnityEngine;

public class DrawGizmoBall : MonoBehaviour 
{
    public float gizmoRadius = 0.5f;
    public Color gizmoColor = Color.cyan;
    public bool showGizmos = true;

	void OnDrawGizmos() 
    {
        if(showGizmos)
        {
            Gizmos.color = gizmoColor;
		    Gizmos.DrawSphere(transform.position, gizmoRadius);
        }
	}
}
