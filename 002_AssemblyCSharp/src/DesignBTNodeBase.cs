/*
 * Shared editor fields for design nodes, a sort priority and a comment; the virtual defaults
 * rename nothing and build no node.
 */
using UnityEngine;
using System;

public abstract class DesignBTNodeBase : MonoBehaviour
{
	public int priority;
	public string comment = string.Empty;
	
	public virtual void UpdateName()
	{
	}
	
	public virtual BTNode GetBTNode(Func<DesignBTNodeBase, BTNode> customNodeResolver)
	{
		return null;
	}
}
