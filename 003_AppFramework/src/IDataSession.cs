/*
 * Dual COM session interface whose CoClass attribute lets C# code write new IDataSession() to
 * create a DataSessionImpl.
 */
using System;
using System.Runtime.InteropServices;

[Guid("246497D1-C514-4E93-81B8-BD71AF85DFBB")]
[CoClass(typeof(DataSessionImpl))]
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IDataSession : IClientControl, IDisposable
{
    /// <summary>
    /// The result comes back as a pointer-sized native value; reading what it points to is up to
    /// the caller.
    /// </summary>
    bool Execute(int requestId, string source, string target, string options, int timeout, bool overwrite, out int status, [MarshalAs(UnmanagedType.SysInt)] out IntPtr result);
}
