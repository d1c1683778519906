/// <summary>
/// Compares two float scores; each implementation decides which direction counts as higher.
/// </summary>
public interface IScoreComparer
{
	bool IsNewScoreHigher( float newScore, float oldScore );
}
