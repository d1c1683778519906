/// <summary>
/// A state with empty entry and exit hooks; the unit does nothing here.
/// </summary>
public class Despawn : OffensiveUnitState
{
	public Despawn(LivingUnit unit) : base(unit)
	{
	}

	public override void BeginState(State previousState)
	{
	}

	public override void EndState(State newState)
	{
	}
}
