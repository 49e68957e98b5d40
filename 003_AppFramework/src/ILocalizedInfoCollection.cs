/*
 * Declares a COM collection whose int indexer returns ILocalizedInfo entries, while count and
 * enumeration come from ICollection.
 */
using System.Collections;
using System.Runtime.InteropServices;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("EBE61332-12CF-49D0-80BE-6DAA3C05C6F2")]
public interface ILocalizedInfoCollection : ICollection
{
	ILocalizedInfo this[int index]
	{
		get;
	}
}
