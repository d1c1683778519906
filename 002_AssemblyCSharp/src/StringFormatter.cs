/*
 * Static helpers that format numbers for display, mostly with the invariant culture and a comma as
 * thousands separator. Also checks text for characters above 255.
 */
using UnityEngine;
using System.Globalization;

public static class StringFormatter
{
		public static string GetPercentage (double val)
		{
				// 0.256 becomes 25.6, rounds to 26 and gives 26%.
				int digit = (int)Mathf.Round ((float)val * 100);
				return digit + "%";
		}

		public static string GetThousandFormattedText (float val, string delimiter = ",")
		{
				var clonedInvariant = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone ();
				clonedInvariant.NumberGroupSeparator = ",";
				// Format n keeps two decimals, so 1234.5 gives 1,234.50.
				string balanceLabel = val.ToString ("n", clonedInvariant);
				return balanceLabel;



		}

		public static string GetThousandFormattedText (int val)
		{					
				var clonedInvariant = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone ();
				clonedInvariant.NumberGroupSeparator = ",";
				string balanceLabel = val.ToString ("n0", clonedInvariant);
				return balanceLabel;
		}

		/// <summary>
		/// Below 10,000 the full grouped number is shown, for example 9,999. 12,345 gives 12.3K and
		/// 1,500,000 gives 1.5M. The F1 text uses the current culture.
		/// </summary>
		public static string GetThousandFormattedTextWithK (int val)
		{
			
				if (val >= 10000 && val < 1000000) {
						return (val / 1000.0f).ToString ("F1") + "K";
				}
			
				if (val >= 1000000) {
						return (val / 1000000.0f).ToString ("F1") + "M";
				}
			
				return GetThousandFormattedText (val);
		}

		/// <summary>
		/// Zero and negative values give 0. Below 100,000 the plain digits are shown, so 5000 gives
		/// 5000. From 100,000 up, whole thousands come from integer division, so 123,456 gives
		/// 123K.
		/// </summary>
		public static string GetThousandFormattedTextWithKSub100000 (int val)
		{
				if (val <= 0) {
						return "0";
				}
				if (val < 100000) {
						var clonedInvariant = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone ();
						clonedInvariant.NumberGroupSeparator = " ";
						string balanceLabel = val.ToString ("#.#", clonedInvariant);
						return balanceLabel;
				} else {
						return Mathf.FloorToInt (val / 1000).ToString () + "K";
				}
				
		}

		/// <summary>
		/// From a million up, the value is only divided by 1000, so 1,234,567 gives 1234.6K.
		/// </summary>
		public static string GetThousandFormattedMilliTextWithK (int val)
		{				
				if (val >= 1000000) {						
						return (val / 1000.0f).ToString ("F1") + "K";
				}
			
				return GetThousandFormattedText (val);
		}

		/// <summary>
		/// True if any char is above 255; empty text gives false.
		/// </summary>
		public static bool ContainsUnicodeCharacter (string input)
		{
				const int MaxAnsiCode = 255;
				bool containsUnicodeChar = false;

				foreach (char c in input) {
						if (c > MaxAnsiCode) {
								containsUnicodeChar = true;
								break;
						}
				}
				return containsUnicodeChar;
		}

}
