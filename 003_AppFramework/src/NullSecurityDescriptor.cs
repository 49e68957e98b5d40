/*
 * Builds a block laid out like the Win32 SECURITY_ATTRIBUTES structure, whose security descriptor
 * sits in COM task memory and carries a present but null DACL, which Windows reads as no access
 * restrictions on the object. The constructor allocates and initializes the descriptor, and
 * disposing frees it.
 */
using System;
using System.Runtime.InteropServices;
using Syromex.AppFramework.Services;

[StructLayout(LayoutKind.Sequential)]
public partial class NullSecurityDescriptor : IDisposable
{
    /// <summary>
    /// Field order matters under the sequential layout: length, descriptor pointer and inherit flag
    /// line up with SECURITY_ATTRIBUTES.
    /// </summary>
    private uint length;
    private IntPtr securityDescriptor;
    private const int SecurityDescriptorRevision = 1;
    private int inheritHandle;

    [DllImport("advapi32.dll", EntryPoint="InitializeSecurityDescriptor", SetLastError=true)]
    private static extern bool InitializeSecurityDescriptor(IntPtr pSecurityDescriptor, uint revision);
    [DllImport("advapi32.dll", EntryPoint="SetSecurityDescriptorDacl", SetLastError=true)]
    private static extern bool SetSecurityDescriptorDacl(IntPtr pSecurityDescriptor, bool daclPresent, IntPtr dacl, bool daclDefaulted);

    public NullSecurityDescriptor()
    {
        // The length is the marshaled size of this whole class, as the first field of
        // SECURITY_ATTRIBUTES expects.
        this.length = Convert.ToUInt32(Marshal.SizeOf(typeof(NullSecurityDescriptor)));
        // Zero means handles created with these attributes are not inherited by child processes.
        this.inheritHandle = 0;
        SecurityDescriptor structure = new SecurityDescriptor();
        this.securityDescriptor = Marshal.AllocCoTaskMem(Marshal.SizeOf(structure));
        Marshal.StructureToPtr(structure, this.securityDescriptor, false);
        InitializeSecurityDescriptor(this.securityDescriptor, 1);
        // Passing true for daclPresent together with a zero DACL pointer makes the DACL null
        // rather than absent.
        SetSecurityDescriptorDacl(this.securityDescriptor, true, IntPtr.Zero, false);
    }

    void IDisposable.Dispose()
    {
        lock (this)
        {
            // Checking and clearing the pointer under the lock keeps a second Dispose from freeing
            // the block twice.
            if (this.securityDescriptor != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(this.securityDescriptor);
                this.securityDescriptor = IntPtr.Zero;
            }
        }
    }

    ~NullSecurityDescriptor()
    {
        ReleaseDescriptor();
    }
}
