using UnityEngine;

/// <summary>
/// Bools kept in PlayerPrefs as the ints 1 and 0.
/// </summary>
public static class PlayerPrefsUtility
{
	/// <summary>
	/// False, with value false, when the key is missing.
	/// </summary>
	public static bool TryToGetBool(string key, out bool value)
	{
		value = PlayerPrefs.GetInt(key, 0) != 0;
		return PlayerPrefs.HasKey(key);
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}
}
