/*
 * Runs an external program as a task whose result is the text it printed. Output and error lines
 * are appended under one lock to the collected output; error lines also go into a separate error
 * buffer. Each line is then passed to the processOutput and dataReceived handlers. The process's
 * exit ends the task through CompleteWithError, and with ExecuteWait.WaitUntilTerminated a cancel
 * or dispose kills the process. TRACE is defined so the Trace call in Kill is compiled in.
 */
#define TRACE
using System;
using System.Diagnostics;
using System.Threading;
using Syromex.AppFramework.Tasks;

/// <summary>
/// 执行一个外部程序
/// </summary>
public partial class ProcessTask : CompositeAsyncTask
{
    /// <summary>
    /// 创建外部执行器
    /// </summary>
    public ProcessTask(ProcessStartInfo processStartInfo, ExecuteWait executeWaitOption)
        : this(executeWaitOption, null, null, null)
    {
        // The start info becomes the work state, which Start(wait) hands to OnExecute, where it is
        // cast back to ProcessStartInfo.
        workState = processStartInfo;
        this.executeWaitOption = executeWaitOption;
    }

    /// <summary>
    /// 使用外部执行器进行异步调用
    /// </summary>
    public ProcessTask(ExecuteWait executeWaitOption, AsyncTaskCompletedEventHandler asyncTaskCompletedEventHandler, object userState)
        : this(executeWaitOption, null, asyncTaskCompletedEventHandler, userState)
    {
    }

    /// <summary>
    /// 使用外部执行器进行异步调用
    /// </summary>
    public ProcessTask(ExecuteWait executeWaitOption, GenericEventHandler processOutput, object userState)
        : this(executeWaitOption, processOutput, null, userState)
    {
    }
    
    /// <summary>
    /// 使用外部执行器进行异步调用
    /// </summary>
    public ProcessTask(ExecuteWait executeWaitOption, GenericEventHandler processOutput, AsyncTaskCompletedEventHandler asyncTaskCompletedEventHandler, object userState)
        : base(asyncTaskCompletedEventHandler, userState)
    {
        // Both buffers exist from construction, so the data handlers and GetOutput can lock and
        // append without null checks.
        submittedErrorData = new System.Text.StringBuilder();
        submittedData = new System.Text.StringBuilder();
        this.processOutput = processOutput;
        this.executeWaitOption = executeWaitOption;
    }

    protected override void DisposeManagedResources(bool disposing)
    {
        // WaitUntilTerminated kills and closes the process even on the finalizer path. Other
        // options only close the handle, and only on an explicit dispose, which leaves the program
        // itself running.
        if (executeWaitOption == ExecuteWait.WaitUntilTerminated)
        {
            // A running task is cancelled before its process is killed, so the exit ends it
            // Cancelled.
            if (disposing && !isCompleted)
                OnCancelRequested();
            CloseProcess(true);
        }
        else if (disposing)
            CloseProcess(false);
        base.DisposeManagedResources(disposing);
    }

    protected void CloseProcess(bool kill)
    {
        Process currentProcess = process;
        if (currentProcess != null)
        {
            if (kill)
                Kill();
            currentProcess.Close();
        }
    }

    private void Kill()
    {
        Process currentProcess = process;
        // A process already seen to exit is not killed. InvalidOperationException, raised when the
        // process has exited or was never started, is ignored; other errors are only traced.
        if (currentProcess != null && !processCompleted)
        {
            try
            {
                currentProcess.Kill();
            }
            catch (InvalidOperationException)
            {
            }
            catch (Exception err)
            {
                Trace.WriteLine(string.Format("Kill Process {0} Error:", processName) + err.Message);
            }
        }
    }

    public override void OnCancelRequested()
    {
        // The base cancel runs first, so the status is already Cancelled when the kill makes the
        // process exit. The exit then reaches DoCompleted, where IsSuccess is false and
        // UpdateCompletedStatus keeps Cancelled.
        base.OnCancelRequested();
        if (executeWaitOption == ExecuteWait.WaitUntilTerminated)
            Kill();
    }

    /// <summary>
    /// 以异步方式启动指定的程序
    /// </summary>
    /// <param name="wait">如果想等待进程完成，设置为true</param>
    /// <param name="filename">要执行的程序文件</param>
    public bool StartProcess(bool wait, string filename)
    {
        // UseShellExecute must be false for CreateNoWindow to take effect and for Process to
        // redirect the program's streams.
        ProcessStartInfo processStartInfo = new ProcessStartInfo(filename);
        processStartInfo.CreateNoWindow = true;
        processStartInfo.UseShellExecute = false;

        return StartProcess(wait, processStartInfo);
    }

    /// <summary>
    /// 以异步方式执行进程
    /// </summary>
    /// <param name="wait">如果想等待进程完成，设置为true</param>
    /// <param name="processStartInfo">进程启动信息（ProcessStartinfo类型）</param>
    public bool StartProcess(bool wait, ProcessStartInfo processStartInfo)
    {
        return Start(wait, processStartInfo);
    }

    protected override bool OnExecute(object state)
    {
        OnBeforeStart((ProcessStartInfo)state);
        return base.OnExecute(state);
    }

    protected virtual void OnAfterStart()
    {

    }

    public bool WaitForInputIdle(int milliseconds)
    {
        return process.WaitForInputIdle(milliseconds);
    }

    public bool WaitForExit(int milliseconds)
    {
        // The flag is cached: once an exit has been observed no more waiting happens, and with no
        // process the current flag is returned.
        if(!processCompleted && process != null)
            processCompleted = process.WaitForExit(milliseconds);
        return processCompleted;
    }

    #region 覆盖子类程序完成事件
    private void process_Exited(object sender, EventArgs e)
    {
        processCompleted = true;
        DoCompleted(null);
    }

    private void DoCompleted(Exception exception)
    {
        // Success needs the current status to be Success and no exception; the exit code is not
        // consulted here.
        CompleteWithError(IsSuccess() && exception == null, exception);
    }
    #endregion
    #region 处理进程数据
    private void process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
    {
        if (!string.IsNullOrEmpty(e.Data))
        {
            // Output and error lines arrive on different threads.
            lock (submittedData)
            {
                // The collected output receives every error line as well, each followed by a
                // newline. The error buffer receives the same lines with no separator.
                submittedData.AppendLine(e.Data);
                submittedErrorData.Append(e.Data);
            }
            OnSubmitCallback(e.Data);
        }
    }

    private void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
    {
        if (!string.IsNullOrEmpty(e.Data))
        {
            lock (submittedData)
            {
                submittedData.AppendLine(e.Data);
            }
            OnSubmitCallback(e.Data);
        }
    }

    private void OnSubmitCallback(string line)
    {
        // Combining the two handler fields for each line lets either of them be null: Combine
        // returns the other one, or null when both are empty, in which case nothing is called.
        GenericEventHandler handler = (GenericEventHandler)Delegate.Combine(dataReceived, processOutput);
        GenericEventArgs e = new GenericEventArgs(null, false, this.AsyncState, line);
        if (handler != null)
            handler(this, e);
    }
    #endregion

    public override object GetResult()
    {
        // The completion args therefore carry the collected output text instead of the base
        // class's boolean success value.
        return GetOutput();
    }

    #region 属性
    /// <summary>
    /// 进程退出代码
    /// </summary>
    public int GetExitCode()
    {
        return exitCode;
    }

    public bool IsTimedOut()
    {
        return timedOut;
    }

    protected void SetTimedOut(bool value)
    {
        timedOut = value;
    }

    /// <summary>
    /// 标准输出内容
    /// </summary>
    public string GetOutput()
    {
        lock (submittedData)
        {
            return submittedData.ToString();
        }
    }
    #endregion

    public void AddDataReceivedHandler(GenericEventHandler handler)
    {
        GenericEventHandler inHandler;
        GenericEventHandler outHandler = dataReceived;
        do
        {
            inHandler = outHandler;
            GenericEventHandler newHandler = (GenericEventHandler)Delegate.Combine(inHandler, handler);
            outHandler = System.Threading.Interlocked.CompareExchange(ref dataReceived, newHandler, inHandler);
        } while (outHandler != inHandler);
    }

    public void RemoveDataReceivedHandler(GenericEventHandler handler)
    {
        GenericEventHandler inHandler;
        GenericEventHandler outHandler = dataReceived;
        do
        {
            inHandler = outHandler;
            GenericEventHandler newHandler = (GenericEventHandler)Delegate.Remove(inHandler, handler);
            outHandler = System.Threading.Interlocked.CompareExchange(ref dataReceived, newHandler, inHandler);
        } while (outHandler != inHandler);
    }
}
