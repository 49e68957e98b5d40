using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// These slots follow the six IEntryCursor slots in the vtable. COM interop gives a derived
/// interface no slots for its base, so the base methods are declared again here, first.
/// </summary>
[Guid("79EAC9E4-BAF9-11CE-8C82-00AA004BA90B")]
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IEntryReader : IEntryCursor
{
    new void Seek([MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.Interface)] IEntryWriter writer, IntPtr context, ExportOptions options, IntPtr reserved);

    new void Fetch(IntPtr buffer);

    new void Skip(int count, int flags);

    new void Reposition(int position);

    new void Close();

    new void Release();

    /// <summary>
    /// PreserveSig: a failure comes back as an HRESULT instead of an exception, and bytesRead holds
    /// the count actually read.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int ReadChunk(IntPtr buffer, uint size, out uint bytesRead);

    void ReadBlock(long offset, int origin, out ulong position);

    void Advance(int count);

    void Rewind();
}
