/*
 * Generic callback that turns a native handle plus caller-supplied state into a T.
 */
using System;

public delegate T HandleResolver<T>(IntPtr handle, object state);
