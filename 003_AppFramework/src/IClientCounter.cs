/*
 * Declares a COM dual interface with two read-only client counts and a switch for accepting
 * clients; declaration order fixes the vtable slots.
 */
using System.Runtime.InteropServices;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("9AF0DAB7-9184-4388-BB0D-0344EB6F608B")]
public interface IClientCounter
{
	int RuningClientCount
	{
		get;
	}

	int ActiveClientCount { get; }

	void SetAcceptingClients(bool accept);
}
