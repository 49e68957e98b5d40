/*
 * Declares a managed-only event interface. ComEventInterface links it to the IProductionEventSink
 * source interface and to the ProductionEventSource provider, which routes sink callbacks to the
 * handlers added here.
 */
using System.Runtime.InteropServices;

[ComVisible(false)]
[ComEventInterface(typeof(IProductionEventSink), typeof(ProductionEventSource))]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[Guid("944F78A9-DF92-4AC6-9AC6-68785F8BA465")]
public interface IProductionEvents
{
	void AddProductionAddedHandler(ItemInfoHandler handler);

	void RemoveProductionAddedHandler(ItemInfoHandler handler);

	void AddProductionRemovedHandler(ItemInfoHandler handler);

	void RemoveProductionRemovedHandler(ItemInfoHandler handler);
}
