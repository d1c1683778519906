using UnityEngine;
using System;

// Used when the code does not have a design tree action node to adapt it's logic to the BT action framework
public class DelegateBTAction : BTAction
{
	private Func<ReturnStatus> _tickAction;
	
	/// <summary>
	/// The function is called on every tick and must not be null.
	/// </summary>
	public DelegateBTAction(Func<ReturnStatus> tickAction)
	{
		this._tickAction = tickAction;	
	}
	
	public override ReturnStatus Execute()
	{
		return this._tickAction();
	}
}
