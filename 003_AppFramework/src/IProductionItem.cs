/*
 * Declares a licensed item that also exposes its IRecordSet and its owning IFunctionInfo over COM.
 */
using System.Runtime.InteropServices;

[ComImport]
[Guid("55420153-33D6-4BD9-B358-A836AD8BD745")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IProductionItem : ILicensedItem
{
	IRecordSet RecordSet { get; }

	IFunctionInfo Owner { get; }
}
