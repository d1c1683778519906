/// <summary>
/// Two ad system choices, numbered 0 and 1 in order.
/// </summary>
public enum AdSystem
{
	Flurry,
	ChartBoost
}
