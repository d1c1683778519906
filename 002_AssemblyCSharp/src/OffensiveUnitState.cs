/// <summary>
/// Base for unit states, holding the unit that each state acts on.
/// </summary>
public class OffensiveUnitState : State
{
	public OffensiveUnitState(LivingUnit unit)
	{
		this.unit = unit;
	}

	public const float seachForPOIDelay = 0.5f;

	public LivingUnit unit;
}
