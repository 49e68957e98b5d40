/*
 * Declares a COM sink interface with two callbacks, told apart by dispatch IDs 1 and 2, for
 * productions being added and removed.
 */
using System.Runtime.InteropServices;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("8E91D784-B9B8-40FD-8029-B3E5D6DAB46F")]
public interface IProductionEventSink
{
	[DispId(1)]
	void ProductionAdded(object sender, IProductionEventArgs args);

	[DispId(2)]
	void ProductionRemoved(object sender, IProductionEventArgs args);
}
