/// <summary>
/// Tells whether a stat holds an integer, float or string value.
/// </summary>
public enum StatValueType
{
	IntValue,
	FloatValue,
	StringValue
}
