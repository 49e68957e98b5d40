/*
 * Declares a COM collection of INumericValue items. Items are found by name and index through
 * GetValue, by name alone through FindValue, or by position through the indexer.
 */
using System.Collections;
using System.Runtime.InteropServices;

[ComImport]
[Guid("BCBBB224-8375-48CB-B287-E7BCA82EE380")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface INumericCollection : ICollection
{
	INumericValue GetValue(string name, int index);

	INumericValue FindValue(string name);

	INumericValue this[int index]
	{
		get;
	}

}
