/*
 * Exercises CompositeAsyncTask and the tasks built on it: how work delegates report progress,
 * success, failure and cancellation, and how chained and awaited subtasks behave. It also covers
 * how TaskList and TaskQueue drive several tasks and how BoolResultTask, ProcessTask and
 * ExecuteProcessTask report results. Start(true) finishes the work before returning, so assertions
 * follow it directly. Start(false) and Start() return while the work goes on, and those tests wait
 * on events or WaitDone with timeouts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Syromex.AppFramework.Tasks;
using Xunit;

public class TaskTests
{
    private class Owner : ITaskOwner
    {
        public int Count;
        public void OnTaskCompleted(IAsyncTask task) { Count++; }
    }

    /// <summary>
    /// The work signals started, then polls IsCancelled and returns true only after a cancel, so
    /// the task can end only when cancelled, and its status is still Cancelled despite the true
    /// result.
    /// </summary>
    private static CompositeAsyncTask WaitUntilCancelled(ManualResetEvent started)
    {
        return new CompositeAsyncTask(delegate(CompositeAsyncTask task, object state)
        {
            started.Set();
            while (!((IAsyncTask)task).IsCancelled)
                Thread.Sleep(5);
            return true;
        }, null);
    }

    [Fact]
    public void WorkDelegateRunsBothWaysWithProgressCallbackOwnerAndCompleted()
    {
        List<int> progress = new List<int>();
        AsyncTaskCompletedEventArgs completed = null;
        int callbacks = 0;
        CompositeAsyncTask task = new CompositeAsyncTask(delegate(CompositeAsyncTask self, object state)
        {
            // Reports 40 and then 130; the handler sees 40 and 100, so values over 100 are
            // clamped.
            self.SetProgress(40);
            self.SetProgress(130);
            return (string)state == "go";
        }, "go", delegate(IAsyncResult result) { callbacks++; }, "user");
        Owner owner = new Owner();
        task.SetOwner(owner);
        task.ProgressChanged += delegate(object sender, IProgressChangedEventArgs e) { progress.Add(e.ProgressPercentage); };
        task.Completed += delegate(object sender, AsyncTaskCompletedEventArgs e) { completed = e; };

        Assert.True(task.Start(true));
        Assert.Equal(new[] { 40, 100 }, progress);
        Assert.Equal(TaskCompletedStatus.Success, completed.Status);
        Assert.Equal("user", ((TaskCompletedArgs)completed).UserState);
        // The AsyncCallback and the owner are each notified once, and a second Start on the
        // finished task returns false instead of rerunning it.
        Assert.Equal(1, callbacks);
        Assert.Equal(1, owner.Count);
        Assert.False(task.Start(true));

        // The work returns whether it runs on a thread-pool thread, so success proves that Start()
        // with no argument puts it there.
        CompositeAsyncTask pooled = new CompositeAsyncTask(delegate(CompositeAsyncTask self, object state) { return Thread.CurrentThread.IsThreadPoolThread; }, null);
        Assert.True(pooled.Start());
        Assert.True(pooled.WaitDone(5000));
        Assert.True(((IAsyncTask)pooled).IsSuccessCompleted);
        Assert.Equal(AsyncTaskState.Completed, ((IAsyncTask)pooled).State);

        AsyncTaskCompletedEventArgs late = null;
        ManualResetEvent lateCalled = new ManualResetEvent(false);
        // A Completed handler added after the task finished is still called with the final status;
        // the test waits on an event rather than assuming it ran during the +=.
        pooled.Completed += delegate(object sender, AsyncTaskCompletedEventArgs e) { late = e; lateCalled.Set(); };
        Assert.True(lateCalled.WaitOne(5000));
        Assert.Equal(TaskCompletedStatus.Success, late.Status);
    }

    [Fact]
    public void FailingWorkAndOverridesGiveTheirOutcome()
    {
        // The exception is caught: Start returns false, the status is Failed, Error holds the
        // exception and ErrorText its message.
        CompositeAsyncTask throwing = new CompositeAsyncTask(delegate(CompositeAsyncTask self, object state) { throw new InvalidOperationException("broken"); }, null);
        Assert.False(throwing.Start(true));
        Assert.Equal(TaskCompletedStatus.Failed, ((IAsyncTask)throwing).CompletedStatus);
        Assert.Equal("broken", ((IAsyncTask)throwing).ErrorText);
        Assert.IsType<InvalidOperationException>(((IAsyncTask)throwing).Error);

        CompositeAsyncTask refusing = new CompositeAsyncTask(delegate(CompositeAsyncTask self, object state) { return false; }, null);
        Assert.False(refusing.Start(true));
        Assert.Equal(TaskCompletedStatus.Failed, ((IAsyncTask)refusing).CompletedStatus);

        // Without a work delegate the task succeeds at once, with Result true.
        CompositeAsyncTask plain = new CompositeAsyncTask();
        Assert.True(plain.Start(true));
        Assert.Equal(true, plain.Result);
        Assert.Equal(true, plain.WaitForResult(1000));
    }

    [Fact]
    public void CancelEndsAWorkingTaskCancelledAndHoldDefersIt()
    {
        ManualResetEvent started = new ManualResetEvent(false);
        CompositeAsyncTask task = WaitUntilCancelled(started);
        int canceling = 0;
        task.Canceling += delegate { canceling++; };
        task.Start(false);
        Assert.True(started.WaitOne(5000));

        // While held, the cancel does not end the task even after 50 ms; Release(true) lets the
        // pending cancel through, and Canceling is raised exactly once.
        task.Hold();
        ((IAsyncTask)task).Cancel();
        Thread.Sleep(50);
        Assert.False(task.IsCompleted);
        task.Release(true);
        Assert.True(task.WaitDone(5000));
        Assert.Equal(TaskCompletedStatus.Cancelled, ((IAsyncTask)task).CompletedStatus);
        Assert.Equal(1, canceling);

        CompositeAsyncTask byProgress = new CompositeAsyncTask(delegate(CompositeAsyncTask self, object state)
        {
            self.SetProgress(10);
            return true;
        }, null);
        byProgress.ProgressChanged += delegate(object sender, IProgressChangedEventArgs e) { ((ICancelEventArgs)e).Cancel = true; };
        Assert.False(byProgress.Start(true));
        Assert.Equal(TaskCompletedStatus.Cancelled, ((IAsyncTask)byProgress).CompletedStatus);

        // Cancelling before Start completes the task at once, and a later Start returns false.
        CompositeAsyncTask notStarted = new CompositeAsyncTask();
        ((IAsyncTask)notStarted).Cancel();
        Assert.True(notStarted.WaitDone(5000));
        Assert.False(notStarted.Start(true));
    }

    [Fact]
    public void SubTasksAreChainedAndAwaited()
    {
        List<int> progress = new List<int>();
        CompositeAsyncTask step = new CompositeAsyncTask(delegate(CompositeAsyncTask self, object state)
        {
            self.SetProgress(50);
            return true;
        }, null);
        CompositeAsyncTask parent = new CompositeAsyncTask(delegate(CompositeAsyncTask self, object state)
        {
            // With one added step, the chained task covers half of the parent's range: its 50
            // percent shows as 25, its completion as 50, and the parent reports nothing more.
            self.AddSteps(1);
            return self.ChainTo(step);
        }, null);
        parent.ProgressChanged += delegate(object sender, IProgressChangedEventArgs e) { progress.Add(e.ProgressPercentage); };
        Assert.True(parent.Start(true));
        Assert.Equal(new[] { 25, 50 }, progress);

        ManualResetEvent started = new ManualResetEvent(false);
        CompositeAsyncTask endless = WaitUntilCancelled(started);
        endless.Start();
        CompositeAsyncTask quick = new CompositeAsyncTask();
        quick.Start();
        CompositeAsyncTask waiter = new CompositeAsyncTask();
        Assert.Same(quick, waiter.WaitAny(new IAsyncTask[] { endless, quick }, 5000));
        Assert.False(waiter.WaitAll(new IAsyncTask[] { endless, quick }, 100));
        Assert.False(waiter.WaitFor(endless, 50));
        // Nothing else cancels endless, so its Cancelled end shows that WaitForTasks, once the
        // first task is done, cancels the tasks in its second argument.
        Assert.True(waiter.WaitForTasks(quick, new IAsyncTask[] { endless }, 5000));
        Assert.True(endless.WaitDone(5000));
        Assert.Equal(TaskCompletedStatus.Cancelled, ((IAsyncTask)endless).CompletedStatus);
        Assert.True(waiter.WaitAll(quick));

        ManualResetEvent childStarted = new ManualResetEvent(false);
        CompositeAsyncTask child = WaitUntilCancelled(childStarted);
        child.Start();
        Assert.True(childStarted.WaitOne(5000));
        ManualResetEvent parentWorking = new ManualResetEvent(false);
        CompositeAsyncTask waitingParent = new CompositeAsyncTask(delegate(CompositeAsyncTask self, object state) { parentWorking.Set(); return self.WaitForTask(child); }, null);
        waitingParent.Start();
        Assert.True(parentWorking.WaitOne(5000));
        // The cancel is sent only once the parent is Waiting on the child, and the child can end
        // only if cancelled, so its completion shows the cancel is passed down.
        Assert.True(SpinWait.SpinUntil(delegate { return ((IAsyncTask)waitingParent).State == AsyncTaskState.Waiting; }, 5000));
        ((IAsyncTask)waitingParent).Cancel();
        Assert.True(child.WaitDone(5000));
        Assert.True(waitingParent.WaitDone(5000));
        Assert.Equal(TaskCompletedStatus.Cancelled, ((IAsyncTask)waitingParent).CompletedStatus);
    }

    /// <summary>
    /// The task records its name when run, may cancel itself, and returns success as its result, so
    /// the list's stopping rule shows in ran.
    /// </summary>
    private static CompositeAsyncTask Outcome(bool success, bool cancel, List<string> ran, string name)
    {
        return new CompositeAsyncTask(delegate(CompositeAsyncTask self, object state)
        {
            ran.Add(name);
            if (cancel)
                ((IAsyncTask)self).Cancel();
            return success;
        }, null);
    }

    /// <summary>
    /// NoFail_NoCancel runs all and succeeds; Fail_NoCancel stops after fail; NoFail_Cancel passes
    /// fail but stops after cancel; in Fail_Cancel the cancel comes first and stops the list before
    /// fail runs.
    /// </summary>
    [Theory]
    [InlineData(TaskList.ExecutionMode.NoFail_NoCancel, "a,fail,cancel,b", "a,fail,cancel,b", TaskCompletedStatus.Success)]
    [InlineData(TaskList.ExecutionMode.Fail_NoCancel, "a,fail,cancel,b", "a,fail", TaskCompletedStatus.Failed)]
    [InlineData(TaskList.ExecutionMode.NoFail_Cancel, "a,fail,cancel,b", "a,fail,cancel", TaskCompletedStatus.Cancelled)]
    [InlineData(TaskList.ExecutionMode.Fail_Cancel, "a,cancel,fail,b", "a,cancel", TaskCompletedStatus.Cancelled)]
    public void TaskListRunsInOrderByMode(TaskList.ExecutionMode mode, string order, string expected, TaskCompletedStatus status)
    {
        List<string> ran = new List<string>();
        IAsyncTask[] tasks = Array.ConvertAll(order.Split(','), name => (IAsyncTask)Outcome(name != "fail", name == "cancel", ran, name));
        TaskList list = new TaskList(tasks, mode, null, null, null);
        list.Start(true);
        Assert.Equal(expected, string.Join(",", ran));
        Assert.Equal(status, ((IAsyncTask)list).CompletedStatus);
    }

    [Fact]
    public void TaskListReportsItsMainTaskAndCollectionsHoldTheirTasks()
    {
        List<string> ran = new List<string>();
        CompositeAsyncTask main = Outcome(false, false, ran, "main");
        // With main given, the list takes main's outcome: it fails although b succeeds, and b
        // still runs.
        TaskList list = new TaskList(new IAsyncTask[] { main, Outcome(true, false, ran, "b") }, TaskList.ExecutionMode.NoFail_NoCancel, main, null, null);
        Assert.False(list.Start(true));
        Assert.Equal("main,b", string.Join(",", ran));
        Assert.Equal(2, ((ITaskCollection)list).TaskArray.Length);

        List<object> children = new List<object>();
        // The handler gets each child's completion with the child as sender, in finishing order;
        // the null Enqueue is dropped from TaskArray.
        TaskQueue queue = new TaskQueue(null, delegate(object sender, AsyncTaskCompletedEventArgs e) { children.Add(sender); children.Add(e.Status); }, null);
        CompositeAsyncTask failing = Outcome(false, false, ran, "c");
        CompositeAsyncTask succeeding = Outcome(true, false, ran, "d");
        queue.Enqueue(failing);
        queue.Enqueue(null);
        queue.Enqueue(succeeding);
        Assert.Equal(new IAsyncTask[] { failing, succeeding }, queue.TaskArray);
        failing.Start(true);
        succeeding.Start(true);
        Assert.Equal(new object[] { failing, TaskCompletedStatus.Failed, succeeding, TaskCompletedStatus.Success }, children);
    }

    [Fact]
    public void BoolResultTaskIsAReadyResult()
    {
        AsyncTaskCompletedEventArgs completed = null;
        // The task is complete from construction, so WaitDone returns at once; false gives Failed
        // status and Result false.
        BoolResultTask task = new BoolResultTask(false, "name", delegate(object sender, AsyncTaskCompletedEventArgs e) { completed = e; }, "state");
        Assert.True(task.WaitDone(1000));
        Assert.Equal(TaskCompletedStatus.Failed, completed.Status);
        Assert.Equal(false, task.Result);
        // In this three-argument form the second argument comes back as Result, while the
        // four-argument form keeps the bool, already set when Completed fires.
        Assert.Equal("content", new BoolResultTask(true, "content", null).Result);
        object readInHandler = null;
        Assert.True(new BoolResultTask(true, "name", delegate(object sender, AsyncTaskCompletedEventArgs e) { readInHandler = ((BoolResultTask)sender).Result; }, null).WaitDone(1000));
        Assert.Equal(true, readInHandler);

        int lateCalls = 0;
        ManualResetEvent lateCalled = new ManualResetEvent(false);
        // A late handler is called once; the sleep gives any repeated call time to show up.
        task.Completed += delegate { Interlocked.Increment(ref lateCalls); lateCalled.Set(); };
        Assert.Equal(false, task.Result);
        Assert.True(lateCalled.WaitOne(5000));
        Thread.Sleep(200);
        Assert.Equal(1, lateCalls);

        CompositeAsyncTask waiter = new CompositeAsyncTask();
        // The cast selects the overload whose second parameter is the completion handler.
        Assert.True(waiter.WaitFor(new BoolResultTask(true, (AsyncTaskCompletedEventHandler)null, null), 1000));
        Assert.NotNull(waiter.WaitAny(new BoolResultTask(true, (AsyncTaskCompletedEventHandler)null, null)));
    }

    [Fact]
    public void ProcessTaskCollectsOutputAndExitCodeAndCancelKillsIt()
    {
        List<object> lines = new List<object>();
        // Output from stdout and stderr is collected: each line raises the handler once and both
        // appear in GetOutput, with exit code 3.
        ProcessTask task = new ProcessTask(ExecuteWait.WaitUntilTerminated, delegate(object sender, GenericEventArgs e) { lock (lines) lines.Add(e.Data); }, null);
        ProcessStartInfo info = new ProcessStartInfo("/bin/sh", "-c \"echo one; echo two >&2; exit 3\"");
        info.UseShellExecute = false;
        Assert.True(task.StartProcess(true, info));
        Assert.Equal(3, task.GetExitCode());
        Assert.Contains("one", task.GetOutput());
        Assert.Contains("two", task.GetOutput());
        Assert.Equal(2, lines.Count);
        Assert.True(new ProcessTask(ExecuteWait.NoWait, (GenericEventHandler)null, null).StartProcess(true, "/bin/true"));

        Stopwatch watch = Stopwatch.StartNew();
        // exec replaces the shell with sleep, so cancelling kills sleep itself, and the stopwatch
        // checks that this happens well before its 30 seconds.
        ProcessTask longRunning = new ProcessTask(new ProcessStartInfo("/bin/sh", "-c \"echo ready; exec sleep 30\"") { UseShellExecute = false }, ExecuteWait.WaitUntilTerminated);
        ManualResetEvent ready = new ManualResetEvent(false);
        longRunning.AddDataReceivedHandler(delegate { ready.Set(); });
        longRunning.Start();
        Assert.True(ready.WaitOne(10000));
        ((IAsyncTask)longRunning).Cancel();
        Assert.True(longRunning.WaitDone(10000));
        Assert.True(watch.ElapsedMilliseconds < 10000);
        Assert.Equal(TaskCompletedStatus.Cancelled, ((IAsyncTask)longRunning).CompletedStatus);

        // Repeated to catch races: the Completed handler must already see all 3000 lines from seq,
        // and disposing a running task must end it as Cancelled.
        for (int run = 0; run < 5; run++)
        {
            ProcessTask counting = new ProcessTask(new ProcessStartInfo("/bin/sh", "-c \"seq 1 3000; exit 5\"") { UseShellExecute = false }, ExecuteWait.WaitUntilTerminated);
            int linesAtCompletion = 0;
            counting.Completed += delegate { linesAtCompletion = counting.GetOutput().Split('\n').Length - 1; };
            counting.Start(false);
            Assert.True(counting.WaitDone(10000));
            Assert.Equal(3000, linesAtCompletion);
            Assert.Equal(5, counting.GetExitCode());

            ProcessTask disposed = new ProcessTask(new ProcessStartInfo("/bin/sh", "-c \"exec sleep 30\"") { UseShellExecute = false }, ExecuteWait.WaitUntilTerminated);
            disposed.Start(false);
            Thread.Sleep(50);
            ((IDisposable)disposed).Dispose();
            Assert.True(disposed.WaitDone(10000));
            Assert.Equal(TaskCompletedStatus.Cancelled, ((IAsyncTask)disposed).CompletedStatus);
        }
    }

    [Fact]
    public void ExecuteProcessTaskFailsWithTheSessionCallError()
    {
        // Although /bin/true would run, the session call throws DllNotFoundException or
        // EntryPointNotFoundException; the task reports Failed, never raises Started and leaves
        // ProcessHandle zero.
        ExecuteProcessTask task = new ExecuteProcessTask(1, new ProcessStartInfo("/bin/true"), false, ExecuteWait.NoWait, null, null);
        int started = 0;
        task.AddStarted(delegate { started++; });
        Assert.False(task.Start(true));
        Assert.Equal(TaskCompletedStatus.Failed, ((IAsyncTask)task).CompletedStatus);
        Assert.True(((IAsyncTask)task).Error is DllNotFoundException || ((IAsyncTask)task).Error is EntryPointNotFoundException);
        Assert.Equal(0, started);
        Assert.Equal(IntPtr.Zero, task.ProcessHandle);
    }
}
