/*
 * Editor components placed in a GameObject hierarchy are turned into a runtime behaviour tree.
 * Each DesignBTNode builds its own node: Action nodes are handed to a caller-supplied resolver,
 * while Selector and Sequence nodes recurse into their active child GameObjects, sorted by
 * priority, and wrap the results. BTNodeArg key/value pairs travel with action nodes so the
 * resolver can read them through GetArgument.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class BTNodeArg
{
	public string key = "Name";
	public string value = "Value";
}

public class DesignBTNode : DesignBTNodeBase
{
	public string customActionClass = string.Empty;
	public BTDesignNodeType nodeType;
	public BTNodeArg[] 		args;		// this is used for custom actions - to bind properties of the custom action at runtime.

	/// <summary>
	/// Returns the value of the first arg whose key matches, or null when none does; args must not
	/// be null.
	/// </summary>
	public string GetArgument(string key)
	{
		foreach (BTNodeArg arg in args)
		{
			if ( arg.key == key )
			{
				return arg.value;	
			}
		}
		
		return null;
	}
	
	public override void UpdateName()
	{
		if ( this.nodeType == BTDesignNodeType.Action )
		{
			// Priority is zero-padded to two digits: priority 3, class "Move" and comment "go"
			// give 03. Move "go".
			this.gameObject.name = this.priority.ToString("D2") + ". " + this.customActionClass + " \"" + this.comment + "\"";	
		}
		else
		{
			this.gameObject.name = this.priority.ToString("D2") + ". " + this.nodeType.ToString() + " \"" + this.comment + "\"";	
		}
	}
	
	/// <summary>
	/// Takes a Func of DesignBTNode, so this is a separate virtual overload, not an override of the
	/// base method. An Action with a null resolver yields null, and the parent then leaves that
	/// node out.
	/// </summary>
	public virtual BTNode GetBTNode(Func<DesignBTNode, BTNode> nodeResolver)
	{
		if ( this.nodeType == BTDesignNodeType.Action )
		{
			if ( nodeResolver != null )
			{
				return nodeResolver(this);
			}
		}
		else if ( this.nodeType == BTDesignNodeType.Selector )
		{
			BTSelector btSelector = new BTSelector();
			
			btSelector.AddChildren( this.GetChildNodes(nodeResolver) );
			
			return btSelector;
		}
		else if ( this.nodeType == BTDesignNodeType.Sequence )
		{
			BTSequencer btSequencer = new BTSequencer();
			
			btSequencer.AddChildren( this.GetChildNodes(nodeResolver) );
			
			return btSequencer;
		}
		
		return null;
	}
	
	private BTNode[] GetChildNodes(Func<DesignBTNode, BTNode> nodeResolver)
	{
		List<BTNode> btNodeList = new List<BTNode>();
		
		List<DesignBTNode> sortableList = new List<DesignBTNode>();
		
		// get list we can sort
		foreach (Transform child in this.transform)
		{
			// activeInHierarchy is false for disabled children, so switching off a child
			// GameObject removes its whole branch from the built tree.
			if ( child.gameObject.activeInHierarchy == true )
			{
				// Every active child needs a DesignBTNode, because a missing component adds null
				// and the priority comparison below dereferences it.
				DesignBTNode childDesignNode = child.GetComponent<DesignBTNode>();	
				
				sortableList.Add( childDesignNode );
			}
		}
		
		// sort the list
		sortableList.Sort(delegate(DesignBTNode n1, DesignBTNode n2) { return n1.priority.CompareTo(n2.priority); });
		
		// Children run in ascending priority; List.Sort is not stable, so children with equal
		// priority may come out in any order.
		foreach (DesignBTNode childDesignNode in sortableList)
		{
			BTNode childNode = childDesignNode.GetBTNode(nodeResolver);
			
			// Null results are dropped, so the child array holds only built nodes and may be
			// shorter than the number of active children.
			if ( childNode != null )
			{
				btNodeList.Add(childNode);
			}

		}
		
		return btNodeList.ToArray();
	}
}

/// <summary>
/// Selects how GetBTNode builds a node; any value not handled there produces null.
/// </summary>
public enum BTDesignNodeType
{
	Action	= 0,
	Sequence,
	Selector,
}
