/// <summary>
/// A block hash: its block length and a reset.
/// </summary>
public interface IHashAlgorithm
{
	int imethod_2();

	void imethod_6();
}
