/*
 * Declares a COM registry of IProduction objects. Callers can find one by name, register a new
 * one, index by position, and subscribe to add and remove events through IProductionEvents.
 */
using System.Collections;
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("07342882-9143-4ABD-8847-C5704629F45B")]
public interface IProductionRegistry : ISyncService, ICollection, IProductionEvents
{
	IProduction FindProduction(string name);

	void RegisterProduction(IProduction production);

	IProduction this[int index]
	{
		get;
	}
}
