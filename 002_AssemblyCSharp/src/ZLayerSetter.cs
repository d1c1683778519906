using UnityEngine;

/// <summary>
/// Simple helper script to automatically set z depth of gameObject at runtime.
/// </summary>
public class ZLayerSetter : MonoBehaviour
{
    public ZLayer usedZLayer;
    
    void Start()
    {
        UpdateZPosition();
    }

    public void UpdateZPosition(){
        // Only z is replaced; x and y stay. Call again after changing usedZLayer.
        transform.position = transform.position.SetZ(ZLayerManager.Current.GetZDepth(usedZLayer));
    }
}
