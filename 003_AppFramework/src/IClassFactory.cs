/*
 * Native COM interface for creating objects and locking a factory, reached only through IUnknown;
 * methods bind by vtable position, so declaration order must not change.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[ComVisible(false)]
[ComImport]
[Guid("00000001-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IClassFactory
{
    /// <summary>
    /// PreserveSig returns the raw HRESULT as an int instead of throwing, so callers must check it
    /// themselves.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int CreateObject([MarshalAs(UnmanagedType.Interface)] object outer, [MarshalAs(UnmanagedType.LPStruct)] Guid interfaceId, out IntPtr result);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetLocked(bool locked);
}
