/*
 * Base for composite nodes: keeps ordered children with an index into them, and passes Reset and
 * Destroy down to every child before its own base handling.
 */
using UnityEngine;

public class BTGroupNode : BTNode
{
	public BTNode[] children;
	public int currentIndex;
	
	public override void Reset ()
	{
		this.currentIndex = 0;
		
		// pass the reset down to children
		foreach (BTNode child in children)
		{
			child.Reset();
		}
		
		base.Reset();
	}
	
	public override void Destroy ()
	{
		foreach (BTNode child in this.children)
		{
			child.Destroy();
		}
		
		base.Destroy ();
	}
	
	public void AddChildren(params BTNode[] children)
	{
		// Replaces the array rather than appending; a null array makes Reset and Destroy throw.
		this.children = children;
	}
}
