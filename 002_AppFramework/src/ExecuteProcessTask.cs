/*
 * Starts a process in a given session through ProcessNative.smethod_3, keeps its id and a wait
 * handle, raises Started, then waits as the ExecuteWait setting says. OnExecute is where the
 * handle is created; until it succeeds the handle field is null, which the dispose and cancel
 * paths and ProcessHandle check before touching it.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

public partial class ExecuteProcessTask : CompositeAsyncTask {

	public ExecuteProcessTask(int sessionId, System.Diagnostics.ProcessStartInfo startInfo, bool elevated, Syromex.AppFramework.Tasks.ExecuteWait executeWait, Syromex.AppFramework.Tasks.AsyncTaskCompletedEventHandler completedHandler, object userState) : base(completedHandler, userState) {
		this.int_6 = sessionId;
		this.processStartInfo_0 = startInfo;
		this.executeWait_0 = executeWait;
		this.bool_4 = elevated;
	}

	protected override void DisposeManagedResources(bool disposing) {
		base.DisposeManagedResources(disposing);
		if (this.gclass20_0 == null) {
			return;
		}
		this.gclass20_0.Close();
	}

	public override void OnCancelRequested() {
		base.OnCancelRequested();
		if (this.gclass20_0 == null) {
			return;
		}
		this.gclass20_0.Close();
	}

	protected override bool OnExecute(object state) {
		IntPtr processHandle;
		int hresult = ProcessNative.smethod_3(this.int_6, this.processStartInfo_0, null, this.bool_4, out this.int_5, out processHandle);
		// One specific failure code triggers a single retry with elevation turned on, and only
		// when elevation was not already requested.
		if (hresult == -2147024156 && !this.bool_4) {
			hresult = ProcessNative.smethod_3(this.int_6, this.processStartInfo_0, null, true, out this.int_5, out processHandle);
		}
		bool result;
		if (hresult == 0) {
			this.gclass20_0 = new ProcessWaitHandle(processHandle, true);
			this.OnStarted(EventArgs.Empty);
			switch (this.executeWait_0)
			{
			default:
				// Any other wait mode does not block; success just means the handle is valid.
				result = !this.gclass20_0.SafeWaitHandle.IsInvalid;
				break;
			case Syromex.AppFramework.Tasks.ExecuteWait.WaitUntilIdle:
				result = this.gclass20_0.WaitForInputIdle();
				break;
			case Syromex.AppFramework.Tasks.ExecuteWait.WaitUntilTerminated:
				result = this.gclass20_0.WaitForExit();
				break;
			}
		} else {
			// A negative HRESULT throws here, so only a positive nonzero code reaches the next
			// lines and yields false.
			Marshal.ThrowExceptionForHR(hresult);
			this.errorCode = hresult;
			result = false;
		}
		return result;
	}

	protected virtual void OnStarted(EventArgs e) {
		// Copied to a local so a concurrent RemoveStarted cannot null the field between the check
		// and the call.
		EventHandler eventHandler = this.eventHandler_3;
		if (eventHandler == null) {
			return;
		}
		eventHandler(this, e);
	}

	public void AddStarted(EventHandler handler) {
		EventHandler eventHandler = this.eventHandler_3;
		EventHandler eventHandler2;
		// Lock-free update: if another thread changed the field between the read and
		// CompareExchange, the loop retries with the value it saw.
		do {
			eventHandler2 = eventHandler;
			EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.eventHandler_3, value, eventHandler2);
		} while (eventHandler != eventHandler2);
	}

	public void RemoveStarted(EventHandler handler) {
		EventHandler eventHandler = this.eventHandler_3;
		EventHandler eventHandler2;
		do {
			eventHandler2 = eventHandler;
			EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.eventHandler_3, value, eventHandler2);
		} while (eventHandler != eventHandler2);
	}

	public int ProcessId {
		get {
			return this.int_5;
		}
	}

	public IntPtr ProcessHandle {
		get {
			if (this.gclass20_0 != null) {
				return this.gclass20_0.SafeWaitHandle.DangerousGetHandle();
			}
			return IntPtr.Zero;
		}
	}
}
