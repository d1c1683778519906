using UnityEngine;

/// <summary>
/// Tries children in order until one succeeds; fails when all have failed.
/// </summary>
public class BTSelector : BTGroupNode
{
	// as soon as a sequence returns false stop trying all the others - return false
	public override void Tick()
	{
		if ( LastStatus != null )
		{
			Debug.LogWarning("You should not tick this selector when it is finished!");
			return;	// don't bother doing anything if this node is done
		}
		
		// An empty children array throws here, unlike BTSequencer.
		if ( this.children[this.currentIndex].LastStatus != null )
		{
			// do nothing
		}
		else
		{
			this.children[this.currentIndex].Tick();
			
			if ( this.children[this.currentIndex].LastStatus == BTNodeStatus.Succeeded )
			{
				// can just stop and return success :)
				this.LastStatus = BTNodeStatus.Succeeded;
			}
			else if ( this.children[this.currentIndex].LastStatus == BTNodeStatus.Failed )
			{
				// try the next node - update current index
	
				this.currentIndex ++;
				
				// if all children done, end failure
				if ( this.children.Length == this.currentIndex )
				{
					this.LastStatus = BTNodeStatus.Failed;
				}
			}
		}
	}
}
