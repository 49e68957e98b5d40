/*
 * Computes MD5 digests of byte arrays, streams, strings and files, returning raw bytes or
 * lowercase hex from HexConverter. Each hash first uses MD5CryptoServiceProvider. If that throws
 * InvalidOperationException, the same data is fed through ManagedMd5 instead.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class TextKeyProvider
{
	public static byte[] HashBytes(byte[] data)
	{
		try
		{
			using MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
			return md5Provider.ComputeHash(data);
		}
		catch (InvalidOperationException)
		{
			ManagedMd5 md5 = new ManagedMd5();
			md5.imethod_4(data, 0, data.Length);
			// The output array is sized from ManagedMd5 before the digest is written into it at
			// offset 0.
			byte[] hash = new byte[md5.imethod_1()];
			md5.imethod_5(hash, 0);
			return hash;
		}
	}

	public static byte[] HashStream(Stream stream)
	{
		try
		{
			using MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
			return md5Provider.ComputeHash(stream);
		}
		catch (InvalidOperationException)
		{
			ManagedMd5 md5 = new ManagedMd5();
			// The fallback reads from the stream's current position in 4096-byte chunks until Read
			// returns 0.
			byte[] buffer = new byte[4096];
			int read;
			while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
			{
				md5.imethod_4(buffer, 0, read);
			}
			byte[] hash = new byte[md5.imethod_1()];
			md5.imethod_5(hash, 0);
			return hash;
		}
	}

	public static string HashString(string text, Encoding encoding)
	{
		// The same text gives different hashes under different encodings.
		byte[] bytes = encoding.GetBytes(text);
		return HexConverter.ToHexString(TextKeyProvider.HashBytes(bytes));
	}

	public static string HashFile(string path)
	{
		using FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		return HexConverter.ToHexString(TextKeyProvider.HashStream(stream));
	}
}
