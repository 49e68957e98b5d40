using Syromex.AppFramework.Tasks;

public partial class TaskList
{
    /// <summary>
    /// Runs the tasks one after another, each as a step of the list. Fail_* stops at the first
    /// task that fails and fails the list; *_Cancel cancels the list when a task is cancelled.
    /// With a main task the list reports the main task's outcome.
    /// </summary>
    protected bool ExecuteTasks()
    {
        IAsyncTask[] tasks = taskList.ToArray();
        AddSteps(tasks.Length);
        foreach (IAsyncTask task in tasks)
        {
            CompositeAsyncTask compositeTask = task as CompositeAsyncTask;
            if (ChainTo(task, compositeTask != null ? compositeTask.GetAsyncState2() : null))
                continue;
            if (isCancelling)
                return false;
            if (task.CompletedStatus == TaskCompletedStatus.Cancelled)
            {
                if (mode == ExecutionMode.NoFail_Cancel || mode == ExecutionMode.Fail_Cancel)
                {
                    OnCancelRequested();
                    return false;
                }
            }
            else if (mode == ExecutionMode.Fail_NoCancel || mode == ExecutionMode.Fail_Cancel)
            {
                SetErrorCode(task.ErrorCode);
                SetErrorText(task.ErrorText);
                return false;
            }
        }
        return mainTask == null || mainTask.IsSuccessCompleted;
    }
}
