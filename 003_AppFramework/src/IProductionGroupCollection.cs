/*
 * Declares a COM collection of IProductionEntry groups, found by name through GetGroup or
 * FindGroup or by position through the indexer; it is also an ISyncService.
 */
using System.Collections;
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;

[ComImport]
[Guid("C529027A-1694-4D23-8DDA-E30D59F384E5")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IProductionGroupCollection : ISyncService, ICollection
{
	IProductionEntry GetGroup(string name);

	IProductionEntry FindGroup(string name);

	IProductionEntry this[int index]
	{
		get;
	}

}
