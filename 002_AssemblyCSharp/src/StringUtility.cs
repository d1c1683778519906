/*
 * Extracts text with a regular expression built from a lookbehind, a body and a lookahead, where
 * shorthand tokens stand for common patterns. Also shortens strings to a maximum length.
 */
using System;
using System.Text.RegularExpressions;

public static class StringUtility
{
		public static string GetStringBetween (string originalString, string startsWith, string inBetween, string endsWith, string fallbackValue)
		{
				startsWith = ProcessStringAliases (startsWith);       
				inBetween = ProcessStringAliases (inBetween);
				endsWith = ProcessStringAliases (endsWith);
               
				// With start "id=", body "[digits]" and end ";", "id=-42;" yields -42, and the
				// start and end text are not part of the result. Text other than tokens is used as
				// raw regex, so special characters need escaping. No match returns fallbackValue.
				string regexStr = "(?<=" + startsWith + ")" + inBetween + "(?=" + endsWith + ")";
				Match valueMatch = Regex.Match (originalString, regexStr);
               
				if (valueMatch.Success) {
						return valueMatch.ToString ();
				}
                
				return fallbackValue;
		}

		public static string TruncateString (string originalString, int length)
		{
				// A string no longer than length comes back unchanged.
				if (originalString.Length > length) {
						originalString = originalString.Substring (0, length);
				}
                
				return originalString;
		}

		private static string ProcessStringAliases (string stringToProcess)
		{
				// [any] matches as little as possible of anything, and [any_not_empty] does the
				// same but needs at least one character. [characters] matches word characters, and
				// [digits] matches an optional minus followed by digits.
				string anyAlias = "[\\s\\S]*?";
				string anyNotEmptyAlias = "[\\s\\S]+?";
				string wordsAlias = "\\w+";
				string digitsAlias = "(-)?[\\d]+";
			
				stringToProcess = stringToProcess.Replace ("[any]", anyAlias);
				stringToProcess = stringToProcess.Replace ("[any_not_empty]", anyNotEmptyAlias);
				stringToProcess = stringToProcess.Replace ("[characters]", wordsAlias);
				stringToProcess = stringToProcess.Replace ("[digits]", digitsAlias);
			
				return stringToProcess;
		}
}
