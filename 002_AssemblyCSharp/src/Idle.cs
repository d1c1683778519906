/// <summary>
/// A state that only stops the unit's movement when entered.
/// </summary>
public class Idle : OffensiveUnitState
{
	public Idle(LivingUnit unit) : base(unit)
	{
	}

	public override void BeginState(State previousState)
	{
		this.unit.StopMoving(false);
	}

	public override void EndState(State newState)
	{
	}
}
