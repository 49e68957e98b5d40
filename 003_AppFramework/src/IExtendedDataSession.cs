/*
 * Extends IDataSession with an execute call that also takes a DataMode and returns the result
 * length, plus Cancel by request ID.
 */
using System;
using System.Runtime.InteropServices;

[Guid("CF334507-31C2-4311-B8D4-271E5AA92AF6")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[ComImport]
public interface IExtendedDataSession : IDataSession
{
    bool ExecuteWithMode(int requestId, string source, string target, string options, int timeout, bool overwrite, DataMode mode, out int status, [MarshalAs(UnmanagedType.SysInt)] out IntPtr result, out int resultLength);

    /// <summary>
    /// Cancel uses the same requestId that was passed to the execute call it targets.
    /// </summary>
    void Cancel(int requestId);
}
