/*
 * Top node of a tree; it behaves exactly like a group node and adds nothing.
 */
using UnityEngine;

public class BTRootNode : BTGroupNode
{
}
