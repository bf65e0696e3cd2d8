using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Request and response encryption (Rijndael with a 128-bit block, i.e. AES-CBC) and the check of
/// the server's response signature (ECDSA P-256 over SHA-256). The key pair and values are this
/// project's own, shared with stubs/GameServer.
/// </summary>
public static class Cipher
{
	// PlayerPrefs key of the per-user key the server hands out as "userHash"
	public const string USER_KEY_KEY = "USER_KEY";

	// Key used until the server hands out a per-user key
	public const string DEFAULT_NETWORKHASH = "1637b3296835b4f037197d0659d56f4c";

	public const string DEFAULT_IV_128 = "b61e33c872594cab";

	private const string SIGNATURE_PUBLIC_KEY =
		"-----BEGIN PUBLIC KEY-----\n" +
		"MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEXFoOmgCWDb1OjR/FNyKOQ3YIWgSW\n" +
		"LcXBqF7W7Q3Xz0422bfzBmWl3EmuyafUQT6mEJeVgREkBHNUUOmgmNOy6g==\n" +
		"-----END PUBLIC KEY-----";

	private static Aes CreateRJ128(string key, string iv)
	{
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = Encoding.UTF8.GetBytes(key);
		aes.IV = Encoding.UTF8.GetBytes(iv);
		return aes;
	}

	/// <summary>
	/// Encrypts the UTF-8 text and returns it as Base64.
	/// </summary>
	public static string EncryptRJ128(string key, string iv, string plainText)
	{
		using (Aes aes = CreateRJ128(key, iv))
		{
			byte[] plain = Encoding.UTF8.GetBytes(plainText);
			return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
		}
	}

	/// <summary>
	/// Decrypts Base64 text; throws when the text or the padding is not valid for the key.
	/// </summary>
	public static byte[] DecryptRJ128Byte(string key, string iv, string encryptedText)
	{
		using (Aes aes = CreateRJ128(key, iv))
		{
			byte[] encrypted = Convert.FromBase64String(encryptedText.Trim());
			return aes.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length);
		}
	}

	/// <summary>
	/// True when the Base64 signature is the server's signature of the UTF-8 body.
	/// </summary>
	public static bool verify(string body, string signature)
	{
		try
		{
			using (ECDsa ecdsa = ECDsa.Create())
			{
				ecdsa.ImportFromPem(SIGNATURE_PUBLIC_KEY);
				return ecdsa.VerifyData(Encoding.UTF8.GetBytes(body), Convert.FromBase64String(signature), HashAlgorithmName.SHA256);
			}
		}
		catch (FormatException)
		{
			return false;
		}
	}
}
