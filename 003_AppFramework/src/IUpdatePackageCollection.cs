/*
 * Declares a COM collection of IUpdatePackageInfo entries, read by position, with a Refresh method
 * on the collection itself.
 */
using System.Collections;
using System.Runtime.InteropServices;

[ComImport]
[Guid("A9A32E56-EE2E-47AC-B90B-5C8D443B978C")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IUpdatePackageCollection : ICollection
{
	void Refresh();

	IUpdatePackageInfo this[int index]
	{
		get;
	}
}
