/// <summary>
/// Animation states of a unit, including a separate target dummy state.
/// </summary>
public enum UnitAnimation
{
	StandingStill,
	Walking,
	Attacking,
    Dying,
    TargetDummy
}
