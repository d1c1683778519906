/*
 * Inserts one comma before the last three digits, so 12345 gives "12,345" and 1234567 gives
 * "1234,567".
 */
using UnityEngine;

public static class CustomStringFormatter 
{
	public static string FormatNumbersWithComma(int number)
	{
		string temp = number.ToString();
		if (temp.Length >= 4)
		{
			int index = temp.Length - 3;
			temp = temp.Substring(0, index) + "," + temp.Substring(index, temp.Length - index);
		}
		
		return temp;
	}
}
