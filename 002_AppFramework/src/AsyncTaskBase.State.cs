using System;
using System.Collections.Generic;
using System.Threading;
using Syromex.AppFramework.Tasks;

/// <summary>
/// The state of AsyncTaskBase: completion, cancel, error and progress, and the handler lists.
/// </summary>
public partial class AsyncTaskBase
{
    protected TaskCompletedStatus taskCompletedStatus;
    protected Dictionary<AsyncTaskCompletedEventHandler, object> _callbackFunctions;
    protected AsyncTaskCompletedEventHandler asyncTaskCompletedEventHandler;
    private int cancelLevel;
    protected bool isCancelling;
    private bool isCancelingCompletedStatus;
    protected AsyncTaskState asyncTaskState;
    protected string errorText;
    protected Exception error;
    protected int errorCode;
    protected int progress;
    private EventHandler canceling;
    private EventHandler stateChanged;
    private EventHandler waitStarted;
    private IProgressChangedEventHandler progressChanged;

    public bool IsCompleted { get { return isCompleted; } }

    public object AsyncState { get { return asyncState; } }

    protected bool WaitForCompleted(int millisecondsTimeout)
    {
        return GetCompletionEvent().WaitOne(millisecondsTimeout, false);
    }

    public AsyncTaskCompletedEventArgs GetCompletedArgs()
    {
        return CreateCompletedArgs(taskCompletedStatus);
    }

    /// <summary>
    /// The handlers have had their completion; later subscribers are called by the Completed add
    /// accessor instead.
    /// </summary>
    protected virtual void OnResetSubscriberAfterCompleted()
    {
        asyncTaskCompletedEventHandler = null;
    }
}
