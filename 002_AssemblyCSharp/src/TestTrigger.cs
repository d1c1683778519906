/*
 * Logs the name of each collider entering this trigger, together with this object's name.
 */
using UnityEngine;

public class TestTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        Debug.Log(other.gameObject.name + " from " + this.gameObject.name);
    }
}
