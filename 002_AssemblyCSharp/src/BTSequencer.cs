using UnityEngine;

public class BTSequencer : BTGroupNode
{
	// as soon as a sequence returns false end this group's tick with false
	// at the end of the sequence list return true
	public override void Tick()
	{
		// Runs children in order; fails on the first failure and succeeds when all succeed.
		if ( LastStatus != null )
		{
			Debug.LogWarning("You should not tick this sequence when it is finished!");
			return;	// don't bother doing anything if this node is done
		}

		// With no children the sequence fails.
		if ( this.children.Length == 0 )
		{
			this.LastStatus = BTNodeStatus.Failed;
		}
		else if ( this.children[this.currentIndex].LastStatus != null )
		{
			// do nothing
		}
		else
		{
			this.children[this.currentIndex].Tick();
				
			if ( this.children[this.currentIndex].LastStatus == BTNodeStatus.Succeeded )
			{
				// go on to next node
				this.currentIndex ++;
				
				// if done all the nodes instead of getting false - we've succeded for all children in sequence - end
				if ( this.children.Length == this.currentIndex )
				{
					this.LastStatus = BTNodeStatus.Succeeded;
				}
			}
			else if ( this.children[this.currentIndex].LastStatus == BTNodeStatus.Failed )
			{
				this.LastStatus = BTNodeStatus.Failed;
			}
		}
	}
}
