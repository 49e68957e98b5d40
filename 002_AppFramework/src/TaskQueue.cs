/*
 * Holds tasks in arrival order. Each child's completion is passed on to a second handler,
 * origHandler, which is kept apart from the queue's own completion handler given to the base. With
 * the two-argument constructor origHandler is null, so child completions go nowhere.
 */
using System.Collections.Generic;
using Syromex.AppFramework.Tasks;

public class TaskQueue : CompositeAsyncTask,ITaskCollection
{
    private AsyncTaskCompletedEventHandler origHandler;
    private Queue<IAsyncTask> taskList;

    public TaskQueue(AsyncTaskCompletedEventHandler handler, object customData)
        : base(handler, customData)
    {
        taskList = new Queue<IAsyncTask>();
    }

    public TaskQueue(AsyncTaskCompletedEventHandler handler,AsyncTaskCompletedEventHandler origHandler, object customData)
        : base(handler, customData)
    {
        this.origHandler = origHandler;
        taskList = new Queue<IAsyncTask>();
    }

    /// <summary>
    /// Null tasks are silently ignored, so the queue never holds null. The completion of each
    /// task reaches OnChildCompleted.
    /// </summary>
    public void Enqueue(IAsyncTask asyncTask)
    {
        if (asyncTask != null)
        {
            taskList.Enqueue(asyncTask);
            AsyncTaskBase task = asyncTask as AsyncTaskBase;
            // Only AsyncTaskBase children are subscribed. Other IAsyncTask implementations are
            // queued without their completion being forwarded.
            if (task != null)
                task.Completed += OnChildCompleted;
        }
    }

    protected void OnChildCompleted(object sender, AsyncTaskCompletedEventArgs e)
    {
        // Read into a local once, so the null check and the call use the same value.
        AsyncTaskCompletedEventHandler handler = origHandler;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public IAsyncTask[] TaskArray
    {
        get { return taskList.ToArray(); }
    }
}
