/*
 * XORs each character with a fixed key, so applying the method twice returns the original text.
 * Null input throws.
 */
using UnityEngine;
using System.Text;

public static class StringEncryptorDecryptor
{
		public static string EncryptDecrypt (string textToEncrypt)
		{

				int key = 35;

				StringBuilder inSb = new StringBuilder (textToEncrypt);
				StringBuilder outSb = new StringBuilder (textToEncrypt.Length);
				char c;
				for (int i = 0; i < textToEncrypt.Length; i++) {
						c = inSb [i];
						c = (char)(c ^ key);
						outSb.Append (c);
				}
				return outSb.ToString ();
		}
}
