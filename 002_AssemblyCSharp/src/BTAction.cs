/// <summary>
/// Turns one Execute call into node status: Success becomes Succeeded, and any other result,
/// including the default Failure, becomes Failed.
/// </summary>
public abstract class BTAction : BTNode
{	
	public virtual ReturnStatus Execute() 
	{ 
		return ReturnStatus.Failure;
	}
	
	public override void Tick()
	{
		if ( this.Execute() == ReturnStatus.Success )
		{
			this.LastStatus = BTNodeStatus.Succeeded;
		}
		else
		{
			LastStatus = BTNodeStatus.Failed;
		}
	}
}
