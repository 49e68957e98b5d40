/*
 * Declares a COM collection of IProductionItem entries, found by name through GetItem or by
 * position through the indexer.
 */
using System.Collections;
using System.Runtime.InteropServices;

[ComImport]
[Guid("67AF1133-B2FC-418F-BBB1-FECD141BABFB")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IProductionItemCollection : ICollection
{
	IProductionItem GetItem(string name);

	IProductionItem this[int index]
	{
		get;
	}

}
