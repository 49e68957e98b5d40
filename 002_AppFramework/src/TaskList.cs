/*
 * Groups child tasks in an ordered list together with an ExecutionMode and a main task. Running
 * the list delegates to ExecuteTasks. Disposing it cancels every child and drops the list. After
 * that, Add throws and Tasks returns null.
 */
using System.Collections.Generic;
using Syromex.AppFramework.Tasks;

public partial class TaskList : CompositeAsyncTask, ITaskCollection
{
    public enum ExecutionMode
    { 
            NoFail_NoCancel,
            Fail_NoCancel,
            NoFail_Cancel,
            Fail_Cancel,
    }

    private List<IAsyncTask> taskList;
    private ExecutionMode mode;
    private IAsyncTask mainTask;

    public TaskList(IAsyncTask[] asyncTaskList, ExecutionMode mode, IAsyncTask mainTask, AsyncTaskCompletedEventHandler handler, object customData)
        : base(handler, customData)
    {
        if (asyncTaskList != null)
        {
            // Copies the array, so later changes to the caller's array do not affect this list.
            this.taskList = new List<IAsyncTask>(asyncTaskList);
        }
        else
        {
            this.taskList = new List<IAsyncTask>();
        }

        this.mode = mode;
        this.mainTask = mainTask;

    }

    protected override void DisposeManagedResources(bool disposing)
    {
        // Every child is cancelled, including any that have already completed.
        foreach (IAsyncTask t in this.taskList)
        {
            t.Cancel();
        }

        taskList = null;

        base.DisposeManagedResources(disposing);
    }

    public void Add(IAsyncTask asyncTask)
    {
        this.taskList.Add(asyncTask);
    }

    protected override bool OnExecute(object customData)
    {
        return ExecuteTasks();
    }

    public IList<IAsyncTask> Tasks
    {
        // Returns the live list, so callers can add or remove tasks directly. TaskArray instead
        // returns a snapshot copy.
        get { return this.taskList; }
    }

    IAsyncTask[] ITaskCollection.TaskArray
    {
        get { return this.taskList.ToArray(); }
    }
}
