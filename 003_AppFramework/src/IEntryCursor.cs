/*
 * IUnknown-only cursor interface of six methods; IEntryReader declares the same six again in this
 * order, so any change here must be mirrored there.
 */
using System;
using System.Runtime.InteropServices;

[Guid("79EAC9E3-BAF9-11CE-8C82-00AA004BA90B")]
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IEntryCursor
{
    /// <summary>
    /// Seek takes the writer as a COM interface pointer and the name as a null-terminated UTF-16
    /// string.
    /// </summary>
    void Seek([MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.Interface)] IEntryWriter writer, IntPtr context, ExportOptions options, IntPtr reserved);

    void Fetch(IntPtr buffer);

    void Skip(int count, int flags);

    void Reposition(int position);

    void Close();

    void Release();
}
