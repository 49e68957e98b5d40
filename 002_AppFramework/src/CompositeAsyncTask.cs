/*
 * Extends the base task with a work delegate, sub-task cancellation and step-based progress.
 * Cancelling first cancels the current sub-tasks and then applies the base cancel. Completion runs
 * in a fixed order: the owner is notified once, the state becomes Completed, the AsyncCallback
 * runs, and only then the Completed subscribers. Progress is split into processMax equal steps:
 * AdvanceStep moves to the next step boundary, and UpdateProgress maps a child's percentage into
 * the current step.
 */
using System;
using System.Threading;
using Syromex.AppFramework.Tasks;
using System.ComponentModel;

/// <summary>
/// 支持子任务和分段进度的异步任务
/// </summary>
public partial class CompositeAsyncTask : AsyncTaskBase, IAsyncTask, IDisposable
{
    public CompositeAsyncTask()
    {
    }

    public CompositeAsyncTask(object userState)
    {
        this.asyncState = userState;
    }

    /// <summary>
    /// Constructors that name no base constructor run the parameterless one, so the status still
    /// starts as Success. The AsyncCallback stored here is invoked from OnCompleted before the
    /// Completed subscribers.
    /// </summary>
    public CompositeAsyncTask(AsyncCallback asyncCallback, object userState)
    {
        this.asyncState = userState;
        this.asyncTaskCompleteCallback = asyncCallback;
    }

    public CompositeAsyncTask(AsyncTaskCompletedEventHandler asyncTaskCompletedEventHandler, object userState)
        : base(asyncTaskCompletedEventHandler, userState)
    {
    }

    public CompositeAsyncTask(TaskWorkDelegate work, object workState)
        : this(work, workState, (AsyncTaskCompletedEventHandler)null, (object)null)
    {
    }

    public CompositeAsyncTask(TaskWorkDelegate work, object workState, AsyncTaskCompletedEventHandler asyncTaskCompletedEventHandler, object userState)
        : base(asyncTaskCompletedEventHandler, userState)
    {
        this.taskWork = work;
        this.workState = workState;
    }

    public CompositeAsyncTask(TaskWorkDelegate work, object workState, AsyncCallback asyncCallback, object userState)
    {
        this.taskWork = work;
        this.workState = workState;
        this.asyncTaskCompleteCallback = asyncCallback;
        this.asyncState = userState;
    }

	/// <summary>
	/// Returns the fields a run changes to their starting values so the instance can run again.
	/// Step counters and subscribers are left as they are.
	/// </summary>
	protected void ResetState()
	{
        SetState(AsyncTaskState.None);
		isCompleted = false;
		isCancelling = false;
		taskCompletedStatus = TaskCompletedStatus.Success;
		progress = 0;
		errorCode = 0;
		errorText = null;
		error = null;
	}

    #region 取消
    public override void OnCancelRequested()
    {
        //取消正在处理的子任务
        IAsyncTask[] currentSubTasks = subTasks;
        // The array is read once and the field is cleared after cancelling, so a later cancel
        // request does not cancel the same sub-tasks again.
        if (currentSubTasks != null)
        {
            foreach (IAsyncTask subTask in currentSubTasks)
                subTask.Cancel();
            subTasks = null;
        }

        base.OnCancelRequested();
    }
    #endregion

    private void CompleteTaskCallback(object state)
    {
        CompleteTask();
    }

    #region 处理子任务
    public bool WaitFor(IAsyncTask subTask, int millisecondsTimeout)
    {
        return WaitForTasks(subTask, null, millisecondsTimeout);
    }

    public bool WaitForTasks(IAsyncTask subTask, IAsyncTask[] cancelIfComplete)
    {
        return WaitForTasks(subTask, cancelIfComplete, Timeout.Infinite);
    }

    public bool WaitForTask(IAsyncTask subTask)
    {
        return WaitFor(subTask, Timeout.Infinite);
    }

    public bool WaitAll(params IAsyncTask[] subTasks)
    {
        return WaitAll(subTasks, Timeout.Infinite);
    }

    public IAsyncTask WaitAny(params IAsyncTask[] subTasks)
    {
        return WaitAny(subTasks, Timeout.Infinite);
    }
    #endregion

    public bool Start(bool wait)
    {
        return Start(wait, workState);
    }

    public bool Start()
    {
        return Start(false);
    }

    public bool ChainTo(IAsyncTask subTask, object state)
    {
        // Only an unstarted CompositeAsyncTask is started as a chained task. Any other task, or
        // one already started, is waited on without a timeout.
        CompositeAsyncTask compositeTask = subTask as CompositeAsyncTask;
        if (compositeTask != null && !compositeTask.IsStarted())
            return StartChained(compositeTask, state);
        return WaitForTask(subTask);
    }

    public bool ChainTo(IAsyncTask subTask)
    {
        return ChainTo(subTask, null);
    }

    public bool ChainTo(CompositeAsyncTask subTask)
    {
        // A caller whose reference is typed CompositeAsyncTask gets this overload, which calls
        // StartChained with the sub-task's own work state even if the sub-task has already
        // started.
        return StartChained(subTask, subTask.GetAsyncState2());
    }

    private void FireAsyncTaskCompleted()
    {
        ITaskOwner currentOwner = owner;
        if (currentOwner != null)
        {
            // owner is cleared before the call, so a repeated completion does not notify it again.
            owner = null;
            currentOwner.OnTaskCompleted(this);
        }
    }

    /// <summary>
    /// 异步任务处理程序
    /// </summary>
    /// <param name="state">任务参数</param>
    protected virtual bool OnExecute(object state)
    {
        // The default work only marks the task Working and returns the current status; subclasses
        // override this to do their work.
        SetState(AsyncTaskState.Working);
    	return IsSuccess();
    }
	/// <summary>
	/// 重写异步任务处理完成的处理程序
	/// </summary>
    protected override void OnCompleted(AsyncTaskCompletedEventArgs e)
    {
        // Because the state is set before base.OnCompleted raises the Completed subscribers, the
        // state already reads Completed when they run.
        FireAsyncTaskCompleted();
		SetState(AsyncTaskState.Completed);

        //通知异步界面，该任务完成
        AsyncCallback currentCallback = asyncTaskCompleteCallback;
        if (currentCallback != null)
            currentCallback(this);

        base.OnCompleted(e);
	}

    public void HandleChildProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
    {
        UpdateProgress(e.ProgressPercentage);
    }
    public void HandleChildProgress(object sender, IProgressChangedEventArgs e)
    {
        UpdateProgress(e.ProgressPercentage);
    }

    /// <summary>
    /// 根据当前分段的进度更新总的进度
    /// </summary>
    /// <param name="percentFinished"></param>
    public void UpdateProgress(int percentFinished)
    {
        // Example: with 4 steps, 1 of them completed and a child at 50%, the total is (1*100+50)/4
        // = 37 after integer division. With no steps set, the child's progress is ignored.
        if (processMax > 0)
        {
            int currentProgress = Math.Min(100, percentFinished);
            //总的进度
            int totalProgress = Math.Min(100,(processCurrent * 100 + currentProgress) / processMax );
            SetProgress(totalProgress);
        }
    }
    public void AdvanceStep()
    {
         // Counting stops at processMax. Example: moving from step 1 to step 2 of 4 gives 50,
         // which is reported only if it is above the current progress, so this never moves the bar
         // backwards.
         if (processCurrent < processMax)
         {
             processCurrent ++;

             int currentProgress = Math.Min(100, processCurrent * 100 / processMax);
             if (currentProgress > GetProgressPercent())
             {
                 SetProgress(currentProgress);
             }
         }
    }

    /// <summary>
    /// 将进度条等分，跳段进行
    /// </summary>
    /// <param name="times"></param>
    public void AddSteps(int times)
    {
        // An empty count starts at 1 before adding, so AddSteps(3) on a fresh task gives 4 steps,
        // and three AdvanceStep calls reach 75%.
        if (processMax == 0)
            processMax = 1;
        processMax += times;
    }

    public void AddStep()
    {
        // Same rule as AddSteps: a fresh task goes from 0 to 2 steps.
        if (processMax == 0)
            processMax = 1;
        processMax++;
    }

    public int GetTotalSteps()
    {
        return processMax;
    }

    public void SetTotalSteps(int maxValue)
    {
        processMax = maxValue;
    }

    public int GetCompletedSteps()
    {
        return processCurrent;
    }

    public object GetAsyncState2()
    {
        return workState;
    }
}
