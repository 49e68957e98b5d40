/*
 * Passes COM connection-point events on to managed handlers. Each added handler gets its own sink,
 * advised on the source's IProductionEventSink connection point. That point is looked up on the
 * first Advise and released when the last sink is removed. The sinks list keeps each sink's cookie
 * for Unadvise, and locking on it serializes all changes. A sink forwards only the event its
 * ForAdded flag selects, so one sink class serves both the added and removed events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

/// <summary>
/// The event provider named by IProductionEvents' ComEventInterface: each handler added is
/// advised as a sink on the COM object's IProductionEventSink connection point, and unadvised
/// when it is removed.
/// </summary>
internal sealed class ProductionEventSource : IProductionEvents, IDisposable
{
	private readonly IConnectionPointContainer container;

	private IConnectionPoint connectionPoint;

	private readonly List<ProductionEventSinkHelper> sinks = new List<ProductionEventSinkHelper>();

	public ProductionEventSource(object source)
	{
		container = (IConnectionPointContainer)source;
	}

	public void AddProductionAddedHandler(ItemInfoHandler handler)
	{
		Advise(handler, true);
	}

	public void RemoveProductionAddedHandler(ItemInfoHandler handler)
	{
		Unadvise(handler, true);
	}

	public void AddProductionRemovedHandler(ItemInfoHandler handler)
	{
		Advise(handler, false);
	}

	public void RemoveProductionRemovedHandler(ItemInfoHandler handler)
	{
		Unadvise(handler, false);
	}

	private void Advise(ItemInfoHandler handler, bool added)
	{
		lock (sinks)
		{
			if (connectionPoint == null)
			{
				Guid sinkId = typeof(IProductionEventSink).GUID;
				container.FindConnectionPoint(ref sinkId, out connectionPoint);
			}
			ProductionEventSinkHelper sink = new ProductionEventSinkHelper(handler, added);
			// The cookie is stored on the sink because Unadvise needs it later.
			connectionPoint.Advise(sink, out sink.Cookie);
			sinks.Add(sink);
		}
	}

	private void Unadvise(ItemInfoHandler handler, bool added)
	{
		lock (sinks)
		{
			// Only the first match is removed, so a handler added twice must be removed twice. A
			// handler that is not found is ignored.
			ProductionEventSinkHelper sink = sinks.Find(delegate(ProductionEventSinkHelper item) { return item.Handler == handler && item.ForAdded == added; });
			if (sink == null)
			{
				return;
			}
			connectionPoint.Unadvise(sink.Cookie);
			sinks.Remove(sink);
			// Once no sinks remain, the point is released, and the next Advise looks it up again.
			if (sinks.Count == 0)
			{
				ReleaseConnectionPoint();
			}
		}
	}

	private void ReleaseConnectionPoint()
	{
		if (Marshal.IsComObject(connectionPoint))
		{
			Marshal.ReleaseComObject(connectionPoint);
		}
		connectionPoint = null;
	}

	public void Dispose()
	{
		lock (sinks)
		{
			// With no sinks, connectionPoint may be null, but the loop does not run and the
			// release is skipped.
			foreach (ProductionEventSinkHelper sink in sinks)
			{
				connectionPoint.Unadvise(sink.Cookie);
			}
			if (sinks.Count > 0)
			{
				sinks.Clear();
				ReleaseConnectionPoint();
			}
		}
	}
}

/// <summary>
/// One advised sink: it passes the event it stands for on to its handler.
/// </summary>
[ClassInterface(ClassInterfaceType.None)]
internal sealed class ProductionEventSinkHelper : IProductionEventSink
{
	public readonly ItemInfoHandler Handler;

	public readonly bool ForAdded;

	/// <summary>
	/// This is set by connectionPoint.Advise and passed back to Unadvise.
	/// </summary>
	public int Cookie;

	public ProductionEventSinkHelper(ItemInfoHandler handler, bool forAdded)
	{
		Handler = handler;
		ForAdded = forAdded;
	}

	public void ProductionAdded(object sender, IProductionEventArgs args)
	{
		if (ForAdded)
		{
			Handler(sender, args);
		}
	}

	public void ProductionRemoved(object sender, IProductionEventArgs args)
	{
		if (!ForAdded)
		{
			Handler(sender, args);
		}
	}
}
