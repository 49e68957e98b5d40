/*
 * Implements a task whose completion, cancellation and progress are raised as events. Complete,
 * Fail, CompleteFrom and an accepted cancel set the completed status and error fields, then go
 * through CompleteTask. CompleteTask builds the completion args and FinalizeCompletion flips
 * isCompleted under syncRoot, so the Completed subscribers run at most once. Hold and Release keep
 * a counter that defers a cancel request until the last holder releases. Progress goes through
 * OnProgressChanged, which stores the percentage and drops subscribers that fail with COM, cast or
 * invocation errors.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using Syromex.AppFramework.Tasks;
using System.Collections.Generic;

/// <summary>
/// IAsyncTask接口实现类
/// </summary>
[ComSourceInterfaces(typeof(IAsyncTaskHandlers))]
public partial class AsyncTaskBase : AsyncResultBase, IAsyncTask
{
	public AsyncTaskBase()
	{
		// Status starts as Success, so a task completed without ever reporting failure counts as
		// successful, and UpdateCompletedStatus(false) can still turn it into Failed.
		taskCompletedStatus = TaskCompletedStatus.Success;
		_callbackFunctions = new Dictionary<AsyncTaskCompletedEventHandler, object>();
	}

    /// <summary>
    /// Stores the first completion subscriber directly, bypassing the Completed add accessor and
    /// its late-subscriber check, and keeps the user state that CreateCompletedArgs passes on to
    /// subscribers.
    /// </summary>
    public AsyncTaskBase(AsyncTaskCompletedEventHandler asyncTaskCompletedEventHandler, object userState):this()
    {
        this.asyncTaskCompletedEventHandler = asyncTaskCompletedEventHandler;
        this.asyncState = userState;
    }

	protected override void DisposeManagedResources(bool disposing)
	{
		// An unfinished task is cancelled before the base disposal runs; finalizer calls, where
		// disposing is false, skip this.
		if(disposing && !isCompleted)
			OnCancelRequested();
		base.DisposeManagedResources(disposing);
	}

	#region IAsyncTask 成员

	void IAsyncTask.Cancel()
	{
		OnCancelRequested();
	}

	/// <summary>
	/// A cancel is accepted once: later calls are ignored after isCancelling is set or the task has
	/// completed. While the task is held (cancelLevel above zero), the request is only recorded in
	/// isCancelingCompletedStatus for Release to replay. Example: after Hold() twice, a cancel sets
	/// the flag; the first Release(true) brings the level to 1 and does nothing; the second reaches
	/// 0 and calls this method again.
	/// </summary>
	public virtual void OnCancelRequested()
	{
		if (!this.IsCompleted && !isCancelling)
		{
			if(cancelLevel == 0)
			{
				//对于AsyncTask，撤销就是设置成功撤销的状态，然后后面会触发完成
				isCancelling = true;
				taskCompletedStatus = TaskCompletedStatus.Cancelled;
				OnCanceling(EventArgs.Empty);
				// Completion is triggered here only when no work is running. A synchronously
				// completed task finishes on this thread, and a task in the None or Waiting state
				// finishes on a thread-pool thread. In any other state, completion is left to the
				// running work, which now finds the status already set to Cancelled.
				if (completedSynchronously || asyncTaskState == AsyncTaskState.None || asyncTaskState == AsyncTaskState.Waiting)
				{
                    if (completedSynchronously)
                        CompleteTask();
                    else
					    ThreadPool.QueueUserWorkItem(SetCompletedCallback);
				}
			}
			else
                isCancelingCompletedStatus = true;
		}
	}

    public bool IsHeld { get { return cancelLevel > 0; } }

    public void Hold()
    {
        cancelLevel++;
    }

    /// <summary>
    /// Only the release that brings the count to zero with set true replays a pending cancel. With
    /// set false, the pending flag is left as it was and no cancel is raised.
    /// </summary>
    public void Release(bool set)
    {
        cancelLevel--;
        if (cancelLevel == 0)
        {
            if (set)
            {
                if (isCancelingCompletedStatus)
                    OnCancelRequested();
            }
        }
    }


    private void SetCompletedCallback(object state)
    {
        CompleteTask();
    }

    /// <summary>
    /// If GetResult throws, the exception is logged and stored in error and errorText, and the args
    /// carry a null result. The status passed in is kept, so a Success completion can still carry
    /// an error.
    /// </summary>
    public AsyncTaskCompletedEventArgs CreateCompletedArgs(Syromex.AppFramework.Tasks.TaskCompletedStatus status)
    {
        object result = null;
        try
        {
            result = GetResult();
        }
        catch (Exception exc)
        {
            Logger.WriteLine("Get Result Error: ", exc);
            errorText = exc.Message;
            error = exc;
        }
        return new TaskCompletedArgs(this, asyncState, result, status, errorCode, errorText, error);
    }

	public bool WaitDone()
	{
		return WaitDone(Timeout.Infinite);
	}

	/// <summary>
	/// WaitStarted is raised before blocking; the return value tells whether the task completed
	/// within the timeout, and Timeout.Infinite waits without limit.
	/// </summary>
	public bool WaitDone(int millisecondsTimeout)
	{
        OnWaitStarted(EventArgs.Empty);

        return WaitForCompleted(millisecondsTimeout);
	}

	public object WaitForResult(int millisecondsTimeout)
	{
        // A timeout returns null, which a caller cannot tell apart from a null result.
        if (WaitDone(millisecondsTimeout))
            return GetResult();
		return null;
	}


	[OneWay]
	protected virtual void OnCanceling(System.EventArgs e)
	{
		EventRaiser.RaiseSafelyByRef(ref canceling, this, e);
	}

	/// <summary>
	/// 激发异步任务状态改变事件
	/// </summary>
	/// <param name="e">事件数据</param>
	[OneWay]
	protected virtual void OnStateChanged(System.EventArgs e)
	{
        EventRaiser.RaiseSafelyByRef(ref stateChanged, this, e);
	}

    /// <summary>
    /// 手动更新进度
    /// </summary>
    /// <param name="progressChangedEventArgs">进度信息</param>
    public void ReportProgress(IProgressChangedEventArgs progressChangedEventArgs)
    {
        OnProgressChanged(progressChangedEventArgs);
    }

	/// <summary>
	/// 设置任务进度
	/// </summary>
	/// <param name="progress">进度</param>
	public void SetProgress(int progress)
	{
		SetProgress(progress, asyncState);
	}

    /// <summary>
    /// 设置任务进度
    /// </summary>
    /// <param name="progress">进度</param>
    /// <param name="state">状态</param>
    public void SetProgress(int progress, object state)
    {
        // Only the upper bound is clamped: 150 becomes 100, while negative values pass through
        // unchanged. A progress subscriber can set Cancel on the args; this is checked after the
        // raise returns and turns into a cancel request.
        progress = Math.Min(progress, 100);
        CancelableProgressEventArgs progressChangedEventArgs = new CancelableProgressEventArgs(progress, state);
        OnProgressChanged(progressChangedEventArgs);
        if(progressChangedEventArgs.Cancel)
            OnCancelRequested();
    }

    /// <summary>
    /// Each subscriber is called from a snapshot of the invocation list. A subscriber that throws
    /// COMException, InvalidCastException or TargetInvocationException is removed from the field
    /// passed by ref, so later raises skip it. Any other exception leaves the loop and reaches the
    /// caller.
    /// </summary>
    public static void RaiseProgressChanged(ref IProgressChangedEventHandler handles, object sender, IProgressChangedEventArgs e)
    {
        if (handles != null)
        {
            System.Delegate[] invkList = handles.GetInvocationList();
            foreach (System.Delegate d in invkList)
            {
                try
                {
                    ((IProgressChangedEventHandler)d)(sender, e);
                }
                catch (COMException)
                {
                    handles = (IProgressChangedEventHandler)Delegate.Remove(handles, d);
                }
                catch (InvalidCastException)
                {
                    handles = (IProgressChangedEventHandler)Delegate.Remove(handles, d);
                }
                catch (System.Reflection.TargetInvocationException)
                {
                    handles = (IProgressChangedEventHandler)Delegate.Remove(handles, d);
                }
            }
        }
    }

    /// <summary>
    /// Applies the same removal rule as RaiseProgressChanged to completion subscribers.
    /// </summary>
    public static void RaiseCompleted(ref AsyncTaskCompletedEventHandler handles, object sender, AsyncTaskCompletedEventArgs e)
    {
        if (handles != null)
        {
            System.Delegate[] invkList = handles.GetInvocationList();
            foreach (System.Delegate d in invkList)
            {
                try
                {
                    ((AsyncTaskCompletedEventHandler)d)(sender, e);
                }
                catch (COMException)
                {
                    handles = (AsyncTaskCompletedEventHandler)Delegate.Remove(handles, d);
                }
                catch (InvalidCastException)
                {
                    handles = (AsyncTaskCompletedEventHandler)Delegate.Remove(handles, d);
                }
                catch (System.Reflection.TargetInvocationException)
                {
                    handles = (AsyncTaskCompletedEventHandler)Delegate.Remove(handles, d);
                }
            }
        }
    }

	/// <summary>
	/// 激发进度改变事件
	/// </summary>
	/// <param name="e">进度信息</param>
	[OneWay]
	protected virtual void OnProgressChanged(IProgressChangedEventArgs e)
	{
		// The percentage is stored before subscribers run, so GetProgressPercent already returns
		// the new value inside a handler.
		this.progress = e.ProgressPercentage;
        RaiseProgressChanged(ref progressChanged, this, e);
	}

    [OneWay]
    protected virtual void OnCompleted(AsyncTaskCompletedEventArgs e)
    {
        try
        {
            // Subscribers run before OnResetSubscriberAfterCompleted. A failure in either is
            // logged and swallowed, so FinalizeCompletion still goes on to set the completion
            // event.
            RaiseCompleted(ref asyncTaskCompletedEventHandler, this, e);
            OnResetSubscriberAfterCompleted();
        }
        catch (Exception err)
        {
            Logger.WriteLine("Completed Error: ", err);
        }
    }

    [OneWay]
    protected virtual void OnWaitStarted(System.EventArgs e)
    {
        EventRaiser.RaiseSafelyByRef(ref waitStarted, this, e);
    }

    protected virtual void OnCompletedHandlerAdded(AsyncTaskCompletedEventHandler handler)
    {
    }

    public void Complete(bool success)
    {
        CompleteWithResult(success);
    }

    public void Fail(Exception exception)
    {
        CompleteWithError(false, exception);
    }

    /// <summary>
    /// Copies the status and error details from existing completion args; a task that has already
    /// completed ignores the call. A Cancelled status also sets isCancelling through
    /// SetCompletedStatus, so IsCancelled reports true afterwards.
    /// </summary>
    public void CompleteFrom(AsyncTaskCompletedEventArgs e)
    {
        if (!isCompleted)
        {
            //先设置成功失败状态
            SetCompletedStatus(e.Status);
            this.error = e.Error;
            this.errorCode = e.ErrorCode;
            this.errorText = e.ErrorText;
            CompleteTask();
        }
    }

    protected void CompleteWithResult(bool success)
    {
        UpdateCompletedStatus(success);
        CompleteTask();
    }

    /// <summary>
    /// Status is updated first, so a Cancelled status survives a failure. The exception message
    /// overwrites any earlier errorText, while a null exception clears error but keeps errorText.
    /// </summary>
    protected void CompleteWithError(bool success, Exception exception)
    {
        UpdateCompletedStatus(success);
        if (exception != null)
        {
            SetErrorText(exception.Message);
        }
        this.error = exception;
        CompleteTask();
    }

    /// <summary>
    /// The check-and-set of isCompleted under syncRoot lets only the first caller raise
    /// OnCompleted, and the handlers then run outside the lock. The completion event, if one
    /// exists, is set on every call, so waiters are released even when two completions race.
    /// </summary>
    protected void FinalizeCompletion(AsyncTaskCompletedEventArgs e)
    {
        bool wasCompleted;
        lock (syncRoot)
        {
            wasCompleted = this.IsCompleted;
            isCompleted = true;
        }

        if (!wasCompleted)
            OnCompleted(e);
        lock (syncRoot)
        {
            if (completionEvent != null)
                completionEvent.Set();
        }
    }

    /// <summary>
    /// 设置任务完成
    /// </summary>
    protected void CompleteTask()
    {
        // taskCompletedStatus is read at this moment, so a status change made after this call does
        // not reach the subscribers.
        FinalizeCompletion(CreateCompletedArgs(taskCompletedStatus));
    }

    public void RemoveCompletedHandler(AsyncTaskCompletedEventHandler handler)
    {
        if (handler != null)
        {
            lock (syncRoot)
            {
                _callbackFunctions.Remove(handler);
            }
        }
    }

    #endregion

    #region 完成状态
    /// <summary>
    /// 任务完成的状态
    /// </summary>
    TaskCompletedStatus IAsyncTask.CompletedStatus { get { return taskCompletedStatus; } }
    /// <summary>
    /// 设置任务完成的状态
    /// </summary>
    public void SetCompletedStatus(Syromex.AppFramework.Tasks.TaskCompletedStatus status)
    {
        // Cancelled also marks the task as cancelling, which stops a later OnCancelRequested from
        // raising Canceling again.
        taskCompletedStatus = status;

        switch (status)
        {
            case TaskCompletedStatus.Cancelled:
                isCancelling = true;
                break;
        }
    }

    public bool IsSuccess()
    {
        return taskCompletedStatus == TaskCompletedStatus.Success;
    }

    /// <summary>
    /// A failure never overwrites Cancelled or another non-success status. Only Success or Unknown
    /// become Failed.
    /// </summary>
    protected void UpdateCompletedStatus(bool success)
    {
        // success true overwrites any status, including Cancelled, so a cancelled task finished
        // with Complete(true) reports Success.
        if (success)
        {
            taskCompletedStatus = TaskCompletedStatus.Success;
        }
        else if (taskCompletedStatus == TaskCompletedStatus.Success || taskCompletedStatus == TaskCompletedStatus.Unknown)
            taskCompletedStatus = TaskCompletedStatus.Failed;
    }

    /// <summary>
    /// 任务已成功完成
    /// </summary>
    bool IAsyncTask.IsSuccessCompleted { get { return isCompleted && taskCompletedStatus == TaskCompletedStatus.Success; } }
    /// <summary>
    /// 当前任务的进度
    /// </summary>
    public int GetProgressPercent() { return this.progress; }
    /// <summary>
    /// 任务是否已经撤销成功
    /// </summary>
    bool IAsyncTask.IsCancelled { get { return isCancelling; } }
    #endregion
    #region 执行结果
    /// <summary>
    /// 任务执行的结果
    /// </summary>
    public virtual object GetResult() { return IsSuccess(); }
    /// <summary>
    /// 任务执行的结果
    /// </summary>
    object IAsyncTask.Result { get { return GetResult(); } }
    /// <summary>
    /// 任务失败文本信息
    /// </summary>
    string IAsyncTask.ErrorText { get { return errorText == null ? string.Empty : errorText; } }
    /// <summary>
    /// 任务失败文本信息
    /// </summary>
    public void SetErrorText(string value) { errorText = value; }
    /// <summary>
    /// 任务失败错误代码
    /// </summary>
    int IAsyncTask.ErrorCode { get { return errorCode; } }
    /// <summary>
    /// 任务失败错误代码
    /// </summary>
    public void SetErrorCode(int value) { errorCode = value; }
    /// <summary>
    /// 任务失败原因
    /// </summary>
    Exception IAsyncTask.Error { get { return error; } }
    /// <summary>
    /// 任务失败原因
    /// </summary>
    protected void SetError(Exception value)
    {
        // errorText is filled from the exception only when no text was set yet, so a message set
        // earlier through SetErrorText wins.
        error = value;
        if (value != null && string.IsNullOrEmpty(errorText))
            errorText = value.Message;
    }
    #endregion

    /// <summary>
    /// 异步任务状态
    /// </summary>
    Syromex.AppFramework.Tasks.AsyncTaskState IAsyncTask.State{get{return asyncTaskState;}}
    /// <summary>
    /// 异步任务状态
    /// </summary>
    protected void SetState(Syromex.AppFramework.Tasks.AsyncTaskState value) { asyncTaskState = value; }

    #region IAsyncTask 成员

    /// <summary>
    /// Lock-free add: take a snapshot of the field, build the combined delegate, and publish it
    /// with CompareExchange. If another thread changed the field meanwhile, the loop retries with
    /// the value it returned. The remove accessor and the events below use the same loop.
    /// </summary>
    public event IProgressChangedEventHandler ProgressChanged
    {
        add
        {
            IProgressChangedEventHandler inHandler;
            IProgressChangedEventHandler outHandler = progressChanged;
            do
            {
                inHandler = outHandler;
                IProgressChangedEventHandler newHandler = (IProgressChangedEventHandler)Delegate.Combine(inHandler, value);
                outHandler = System.Threading.Interlocked.CompareExchange(ref progressChanged, newHandler, inHandler);
            } while (outHandler != inHandler);
        }
        remove
        {
            IProgressChangedEventHandler inHandler;
            IProgressChangedEventHandler outHandler = progressChanged;
            do
            {
                inHandler = outHandler;
                IProgressChangedEventHandler newHandler = (IProgressChangedEventHandler)Delegate.Remove(inHandler, value);
                outHandler = System.Threading.Interlocked.CompareExchange(ref progressChanged, newHandler, inHandler);
            } while (outHandler != inHandler);
        }
    }

	/// <summary>
	/// 任务完成事件
	/// </summary>
	public event AsyncTaskCompletedEventHandler Completed
	{
		// A handler subscribed after completion is not added to the list, which a raise still
		// pending would call; it is invoked asynchronously with the completed args instead, so late
		// subscribers are not missed.
		add
		{
            // The lock pairs with FinalizeCompletion, which sets isCompleted under the same
            // syncRoot. A handler added before that point is in the list the completion raise
            // reads; one added after is invoked directly, so each handler takes exactly one of the
            // two paths.
            lock (syncRoot)
            {
                if (!isCompleted)
                {
                    asyncTaskCompletedEventHandler += value;
                }
                else
                {
                    //如果已经完成了
                    if (value != null)
                        value.BeginInvoke(this, GetCompletedArgs(), null, null);
                }
            }
			// Runs for every add, including a null handler and a handler added after completion.
			OnCompletedHandlerAdded(value);
		}
		remove
		{
			lock (syncRoot)
			{
				asyncTaskCompletedEventHandler -= value;
			}
		}
	}

	/// <summary>
	/// 任务正在撤销，同Cancel函数同时被执行
	/// </summary>
	public event EventHandler Canceling
	{
		add
		{
			EventHandler inHandler;
			EventHandler outHandler = canceling;
			do
			{
				inHandler = outHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(inHandler, value);
				outHandler = System.Threading.Interlocked.CompareExchange(ref canceling, newHandler, inHandler);
			} while (outHandler != inHandler);
		}
		remove
		{
			EventHandler inHandler;
			EventHandler outHandler = canceling;
			do
			{
				inHandler = outHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(inHandler, value);
				outHandler = System.Threading.Interlocked.CompareExchange(ref canceling, newHandler, inHandler);
			} while (outHandler != inHandler);
		}
	}

    /// <summary>
    /// 添加开始等待任务事件
    /// </summary>
    /// <param name="handler">事件处理程序</param>
    public void AddWaitStarted(EventHandler handler)
    {
        // Uses the same CompareExchange retry loop as the event accessors, exposed as a pair of
        // methods instead of an event.
        EventHandler inHandler;
        EventHandler outHandler = waitStarted;
        do
        {
            inHandler = outHandler;
            EventHandler newHandler = (EventHandler)Delegate.Combine(inHandler, handler);
            outHandler = System.Threading.Interlocked.CompareExchange(ref waitStarted, newHandler, inHandler);
        } while (outHandler != inHandler);
    }

    /// <summary>
    /// 移除开始等待任务事件
    /// </summary>
    /// <param name="handler">事件处理程序</param>
    public void RemoveWaitStarted(EventHandler handler)
    {
        EventHandler inHandler;
        EventHandler outHandler = waitStarted;
        do
        {
            inHandler = outHandler;
            EventHandler newHandler = (EventHandler)Delegate.Remove(inHandler, handler);
            outHandler = System.Threading.Interlocked.CompareExchange(ref waitStarted, newHandler, inHandler);
        } while (outHandler != inHandler);
    }

	/// <summary>
	/// 任务状态改变（开始，停止同时执行）
	/// </summary>
	public event EventHandler StateChanged
	{
		add
		{
			EventHandler inHandler;
			EventHandler outHandler = stateChanged;
			do
			{
				inHandler = outHandler;
				EventHandler newHandler = (EventHandler)Delegate.Combine(inHandler, value);
				outHandler = System.Threading.Interlocked.CompareExchange(ref stateChanged, newHandler, inHandler);
			} while (outHandler != inHandler);
		}
		remove
		{
			EventHandler inHandler;
			EventHandler outHandler = stateChanged;
			do
			{
				inHandler = outHandler;
				EventHandler newHandler = (EventHandler)Delegate.Remove(inHandler, value);
				outHandler = System.Threading.Interlocked.CompareExchange(ref stateChanged, newHandler, inHandler);
			} while (outHandler != inHandler);
		}
	}
	#endregion
}
