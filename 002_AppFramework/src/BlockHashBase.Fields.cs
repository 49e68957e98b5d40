/// <summary>
/// The buffer state of a word-oriented block hash and the steps a concrete hash supplies.
/// </summary>
public abstract partial class BlockHashBase {
	/// <summary>
	/// The partly filled word.
	/// </summary>
	internal byte[] byte_0;

	/// <summary>
	/// The block length in bytes.
	/// </summary>
	internal int int_0;

	/// <summary>
	/// How many bytes of the word are filled.
	/// </summary>
	internal int int_1;

	/// <summary>
	/// How many bytes were hashed.
	/// </summary>
	internal long long_0;

	/// <summary>
	/// Takes one word starting at offset.
	/// </summary>
	internal abstract void vmethod_0(byte[] input, int offset);

	/// <summary>
	/// Takes the message length in bits, after the padding.
	/// </summary>
	internal abstract void vmethod_1(long bitLength);

	/// <summary>
	/// Hashes the collected block.
	/// </summary>
	internal abstract void vmethod_2();
}
