/*
 * Calls each subscriber of a multicast handler one at a time. Any subscriber whose call throws
 * COMException, InvalidCastException or TargetInvocationException is dropped from the handler, and
 * the remaining subscribers still run. Some variants return the pruned handler; the ByRef variants
 * write it back to the caller's variable. Any other exception type escapes and skips the remaining
 * subscribers.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

public static class EventRaiser
{
	public static Delegate InvokeSafely(Delegate handler, params object[] args)
	{
		if (handler != null)
		{
			// The invocation list is a snapshot taken once, so removing targets from handler
			// inside the loop doesn't change which targets are called.
			Delegate[] invocationList = handler.GetInvocationList();
			foreach (Delegate target in invocationList)
			{
				try
				{
					target.DynamicInvoke(args);
				}
				catch (COMException)
				{
					handler = Delegate.Remove(handler, target);
				}
				catch (InvalidCastException)
				{
					handler = Delegate.Remove(handler, target);
				}
				catch (TargetInvocationException)
				{
					handler = Delegate.Remove(handler, target);
				}
			}
		}
		// Delegate.Remove yields null after the last target is removed, so a fully pruned handler
		// comes back as null.
		return handler;
	}

	public static void InvokeSafelyByRef(ref Delegate handler, params object[] args)
	{
		if (handler == null)
		{
			return;
		}
		Delegate[] invocationList = handler.GetInvocationList();
		foreach (Delegate target in invocationList)
		{
			try
			{
				target.DynamicInvoke(args);
			}
			catch (COMException)
			{
				handler = Delegate.Remove(handler, target);
			}
			catch (InvalidCastException)
			{
				handler = Delegate.Remove(handler, target);
			}
			catch (TargetInvocationException)
			{
				handler = Delegate.Remove(handler, target);
			}
		}
	}

	public static EventHandler RaiseSafely(EventHandler handler, object sender, EventArgs e)
	{
		if (handler != null)
		{
			Delegate[] invocationList = handler.GetInvocationList();
			foreach (Delegate target in invocationList)
			{
				try
				{
					((EventHandler)target)(sender, e);
				}
				catch (COMException)
				{
					handler -= (EventHandler)target;
				}
				catch (InvalidCastException)
				{
					handler -= (EventHandler)target;
				}
				catch (TargetInvocationException)
				{
					handler -= (EventHandler)target;
				}
			}
		}
		return handler;
	}

	public static void RaiseSafelyByRef(ref EventHandler handler, object sender, EventArgs e)
	{
		if (handler == null)
		{
			return;
		}
		Delegate[] invocationList = handler.GetInvocationList();
		foreach (Delegate target in invocationList)
		{
			try
			{
				((EventHandler)target)(sender, e);
			}
			catch (COMException)
			{
				// If every target fails, the caller's variable ends up null.
				handler = (EventHandler)Delegate.Remove(handler, target);
			}
			catch (InvalidCastException)
			{
				handler = (EventHandler)Delegate.Remove(handler, target);
			}
			catch (TargetInvocationException)
			{
				handler = (EventHandler)Delegate.Remove(handler, target);
			}
		}
	}
}
