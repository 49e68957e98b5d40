/*
 * Computes MD5 over 64-byte blocks: vmethod_0 packs each 4-byte word little-endian into words and
 * compresses through vmethod_2 once sixteen are filled, vmethod_1 puts the bit length in words 14
 * and 15, and vmethod_2 folds each block into the chaining values a, b, c, d. imethod_5 writes
 * those four values as the 16-byte digest and resets, so one instance can hash message after
 * message.
 */
using System;

/// <summary>
/// MD5 (RFC 1321) in managed code, for systems whose FIPS policy refuses the platform provider.
/// </summary>
internal class ManagedMd5 : BlockHashBase
{
	private const int DigestLength = 16;

	private static readonly int[] Shifts = { 7, 12, 17, 22, 5, 9, 14, 20, 4, 11, 16, 23, 6, 10, 15, 21 };

	private static readonly uint[] Sines = CreateSines();

	private readonly uint[] words = new uint[16];

	private int wordOffset;

	private uint a, b, c, d;

	public ManagedMd5()
	{
		int_0 = 64;
		Reset();
	}

	private static uint[] CreateSines()
	{
		uint[] table = new uint[64];
		for (int i = 0; i < 64; i++)
		{
			// Each entry is the integer part of |sin(i + 1)| × 2^32, always below 2^32 so it fits
			// a uint; for i = 0, 0.84147… × 2^32 gives 3614090360.
			table[i] = (uint)(long)(Math.Abs(Math.Sin(i + 1)) * 4294967296.0);
		}
		return table;
	}

	public int imethod_1()
	{
		return DigestLength;
	}

	public void imethod_4(byte[] input, int offset, int length)
	{
		UpdateBlock(input, offset, length);
	}

	/// <summary>
	/// Pads, writes the digest at offset and starts over for the next message.
	/// </summary>
	public int imethod_5(byte[] output, int offset)
	{
		Finish();
		uint[] state = { a, b, c, d };
		for (int i = 0; i < 4; i++)
		{
			WriteWord(state[i], output, offset + i * 4);
		}
		Reset();
		return DigestLength;
	}

	private void Reset()
	{
		((IHashAlgorithm)this).imethod_6();
		a = 0x67452301;
		b = 0xefcdab89;
		c = 0x98badcfe;
		d = 0x10325476;
		wordOffset = 0;
		Array.Clear(words, 0, words.Length);
	}

	private static void WriteWord(uint word, byte[] output, int offset)
	{
		for (int i = 0; i < 4; i++)
		{
			output[offset + i] = (byte)(word >> (8 * i));
		}
	}

	internal override void vmethod_0(byte[] input, int offset)
	{
		// Bytes 01 02 03 04 give the word 0x04030201; the sixteenth word completes the block and
		// compresses it at once, so wordOffset never stays at 16.
		words[wordOffset++] = (uint)(input[offset] | input[offset + 1] << 8 | input[offset + 2] << 16 | input[offset + 3] << 24);
		if (wordOffset == 16)
		{
			vmethod_2();
		}
	}

	internal override void vmethod_1(long bitLength)
	{
		// The length needs words 14 and 15, so with 15 words filled the block is compressed first
		// and the length lands in a fresh block that vmethod_2 left zeroed.
		if (wordOffset > 14)
		{
			vmethod_2();
		}
		words[14] = (uint)bitLength;
		words[15] = (uint)(bitLength >> 32);
	}

	internal override void vmethod_2()
	{
		uint aa = a, bb = b, cc = c, dd = d;
		for (int i = 0; i < 64; i++)
		{
			uint f;
			int g;
			switch (i / 16)
			{
				case 0:
					f = (bb & cc) | (~bb & dd);
					g = i;
					break;
				case 1:
					f = (dd & bb) | (~dd & cc);
					g = (5 * i + 1) % 16;
					break;
				case 2:
					f = bb ^ cc ^ dd;
					g = (3 * i + 5) % 16;
					break;
				default:
					f = cc ^ (bb | ~dd);
					g = (7 * i) % 16;
					break;
			}
			uint sum = aa + f + Sines[i] + words[g];
			// Each round repeats its four shifts: step 21 is in round 1, uses Shifts[5] = 9 and
			// message word (5·21 + 1) % 16 = 10.
			int shift = Shifts[(i / 16) * 4 + i % 4];
			aa = dd;
			dd = cc;
			cc = bb;
			bb += (sum << shift) | (sum >> (32 - shift));
		}
		a += aa;
		b += bb;
		c += cc;
		d += dd;
		wordOffset = 0;
		Array.Clear(words, 0, words.Length);
	}
}
