namespace Syromex.AppFramework.Tasks
{
	using System;
	using System.Drawing.Imaging;
	using System.Runtime.InteropServices;

	#region delegate
	/// <summary>
	/// Background thread cancel event handler
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	public delegate void ICancelEventHandler(object sender, ICancelEventArgs e);
	#endregion

	#region IProgressChangedEventHandler
	/// <summary>
	/// Hidden from COM; COM clients get progress through IAsyncTaskHandlers instead.
	/// </summary>
	[ComVisible(false)]
	public delegate void IProgressChangedEventHandler(object sender, IProgressChangedEventArgs e);
	#endregion

	#region Asynctask State defination
	/// <summary>
	/// Values are explicit because COM clients see the numbers.
	/// </summary>
	[ComVisible(true)]
	public enum TaskCompletedStatus
	{
		/// <summary>
		/// Zero is the default before a task reports an outcome.
		/// </summary>
		Unknown = 0,
		Success = 1,
		Failed  = 2,
		Timeout = 3,
		Cancelled = 4,
	}
	#endregion

	// This state is act on the async task instance.
	#region AsyncTaskState
	[ComVisible(true)]
	public enum AsyncTaskState
	{
		/// <summary>
		/// Init state
		/// </summary>
		None,

		/// <summary>
		/// Ready for work, but the work between it and a queue-next task is unknown.
		/// 
		/// ready: the predominant behavior is ready
		/// Waiting: optimistic statement: when this is, it waits for executing...
		/// Driving: optional state, and its behavior is same to Waiting.
		/// </summary>
		Waiting,


		/// <summary>
		/// Member order sets the implicit values (None = 0 through End = 4); inserting a member
		/// renumbers the rest for COM clients.
		/// </summary>
		Working, 

		/// <summary>
		/// If when this, Cancel is ignore
		/// </summary>
		Completed,

		/// <summary>
		/// Members after Completed keep their order-based values, so append new ones only at the
		/// end.
		/// </summary>
		End,
	}
	#endregion

	#region AsyncTaskCompletedEventHandler
	/// <summary>
	/// Not exposed to COM; the Completed method of IAsyncTaskHandlers carries the same arguments.
	/// </summary>
	[ComVisible(false)]
	public delegate void AsyncTaskCompletedEventHandler(object sender, AsyncTaskCompletedEventArgs e);
	#endregion

	#region interface IAsyncTaskHandlers
	/// <summary>
	/// The handlers are abstract events of IAsyncTask
	/// </summary>
	[Guid("ED09A921-8D0D-4DC2-A760-CDFCE6F6B7C4"), ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAsyncTaskHandlers
	{
		/// <summary>
		/// DispIds are the late-bound contract for COM callers; keep them unique and unchanged.
		/// </summary>
		[DispId(1)]
		// Summary:
		//     Raised when progress indicator is changed.
		void ProgressChanged(object sender, IProgressChangedEventArgs e);

		[DispId(2)]
		// Summary:
		//     Raised when asynctask task was exited.
		void Completed(object sender, AsyncTaskCompletedEventArgs e);

		[DispId(3)]
		// Summary:
		//     Raised when asynctask status was changed.
		void StateChanged(object sender, EventArgs e);

		/// <summary>
		/// Numbered after the others so existing ids stay valid.
		/// </summary>
		[DispId(4)]
		void Canceling(object sender, EventArgs e);
	}
	#endregion

	#region ExecuteWait
	/// <summary>
	/// Execute Wait Enumeration.
	/// When there is a task executing, what does the system to do with the new request
	/// </summary>
	[ComVisible(true)]
	public enum ExecuteWait
	{
		/// <summary>
		/// No wait
		/// </summary>
		NoWait,

		/// <summary>
		/// wait the driver to be Idle, never if a infinte task is there
		/// </summary>
		WaitUntilIdle,

		/// <summary>
		/// WaitUntilTerminated
		/// </summary>
		WaitUntilTerminated
	}
	#endregion


	#region interface ICancelTaskEventArgs
	/// <summary>
	/// background task cancel event arguments
	/// </summary>
	[Guid("DA3C42B1-BBB0-4EDF-B034-9DE80CC9AB23"), ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ICancelEventArgs
	{
		/// <summary>
		/// Setting Cancel to true asks the background task to stop.
		/// </summary>
		bool Cancel
		{
			get;set;
		}
	}
	#endregion
}
