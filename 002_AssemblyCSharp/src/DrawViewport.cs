/*
 * Draws two editor wire rectangles centred on the world origin, sized from the main camera's
 * orthographic size.
 */
using UnityEngine;

public class DrawViewport : MonoBehaviour 
{
    public Camera mainCamera;
    public bool drawViewport = false;
    
    void OnDrawGizmos()
    {
        if(drawViewport)
        {
            float cameraSizeHeight = Camera.main.orthographicSize * 2;
            float viewportHeight = cameraSizeHeight * 1.2f;
            
            float cameraSizeWidth = cameraSizeHeight * 1.5f;
            // An orthographic size of 5 gives a 15×10 blue box and a 16×12 yellow one.
            float viewportWidth = viewportHeight * 1.3333334f;
            
            Vector3 cameraVec = new Vector3( cameraSizeWidth, cameraSizeHeight, 0);
            Vector3 viewportVec = new Vector3(viewportWidth, viewportHeight, 0);
            
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(Vector3.zero, cameraVec);
            
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(Vector3.zero, viewportVec);
        }
    }
}
