/*
 * Encrypt and Decrypt share one Base64 layout, salt then IV then cipher text, so Decrypt must cut
 * the fields in exactly that order and sizes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Password-based AES for values the game stores itself: the key comes from the password through
/// PBKDF2 with a random salt; salt, IV and cipher text travel together as Base64.
/// </summary>
public static class StringCipher
{
	private const int SaltSize = 16;
	private const int Iterations = 10000;

	public static string Encrypt(string plainText, string password)
	{
		byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
		using (Aes aes = CreateAes(password, salt))
		{
			aes.GenerateIV();
			byte[] plain = Encoding.UTF8.GetBytes(plainText);
			byte[] cipher = aes.EncryptCbc(plain, aes.IV);

			// Example: 16 salt bytes, 16 IV bytes and a 5-byte UTF-8 text padded by EncryptCbc's
			// default PKCS7 to 16 make 48 bytes.
			byte[] result = new byte[SaltSize + aes.IV.Length + cipher.Length];
			Buffer.BlockCopy(salt, 0, result, 0, SaltSize);
			Buffer.BlockCopy(aes.IV, 0, result, SaltSize, aes.IV.Length);
			Buffer.BlockCopy(cipher, 0, result, SaltSize + aes.IV.Length, cipher.Length);
			return Convert.ToBase64String(result);
		}
	}

	public static string Decrypt(string cipherText, string password)
	{
		byte[] data = Convert.FromBase64String(cipherText);
		byte[] salt = new byte[SaltSize];
		Buffer.BlockCopy(data, 0, salt, 0, SaltSize);
		using (Aes aes = CreateAes(password, salt))
		{
			// BlockSize is 128 bits, so the IV is 16 bytes, the length GenerateIV produced.
			byte[] iv = new byte[aes.BlockSize / 8];
			Buffer.BlockCopy(data, SaltSize, iv, 0, iv.Length);
			int offset = SaltSize + iv.Length;
			byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, offset, data.Length - offset), iv);
			return Encoding.UTF8.GetString(plain);
		}
	}

	private static Aes CreateAes(string password, byte[] salt)
	{
		Aes aes = Aes.Create();
		// A 32-byte key selects AES-256; the same password and salt always give the same key,
		// which is why the salt travels with the data.
		aes.Key = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
		return aes;
	}
}
