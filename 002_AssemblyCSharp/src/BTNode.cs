/// <summary>
/// Base tree node where a null LastStatus means unfinished; Reset clears it so the node can run
/// again.
/// </summary>
public abstract class BTNode
{
	public virtual void Tick()
	{
	}
	
	public BTTree owner;
	
	public BTNodeStatus? LastStatus;
	
	public virtual void Reset()
	{
		this.LastStatus = null;	
	}
	
	public virtual void Destroy()
	{
		
	}
}
