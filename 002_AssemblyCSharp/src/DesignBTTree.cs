/*
 * Builds a runtime behaviour tree from the first DesignBTNode in this object's hierarchy, passing
 * the caller's resolver down for custom nodes, and can refresh every design node's name.
 */
using System;
using UnityEngine;

public class DesignBTTree : MonoBehaviour
{
	public BTTree GetTree(Func<DesignBTNode, BTNode> customNodeResolver)
	{
		DesignBTNode rootNode = this.GetComponentInChildren<DesignBTNode>();
		
		BTTree tree = new BTTree(rootNode.GetBTNode(customNodeResolver));
		
		return tree;
	}
	
	public void UpdateAllNames()
	{
		DesignBTNodeBase[] nodes = this.GetComponentsInChildren<DesignBTNodeBase>();
		
		foreach (DesignBTNodeBase node in nodes)
		{
			node.UpdateName();
		}
	}
}
