using System;

/// <summary>
/// A stream that reads into and writes from unmanaged memory itself; ComStreamAdapter uses it
/// instead of copying through a managed buffer.
/// </summary>
public interface IPointerStream
{
	int imethod_0(IntPtr destination, int count);

	int imethod_1(IntPtr source, int count);
}
