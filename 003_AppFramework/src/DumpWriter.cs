/*
 * Writes a minidump of the running process to a file through dbghelp's MiniDumpWriteDump.
 * WriteDumpFile creates or truncates the file, passes its handle to WriteDump, and deletes the
 * file when WriteDump reports failure, so a false result leaves no partial dump. WriteDump
 * attaches exception information only when it runs inside exception handling. Otherwise it takes a
 * plain snapshot of the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

internal static class DumpWriter
{
    /// <summary>
    /// There are two overloads of the same native entry point. The ref-struct form passes exception
    /// details, and the IntPtr form allows IntPtr.Zero when there is no exception to record.
    /// </summary>
    [DllImport("dbghelp.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    private static extern bool MiniDumpWriteDump(IntPtr processHandle, uint processId, SafeHandle fileHandle, uint dumpType,
        ref ThreadExceptionInfo exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

    [DllImport("dbghelp.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    private static extern bool MiniDumpWriteDump(IntPtr processHandle, uint processId, SafeHandle fileHandle, uint dumpType,
        IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

    [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
    private static extern uint GetCurrentThreadId();

    public static bool WriteDumpFile(string path)
    {
        var flag = false;
        using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            // The handle stays valid only inside the using block, so the dump must be written
            // before the stream is disposed.
            flag = WriteDump(fileStream.SafeFileHandle);
        }

        if (flag)
        {
            return true;
        }

        // This runs after the using block has closed the stream. The file was opened with
        // FileShare.None, so deleting it while open would fail.
        File.Delete(path);
        return false;
    }

    private static bool WriteDump(SafeHandle fileHandle)
    {
        // The combined value is 128 | 1024 | 16384 = 17536.
        var flags = DumpFlags.FilterModulePaths | DumpFlags.WithoutOptionalData | DumpFlags.WithoutAuxiliaryState;
        var current = Process.GetCurrentProcess();
        var handle = current.Handle;
        var id = (uint)current.Id;
        ThreadExceptionInfo exceptionInfo;
        exceptionInfo.ThreadId = GetCurrentThreadId();
        exceptionInfo.ClientPointers = false;
        // This returns IntPtr.Zero unless called while an exception is being caught or filtered.
        // The branch below depends on that.
        exceptionInfo.ExceptionPointers = Marshal.GetExceptionPointers();
        var flag = false;
        try
        {
            if (exceptionInfo.ExceptionPointers == IntPtr.Zero)
            {
                flag = MiniDumpWriteDump(handle, id, fileHandle, (uint)flags, IntPtr.Zero, IntPtr.Zero,
                    IntPtr.Zero);
            }
            else
            {
                flag = MiniDumpWriteDump(handle, id, fileHandle, (uint)flags, ref exceptionInfo, IntPtr.Zero,
                    IntPtr.Zero);
            }
        }
        catch (DllNotFoundException)
        {
            return false;
        }

        return flag;
    }

    [Flags]
    private enum DumpFlags : uint
    {
        /// <summary>
        /// Normal and IncludeDataSegments have no explicit value, so they take 0 and 1. The
        /// remaining members are single bits up to 131072. AllValidFlags is the 18 low bits
        /// combined.
        /// </summary>
        Normal,
        IncludeDataSegments,
        IncludeFullMemory = 2U,
        IncludeHandleData = 4U,
        FilterMemory = 8U,
        ScanMemory = 16U,
        IncludeUnloadedModules = 32U,
        IncludeIndirectMemory = 64U,
        FilterModulePaths = 128U,
        IncludeProcessThreadData = 256U,
        IncludePrivateMemory = 512U,
        WithoutOptionalData = 1024U,
        IncludeFullMemoryInfo = 2048U,
        IncludeThreadInfo = 4096U,
        IncludeCodeSegments = 8192U,
        WithoutAuxiliaryState = 16384U,
        IncludeFullAuxiliaryState = 32768U,
        IncludePrivateCopyMemory = 65536U,
        IgnoreInaccessibleMemory = 131072U,
        AllValidFlags = 262143U
    }

    /// <summary>
    /// The field order and 4-byte packing must match the native MINIDUMP_EXCEPTION_INFORMATION
    /// structure, or dbghelp reads the pointer from the wrong offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    private struct ThreadExceptionInfo
    {
        public uint ThreadId;

        public IntPtr ExceptionPointers;

        /// <summary>
        /// False tells dbghelp that ExceptionPointers refers to memory in the calling process. It
        /// is marshalled as a 4-byte Win32 BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool ClientPointers;
    }
}
