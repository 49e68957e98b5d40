/*
 * Declares Win32 entry points: NativeMethods covers impersonation, handle closing and process
 * control, and ProcessNative launches a program in a user's session. smethod_3 gets the session's
 * user token through QuerySessionUserToken, swaps in the linked token when elevated, builds the
 * startup block, environment and quoted command line, then calls CreateProcessAsUser. Whatever the
 * outcome it closes every token it opened and the new thread's handle, and hands the process
 * handle to the caller, who owns it from then on.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Win32 calls used by the process and proxy code.
/// </summary>
internal static class NativeMethods
{
    /// <summary>
    /// SetLastError = true lets a caller read the Win32 error code through Marshal after one of
    /// these returns false.
    /// </summary>
    [DllImport("advapi32.dll", SetLastError = true)]
    public static extern bool ImpersonateLoggedOnUser(IntPtr token);

    [DllImport("advapi32.dll", SetLastError = true)]
    public static extern bool RevertToSelf();

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool CloseHandle(IntPtr handle);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool TerminateProcess(IntPtr processHandle, int exitCode);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool GetExitCodeProcess(IntPtr processHandle, out int exitCode);

    /// <summary>
    /// Returns 0 once the process is waiting for input, another value on timeout or failure.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    public static extern int WaitForInputIdle(IntPtr processHandle, int milliseconds);
}

/// <summary>
/// Starts a program as the user of a terminal-services session, from a service.
/// </summary>
internal static class ProcessNative
{
    /// <summary>
    /// Information class that makes GetTokenInformation return the linked token of the user's
    /// token.
    /// </summary>
    private const int TokenLinkedToken = 19;
    private const int CreateUnicodeEnvironment = 0x400;
    private const int CreateNoWindow = 0x08000000;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct StartupInfo
    {
        public int cb;
        public string lpReserved;
        public string lpDesktop;
        public string lpTitle;
        public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
        public short wShowWindow, cbReserved2;
        public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct ProcessInformation
    {
        public IntPtr hProcess;
        public IntPtr hThread;
        public int dwProcessId;
        public int dwThreadId;
    }

    [DllImport("kernel32.dll")]
    private static extern int WTSGetActiveConsoleSessionId();

    [DllImport("wtsapi32.dll", SetLastError = true)]
    private static extern bool WTSQueryUserToken(int sessionId, out IntPtr token);

    /// <summary>
    /// The linked-token information is a single handle, so asking for IntPtr.Size bytes into an out
    /// IntPtr makes the handle land directly in linkedToken.
    /// </summary>
    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool GetTokenInformation(IntPtr token, int infoClass, out IntPtr linkedToken, int length, out int returnLength);

    /// <summary>
    /// The command line is a StringBuilder because the wide-character function may write into that
    /// buffer.
    /// </summary>
    [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool CreateProcessAsUser(IntPtr token, string applicationName, StringBuilder commandLine, IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, int creationFlags, byte[] environment, string currentDirectory, ref StartupInfo startupInfo, out ProcessInformation processInformation);

    /// <summary>
    /// The console session's id; -1 when no session is attached to the console.
    /// </summary>
    public static int GetActiveSessionId()
    {
        return WTSGetActiveConsoleSessionId();
    }

    /// <summary>
    /// Session 0 stands for the active console session. The token is zero when the session has no
    /// logged-on user; the caller closes it otherwise.
    /// </summary>
    public static void QuerySessionUserToken(int session, out int activeSession, out IntPtr token)
    {
        // Session 0 (or any value below 1) is replaced by the console session; session 3 stays 3.
        // A console id of -1 skips the token query.
        activeSession = session > 0 ? session : GetActiveSessionId();
        if (activeSession < 0 || !WTSQueryUserToken(activeSession, out token))
            token = IntPtr.Zero;
    }

    /// <summary>
    /// Launches the program in the session's desktop (winsta0\default unless one is given) with
    /// the start info's command line, folder and environment. Elevated uses the user's linked
    /// full token. Returns S_OK or the HRESULT of the failing call.
    /// </summary>
    public static int smethod_3(int sessionId, ProcessStartInfo startInfo, string desktop, bool elevated, out int processId, out IntPtr processHandle)
    {
        processId = 0;
        processHandle = IntPtr.Zero;
        int activeSession;
        IntPtr userToken;
        QuerySessionUserToken(sessionId, out activeSession, out userToken);
        if (userToken == IntPtr.Zero)
            return Marshal.GetHRForLastWin32Error();
        IntPtr launchToken = userToken;
        try
        {
            int length;
            IntPtr linkedToken;
            // When the linked token cannot be read the launch quietly falls back to the user's own
            // token.
            if (elevated && GetTokenInformation(userToken, TokenLinkedToken, out linkedToken, IntPtr.Size, out length))
                launchToken = linkedToken;
            StartupInfo startupInfo = new StartupInfo();
            // The call rejects the structure unless cb holds its marshalled size.
            startupInfo.cb = Marshal.SizeOf(typeof(StartupInfo));
            startupInfo.lpDesktop = desktop ?? "winsta0\\default";
            int flags = CreateUnicodeEnvironment | (startInfo.CreateNoWindow ? CreateNoWindow : 0);
            byte[] environment = EnvironmentBlockBuilder.BuildEnvironmentBytes(startInfo.EnvironmentVariables, true);
            // The file name is quoted so a path with spaces stays one token: C:\Tools Dir\app.exe
            // with arguments /x becomes "C:\Tools Dir\app.exe" /x.
            StringBuilder commandLine = new StringBuilder("\"" + startInfo.FileName + "\" " + startInfo.Arguments);
            // An empty folder becomes null, so the new process starts in the caller's current
            // folder.
            string folder = string.IsNullOrEmpty(startInfo.WorkingDirectory) ? null : startInfo.WorkingDirectory;
            ProcessInformation processInformation;
            if (!CreateProcessAsUser(launchToken, null, commandLine, IntPtr.Zero, IntPtr.Zero, false, flags, environment, folder, ref startupInfo, out processInformation))
                return Marshal.GetHRForLastWin32Error();
            // The thread handle is not needed and is closed at once; the process handle leaves
            // through processHandle.
            NativeMethods.CloseHandle(processInformation.hThread);
            processId = processInformation.dwProcessId;
            processHandle = processInformation.hProcess;
            return 0;
        }
        finally
        {
            // The linked token is a second handle and is closed only when it was used; the user
            // token is closed on success and failure alike.
            if (launchToken != userToken)
                NativeMethods.CloseHandle(launchToken);
            NativeMethods.CloseHandle(userToken);
        }
    }
}
