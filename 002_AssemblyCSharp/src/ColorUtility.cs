using System.Globalization;
using UnityEngine;

/// <summary>
/// Colours from hex strings "rrggbb", with or without a leading '#'; alpha is 1.
/// </summary>
public static class ColorUtility
{
	public static Color HexToColor(this string hex)
	{
		hex = hex.TrimStart('#');
		return new Color(HexChannel(hex, 0), HexChannel(hex, 2), HexChannel(hex, 4), 1f);
	}

	/// <summary>
	/// For the sprite shaders that double the colour, where 0.5 grey shows as white: the channels
	/// are halved, so the hex colour is what shows on screen.
	/// </summary>
	public static Color HexToColorOverbright(string hex)
	{
		Color color = HexToColor(hex);
		return new Color(color.r * 0.5f, color.g * 0.5f, color.b * 0.5f, color.a);
	}

	private static float HexChannel(string hex, int index)
	{
		return int.Parse(hex.Substring(index, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture) / 255f;
	}
}
