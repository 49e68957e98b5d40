using System;
using Syromex.AppFramework.Tasks;

public partial class BoolResultTask : CompositeAsyncTask,IAsyncTask
{
    private object customData;

    /// <summary>
    /// The result value doubles as the content, so Result returns the boxed bool.
    /// </summary>
    public BoolResultTask(bool result, object customData)
    {
        this.customData = result;
        this.UpdateCompletedStatus(result);
        this.asyncState = customData;
    }

    public BoolResultTask(bool result,object content, object customData)
    {
        this.customData = content;
        this.UpdateCompletedStatus(result);
        this.asyncState = customData;
    }

    public BoolResultTask(bool result, string taskName, AsyncTaskCompletedEventHandler handler, object customData)
    {
        this.customData = result;
        this.UpdateCompletedStatus(result);
        this.asyncState = customData;
        this.asyncTaskCompletedEventHandler += handler;
    }

    public BoolResultTask(bool result, AsyncCallback callback, object customData)
    {
        this.customData = result;
        this.UpdateCompletedStatus(result);
        this.asyncState = customData;
        this.asyncTaskCompleteCallback = callback;
    }

    /// <summary>
    /// The task is already complete when it is built, so starting a wait raises completion at once.
    /// </summary>
    protected override void OnWaitStarted(EventArgs e)
    {
        base.OnWaitStarted(e);
        OnCompleted();
    }

    /// <summary>
    /// A handler added before completion is raised fires by raising it. One added after completion
    /// is called by the Completed add accessor instead.
    /// </summary>
    protected override void OnCompletedHandlerAdded(AsyncTaskCompletedEventHandler handler)
    {
        base.OnCompletedHandlerAdded(handler);
        if (!isCompleted)
            OnCompleted();
    }

    public override object Result
    {
        get
        {
            // A read before completion raises it; a read after it, as from a completion handler,
            // does not raise it again.
            if (!isCompleted)
                OnCompleted();
            return this.customData;
        }
    }
}
