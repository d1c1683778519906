/*
 * Ticks the root node once per call, and as soon as the root reports any status it resets the
 * whole tree, so the next Tick starts from the beginning.
 */
using UnityEngine;

public class BTTree
{
	private BTNode _rootNode;
	private int _ticks;
	
	public BTTree (BTNode rootNode)
	{
		this._rootNode = rootNode;
	}
	
	public void Tick()
	{
		this._rootNode.Tick();
		
		if ( this._rootNode.LastStatus != null )
		{
			this._rootNode.Reset();
		}
	}
	
	public void Reset()
	{
	}
	
	public void Destroy()
	{
		this._rootNode.Destroy();
	}
}
