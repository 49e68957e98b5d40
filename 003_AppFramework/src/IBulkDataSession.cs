/*
 * Dual COM interface that extends the mode-aware session with ExecuteBulk, which takes an extra
 * string and returns a status, a result pointer and its length.
 */
using System;
using System.Runtime.InteropServices;

[Guid("5FF63AAE-F969-42C4-86CE-5AB56B0C964F")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[ComImport]
public interface IBulkDataSession : IExtendedDataSession
{
    bool ExecuteBulk(int requestId, string source, string target, string options, string extra, int timeout, bool overwrite, DataMode mode, out int status, out IntPtr result, out int resultLength);
}
