/*
 * IUnknown-only writer interface that IEntryCursor.Seek receives; it takes text by index or by
 * range.
 */
using System;
using System.Runtime.InteropServices;

[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[ComImport]
[Guid("79EAC9E5-BAF9-11CE-8C82-00AA004BA90B")]
public interface IEntryWriter
{
    void Begin(IntPtr context);

    void WriteText(int index, [MarshalAs(UnmanagedType.LPWStr)] string text);

    /// <summary>
    /// RetryPolicy is uint-backed, so the policy crosses to native code as an unsigned 32-bit
    /// value.
    /// </summary>
    void SetAccess(RetryPolicy policy, int start, int count);

    void WriteRange(int start, int count, [MarshalAs(UnmanagedType.LPWStr)] string text);
}
