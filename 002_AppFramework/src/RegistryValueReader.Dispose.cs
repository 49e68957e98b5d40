public partial class RegistryValueReader
{
	/// <summary>
	/// Disposing the reader closes its key.
	/// </summary>
	private void __n8fe75325bec4635542e08669()
	{
		((IRegistryKey)this).imethod_13();
	}
}
