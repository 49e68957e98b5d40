/*
 * Dual COM interface, creatable as RegistrySyncImpl, that enlists, withdraws, synchronizes and
 * links entries by name.
 */
using System.Runtime.InteropServices;

[Guid("8BFD0D5D-FDD6-45B1-BB85-2656E7EDE811")]
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[CoClass(typeof(RegistrySyncImpl))]
public interface IRegistrySync : IClientControl
{
	void Enlist(string name);

	void Withdraw(string name);

	void Synchronize(string name);

	void Link(string source, string target);
}
