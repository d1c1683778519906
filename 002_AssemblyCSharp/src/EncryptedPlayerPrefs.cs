using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Strings kept in PlayerPrefs encrypted (AES) with a key made from the keys given to Initialize,
/// and signed (HMAC-SHA256) together with their key name. A value that is missing, damaged,
/// copied from another key or written with other keys reads as the default.
/// </summary>
public static class EncryptedPlayerPrefs
{
	private static byte[] _encryptionKey;
	private static byte[] _signingKey;

	public static bool Initialized
	{
		get { return _encryptionKey != null; }
	}

	/// <summary>
	/// Must run before any value is read or written; the same keys read back what they wrote.
	/// </summary>
	public static void Initialize(string[] keys)
	{
		byte[] secret = Encoding.UTF8.GetBytes(string.Join("\n", keys));
		_encryptionKey = HMACSHA256.HashData(secret, Encoding.UTF8.GetBytes("encrypt"));
		_signingKey = HMACSHA256.HashData(secret, Encoding.UTF8.GetBytes("sign"));
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static string GetString(string key)
	{
		return GetString(key, string.Empty);
	}

	public static string GetString(string key, string defaultValue)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			return defaultValue;
		}

		try
		{
			// Stored as base64 of: 16-byte IV, cipher text, 32-byte signature.
			byte[] data = Convert.FromBase64String(PlayerPrefs.GetString(key));
			byte[] signed = new byte[data.Length - 32];
			Array.Copy(data, signed, signed.Length);

			if (!CryptographicOperations.FixedTimeEquals(Sign(key, signed), new ArraySegment<byte>(data, signed.Length, 32)))
			{
				return defaultValue;
			}

			using (Aes aes = Aes.Create())
			{
				aes.Key = _encryptionKey;
				byte[] iv = new byte[16];
				Array.Copy(signed, iv, 16);
				return Encoding.UTF8.GetString(aes.DecryptCbc(new ArraySegment<byte>(signed, 16, signed.Length - 16), iv));
			}
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}

	public static void SetString(string key, string value)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = _encryptionKey;
			byte[] cipherText = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV);
			byte[] signed = new byte[16 + cipherText.Length];
			aes.IV.CopyTo(signed, 0);
			cipherText.CopyTo(signed, 16);

			byte[] data = new byte[signed.Length + 32];
			signed.CopyTo(data, 0);
			Sign(key, signed).CopyTo(data, signed.Length);
			PlayerPrefs.SetString(key, Convert.ToBase64String(data));
		}
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

	private static byte[] Sign(string key, byte[] signed)
	{
		byte[] keyName = Encoding.UTF8.GetBytes(key + "\n");
		byte[] message = new byte[keyName.Length + signed.Length];
		keyName.CopyTo(message, 0);
		signed.CopyTo(message, keyName.Length);
		return HMACSHA256.HashData(_signingKey, message);
	}
}
