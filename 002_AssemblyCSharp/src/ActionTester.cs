/*
 * Exposes an inspector-set key and behaviour-tree action as plain serialized fields, with no logic
 * of its own.
 */
using UnityEngine;

public class ActionTester : MonoBehaviour
{
	public KeyCode activateKey;
	public BTAction action;
}
