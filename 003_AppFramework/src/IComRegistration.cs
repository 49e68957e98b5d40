/*
 * Resolves an interface ID to a native pointer and reports Success, Pending or Failed instead of
 * using an HRESULT.
 */
using System;
using System.Runtime.InteropServices;

[ComVisible(true)]
[Guid("CD6B9FE1-D281-41CE-B54E-47811E4F78B9")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IComRegistration
{
    ResolveResult Resolve([In] ref Guid interfaceId, out IntPtr result);
}
