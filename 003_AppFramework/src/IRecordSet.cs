/*
 * Declares function info extended with the IProductionItemCollection that belongs to this record
 * set.
 */
using System.Runtime.InteropServices;

[ComImport]
[Guid("FE3BC1B9-3BD6-43BD-9ACD-B53133C1B7CC")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IRecordSet : IFunctionInfo
{
	IProductionItemCollection ItemCollection { get; }
}
