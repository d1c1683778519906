/*
 * On each enable, sets Y to 0.001 above _backgroundDepth while keeping x and z.
 */
using UnityEngine;

public class SetPositionJustOverBackground : MonoBehaviour
{
    float _backgroundDepth;

    void OnEnable()
    {
        transform.position = new Vector3(transform.position.x, _backgroundDepth + 0.001f, transform.position.z);
    }
}
