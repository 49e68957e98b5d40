namespace Syromex.AppFramework.Tasks
{
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	#region interface IAsyncTask
	/// <summary>
	/// The task contract seen by COM clients; AsyncTaskBase implements it. Member order is the
	/// vtable order of the dual interface.
	/// </summary>
	[Guid(AppConstants.IdentifierGuid0), ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAsyncTask
	{
		void Cancel();

		TaskCompletedStatus CompletedStatus { get; }

		bool IsSuccessCompleted { get; }

		bool IsCancelled { get; }

		object Result { get; }

		string ErrorText { get; }

		int ErrorCode { get; }

		Exception Error { get; }

		AsyncTaskState State { get; }
	}
	#endregion

	/// <summary>
	/// A task that downloads a file; what it adds is its result.
	/// </summary>
	[Guid(AppConstants.IdentifierGuid2), ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IDownloadFileTask : IAsyncTask
	{
	}

	[Guid(AppConstants.IdentifierGuid1), ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IProgressChangedEventArgs
	{
		int ProgressPercentage { get; }
	}

	/// <summary>
	/// The work of a CompositeAsyncTask; its return value is the task's success.
	/// </summary>
	public delegate bool TaskWorkDelegate(CompositeAsyncTask task, object state);

	public interface ITaskCollection
	{
		IAsyncTask[] TaskArray { get; }
	}

	/// <summary>
	/// Told once when a task it owns completes.
	/// </summary>
	public interface ITaskOwner
	{
		void OnTaskCompleted(IAsyncTask task);
	}

	public class AsyncTaskCompletedEventArgs : EventArgs
	{
		private TaskCompletedStatus status;
		private Exception error;
		private int errorCode;
		private string errorText;

		public AsyncTaskCompletedEventArgs(TaskCompletedStatus status, int errorCode, string errorText, Exception error)
		{
			this.status = status;
			this.errorCode = errorCode;
			this.errorText = errorText;
			this.error = error;
		}

		public TaskCompletedStatus Status { get { return status; } }

		public Exception Error { get { return error; } }

		public int ErrorCode { get { return errorCode; } }

		public string ErrorText { get { return errorText; } }
	}

	/// <summary>
	/// Completion of a task, with the task itself, the caller's state and the result.
	/// </summary>
	public class TaskCompletedArgs : AsyncTaskCompletedEventArgs
	{
		private IAsyncTask task;
		private object userState;
		private object result;

		public TaskCompletedArgs(IAsyncTask task, object userState, object result, TaskCompletedStatus status, int errorCode, string errorText, Exception error)
			: base(status, errorCode, errorText, error)
		{
			this.task = task;
			this.userState = userState;
			this.result = result;
		}

		public IAsyncTask Task { get { return task; } }

		public object UserState { get { return userState; } }

		public object Result { get { return result; } }
	}

	public class CancelableEventArgs : EventArgs
	{
		public bool Cancel { get; set; }
	}

	/// <summary>
	/// Progress that a handler can answer with a cancel request.
	/// </summary>
	public class CancelableProgressEventArgs : CancelableEventArgs, IProgressChangedEventArgs, ICancelEventArgs
	{
		private int progressPercentage;
		private object userState;

		public CancelableProgressEventArgs(int progress, object state)
		{
			this.progressPercentage = progress;
			this.userState = state;
		}

		public int ProgressPercentage { get { return progressPercentage; } }

		public object UserState { get { return userState; } }
	}
}
