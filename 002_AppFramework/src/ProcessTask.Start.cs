using System;
using System.Diagnostics;
using System.Text;
using Syromex.AppFramework.Tasks;

public partial class ProcessTask
{
    protected StringBuilder submittedErrorData;
    protected StringBuilder submittedData;
    private GenericEventHandler processOutput;
    private GenericEventHandler dataReceived;
    protected ExecuteWait executeWaitOption;
    protected Process process;
    protected bool processCompleted;
    protected string processName;
    protected int exitCode;
    private bool timedOut;

    /// <summary>
    /// Starts the process. Output and error lines are collected when the start info allows
    /// redirection (no shell execute). The exit is hooked so that the exit code is kept and the
    /// task completes; WaitUntilIdle and WaitUntilTerminated then wait here.
    /// </summary>
    protected virtual void OnBeforeStart(ProcessStartInfo startInfo)
    {
        Process newProcess = new Process();
        newProcess.StartInfo = startInfo;
        bool redirect = !startInfo.UseShellExecute;
        if (redirect)
        {
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            newProcess.OutputDataReceived += process_OutputDataReceived;
            newProcess.ErrorDataReceived += process_ErrorDataReceived;
        }
        processName = startInfo.FileName;
        process = newProcess;
        newProcess.Start();
        // A cancel that came while the process was being started finds it running now.
        if (isCancelling && executeWaitOption == ExecuteWait.WaitUntilTerminated)
        {
            Kill();
        }
        if (redirect)
        {
            newProcess.BeginOutputReadLine();
            newProcess.BeginErrorReadLine();
        }
        // Hooked once the output is being read, so a process that has already ended still raises
        // Exited. The first handler reads the output to its end and keeps the exit code before
        // process_Exited completes the task; a process closed by then has no code to give.
        newProcess.Exited += delegate
        {
            try
            {
                WaitForOutputEnd(newProcess);
                exitCode = newProcess.ExitCode;
            }
            catch (InvalidOperationException)
            {
            }
        };
        newProcess.Exited += process_Exited;
        newProcess.EnableRaisingEvents = true;
        OnAfterStart();
        switch (executeWaitOption)
        {
            case ExecuteWait.WaitUntilIdle:
                SetTimedOut(!WaitForInputIdle(-1));
                break;
            case ExecuteWait.WaitUntilTerminated:
                WaitForOutputEnd(newProcess);
                exitCode = newProcess.ExitCode;
                processCompleted = true;
                break;
        }
    }

    /// <summary>
    /// Waits for the exit and the end of the output. The runner and the exit handler both wait,
    /// and the platform's wait for the end of the output is not safe on two threads at once.
    /// </summary>
    private static void WaitForOutputEnd(Process process)
    {
        lock (process)
        {
            process.WaitForExit();
        }
    }
}
