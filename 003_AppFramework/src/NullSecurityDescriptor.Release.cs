using System;
using System.Runtime.InteropServices;

public partial class NullSecurityDescriptor
{
    /// <summary>
    /// The finalizer frees the descriptor memory as Dispose does.
    /// </summary>
    private void ReleaseDescriptor()
    {
        ((IDisposable)this).Dispose();
    }
}

/// <summary>
/// The Win32 SECURITY_DESCRIPTOR in its absolute form.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct SecurityDescriptor
{
    public byte Revision;
    public byte Sbz1;
    public short Control;
    public IntPtr Owner;
    public IntPtr Group;
    public IntPtr Sacl;
    public IntPtr Dacl;
}
