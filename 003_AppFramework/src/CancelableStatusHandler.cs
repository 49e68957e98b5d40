/*
 * Callback that gets a native handle, a status text and arguments through which the handler can
 * request cancellation.
 */
using System;
using Syromex.AppFramework.Tasks;

public delegate void CancelableStatusHandler(IntPtr handle, string status, ICancelEventArgs e);
