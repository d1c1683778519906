/*
 * Empty component with no members; it adds no behaviour to its game object.
 */
using UnityEngine;

public class DeveloperNote : MonoBehaviour {
}
