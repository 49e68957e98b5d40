/*
 * Buffers input bytes, hands each full buffer to vmethod_0 and counts all bytes fed in; Finish
 * pads and passes the bit count to vmethod_1, then calls vmethod_2.
 */
using System;

public abstract partial class BlockHashBase : IHashAlgorithm {

	internal BlockHashBase() {
		this.byte_0 = new byte[4];
	}


	internal BlockHashBase(BlockHashBase other) {
		this.byte_0 = new byte[other.byte_0.Length];
		Array.Copy(other.byte_0, 0, this.byte_0, 0, other.byte_0.Length);
		this.int_1 = other.int_1;
		this.long_0 = other.long_0;
	}


	public void UpdateByte(byte input) {
		this.byte_0[this.int_1++] = input;
		if (this.int_1 == this.byte_0.Length) {
			this.vmethod_0(this.byte_0, 0);
			this.int_1 = 0;
		}
		this.long_0 += 1L;
	}

	public void UpdateBlock(byte[] input, int offset, int length) {
		while (this.int_1 != 0 && length > 0) {
			this.UpdateByte(input[offset]);
			offset++;
			length--;
		}
		// Strictly greater, so with a 4-byte buffer, position 2 and 11 bytes: 2 go byte-wise, two
		// chunks go direct, 1 is buffered.
		while (length > this.byte_0.Length) {
			this.vmethod_0(input, offset);
			offset += this.byte_0.Length;
			length -= this.byte_0.Length;
			this.long_0 += (long)this.byte_0.Length;
		}
		while (length > 0) {
			this.UpdateByte(input[offset]);
			offset++;
			length--;
		}
	}

	public void Finish() {
		// Taken before padding, because the padding's UpdateByte calls also raise the count; 5
		// bytes give 40.
		long bitLength = this.long_0 << 3;
		this.UpdateByte(128);
		while (this.int_1 != 0) {
			this.UpdateByte(0);
		}
		this.vmethod_1(bitLength);
		this.vmethod_2();
	}

	void IHashAlgorithm.imethod_6() {
		this.long_0 = 0L;
		this.int_1 = 0;
		Array.Clear(this.byte_0, 0, this.byte_0.Length);
	}

	int IHashAlgorithm.imethod_2() {
		return this.int_0;
	}
}
