/*
 * Encrypts text to Base64 and back. Each call derives a cipher key and a MAC key from the key
 * string. Encrypt writes the IV, the AES ciphertext and an HMAC over both, and Decrypt checks that
 * HMAC before it decrypts anything. Nothing is kept between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The payload of encrypted settings files: AES-256-CBC under a key derived from the key string,
/// with a random IV and an HMAC-SHA256 tag, as Base64 text (IV, ciphertext, tag).
/// </summary>
public static class TextCipher
{
	private const int BlockLength = 16;
	private const int TagLength = 32;
	private static readonly byte[] Salt = Encoding.ASCII.GetBytes("TextCipher.Salt1");

	public static string Encrypt(string text, string key, Encoding encoding)
	{
		byte[] cipherKey, macKey;
		DeriveKeys(key, out cipherKey, out macKey);
		using (Aes aes = Aes.Create())
		using (MemoryStream output = new MemoryStream())
		{
			aes.Key = cipherKey;
			aes.GenerateIV();
			output.Write(aes.IV, 0, aes.IV.Length);
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				byte[] plain = encoding.GetBytes(text);
				byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
				output.Write(cipher, 0, cipher.Length);
			}
			// The tag covers the IV and the ciphertext. GetBuffer can be longer than the written
			// data, so the length bounds it.
			byte[] tag = ComputeTag(macKey, output.GetBuffer(), (int)output.Length);
			output.Write(tag, 0, tag.Length);
			return Convert.ToBase64String(output.ToArray());
		}
	}

	/// <summary>
	/// A wrong key or changed text fails the tag check with a CryptographicException.
	/// </summary>
	public static string Decrypt(string text, string key, Encoding encoding)
	{
		byte[] data = Convert.FromBase64String(text.Trim());
		// The smallest valid input is a 16-byte IV, one 16-byte padded block and a 32-byte tag: 16
		// + 16 + 32 = 64 bytes.
		if (data.Length < BlockLength * 2 + TagLength)
		{
			throw new CryptographicException("The encrypted text is too short.");
		}
		byte[] cipherKey, macKey;
		DeriveKeys(key, out cipherKey, out macKey);
		int signedLength = data.Length - TagLength;
		byte[] tag = ComputeTag(macKey, data, signedLength);
		int difference = 0;
		// All 32 bytes are compared without stopping early, and any mismatch leaves difference
		// non-zero.
		for (int i = 0; i < TagLength; i++)
		{
			difference |= tag[i] ^ data[signedLength + i];
		}
		if (difference != 0)
		{
			throw new CryptographicException("The key is wrong or the encrypted text is damaged.");
		}
		using (Aes aes = Aes.Create())
		{
			aes.Key = cipherKey;
			byte[] iv = new byte[BlockLength];
			Array.Copy(data, iv, BlockLength);
			aes.IV = iv;
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				// The ciphertext is the part between the IV and the tag.
				byte[] plain = decryptor.TransformFinalBlock(data, BlockLength, signedLength - BlockLength);
				return encoding.GetString(plain);
			}
		}
	}

	private static void DeriveKeys(string key, out byte[] cipherKey, out byte[] macKey)
	{
		using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(key, Salt, 10000))
		{
			// The two GetBytes calls read one continuous derived stream, so the keys differ.
			// Encrypt and Decrypt depend on this same order.
			cipherKey = derive.GetBytes(32);
			macKey = derive.GetBytes(32);
		}
	}

	private static byte[] ComputeTag(byte[] macKey, byte[] data, int length)
	{
		using (HMACSHA256 hmac = new HMACSHA256(macKey))
		{
			return hmac.ComputeHash(data, 0, length);
		}
	}
}
