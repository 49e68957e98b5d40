/*
 * Registers itself as a COM connection-point sink for IMemberEventHandlers on the container it is
 * given, and turns the incoming calls into three managed events. The constructor connects, and
 * Dispose or the finalizer disconnects through one locked method that also releases the connection
 * point. Subscriptions update the delegate fields with compare-and-swap loops rather than locks.
 * Defining TRACE keeps the Trace.Write call in the constructor, because Trace methods compile away
 * without it.
 */
#define TRACE
using Syromex.AppFramework.Services;
using Syromex.AppFramework.Tasks;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

internal class MemberEventSink : IDisposable, Syromex.AppFramework.Services.IMemberEvents, Syromex.AppFramework.Services.IMemberEventHandlers
{
    /// <summary>
    /// Cookie returned by Advise and needed by Unadvise; it stays 0 if Advise never ran.
    /// </summary>
    private int cookie;

    /// <summary>
    /// Null when no connection point was found or after Disconnect; Disconnect treats null as
    /// nothing to undo, so repeated calls do nothing.
    /// </summary>
    private IConnectionPoint connectionPoint;

    private IConnectionPointContainer connectionPointContainer;

    /// <summary>
    /// Delegate lists behind the three events; null means no subscribers, and they change only
    /// through the compare-and-swap accessors below.
    /// </summary>
    private AsyncTaskCompletedEventHandler statusChanged;

    private EventHandler infoChanged;

    private EventHandler licenseChanged;

    /// <summary>
    /// Any failure while connecting, including a null container, is written to the trace and
    /// swallowed, leaving an object that never receives events; the caller cannot tell.
    /// </summary>
    public MemberEventSink(IConnectionPointContainer container)
    {
        try
        {
            this.connectionPointContainer = container;
            // The events interface's Guid attribute selects the connection point;
            // FindConnectionPoint takes it by ref.
            Guid eventsId = typeof(IMemberEventHandlers).GUID;
            this.connectionPointContainer.FindConnectionPoint(ref eventsId, out this.connectionPoint);
            if (this.connectionPoint != null)
            {
                // Advise registers this object as the sink; the returned cookie is kept for the
                // later Unadvise.
                this.connectionPoint.Advise(this, out this.cookie);
            }
        }
        catch (Exception ex)
        {
            Trace.Write(ex.ToString());
        }
    }

    /// <summary>
    /// Fallback for when Dispose is never called; it runs the same disconnect.
    /// </summary>
    ~MemberEventSink()
    {
        this.Disconnect(false);
    }

    /// <summary>
    /// Implemented explicitly, so callers must cast to IDisposable or use a using block.
    /// Finalization is suppressed only after disconnecting.
    /// </summary>
    void IDisposable.Dispose()
    {
        this.Disconnect(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Locks on this instance so Dispose and other threads cannot unadvise at the same time. If
    /// Unadvise throws, the exception is swallowed and connectionPoint stays set, so a later call
    /// tries again.
    /// </summary>
    private void Disconnect(bool disposing)
    {
        // Enter comes before the try, so the finally only exits a monitor that was actually taken.
        Monitor.Enter(this);
        try
        {
            if (this.connectionPoint != null)
            {
                this.connectionPoint.Unadvise(this.cookie);
                // Releases the runtime wrapper right away rather than waiting for garbage
                // collection to drop the native connection point.
                Marshal.ReleaseComObject(this.connectionPoint);
                this.connectionPoint = null;
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// Entry points the COM source calls; each forwards to its Raise method.
    /// </summary>
    void Syromex.AppFramework.Services.IMemberEventHandlers.StatusChanged(object sender, AsyncTaskCompletedEventArgs e)
    {
        this.RaiseStatusChanged(sender, e);
    }

    void Syromex.AppFramework.Services.IMemberEventHandlers.InfoChanged(object sender, EventArgs e)
    {
        this.RaiseInfoChanged(sender, e);
    }

    void Syromex.AppFramework.Services.IMemberEventHandlers.LicenseChanged(object sender, EventArgs e)
    {
        this.RaiseLicenseChanged(sender, e);
    }

    /// <summary>
    /// The handler field is copied to a local first, so an unsubscribe on another thread between
    /// the null check and the call cannot cause a null call. Exceptions from handlers are not
    /// caught and reach the COM caller.
    /// </summary>
    [System.Runtime.Remoting.Messaging.OneWay]
    protected void RaiseStatusChanged(object sender, AsyncTaskCompletedEventArgs e)
    {
        AsyncTaskCompletedEventHandler handler = this.statusChanged;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    [System.Runtime.Remoting.Messaging.OneWay]
    protected void RaiseInfoChanged(object sender, EventArgs e)
    {
        EventHandler eventHandler = this.infoChanged;
        if (eventHandler != null)
        {
            eventHandler(sender, e);
        }
    }

    [System.Runtime.Remoting.Messaging.OneWay]
    protected void RaiseLicenseChanged(object sender, EventArgs e)
    {
        EventHandler eventHandler = this.licenseChanged;
        if (eventHandler != null)
        {
            eventHandler(sender, e);
        }
    }

    /// <summary>
    /// Lock-free add: combine with the value read, then store the result only if the field still
    /// holds that value. Example: the field holds A, and two threads add B and C; one swap stores
    /// A+B, the other sees A+B instead of A and retries, giving A+B+C.
    /// </summary>
    event AsyncTaskCompletedEventHandler Syromex.AppFramework.Services.IMemberEvents.StatusChanged
    {
        add
        {
            AsyncTaskCompletedEventHandler current = this.statusChanged;
            AsyncTaskCompletedEventHandler previous;
            do
            {
                previous = current;
                AsyncTaskCompletedEventHandler combined = (AsyncTaskCompletedEventHandler)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange<AsyncTaskCompletedEventHandler>(ref this.statusChanged, combined, previous);
            }
            while (current != previous);
        }
        // Same loop with Remove; removing a handler that is not subscribed stores the list
        // unchanged, and removing the last one leaves null.
        remove
        {
            AsyncTaskCompletedEventHandler current = this.statusChanged;
            AsyncTaskCompletedEventHandler previous;
            do
            {
                previous = current;
                AsyncTaskCompletedEventHandler remaining = (AsyncTaskCompletedEventHandler)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange<AsyncTaskCompletedEventHandler>(ref this.statusChanged, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Same compare-and-swap pattern as StatusChanged, applied to infoChanged.
    /// </summary>
    event EventHandler Syromex.AppFramework.Services.IMemberEvents.InfoChanged
    {
        add
        {
            EventHandler current = this.infoChanged;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange<EventHandler>(ref this.infoChanged, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler current = this.infoChanged;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler remaining = (EventHandler)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange<EventHandler>(ref this.infoChanged, remaining, previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Same compare-and-swap pattern, applied to licenseChanged.
    /// </summary>
    event EventHandler Syromex.AppFramework.Services.IMemberEvents.LicenseChanged
    {
        add
        {
            EventHandler current = this.licenseChanged;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange<EventHandler>(ref this.licenseChanged, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            EventHandler current = this.licenseChanged;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler remaining = (EventHandler)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange<EventHandler>(ref this.licenseChanged, remaining, previous);
            }
            while (current != previous);
        }
    }
}
