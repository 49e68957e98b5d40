/*
 * Declares a COM dual interface that exposes a single read-only Count.
 */
using System.Runtime.InteropServices;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("BE94D841-792F-4EAC-B141-B861A88D68CF")]
public interface ICountProvider
{
	int Count { get; }
}
