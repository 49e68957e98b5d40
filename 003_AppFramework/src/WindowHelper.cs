/*
 * Calls a HandleResolver with a window handle and an argument. It either calls it directly or,
 * when WAF.WAFServicesIsLocalServer is true, runs it inside a CompositeAsyncTask job and copies
 * the result back from a runner object. While its job runs, InvokeOnOwnerThread disables every
 * visible, enabled window of the current thread, pumps messages in 100 ms steps, and re-enables
 * those windows in a finally block. InvokeBlocking waits without pumping messages or disabling
 * windows. GetThreadWindows and ReEnableWindows form the disable-and-restore pair, and the static
 * excludedWindow is shared with the enumeration callback for the length of one call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Syromex.AppFramework.Foundation;
using Syromex.AppFramework.Tasks;

public static class WindowHelper
{
	public delegate bool EnumWindowsProc(nint windowHandle, nint parameter);

	/// <summary>
	/// Inputs for one pumped call; the runner holds this same instance, so any change made after
	/// the runner is created is still seen by the job.
	/// </summary>
	private sealed class PumpCallState<T>
	{
		public HandleResolver<T> Resolver;

		public nint WindowHandle;

		public object Argument;
	}

	/// <summary>
	/// Stores the resolver's result, or logs the exception and returns false, which leaves Result
	/// at default(T).
	/// </summary>
	private sealed class PumpCallRunner<T>
	{
		public PumpCallState<T> State;

		public T Result;

		public bool Run(CompositeAsyncTask job, object state)
		{
			try
			{
				Result = State.Resolver.Invoke(State.WindowHandle, State.Argument);
				return true;
			}
			catch (Exception exception)
			{
				Logger.LogException(exception);
				return false;
			}
		}
	}

	/// <summary>
	/// Same shape as the pumped pair, used only by InvokeBlocking.
	/// </summary>
	private sealed class BlockingCallState<T>
	{
		public HandleResolver<T> Resolver;

		public nint WindowHandle;

		public object Argument;
	}

	private sealed class BlockingCallRunner<T>
	{
		public BlockingCallState<T> State;

		public T Result;

		public bool Run(CompositeAsyncTask job, object state)
		{
			try
			{
				Result = State.Resolver.Invoke(State.WindowHandle, State.Argument);
				return true;
			}
			catch (Exception exception)
			{
				Logger.LogException(exception);
				return false;
			}
		}
	}

	/// <summary>
	/// Window handle that CollectEnabledWindow skips; it is set only while GetThreadWindows runs
	/// and reset to zero afterwards.
	/// </summary>
	private static nint excludedWindow;

	[DllImport("kernel32.dll", CharSet = CharSet.Auto, EntryPoint = "GetCurrentThreadId", ExactSpelling = true)]
	public static extern int GetCurrentThreadId();

	[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "IsWindow", ExactSpelling = true)]
	public static extern bool IsWindow(nint windowHandle);

	[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "IsWindowVisible", ExactSpelling = true)]
	public static extern bool IsWindowVisible(nint windowHandle);

	[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "IsWindowEnabled", ExactSpelling = true)]
	public static extern bool IsWindowEnabled(nint windowHandle);

	[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "EnableWindow", ExactSpelling = true)]
	public static extern bool EnableWindow(nint windowHandle, bool enable);

	[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "AllowSetForegroundWindow", ExactSpelling = true)]
	private static extern bool AllowSetForegroundWindow(int processId);

	[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SetForegroundWindow", ExactSpelling = true)]
	public static extern bool SetForegroundWindow(nint windowHandle);

	[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "PostQuitMessage", ExactSpelling = true)]
	public static extern void PostQuitMessage(int exitCode);

	[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "GetTopWindow", ExactSpelling = true)]
	public static extern nint GetTopWindow(nint windowHandle);

	[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "EnumThreadWindows", ExactSpelling = true)]
	public static extern bool EnumThreadWindows(int threadId, EnumWindowsProc callback, nint parameter);

	[DllImport("user32.dll", EntryPoint = "InSendMessage")]
	public static extern bool InSendMessage();

	[DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
	public static extern bool CloseHandle(nint handle);

	/// <summary>
	/// When not on the local server, the resolver runs directly and its exceptions reach the
	/// caller. Otherwise it runs in a job, its exceptions are logged, and default(T) is returned on
	/// failure or when the wait ends early.
	/// </summary>
	public static T InvokeOnOwnerThread<T>(HandleResolver<T> resolver, nint windowHandle, object argument = null)
	{
		PumpCallState<T> state = new PumpCallState<T>();
		state.Resolver = resolver;
		state.WindowHandle = windowHandle;
		state.Argument = argument;
		if (!WAF.WAFServicesIsLocalServer)
		{
			return state.Resolver(state.WindowHandle, state.Argument);
		}
		PumpCallRunner<T> runner = new PumpCallRunner<T>();
		runner.State = state;
		runner.Result = default(T);
		Form activeForm = Form.ActiveForm;
		// On the job path only, a zero handle is replaced by the active form's handle; because
		// state is shared with the runner, the job sees the new handle.
		if (state.WindowHandle == IntPtr.Zero && activeForm != null)
		{
			state.WindowHandle = activeForm.Handle;
		}
		// Disables the thread's enabled windows so they take no user input while DoEvents keeps
		// messages flowing; the finally block restores exactly the windows in this list.
		List<nint> list = GetThreadWindows(IntPtr.Zero);
		try
		{
			AllowForegroundSwitch();
			TaskWorkDelegate callback = new TaskWorkDelegate(runner.Run);
			CompositeAsyncTask job = new CompositeAsyncTask(callback, null);
			job.Start();
			while (true)
			{
				// WaitDone(100) returns false on timeout, and pending messages are then pumped.
				// The loop also stops once WAF.IsExited or WAF.IsUpdating is set, and
				// runner.Result may then still be default(T).
				if (!job.WaitDone(100))
				{
					Application.DoEvents();
				}
				if (WAF.IsExited || WAF.IsUpdating || job.IsCompleted)
				{
					break;
				}
			}
		}
		finally
		{
			ReEnableWindows(list);
		}
		return runner.Result;
	}

	/// <summary>
	/// On the local server the resolver runs on a job that this thread waits for without pumping
	/// messages; the caller gets its result, or default(T) if it throws.
	/// </summary>
	public static T InvokeBlocking<T>(HandleResolver<T> resolver, nint windowHandle, object argument = null)
	{
		BlockingCallState<T> state = new BlockingCallState<T>();
		state.Resolver = resolver;
		state.WindowHandle = windowHandle;
		state.Argument = argument;
		if (WAF.WAFServicesIsLocalServer)
		{
			BlockingCallRunner<T> runner = new BlockingCallRunner<T>();
			runner.State = state;
			AllowForegroundSwitch();
			runner.Result = default(T);
			TaskWorkDelegate callback = new TaskWorkDelegate(runner.Run);
			CompositeAsyncTask job = new CompositeAsyncTask(callback, null);
			job.Start();
			// Waits with no timeout and without pumping messages, and unlike InvokeOnOwnerThread
			// it leaves all windows enabled.
			job.WaitDone();
			return runner.Result;
		}
		// Off the local server, the resolver runs on the calling thread and its exceptions
		// propagate.
		return state.Resolver.Invoke(state.WindowHandle, state.Argument);
	}

	/// <summary>
	/// Thin typed wrapper over InvokeOnOwnerThread, as is InvokeForAsyncTask below.
	/// </summary>
	public static DialogResult InvokeForDialogResult(HandleResolver<DialogResult> resolver, nint windowHandle, object argument = null)
	{
		return InvokeOnOwnerThread(resolver, windowHandle, argument);
	}

	public static IAsyncTask InvokeForAsyncTask(HandleResolver<IAsyncTask> resolver, nint windowHandle, object argument = null)
	{
		return InvokeOnOwnerThread(resolver, windowHandle, argument);
	}

	/// <summary>
	/// Passes -1 (ASFW_ANY) so any process may bring a window to the foreground; the version check
	/// restricts the call to Windows 2000 and later, where the function exists.
	/// </summary>
	public static void AllowForegroundSwitch()
	{
		if (Environment.OSVersion.Version.Major >= 5)
		{
			AllowSetForegroundWindow(-1);
		}
	}

	/// <summary>
	/// Records and disables each visible, enabled window other than excludedWindow, so windows
	/// disabled beforehand are never listed and ReEnableWindows leaves them disabled. The GCHandle
	/// in parameter leads back to the list, and returning true continues the enumeration.
	/// </summary>
	private static bool CollectEnabledWindow(IntPtr windowHandle, nint parameter)
	{
		if (windowHandle != excludedWindow && IsWindowVisible(windowHandle) && IsWindowEnabled(windowHandle))
		{
			GCHandle gCHandle = (GCHandle)parameter;
			List<nint> list = (List<nint>)gCHandle.Target;
			list.Add(windowHandle);
			EnableWindow(windowHandle, enable: false);
		}
		return true;
	}

	/// <summary>
	/// The GCHandle keeps the list reachable and turns it into a pointer-sized value for the native
	/// call, and it is freed in the finally block. If enumeration throws, the windows disabled so
	/// far are re-enabled, though the returned list still names them.
	/// </summary>
	public static List<nint> GetThreadWindows(nint windowToSkip)
	{
		excludedWindow = windowToSkip;
		List<nint> list = new List<nint>();
		GCHandle value = GCHandle.Alloc(list);
		try
		{
			EnumThreadWindows(GetCurrentThreadId(), CollectEnabledWindow, (nint)value);
		}
		catch
		{
			ReEnableWindows(list);
		}
		finally
		{
			excludedWindow = IntPtr.Zero;
			value.Free();
		}
		return list;
	}

	/// <summary>
	/// Re-enables each listed handle that still exists, skipping destroyed windows via IsWindow; a
	/// null list does nothing.
	/// </summary>
	public static void ReEnableWindows(List<nint> windows)
	{
		if (windows == null)
		{
			return;
		}
		foreach (nint item in windows)
		{
			if (IsWindow(item))
			{
				EnableWindow(item, enable: true);
			}
		}
	}
}
