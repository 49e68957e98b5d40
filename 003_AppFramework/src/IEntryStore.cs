/*
 * IUnknown-only store interface for opening, removing, copying, moving, querying, flushing and
 * counting named entries. Slots bind in declaration order, so members must not be reordered.
 */
using System;
using System.Runtime.InteropServices;

[ComImport]
[Guid("79eac9e7-baf9-11ce-8c82-00aa004ba90b")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IEntryStore
{
    /// <summary>
    /// The entry name comes back as a native UTF-16 string that the marshaller turns into a managed
    /// string.
    /// </summary>
    void OpenEntry([MarshalAs(UnmanagedType.Interface)] IClassFactory factory, [MarshalAs(UnmanagedType.LPStruct)] Guid classId, [MarshalAs(UnmanagedType.LPWStr)] string name, int flags, [MarshalAs(UnmanagedType.LPWStr)] out string entryName, int reserved);

    void RemoveEntry(IClassFactory factory, [MarshalAs(UnmanagedType.LPWStr)] string name);

    void CopyEntry([MarshalAs(UnmanagedType.Interface)] IClassFactory factory, [MarshalAs(UnmanagedType.LPStruct)] Guid classId, [MarshalAs(UnmanagedType.LPWStr)] string name);

    void MoveEntry(IClassFactory factory, [MarshalAs(UnmanagedType.LPWStr)] string name);

    /// <summary>
    /// QueryEntry returns two outputs: a general object and an IEntryReader for reading the entry's
    /// data.
    /// </summary>
    void QueryEntry(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.Interface)] object context, [MarshalAs(UnmanagedType.Interface)] out object result, [MarshalAs(UnmanagedType.Interface)] out IEntryReader reader, int flags);

    void FlushEntries(int mode, IntPtr buffer, int offset, int count);

    /// <summary>
    /// The count is returned through the out parameter, not as a return value.
    /// </summary>
    void CountEntries(int mode, IntPtr buffer, out int count, int flags);
}
