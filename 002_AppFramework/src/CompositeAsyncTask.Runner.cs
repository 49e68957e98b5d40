using System;
using System.Diagnostics;
using System.Threading;
using Syromex.AppFramework.Tasks;

/// <summary>
/// The runner of CompositeAsyncTask: it runs the work once, on the caller's thread or the thread
/// pool, and completes the task with the work's outcome. Sub-tasks are waited on here.
/// </summary>
public partial class CompositeAsyncTask
{
    protected AsyncCallback asyncTaskCompleteCallback;
    protected TaskWorkDelegate taskWork;
    protected object workState;
    protected IAsyncTask[] subTasks;
    private ITaskOwner owner;
    private int processMax;
    private int processCurrent;

    /// <summary>
    /// A task starts once. With wait the work runs on this thread and its result is returned after
    /// the task completed; otherwise it is queued to the thread pool and true means it was queued.
    /// </summary>
    public bool Start(bool wait, object state)
    {
        lock (syncRoot)
        {
            if (IsStarted())
                return false;
            SetState(AsyncTaskState.Waiting);
        }
        OnStateChanged(EventArgs.Empty);
        if (wait)
        {
            completedSynchronously = true;
            return Run(state);
        }
        return ThreadPool.QueueUserWorkItem(delegate(object runState) { Run(runState); }, state);
    }

    /// <summary>
    /// A throwing work fails the task with the exception; a task cancelled while working ends
    /// Cancelled whatever the work returned.
    /// </summary>
    private bool Run(object state)
    {
        bool result = false;
        try
        {
            if (!isCancelling)
            {
                SetState(AsyncTaskState.Working);
                OnStateChanged(EventArgs.Empty);
                result = taskWork != null ? taskWork(this, state) : OnExecute(state);
            }
            CompleteWithResult(result && !isCancelling);
        }
        catch (Exception exception)
        {
            CompleteWithError(false, exception);
        }
        return result && IsSuccess();
    }

    public virtual object Result
    {
        get { return GetResult(); }
    }

    public bool IsStarted()
    {
        return asyncTaskState != AsyncTaskState.None || isCompleted;
    }

    public void SetOwner(ITaskOwner value)
    {
        owner = value;
    }

    /// <summary>
    /// Runs the sub-task on this thread as one step of this task: its progress moves this task's
    /// progress within the step, and cancelling this task cancels it.
    /// </summary>
    public bool StartChained(CompositeAsyncTask subTask, object state)
    {
        subTask.ProgressChanged += HandleChildProgress;
        subTasks = new IAsyncTask[] { subTask };
        try
        {
            subTask.Start(true, state);
            AdvanceStep();
            return ((IAsyncTask)subTask).IsSuccessCompleted;
        }
        finally
        {
            subTasks = null;
            subTask.ProgressChanged -= HandleChildProgress;
        }
    }

    /// <summary>
    /// Waits for the sub-task, then cancels the tasks in cancelIfComplete. True when the sub-task
    /// completed successfully within the timeout.
    /// </summary>
    public bool WaitForTasks(IAsyncTask subTask, IAsyncTask[] cancelIfComplete, int millisecondsTimeout)
    {
        bool done = WaitSubTasks(new IAsyncTask[] { subTask }, millisecondsTimeout, true) != null;
        if (done && cancelIfComplete != null)
        {
            foreach (IAsyncTask task in cancelIfComplete)
                task.Cancel();
        }
        return done && subTask.IsSuccessCompleted;
    }

    /// <summary>
    /// True when every task completed successfully within the timeout.
    /// </summary>
    public bool WaitAll(IAsyncTask[] subTasks, int millisecondsTimeout)
    {
        if (WaitSubTasks(subTasks, millisecondsTimeout, true) == null)
            return false;
        foreach (IAsyncTask task in subTasks)
        {
            if (!task.IsSuccessCompleted)
                return false;
        }
        return true;
    }

    /// <summary>
    /// The first task found completed, or null on timeout.
    /// </summary>
    public IAsyncTask WaitAny(IAsyncTask[] subTasks, int millisecondsTimeout)
    {
        return WaitSubTasks(subTasks, millisecondsTimeout, false);
    }

    /// <summary>
    /// While it waits the task is Waiting, so a cancel completes it and cancels the sub-tasks.
    /// Returns a completed task (the last one when all are awaited), or null on timeout.
    /// </summary>
    private IAsyncTask WaitSubTasks(IAsyncTask[] tasks, int millisecondsTimeout, bool all)
    {
        Stopwatch watch = Stopwatch.StartNew();
        AsyncTaskState previous = asyncTaskState;
        this.subTasks = tasks;
        SetState(AsyncTaskState.Waiting);
        try
        {
            // Each task's own wait is started once, so a task that completes when waited on (a
            // ready BoolResultTask) is seen done.
            foreach (IAsyncTask task in tasks)
            {
                AsyncTaskBase waitable = task as AsyncTaskBase;
                if (waitable != null)
                    waitable.WaitDone(0);
            }
            while (true)
            {
                IAsyncTask found = null;
                int pending = 0;
                foreach (IAsyncTask task in tasks)
                {
                    IAsyncResult result = task as IAsyncResult;
                    if (result != null ? result.IsCompleted : task.State == AsyncTaskState.Completed)
                        found = task;
                    else
                        pending++;
                    if (found != null && !all)
                        return found;
                }
                if (pending == 0)
                    return found;
                if (millisecondsTimeout != Timeout.Infinite && watch.ElapsedMilliseconds >= millisecondsTimeout)
                    return null;
                Thread.Sleep(10);
            }
        }
        finally
        {
            this.subTasks = null;
            if (!isCompleted)
                SetState(previous);
        }
    }
}
