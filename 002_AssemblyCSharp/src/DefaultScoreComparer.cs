/// <summary>
/// Counts a new score as higher only when it is strictly greater, so equal scores (10 vs 10) return
/// false.
/// </summary>
public class DefaultScoreComparer: IScoreComparer
{
	public DefaultScoreComparer ()
	{
	}
		
	
	public bool IsNewScoreHigher (float newScore, float oldScore)
	{
		if (newScore > oldScore) {
			return true;	
		}
		
		return false;
	}
}
