using System;

public static class EnumUtility
{
	/// <summary>
	/// The member of enum T with this exact name, or defaultValue when there is none.
	/// </summary>
	public static T GetEnumValue<T>(string name, T defaultValue)
	{
		if (Enum.IsDefined(typeof(T), name))
		{
			return (T)Enum.Parse(typeof(T), name);
		}

		return defaultValue;
	}
}
